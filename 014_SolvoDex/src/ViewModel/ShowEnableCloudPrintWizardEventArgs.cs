/*
 * Event data for MainWindowViewModel events carrying a printer's name, model and serial number,
 * plus whether the application was started from the web.
 */
namespace SolvoDex.ViewModel {
    public class ShowEnableCloudPrintWizardEventArgs : MainWindowVMEventArgs {
        public ShowEnableCloudPrintWizardEventArgs(string printerName, string modelName, string serialNumber, MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel) {
            PrinterName = printerName;
            ModelName = modelName;
            SerialNumber = serialNumber;
            // The flag is read once here, so later changes on the view model are not seen, and a
            // null view model throws NullReferenceException.
            IsAppStartedFromWeb = mainWindowViewModel.IsAppStartedFromWeb;
        }
        public string PrinterName { get; private set; }
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsAppStartedFromWeb { get; private set; }
    }
}
