using System.Windows;

namespace SolvoDex.Model
{
    /// <summary>
    /// The print settings of one page. Besides the size it prints at (PrintSize), a page keeps
    /// each size it can be given: its file's, the base one, a custom one, half size and fitted to
    /// the roll (either way, across or along).
    /// </summary>
    public class PageSettings
    {
        public PageSettings()
        {
            PrintQuality = new PrintQuality(AppDataWrapperNS.EQualityW.NORMAL);
            FilePrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.FILE);
            BasePrintSize = FilePrintSize;
            CustomPrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.CUSTOM);
            HalfSizePrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.HALF);
            FitToRollPrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.FIT_TO_ROLL);
            FitToRollHPrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.FIT_TO_ROLL_H);
            FitToRollVPrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.FIT_TO_ROLL_V);
            PrintSize = BasePrintSize;
        }

        public PrintSize FilePrintSize { get; set; }
        public PrintSize BasePrintSize { get; set; }
        public PrintSize CustomPrintSize { get; set; }
        public PrintSize HalfSizePrintSize { get; set; }
        public PrintSize FitToRollPrintSize { get; set; }
        public PrintSize FitToRollHPrintSize { get; set; }
        public PrintSize FitToRollVPrintSize { get; set; }
        public PaperSource PaperSource { get; set; }
        public int Rotation { get; set; }
        public bool AddWatermark { get; set; }
        public string WatermarkText { get; set; }
        public Rect CropBox { get; set; }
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
