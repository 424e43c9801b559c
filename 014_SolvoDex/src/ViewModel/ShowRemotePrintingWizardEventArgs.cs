/*
 * Event data for MainWindowViewModel events that adds a printer name and a model name. The
 * constructor fixes these names and the view model, while the inherited ApplyCurrentPaper flag
 * stays settable.
 */
namespace SolvoDex.ViewModel {
    public class ShowRemotePrintingWizardEventArgs : MainWindowVMEventArgs {
        public ShowRemotePrintingWizardEventArgs(string printerName, string modelName, MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel) {
            PrinterName = printerName;
            ModelName = modelName;
        }
        public string PrinterName { get; private set; }
        public string ModelName { get; private set; }
    }
}
