using AppDataWrapperNS;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// A printer the discovery found, with the friendly name the user gives it before it is added
    /// (the printer is then the one found under that name).
    /// </summary>
    public class DiscoveredPrinterViewModel : ViewModelBase
    {
        public DiscoveredPrinterViewModel(DriverlessPrinter printer)
        {
            Printer = printer;
        }

        public DriverlessPrinter Printer { get; private set; }

        public string FriendlyName
        {
            get { return Printer.FriendlyName; }
            set
            {
                Printer = new DriverlessPrinter(value, Printer.Address, Printer.HostName, Printer.SerialNumber, Printer.FWVersion,
                                                Printer.IsUPDPCL6Printer, Printer.PrinterID, Printer.ConnectionType, Printer.Index);
                OnPropertyChanged("FriendlyName");
            }
        }

        public string IPAddress
        {
            get { return Printer.Address; }
        }
    }
}
