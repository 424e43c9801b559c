/*
 * Holds the print settings of one page of a native job. Construction records the page index. When
 * given a job, it also copies once what the engine reports for that page: size, margins, clipping
 * flag, thumbnail and preview paths, and resolution. Everything else is plain state set by the
 * caller. SendPrintJob reads the index, copies, quality, color mode, rotation, roll, medium,
 * wanted size and crop box into a PageTicket. Nothing here writes back to the native job.
 */
using System;
using HPIP;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    public class PageWrapper : IDisposable
    {
            unsafe IJob* m_pJob;
            uint m_pageIdx;
            /// <summary>
            /// All four crop edges start at 0, and init sets them to 0 again.
            /// </summary>
            PageCropBox m_pageCropBox = new PageCropBox();
            /// <summary>
            /// The wanted size becomes the ticket's width and height; it keeps its default until
            /// SetWantedSize is called.
            /// </summary>
            CSize m_wantedSize = new CSize();

            EBorderlessMethodW m_borderlessMethod;
            EScalingW m_scaling;
            string m_mediumName;
            string m_watermarkText;
            bool m_isSheet;
            bool m_addWatermark;
            bool m_addCropmarks;
            int m_degrees;
            EQualityW m_eQuality;
            ERGBColorModeW m_rgbColorMode;
            /// <summary>
            /// Kept separately from m_rgbColorMode; only RGBColorMode goes into the page ticket.
            /// </summary>
            ERGBColorModeW m_rgbColorModelOriginal;
            /// <summary>
            /// Zero until Copies is set; this class applies no default count.
            /// </summary>
            int m_numOfCopies;
            RollSelectionW m_eRollSelection;
            CSize m_size = new CSize();
            CMargins m_margins = new CMargins();
            bool m_clipContentsByMargins;
            string m_thumbPath;
            string m_prevPath;
            int m_dpiX;
            int m_dpiY;

            /// <summary>
            /// With a null job, no page data is read, so Size, Margins, the paths and the DPI
            /// values keep their defaults.
            /// </summary>
            protected unsafe PageWrapper()
            {
                init(null, 0);
            }

            public unsafe PageWrapper(IJob* pJob, uint pageIdx)
            {
                init(pJob, pageIdx);
            }

            /// <summary>
            /// Page title
            /// </summary>
            public string Title
            {
                get
                {
                    // The index is zero-based and the title one-based: index 0 gives "Page 1", and
                    // index 9 gives "Page 10".
                    return string.Format("Page {0:D}", m_pageIdx+1);
                }
            }

            public EBorderlessMethodW BorderlessMethod
            {
                get
                {
                    return m_borderlessMethod;
                }
                set
                {
                    m_borderlessMethod = value;
                }
            }	

            /// <summary>
            /// Page scaling method
            /// </summary>
            public EScalingW Scaling
            {
                get
                {
                    return m_scaling;
                }
                set
                {
                    m_scaling = value;
                }
            }
            public string MediumName
            {
                get
                {
                    return m_mediumName;
                }
                set
                {
                    m_mediumName = value;
                }
            }

            public string WatermarkText
            {
                get
                {
                    return m_watermarkText;
                }
                set
                {
                    m_watermarkText = value;
                }
            }

            public bool IsSheet
            {
                get
                {
                    return m_isSheet;
                }
                set
                {
                    m_isSheet = value;
                }
            }
            public bool AddWatermark
            {
                get
                {
                    return m_addWatermark;
                }
                set
                {
                    m_addWatermark = value;
                }
            }
            public bool AddCropmarks
            {
                get
                {
                    return m_addCropmarks;
                }

                set
                {
                    m_addCropmarks = value;
                }
            }


		    public ERGBColorModeW RGBColorMode
		    {
			    get
			    {
				    return m_rgbColorMode;
			    }
			    set
			    {
				    m_rgbColorMode = value;
			    }
		    }
		    public ERGBColorModeW RGBColorModeOriginal
		    {
			    get
			    {
				    return m_rgbColorModelOriginal;
			    }
			    set
			    {
				    m_rgbColorModelOriginal = value;
			    }
            }

            public RollSelectionW RollSelection
            {
                get
                {
                    return m_eRollSelection;
                }
                set
                {
                    m_eRollSelection = value;
                }
            }
            /// <summary>
            /// Same edge order as the crop array built in SendPrintJob.
            /// </summary>
            public void SetCropBox(double top, double left, double bottom, double right)
            {
                m_pageCropBox.top = top;
                m_pageCropBox.left = left;
                m_pageCropBox.bottom = bottom;
                m_pageCropBox.right = right;
            }
            public PageCropBox GetCropBox()
            {
                return m_pageCropBox;
            }

            /// <summary>
            /// Values are not checked; the width and height pass to the ticket as given.
            /// </summary>
            public void SetWantedSize(double width, double height)
            {
                m_wantedSize.cx = width;
                m_wantedSize.cy = height;
            }
            public CSize GetWantedSize()
            {
                return m_wantedSize;
            }

            /// <summary>
            /// The crop box is reset before the page is read, whether or not a job is given.
            /// </summary>
            unsafe private void init(IJob* pJob, uint pageIdx)
            {
                m_pJob = pJob;
                m_pageIdx = pageIdx;

                m_pageCropBox.top = 0;
                m_pageCropBox.bottom = 0;
                m_pageCropBox.left = 0;
                m_pageCropBox.right = 0;

                // What the engine found of the page when it rendered the job; sizes in mm.
                if (pJob != null)
                {
                    // Page data is fetched only here, so later changes in the native job do not
                    // reach this wrapper.
                    PageInfo page = pJob->getPage(pageIdx);
                    m_size.cx = page.width;
                    m_size.cy = page.height;
                    m_margins.cTop = page.top;
                    m_margins.cLeft = page.left;
                    m_margins.cRight = page.right;
                    m_margins.cBottom = page.bottom;
                    // Of the values copied from the page, only the clipping flag also has a
                    // setter; the rest have getters only.
                    m_clipContentsByMargins = page.clipContentsByMargins;
                    m_thumbPath = page.thumbPath;
                    m_prevPath = page.prevPath;
                    m_dpiX = page.dpiX;
                    m_dpiY = page.dpiY;
                }
            }
            # region private member
            /// <summary>
            /// Copied unchanged into the ticket's copies field.
            /// </summary>
            public int Copies
            {
                get
                {
                    return m_numOfCopies;
                }
                set
                {
                    m_numOfCopies = value;
                }
            }
            /// <summary>
            /// Passed unchanged to the ticket's rotation; no range is enforced here.
            /// </summary>
            public int Rotation
            {
                get
                {
                    return m_degrees;
                }
                set
                {
                    m_degrees = value;
                }
            }
            public EQualityW Quality
            {
                get
                {
                    return m_eQuality;
                }
                set
                {
                    m_eQuality = value;
                }
            }

            /// <summary>
            /// The page's size and margins in mm, as rendered.
            /// </summary>
            public CSize Size
            {
                // Read-only: filled only from the job in init, otherwise left at its default.
                get
                {
                    return m_size;
                }
            }
            public CMargins Margins
            {
                get
                {
                    return m_margins;
                }
            }
            public bool ClipContentsByMargins
            {
                get
                {
                    return m_clipContentsByMargins;
                }
                set
                {
                    m_clipContentsByMargins = value;
                }
            }
            public string ThumbPath
            {
                get
                {
                    return m_thumbPath;
                }
            }
            public string PrevPath
            {
                get
                {
                    return m_prevPath;
                }
            }
            public int DPIX
            {
                get
                {
                    return m_dpiX;
                }
            }
            public int DPIY
            {
                get
                {
                    return m_dpiY;
                }
            }

            /// <summary>
            /// Zero-based; becomes the ticket index.
            /// </summary>
            public uint PageIndex
            {
                get
                {
                    return m_pageIdx;
                }
            }
            #endregion member

            #region Dispose
            /// <summary>
            /// Nothing is released here; the page does not free the native job pointer.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
            {
            }

            public void Dispose()
            {
                // Call our helper method.
                // Specifying true as an argument indicates that
                // it is being called from user code and the
                // managed and unmanaged resources can be disposed.

                Dispose(true);
                // With the Dispose method, there is no reason for
                // the garbage collector to call Finalize.

                GC.SuppressFinalize(this);
            }
            #endregion Dispose
    }
}
