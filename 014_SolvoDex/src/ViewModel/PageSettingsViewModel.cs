/*
 * Presents one page's print settings to the UI, writing each change into a PageSettings model and
 * recomputing the values that depend on it. Changes to paper source, print size, rotation,
 * autorotation or margin clipping rerun CalculateAutorotation, which picks 0 or 90 degrees from
 * the page size against the paper width. Most of them also rerun CalculateFitToRoll, which scales
 * the base size to the printable paper width. The display width and height convert between
 * millimetres and the user's current unit and keep the base aspect ratio. Both calculations do
 * nothing while the printer is not ready or no paper source is set. Initialize sets the quality,
 * the first usable paper and the base print size, in that order.
 */
using System;
using System.Text;
using System.Windows;
using TorleTec.Utils;
using SolvoDex.Utils;
using SolvoDex.Model;
using AppDataWrapperNS;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// View model for the print settings of a single page.
    /// </summary>
    public class PageSettingsViewModel : ViewModelBase
    {
        #region members
        #endregion

        #region propertyMember

        /// <summary>
        /// Either created by the constructor or taken as given; every property reads and writes
        /// this object.
        /// </summary>
        PageSettings m_pageSettings;
        public PaperSourceViewModel m_paperSourceVM;
        public PrintQualityViewModel m_printQualityVM;
        public MainWindowViewModel m_mainWindowVM;

        #endregion

        #region custom viewmodelproperties

        public PaperSourceViewModel PaperSource
        {
            get
            {
                return m_paperSourceVM;
            }
            set
            {
                if (m_paperSourceVM != value)
                {
                    m_paperSourceVM = value;

                    // A null paper source clears the model's source too. Both calculations below
                    // then return at once.
                    if (value == null)
                    {
                        m_pageSettings.PaperSource = null;
                    }
                    else
                    {
                        m_pageSettings.PaperSource = value.PaperSource;
                    }

                    CalculateAutorotation();
                    CalculateFitToRoll();
                    OnPropertyChanged("PaperSource");
                }
            }
        }

        public PrintSize FilePrintSize
        {
            get
            {
                return m_pageSettings.FilePrintSize;
            }
        }

        public PrintSize BasePrintSize
        {
            get
            {
                return m_pageSettings.BasePrintSize;
            }
            set
            {
                m_pageSettings.BasePrintSize = value;
                // The half size is derived from the base size: base 420×297 gives half 210×148.5.
                // The custom size is reset to the base size. This setter raises no change
                // notification.
                m_pageSettings.HalfSizePrintSize.SizeMM = new Size(value.SizeMM.Width / 2.0, value.SizeMM.Height / 2.0);
                m_pageSettings.CustomPrintSize.SizeMM = new Size(value.SizeMM.Width, value.SizeMM.Height);

                CalculateFitToRoll();
            }
        }

        public PrintSize FitToRollPrintSize
        {
            get
            {
                return m_pageSettings.FitToRollPrintSize;
            }
        }
        public PrintSize FitToRollHPrintSize
        {
            get
            {
                return m_pageSettings.FitToRollHPrintSize;
            }
        }

        public PrintSize FitToRollVPrintSize
        {
            get
            {
                return m_pageSettings.FitToRollVPrintSize;
            }
        }

        public PrintSize HalfSizePrintSize
        {
            get
            {
                return m_pageSettings.HalfSizePrintSize;
            }
        }

        public PrintSize CustomPrintSize
        {
            get
            {
                return m_pageSettings.CustomPrintSize;
            }
        }

        public string WatermarkText
        {
            get
            {
                return m_pageSettings.WatermarkText;
            }
        }

        public PrintSize PrintSize
        {
            get
            {
                return m_pageSettings.PrintSize;
            }
            set
            {
                // The incoming value only selects a type. For every type but REAL the model's own
                // instance is assigned, so later edits through PrintSizeDisplayWidth or Height
                // change that shared instance. FILE maps to the base instance. For REAL, the entry
                // with the same name in the main window's list is copied; if no name matches,
                // PrintSize stays as it was.
                switch(value.Type)
                {
                    case PrintSize.EType.FILE:
                    case PrintSize.EType.BASE:
                        m_pageSettings.PrintSize = m_pageSettings.BasePrintSize;
                        break;
                    case PrintSize.EType.FIT_TO_ROLL:
                        m_pageSettings.PrintSize = m_pageSettings.FitToRollPrintSize;
                        break;
                    case PrintSize.EType.FIT_TO_ROLL_H:
                        m_pageSettings.PrintSize = m_pageSettings.FitToRollHPrintSize;
                        break;
                    case PrintSize.EType.FIT_TO_ROLL_V:
                        m_pageSettings.PrintSize = m_pageSettings.FitToRollVPrintSize;
                        break;
                    case PrintSize.EType.HALF:
                        m_pageSettings.PrintSize = m_pageSettings.HalfSizePrintSize;
                        break;
                    case PrintSize.EType.CUSTOM:
                        m_pageSettings.PrintSize = m_pageSettings.CustomPrintSize;
                        break;
                    case PrintSize.EType.REAL:
                        foreach (PrintSize size in m_mainWindowVM.PrintSizes)
                        {
                            if (size.Name == value.Name)
                            {
                                // A new instance is built so the aspect-ratio adjustment does not
                                // alter the list's entry.
                                m_pageSettings.PrintSize = new PrintSize(size.Name, size.Standard, size.SizeMM.Width, size.SizeMM.Height, size.Type);
                                CalculateSizeToKeepAspectRatio();
                                break;
                            }
                        }break;
                }
                CalculateAutorotation();
                CalculateFitToRoll();
                OnPropertyChanged("PrintSize");
                OnPropertyChanged("WatermarkText");
            }
        }

        public double PrintSizeDisplayWidth
        {
            get
            {
                if (m_pageSettings.PrintSize == null)
                {
                    return 0.0;
                }
                // With clipping the thumbnail's left and right margins are taken off: 210 mm with
                // margins of 5 and 5 shows 200 mm, converted to the current unit.
                if (ClipContentsByMargins)
                {

                    Size printSizeMM = m_pageSettings.PrintSize.SizeMM;

                    return Unit.Convert(printSizeMM.Width - m_mainWindowVM.Thumbnail.Margins.LeftMM - m_mainWindowVM.Thumbnail.Margins.RightMM,
                                        Unit.Standard.MM,
                                        m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard);
                }
                return Unit.Convert(m_pageSettings.PrintSize.SizeMM.Width,
                                    Unit.Standard.MM,
                                    m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard);
            }
            set
            {
                // The inverse of the getter: the value is converted to mm and the margins are
                // added back when clipping is on. The height follows the base ratio: base 420×297
                // and width 210 give height 148.5. With a base width of 0 the custom height is
                // kept. The result is written into whichever instance PrintSize currently refers
                // to.
                double width = Unit.Convert(value, m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard, Unit.Standard.MM);
                if (ClipContentsByMargins)
                {
                    width += m_mainWindowVM.Thumbnail.Margins.LeftMM + m_mainWindowVM.Thumbnail.Margins.RightMM;
                }
                double height = m_pageSettings.CustomPrintSize.SizeMM.Height;
                if (m_pageSettings.BasePrintSize.SizeMM.Width != 0)
                {
                    height = width * m_pageSettings.BasePrintSize.SizeMM.Height / m_pageSettings.BasePrintSize.SizeMM.Width;
                }
                m_pageSettings.PrintSize.SizeMM = new Size(width, height);
                CalculateAutorotation();
                OnPropertyChanged("PrintSize");
            }
        }

        public double PrintSizeDisplayHeight
        {
            get
            {
                if (m_pageSettings.PrintSize == null)
                {
                    return 0.0;
                }
                if (ClipContentsByMargins)
                {

                    Size printSizeMM = m_pageSettings.PrintSize.SizeMM;

                    return Unit.Convert(printSizeMM.Height - m_mainWindowVM.Thumbnail.Margins.BottomMM - m_mainWindowVM.Thumbnail.Margins.TopMM,
                                        Unit.Standard.MM,
                                        m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard);
                }
                return Unit.Convert(m_pageSettings.PrintSize.SizeMM.Height,
                                    Unit.Standard.MM,
                                    m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard);
            }
            set
            {
                // Converts to mm and derives the width from the base ratio: base 420×297 and
                // height 148.5 give width 210. With a base height of 0 the custom width is kept.
                // No margins are added here.
                double height = Unit.Convert(value, m_mainWindowVM.m_appSettings.CurrentUnit.UnitStandard, Unit.Standard.MM);
                double width = m_pageSettings.CustomPrintSize.SizeMM.Width;
                if (m_pageSettings.BasePrintSize.SizeMM.Height != 0)
                {
                    width = height * m_pageSettings.BasePrintSize.SizeMM.Width / m_pageSettings.BasePrintSize.SizeMM.Height;
                }
                m_pageSettings.PrintSize.SizeMM = new Size(width, height);
                CalculateAutorotation();
                OnPropertyChanged("PrintSize");
            }
        }

        public PrintQualityViewModel PrintQuality
        {
            get
            {
                return m_printQualityVM;
            }
            set
            {
                if (m_printQualityVM != value)
                {
                    m_printQualityVM = value;
                    // value is dereferenced, so assigning null throws.
                    m_pageSettings.PrintQuality = m_printQualityVM.PrintQuality;
                    OnPropertyChanged("PrintQuality");
                }
            }
        }

        public bool IsGrayscale
        {
            get
            {
                // Both the grayscale mode and the black-and-white dither mode count as grayscale.
                return m_pageSettings.RGBColorMode.ColorMode == ERGBColorModeW.GRAYSCALE || 
                       m_pageSettings.RGBColorMode.ColorMode == ERGBColorModeW.BLACK_AND_WHITE_DITHER;
            }
        }

        public RGBColorMode RGBColorMode
        {
            get
            {
                return m_pageSettings.RGBColorMode;
            }
            set
            {
                if (m_pageSettings.RGBColorMode != value)
                {
                    m_pageSettings.RGBColorMode = value;
                    OnPropertyChanged("RGBColorMode");
                    OnPropertyChanged("IsGrayscale");
                }
            }
        }

        public bool Autorotation
        {
            get
            {
                return m_pageSettings.Autorotation;
            }
            set
            {
                if (m_pageSettings.Autorotation == value)
                {
                    return;
                }
                m_pageSettings.Autorotation = value;
                // Turning autorotation off resets the rotation to 0. Since CalculateAutorotation
                // returns early when autorotation is off, only the fit-to-roll size is then
                // recomputed.
                if (!m_pageSettings.Autorotation)
                {
                    m_pageSettings.Rotation = 0;
                    OnPropertyChanged("Rotation");
                }
                
                CalculateAutorotation();
                CalculateFitToRoll();
                OnPropertyChanged("PrintSize");
            }
        }

        public int Rotation
        {
            get
            {
                return m_pageSettings.Rotation;
            }
            set
            {
                if (m_pageSettings.Rotation == value)
                {
                    return;
                }
                // A manual angle turns autorotation off in the model, so later recalculations keep
                // the angle that was chosen.
                m_pageSettings.Autorotation = false;
                m_pageSettings.Rotation = value;
                CalculateFitToRoll();
                OnPropertyChanged("PrintSize");
                OnPropertyChanged("Rotation");
            }
        }

        public int Copies
        {
            get
            {
                return m_pageSettings.Copies;
            }
            set
            {
                m_pageSettings.Copies = value;
                OnPropertyChanged("Copies");
            }
        }

        public bool AddCropmarks
        {
            get
            {
                return m_pageSettings.AddCropmarks;
            }
            set
            {
                // No change notification is raised.
                m_pageSettings.AddCropmarks = value;
            }
        }

        public bool AddWatermark
        {
            get
            {
                return m_pageSettings.AddWatermark;
            }
            set
            {
                m_pageSettings.AddWatermark = value;
                OnPropertyChanged("WatermarkText");
            }
        }

        public bool ClipContentsByMargins
        {
            get
            {
                return m_pageSettings.ClipContentsByMargins;
            }
            set
            {
                if (m_pageSettings.ClipContentsByMargins != value)
                {
                    m_pageSettings.ClipContentsByMargins = value;
                    CalculateAutorotation();
                }
            }
        }

        public Rect CropBox
        {
            get
            {
                return m_pageSettings.CropBox;
            }
            set
            {
                if (m_pageSettings.CropBox == value)
                {
                    return;
                }
                m_pageSettings.CropBox = value;
                OnPropertyChanged("CropBox");
            }
        }
        /// <summary>
        /// A zero rect counts as no crop, just like Rect.Empty; HasCropApplied is true only for any
        /// other rect.
        /// </summary>
        private readonly Rect DefaultCropbox = new Rect(0, 0, 0, 0);
        public bool HasCropApplied
        {
            get
            {
                return CropBox != Rect.Empty && CropBox != DefaultCropbox;
            }
        }
        #endregion

        #region constructor

        public PageSettingsViewModel(MainWindowViewModel mainWindowVM)
        {
            m_pageSettings = new PageSettings();
            this.m_mainWindowVM = mainWindowVM;
            Initialize();
        }

        public PageSettingsViewModel(PageSettings pageSettings, MainWindowViewModel mainWindowVM)
        {
            // The given object is used directly, so edits made here change the caller's settings.
            m_pageSettings = pageSettings;
            this.m_mainWindowVM = mainWindowVM;
            Initialize();
        }

        private void Initialize()
        {
            // An unknown quality falls back to Normal. Assigning through the property writes the
            // chosen quality back into the model.
            switch (m_pageSettings.PrintQuality.Quality)
            {
                case EQualityW.FAST:
                    PrintQuality = PrintQualityViewModel.FastPrintQuality;
                    break;
                case EQualityW.NORMAL:
                    PrintQuality = PrintQualityViewModel.NormalPrintQuality;
                    break;
                case EQualityW.BEST:
                    PrintQuality = PrintQualityViewModel.BestPrintQuality;
                    break;
                case EQualityW.BEST_EXTRA:
                    PrintQuality = PrintQualityViewModel.BestExtraPrintQuality;
                    break;
                default:
                    PrintQuality = PrintQualityViewModel.NormalPrintQuality;
                    break;
            }

            //per default select first paper which is not widthNotSupported
            if (this.m_mainWindowVM.IsPrinterReady && m_mainWindowVM.CurrentPrinter.PaperList != null && m_mainWindowVM.CurrentPrinter.PaperList.Count > 0)
            {
                // Takes the first paper not flagged IsWidthNotSupported. If all are flagged, or
                // the printer is not ready, PaperSource stays null.
                foreach (PaperSourceViewModel paper in m_mainWindowVM.CurrentPrinter.PaperList)
                {
                    if (!paper.IsWidthNotSupported)
                    {
                        this.PaperSource = paper;
                        break;
                    }
                }
            }

            //default printsize is "specify by file"
            PrintSize = new PrintSize(Constants.getLiteralString("litSpecifybyFile"), Paper.PaperStandard.SETTINGS, 0.0, 0.0, PrintSize.EType.BASE);

            // The PrintSize setter above already ran both calculations; they run again here once
            // every default is in place.
            CalculateAutorotation();
            CalculateFitToRoll();
        }
        #endregion

        #region methods

        /// <summary>
        /// Fits PrintSize to the base aspect ratio while staying inside it. For example, base
        /// 400×200 (ratio 2) with print 300×300 (ratio 1) keeps the width and gets height
        /// 200*300/400 = 150. Print 300×100 (ratio 3) keeps the height and gets width 400*100/200 =
        /// 200. A portrait print size is first swapped when the base is landscape; the reverse case
        /// is not swapped. A zero base side leaves the size unchanged.
        /// </summary>
        private void CalculateSizeToKeepAspectRatio()
        {
            if (m_pageSettings.BasePrintSize.SizeMM.Width == 0 || m_pageSettings.BasePrintSize.SizeMM.Height == 0)
            {
                return;
            }

            if( m_pageSettings.BasePrintSize.SizeMM.Width > m_pageSettings.BasePrintSize.SizeMM.Height && 
                m_pageSettings.PrintSize.SizeMM.Width < m_pageSettings.PrintSize.SizeMM.Height)
            {
                double tempWidth = m_pageSettings.PrintSize.SizeMM.Width;
                double tempHeight = m_pageSettings.PrintSize.SizeMM.Height;
                m_pageSettings.PrintSize.SizeMM = new Size(tempHeight, tempWidth);
            }

            double ratio = m_pageSettings.PrintSize.SizeMM.Width / m_pageSettings.PrintSize.SizeMM.Height;
            double baseRatio = m_pageSettings.BasePrintSize.SizeMM.Width / m_pageSettings.BasePrintSize.SizeMM.Height;

            //Width ist relativ zu groß
            if (ratio > baseRatio)
            {
                m_pageSettings.PrintSize.SizeMM = new Size(m_pageSettings.BasePrintSize.SizeMM.Width * m_pageSettings.PrintSize.SizeMM.Height / m_pageSettings.BasePrintSize.SizeMM.Height, m_pageSettings.PrintSize.SizeMM.Height);
            }
            //Height ist relativ zu groß
            else
            {
                m_pageSettings.PrintSize.SizeMM = new Size(m_pageSettings.PrintSize.SizeMM.Width, m_pageSettings.BasePrintSize.SizeMM.Height * m_pageSettings.PrintSize.SizeMM.Width / m_pageSettings.BasePrintSize.SizeMM.Width);
            }
        }

        /// <summary>
        /// Picks 0 or 90 degrees. A portrait page turns 90 when its height plus the offset fits the
        /// paper width. A landscape page turns 90 when its width plus the offset exceeds it. A
        /// square page stays at 0. Example: paper 610 mm with margins of 5 and 5 gives an offset of
        /// 9.5. Then 420×594 gives 603.5 ≤ 610, so 90, and 700×500 gives 709.5 &gt; 610, so also
        /// 90.
        /// </summary>
        public void CalculateAutorotation()
        {
            if (!m_mainWindowVM.IsPrinterReady) return;

            if (PaperSource == null || PaperSource.PaperSource == null)
            {
                return;
            }
            // The fit-to-roll H and V types get their rotation from CalculateFitToRoll instead.
            if (m_pageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_V || m_pageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_H)
            {
                return;
            }

            if (!Autorotation)
            {
                return;
            }

            double offset = -0.5;
            PrinterMargins margins = m_mainWindowVM.CurrentPrinter.GetPrinterMargins(PaperSource.IsSheet);
            offset += margins.LeftMM + margins.RightMM;
            
            Size printSize = m_pageSettings.PrintSize.SizeMM;
            if (m_pageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL)
            {
                // For plain fit-to-roll the base size is used, because the fitted size itself
                // depends on the rotation.
                printSize = m_pageSettings.BasePrintSize.SizeMM;
            }

            int rotation;
            if (printSize.Width < printSize.Height)
            {
                if (printSize.Height + offset <= PaperSource.PaperSource.WidthMM)
                {
                    rotation = 90;
                }
                else
                {
                    rotation = 0;
                }
            }
            else if (printSize.Width > printSize.Height)
            {
                if (printSize.Width + offset > PaperSource.PaperSource.WidthMM)
                {
                    rotation = 90;
                }
                else
                {
                    rotation = 0;
                }
            }
            else
            {
                rotation = 0;
            }
            // Fit to roll is recomputed only when the angle actually changes, since its result
            // depends on the rotation.
            if (m_pageSettings.Rotation != rotation)
            {
                m_pageSettings.Rotation = rotation;
                OnPropertyChanged("Rotation");
                CalculateFitToRoll();
            }
        }

        /// <summary>
        /// Scales the base size so one side fills the printable width, which is the paper width
        /// minus both printer margins. Example: paper 610 mm with margins of 5 and 5 leaves 600. A
        /// base of 200×100 at rotation 0 gives 600×300; at 90 it gives height 600 and width
        /// 200*(600/100) = 1200. The same size is stored in all three fit-to-roll print sizes.
        /// </summary>
        public void CalculateFitToRoll()
        {
            if (!m_mainWindowVM.IsPrinterReady)
            {
                return;
            }

            if(PaperSource == null || PaperSource.PaperSource == null)
            {
                return;
            }

            Size baseSize = m_pageSettings.BasePrintSize.SizeMM;
            Size fitToRollSize = m_pageSettings.FitToRollPrintSize.SizeMM;
            // Returns with a base side of zero or less, which also keeps the divisions below away
            // from zero.
            if (baseSize.Width <= 0 || baseSize.Height <= 0)
            {
                return;
            }

            double offset = 0.0;
            PrinterMargins margins = m_mainWindowVM.CurrentPrinter.GetPrinterMargins(PaperSource.IsSheet);
            offset = margins.LeftMM + margins.RightMM;
  
            double paperSizeWidth = PaperSource.PaperSource.WidthMM - offset;
            //Sometimes a very tiny negative value can be found here (-4*10^16), which would break the programm.
            if(paperSizeWidth < 0)
            {
                paperSizeWidth = 0;
            }
            // With a zero paper width nothing is written, even after the clamp above.
            if (PaperSource.PaperSource.WidthMM == 0)
            {
                return;
            }

            //calculateFittedSize:
            bool portrait = (m_pageSettings.PrintSize.SizeMM.Width > m_pageSettings.PrintSize.SizeMM.Height);
            if (m_pageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_V)
            {
                // The wider-than-tall test uses the current print size. V turns such a page to 90
                // and H keeps it at 0, and the opposite holds for a taller page. Rotation is
                // written straight to the model without a notification.
                m_pageSettings.Rotation = portrait ? 90 : 0;
            }
            else if (m_pageSettings.PrintSize.Type == PrintSize.EType.FIT_TO_ROLL_H)
            {
                m_pageSettings.Rotation = portrait ? 0 : 90;
            }
            
            // 180 is treated like 0, and every other angle like 90.
            if (Rotation == 0 || Rotation == 180)
            {
                    fitToRollSize.Width = paperSizeWidth;
                    fitToRollSize.Height = baseSize.Height * (paperSizeWidth / baseSize.Width);
                
            }
            else
            {
                fitToRollSize.Height = paperSizeWidth;
                fitToRollSize.Width = baseSize.Width * (paperSizeWidth / baseSize.Height);
            }
            
            // Size is a struct, so the edited local copy must be assigned back to take effect.
            m_pageSettings.FitToRollPrintSize.SizeMM = fitToRollSize;
            m_pageSettings.FitToRollHPrintSize.SizeMM = fitToRollSize;
            m_pageSettings.FitToRollVPrintSize.SizeMM = fitToRollSize;
        }
        #endregion
    }
}
