namespace SolvoDex.Model
{
    /// <summary>
    /// The print settings of one page.
    /// </summary>
    public class PageSettings
    {
        public int Copies { get; set; }
        public bool Autorotation { get; set; }
        public bool AddCropmarks { get; set; }
        public float PaperWidth { get; set; }
        public float PaperLength { get; set; }
        public int Scale { get; set; }
        public PrintQuality PrintQuality { get; set; }
        public RGBColorMode RGBColorMode { get; set; }
        public RGBColorMode RGBColorModeOriginal { get; set; }
        public bool ClipContentsByMargins { get; set; }
        public PrintSize PrintSize { get; set; }
    }
}
