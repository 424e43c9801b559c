namespace SolvoDex.Model
{
	public class MediaSource
	{
		public string id;
		public bool isRoll;
		public PaperSize minExtent;
		public PaperSize maxExtent;
		public long marginIdx;
		public PaperMargins margins;

		/// <summary>
		/// Both extents go through the PaperSize conversion, so PT9600 values end up in
		/// millimetres.
		/// </summary>
		public MediaSource(AppDataWrapperNS.WMediaSource wms)
		{
			id = wms.id;
			isRoll = wms.isRoll;
			minExtent = new PaperSize(wms.minExtent);
			maxExtent = new PaperSize(wms.maxExtent);
			marginIdx = wms.marginIdx;
			margins = new PaperMargins(wms.margins);
		}
	}
}
