using System.Linq;
using AppDataWrapperNS;
using SolvoDex.Model;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// A printer that takes paper options with each job: the paper list is the printer's, and the
    /// options are the current paper's source, type and size, as the small format printer's are.
    /// </summary>
    public class PrinterPaperOptionsViewModel : PrinterViewModel
    {
        public PrinterPaperOptionsViewModel(IPrinter printer, MainWindowViewModel mainWindowVM)
            : base(printer, mainWindowVM)
        {
        }

        public bool IsPortrait { get; set; }

        public override PaperOptions PaperOptions
        {
            get
            {
                if (CurrentPaper == null)
                {
                    return null;
                }
                PaperType paperType = m_printer.PaperRepository == null ? null
                    : m_printer.PaperRepository.PaperTypes.FirstOrDefault(type => type.Name == CurrentPaper.PaperType);
                return new PaperOptions()
                {
                    Source = CurrentPaper.IsSheet ? "Sheet" : "Roll",
                    Portrait = this.IsPortrait,
                    PaperType = CurrentPaper.PaperType ?? "",
                    PaperTypeRasterLib = paperType == null ? "" : paperType.RasterLibraryName,
                    Size = CurrentPaper.SizeName
                };
            }
        }
    }
}
