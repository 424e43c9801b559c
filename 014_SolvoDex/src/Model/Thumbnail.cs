using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace SolvoDex.Model
{
    /// <summary>
    /// Normalized dimensions applied to original images for preview,
    /// client hit testing and the like.
    /// </summary>   
    public class Thumbnail
    {
        private double m_paperWidth;
        private double m_paperHeight;

        // source and page/paper attributes
        private BitmapSource sourceImage;
        private PrinterMargins m_margins = new PrinterMargins();

        private Size m_inPrintSize = new Size();    // rotated to match paper orientation 
        private Size m_outPrintSize = new Size();   // rotated to match drawing orientation

        private Int32Rect _currentCropbox = Int32Rect.Empty;

        public Thumbnail()
        {
        }

        #region Public Properties        
        public double PaperWidth
        {
            get;
            set;
        }

        public double PaperHeight
        {
            get
            {
                return m_paperHeight;
            }
            set
            {
                m_paperHeight = value;
            }
        }

        private double PrintablePaperWidth
        {
            get
            {
                return m_paperWidth;
            }
            set
            {
                m_paperWidth = value;
            }
        }

        public PrinterMargins Margins
        {
            get
            {
                return m_margins;
            }
            set
            {
                m_margins = value;
            }
        }

        public Size PageSize
        {
            get;
            set;
        }

        public Size DrawingSize
        {
            get;
            set;
        }

        private Size PrintSizeIn
        {
            get
            {
                return m_inPrintSize;
            }
            set
            {
                m_inPrintSize = value;
            }
        }

        public bool Autorotation
        {
            get;
            set;
        }

        public int RotationRequested
        {
            get;
            set;
        }

        private bool IsDrawingPortrait
        {
            get;
            set;
        }

        public Size PrintSizeOut
        {
            get
            {
                return m_outPrintSize;
            }
            set
            {
                m_outPrintSize = value;
            }
        }

        public Rect RollRect
        {
            get;
            private set;
        }

        public int RotateDrawingImage
        {
            get;
            private set;
        }

        public bool Clipping
        {
            get;
            private set;
        }

        /// <summary>
        /// FilePath is currently used to cache the filename value of
        /// a dropped image on the canvas. If the filename image is
        /// read only, this property won't have a value. You can
        /// use it later to create a jpg file with the given name.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the image source, which might be the whole original image
        /// or a subset of it.
        /// </summary>
        /// <value>The image source.</value>
        public BitmapSource ImageSource
        {
            get;
            private set;
        }

        /// <summary>
        /// A valid cropbox is either Int32Rect.Empty or a rect
        /// inside the actual image size.
        /// </summary>
        /// <value>The cropbox.</value>
        public Int32Rect Cropbox
        {
            get
            {
                return _currentCropbox;
            }

            set
            {
                _currentCropbox = value;
            }
        }

        /// <summary>
        /// Gets the original image.
        /// </summary>
        /// <value>The original image.</value>
        public BitmapSource OriginalImage
        {
            get
            {
                return sourceImage;
            }
        }
        #endregion

        #region Public Methods
        public void SetSourceImage(BitmapSource image)
        {
            sourceImage = image;
        }

        /// <summary>
        /// Calculate the paper layout and create an image source
        /// in case the cropbox or the image changes.
        /// </summary>
        public void CalculateLayout()
        {
            if (m_margins == null)
            {
                m_margins = new PrinterMargins();
            }

            //Use m_margins[LeftMM] + m_margins[RightMM] to calculate printable width
            PrintablePaperWidth = PaperWidth - (m_margins.LeftMM + m_margins.RightMM);

            /*********************************************************
             * Compute print parameters for the originating image     *
             * Done in four steps:                                    *
             * 1) Normalize width and height so the paper matches     *
             *    the drawing orientation                             *
             * 2) Normalize image width and height                    *
             * 3) Adjust image width and height to match clipping     *
             *    constraints:                                        *   
             *      Clip if image width is wider than the printable   *
             *      paper width                                       *
             * 4) (Re)create the cropbox image                        *
             *********************************************************/

            bool IsPaperPortrait;
            /****************************************
            *           1. Paper in thumbnail       *
            *****************************************/
            IsPaperPortrait = (PageSize.Width < PageSize.Height);
            bool IsBuiltingImagePortrait = (DrawingSize.Width < DrawingSize.Height);
            Size targetPaper = PageSize;

            // Swaps the paper's sides to match the drawing's orientation. A height of
            // Int32.MaxValue is left unswapped.
            if (IsBuiltingImagePortrait != IsPaperPortrait)
            {
                if (PageSize.Height != Int32.MaxValue)
                {
                    double h = targetPaper.Width;
                    targetPaper.Width = targetPaper.Height;
                    targetPaper.Height = h;
                }
            }

            /****************************************
             * 2) Normalize image size and rotation  *
             *****************************************/
            PrintSizeIn = targetPaper;

            IsDrawingPortrait = (DrawingSize.Width < DrawingSize.Height);

            RotateDrawingImage = RotationRequested;

            /**********************************************
             * 3) Adjust image width and height to inner  *
             *    paper constraints:                      *
             *      Growable                              *
             *      OR clip and not rotate                *
             **********************************************/
            double wcheck = (RotateDrawingImage == 0 ? PrintSizeIn.Width : PrintSizeIn.Height);
            // Only a requested rotation of 0 compares width. Any other value compares height
            // against the printable width.
            Clipping = PrintablePaperWidth < wcheck;

            double zoom = 1;
            if (DrawingSize.Width != 0 && DrawingSize.Height != 0)
            {
                // Fits the drawing inside the paper while keeping its aspect ratio. For example, a
                // 200x100 drawing on 400x400 gets zoom 2 and becomes 400x200. A zero side leaves
                // zoom at 1.
                zoom = Math.Min(
                            targetPaper.Width / DrawingSize.Width,
                            targetPaper.Height / DrawingSize.Height);
            }
            Size printSizeOut = new Size(DrawingSize.Width * zoom, DrawingSize.Height * zoom);

            // Overwrites the input size, so calling CalculateLayout again rescales from the
            // already fitted size.
            DrawingSize = printSizeOut;
            PrintSizeOut = printSizeOut;

            RollRect = new Rect(0, 0,
                                                    PaperWidth,
                                                    (RotateDrawingImage == 0 ? PrintSizeOut.Height : PrintSizeOut.Width));

            /****************************************
             * 4) (re)create cropbox image           *
             *****************************************/
            ImageSource = CalculateImageSource();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Calculates a new image source given the source image and a cropbox.
        /// </summary>
        /// <returns>The image source.</returns>
        private BitmapSource CalculateImageSource()
        {
            BitmapSource newSource = null;
            try
            {
                // A null image or a cropbox outside it makes the constructor throw. The exception
                // is only traced, and ImageSource ends up null.
                newSource = new CroppedBitmap(sourceImage, Cropbox);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception at CalculateImageSource " + ex.ToString());
            }

            return newSource;
        }
        #endregion
    }
}
