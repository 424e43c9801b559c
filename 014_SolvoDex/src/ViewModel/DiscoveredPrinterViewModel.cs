using AppDataWrapperNS;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// A printer the discovery found, with the friendly name the user gives it before it is added.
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
                Printer.FriendlyName = value;
                OnPropertyChanged("FriendlyName");
            }
        }

        public string IPAddress
        {
            get { return Printer.Address; }
        }
    }
}
