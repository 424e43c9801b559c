using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using HPIPInternal;
using INT8 = System.Int64;
using UINT8 = System.UInt64;
using INT4 = System.Int32;
using UINT4 = System.UInt32;
using INT2 = System.Int16;
using UINT2 = System.UInt16;
using INT1 = System.SByte;
using UINT1 = System.Byte;
using BOOL = System.Boolean;


namespace AppDataWrapperNS
{
	public class CSize
	{
		public double cx;
		public double cy;
	}

	public class CMargins
	{
		public double cTop;
		public double cLeft;
		public double cRight;
		public double cBottom;
	}

	public class PageCropBox
	{
		public double top;
		public double bottom;
		public double left;
		public double right;
	}

	public class CBasicColorSliders
	{
		public INT4 cCyanBrightness;
		public INT4 cMagentaBrightness;
		public INT4 cYellowBrightness;
		public INT4 cBlackBrightness;
	}

	public class CSpecificColorSliders
	{
		public INT4 cRedBrightness;
		public INT4 cGreenBrightness;
		public INT4 cBlueBrightness;
		public INT4 cLightness;
		public INT4 cGrayHighlightLevel;
		public INT4 cGrayHighlightX;
		public INT4 cGrayHighlightY;
		public INT4 cGrayMidToneLevel;
		public INT4 cGrayMidToneX;
		public INT4 cGrayMidToneY;
		public INT4 cGrayShadowLevel;
		public INT4 cGrayShadowX;
		public INT4 cGrayShadowY;
	}

	/// <summary>
	/// Owns the pages in PageList: disposing the job disposes each page and empties the list.
	/// </summary>
	public unsafe class CWrapperJob : WrapperJob
	{
		unsafe private HPIP.IJob* m_pJob;		// Holds a pointer to IJob
		private List<PageWrapper> m_pageList;	// A list of PageWrapper objects

		private string m_accountID;

		// IDisposable pattern implementation.
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool p)
		{
			// Both branches release every page; disposing shares the same path as finalizing, and
			// base.Dispose runs in finally so it is reached even when a page's Dispose throws.
			if (p) {
				try {
					Cleanup();					
				} finally {
					base.Dispose(true);
				}
			}

			else {
				try {
					CleanupNative();					
				} finally {
					base.Dispose(false);
				}
			}
		}

		private void Cleanup()
		{ 
			CleanupNative();				
		}
	
		/// <summary>
		/// Null entries in the page list are skipped rather than disposed. The list is cleared
		/// afterwards, so a second call finds no pages and does nothing more.
		/// </summary>
		private void CleanupNative()
		{
			int i = 0;

			for (i = 0; i < m_pageList.Count; i++) { 
				if (m_pageList[i] != null)
					m_pageList[i].Dispose();				
			}

			// Clearing only after the loop leaves the list's indexes stable while pages are being
			// disposed.
			m_pageList.Clear();
		}

		public override unsafe HPIP.IJob* Job 
		{
			// Returns the raw native pointer; this class never frees it.
			get { return m_pJob; }
		}

		public override List<PageWrapper> PageList
		{
			get { return m_pageList; }
		}

		public override string AccountID
		{
			get { return m_accountID; }
			set { m_accountID = value; }
		}


	}

}
