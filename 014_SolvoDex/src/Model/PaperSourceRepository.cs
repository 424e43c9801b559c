using System;
using System.Collections.Generic;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
	/// <summary>
	///     The list of paper sources known for a printer.
	/// </summary>
	public class PaperSourceRepository
	{
		private readonly List<PaperSource> m_paperSourceList;

		/// <summary>
		/// The list is read once here, and PaperList hands back the same mutable list with no copy.
		/// </summary>
		public PaperSourceRepository(string printerName)
		{
			var repositoryWrapper = new PaperSourceRepositoryWrapper(printerName);
			List<WPaperSource> wrappedSources = repositoryWrapper.GetPaperSourceList();

			m_paperSourceList = new List<PaperSource>();

			foreach (WPaperSource wrappedSource in wrappedSources)
			{
				var paperSource = new PaperSource(wrappedSource);
				m_paperSourceList.Add(paperSource);
			}
		}

		public List<PaperSource> PaperList
		{
			get { return m_paperSourceList; }
		}

		/// <summary>
		///     Returns the first paper source whose width is within 0.2 inch of the given width,
		///     otherwise the first one at least as wide.
		/// </summary>
		public static PaperSource GetBestMatchPaperSource(IList<PaperSource> paperSourceList, double bidiPrinterPaperSourceWidthInch)
		{
			PaperSource bestMatch = null;

			for (int index = 0; index <= paperSourceList.Count - 1; index++)
			{
				// A strict comparison, so a difference of exactly 0.2 inch goes to the second
				// pass.
				if (Math.Abs(bidiPrinterPaperSourceWidthInch - paperSourceList[index].WidthInch) < 0.2)
				{
					bestMatch = paperSourceList[index];
					break;
				}
			}

			if (bestMatch == null)
			{
				// Takes the first entry at least as wide, not the narrowest one. Returns null when
				// the list is empty or every entry is too narrow.
				for (int index = 0; index <= paperSourceList.Count - 1; index++)
				{
					if (bidiPrinterPaperSourceWidthInch <= paperSourceList[index].WidthInch)
					{
						bestMatch = paperSourceList[index];
						break;
					}
				}
			}

			return bestMatch;
		}
	}
}
