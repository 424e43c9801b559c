/*
 * Wraps a model job settings object for data binding, passing most properties straight through to
 * it and converting model enums and slider values into view-model types on every read. Setters for
 * AccountId, Collate and IsReverseOrderFromUI write to the model only when the value differs, and
 * only IsReverseOrderFromUI and IsClipContents raise change notifications from their setters. When
 * the model is passed to the constructor, its JobSettingsChanged event is relayed as a change of
 * IsTrueBlackRender. IsNotSupportedColor combines a fresh slider copy with the current printer of
 * the main window view model, so that view model and its CurrentPrinter must be set before the
 * property is read.
 */
using System;
using SolvoDex.Model;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    #region Class Specific digital color sliders

    /// <summary>
    /// Plain holder of slider values, all zero unless copied from the model. A new instance is
    /// built on every read of the SpecificColorSliders property, so changing its fields does not
    /// reach the model.
    /// </summary>
    public class SpecificColorSliders
    {
        public Int32 BlueBrightness = 0;
        public Int32 GrayHighlightLevel = 0;
        public Int32 GrayHighlightX = 0;
        public Int32 GrayHighlightY = 0;
        public Int32 GrayMidToneLevel = 0;
        public Int32 GrayMidToneX = 0;
        public Int32 GrayMidToneY = 0;
        public Int32 GrayShadowLevel = 0;
        public Int32 GrayShadowX = 0;
        public Int32 GrayShadowY = 0;
        public Int32 GreenBrightness = 0;
        public Int32 Lightness = 0;
        public Int32 RedBrightness = 0;
    }

    #endregion

    public class JobSettingsViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Backing model for every property. The one-argument constructor creates its own instance
        /// and does not subscribe to its change event.
        /// </summary>
        private SolvoDex.Model.JobSettings m_jobSettings;
        #endregion

        /// <summary>
        /// Read by CalculateSupportedColor to reach the current printer, so it must not be null
        /// when IsNotSupportedColor is read.
        /// </summary>
        public MainWindowViewModel m_mainWindowVM = null;


        #region ViewModelProperties

        public string AccountId
        {
            get { return m_jobSettings.AccountId; }
            set
            {
                // The comparison skips redundant writes, and no change notification is raised
                // either way.
                if (m_jobSettings.AccountId != value)
                {
                    m_jobSettings.AccountId = value;
                }
            }
        }

        public bool Collate
        {
            get { return m_jobSettings.Collate; }
            set
            {
                if (m_jobSettings.Collate != value)
                { m_jobSettings.Collate = value; }
            }
        }

        
        /// <summary>
        /// Nullable, so the inequality check treats null and false as different values and raises a
        /// notification when switching between them.
        /// </summary>
        public bool? IsReverseOrderFromUI
        {
            get { return m_jobSettings.IsReverseOrderFromUI; }
            set
            {
                if (m_jobSettings.IsReverseOrderFromUI != value)
                {
                    m_jobSettings.IsReverseOrderFromUI = value;
                    OnPropertyChanged("IsReverseOrderFromUI");
                }
            }
        }

        public bool IsCutterEnabled
        {
            get { return m_jobSettings.CutterEnabled; }
        }

        public bool PrinterEmulation
        {
            get { return m_jobSettings.PrinterEmulation; }
        }

        /// <summary>
        /// This is the only read-only property that gets a notification, relayed from the model
        /// event. The other read-only properties here do not refresh bindings when the model
        /// changes.
        /// </summary>
        public bool IsTrueBlackRender
        {
            get { return m_jobSettings.IsTrueBlackRender; }
        }

        public MediaSourceType MediaSource
        {
            // Converted on each read, so unmapped model values show as MediaSourceType.Default.
            get { return MediaSourceVMConverter(m_jobSettings.MediaSource); }
        }

        public OutputBinType OutputBinFromDriver
        {
            get { return OutputBinVMConverterFromModel(m_jobSettings.OutputBinFromDriver); }
        }

        public bool IsPcl3
        {
            get { return m_jobSettings.IsPcl3; }
        }

        public bool IsHpgl2
        {
            get { return m_jobSettings.IsHpgl2; }
        }

        public bool IsOversize
        {
            get { return m_jobSettings.IsOversize; }
        }

        public bool IsClipContents
        {
            get { return m_jobSettings.IsClipContents; }
            // Unlike the other setters, this one writes and notifies even when the value is
            // unchanged.
            set
            {
                m_jobSettings.IsClipContents = value;
                OnPropertyChanged("IsClipContents");
            }
        }

        public OutputBinType OutputBinFromUI
        {
            get { return OutputBinVMConverterFromModel(m_jobSettings.OutputBinFromUI); }
            // In a round trip, any view value other than Basket or Stacker is stored as model
            // Unknown, which reads back as Stacker.
            set { m_jobSettings.OutputBinFromUI = OutputBinVMConverterFromViewModel(value); }
        }

        public SpecificColorSliders SpecificColorSliders
        {
            get
            {
                // Returns a new copy on each read. When the model holds null, every field of the
                // copy is zero.
                return SpecificColorSlidersVMConverter(m_jobSettings.SpecificColorSliders);
            }
        }

        public bool IsNotSupportedColor
        {
            // Example: on a printer with color adjustments, all-zero sliders (as from a null model
            // value) fail the check because GrayHighlightLevel must be 25, so this returns true.
            get { return !CalculateSupportedColor(SpecificColorSliders); }
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Without the event subscription, IsTrueBlackRender never raises a notification for this
        /// instance.
        /// </summary>
        public JobSettingsViewModel(MainWindowViewModel mainWindowVM)
        {
            m_jobSettings = new SolvoDex.Model.JobSettings();
            m_mainWindowVM = mainWindowVM;
        }

        public JobSettingsViewModel(SolvoDex.Model.JobSettings jobSettings, MainWindowViewModel mainWindowVM)
        {
            m_jobSettings = jobSettings;
            // The model keeps a reference to this view model through the handler for as long as
            // the subscription exists.
            m_jobSettings.JobSettingsChanged += m_jobSettings_JobSettingsChanged;
            m_mainWindowVM = mainWindowVM;
        }

        void m_jobSettings_JobSettingsChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsTrueBlackRender");
        }

        #endregion

        #region Helper Methods


        private MediaSourceType MediaSourceVMConverter(SolvoDex.Model.EMediaSourceType mediaSource)
        {
            MediaSourceType retVal;

            switch (mediaSource)
            {
                case SolvoDex.Model.EMediaSourceType.Auto:    retVal = MediaSourceType.Auto; break;
                case SolvoDex.Model.EMediaSourceType.ManualFeed: retVal = MediaSourceType.ManualFeed; break;
                case SolvoDex.Model.EMediaSourceType.None: retVal = MediaSourceType.None; break;
                case SolvoDex.Model.EMediaSourceType.Roll: retVal = MediaSourceType.Roll; break;
                case SolvoDex.Model.EMediaSourceType.Roll1: retVal = MediaSourceType.Roll1; break;
                case SolvoDex.Model.EMediaSourceType.Roll2: retVal = MediaSourceType.Roll2; break;
                case SolvoDex.Model.EMediaSourceType.Roll3: retVal = MediaSourceType.Roll3; break;
                case SolvoDex.Model.EMediaSourceType.Tray1: retVal = MediaSourceType.Tray1; break;
                // Any model value without a matching case, including ones added later, falls back
                // to Default.
                default: retVal = MediaSourceType.Default; break;
            }

            return retVal;
        }
  
        private OutputBinType OutputBinVMConverterFromModel(SolvoDex.Model.OutputBinType outputbinType)
        {
            OutputBinType retVal;
        
            switch (outputbinType)
            {
                case SolvoDex.Model.OutputBinType.Basket: retVal = OutputBinType.Basket; break;
                case SolvoDex.Model.OutputBinType.Stacker: retVal = OutputBinType.Stacker; break;

                // Unknown and any other model value read as Stacker.
                default: retVal = OutputBinType.Stacker; break;            
            }

            return retVal;
        }

        private SolvoDex.Model.OutputBinType OutputBinVMConverterFromViewModel(OutputBinType outputbinType)
        {
            SolvoDex.Model.OutputBinType retVal;

            switch (outputbinType)
            {
                case OutputBinType.Basket: retVal = SolvoDex.Model.OutputBinType.Basket; break;
                case OutputBinType.Stacker: retVal = SolvoDex.Model.OutputBinType.Stacker; break;

                // Only Basket and Stacker have model counterparts. Every other value becomes
                // Unknown.
                default: retVal = SolvoDex.Model.OutputBinType.Unknown; break;
            }

            return retVal;
        }

        private SpecificColorSliders SpecificColorSlidersVMConverter(SolvoDex.Model.SpecificColorSliders specificColor)
        {
            SpecificColorSliders retVal = new SpecificColorSliders();

            if (specificColor != null)
            {
                retVal.BlueBrightness       = specificColor.BlueBrightness;
                retVal.GrayHighlightLevel   = specificColor.GrayHighlightLevel;
                retVal.GrayHighlightX       = specificColor.GrayHighlightX;
                retVal.GrayHighlightY       = specificColor.GrayHighlightY;
                retVal.GrayMidToneLevel     = specificColor.GrayMidToneLevel;
                retVal.GrayMidToneX         = specificColor.GrayMidToneX;
                retVal.GrayMidToneY         = specificColor.GrayMidToneY;
                retVal.GrayShadowLevel      = specificColor.GrayShadowLevel;
                retVal.GrayShadowX          = specificColor.GrayShadowX;
                retVal.GrayShadowY          = specificColor.GrayShadowY;
                retVal.GreenBrightness      = specificColor.GreenBrightness;
                retVal.Lightness            = specificColor.Lightness;
                retVal.RedBrightness        = specificColor.RedBrightness;
            }

            return retVal;
        }

        private bool CalculateSupportedColor(SpecificColorSliders color)
        {
            // Printers without color adjustments accept any slider values.
            if (!m_mainWindowVM.CurrentPrinter.IsPrinterWithColorAdjusments)
            {
                return true;
            }

            // Supported only when the gray highlight, midtone and shadow levels are exactly 25, 50
            // and 75 and every other slider is zero. Any single deviation makes the combination
            // unsupported.
            if (color.BlueBrightness == 0 &&
                    color.GrayHighlightLevel == 25 &&
                    color.GrayHighlightX == 0 &&
                    color.GrayHighlightY == 0 &&
                    color.GrayMidToneLevel == 50 &&
                    color.GrayMidToneX == 0 &&
                    color.GrayMidToneY == 0 &&
                    color.GrayShadowLevel == 75 &&
                    color.GrayShadowX == 0 &&
                    color.GrayShadowY == 0 &&
                    color.GreenBrightness == 0 &&
                    color.Lightness == 0 &&
                    color.RedBrightness == 0)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
