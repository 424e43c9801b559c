namespace SolvoDex.Model
{
    /// <summary>
    /// A printer of the user's cloud account, printed to through the uploader.
    /// </summary>
    public class RemotePrinter
    {
        public RemotePrinter(RemotePrinterDesc printer)
        {
            PrinterID = printer.ID;
            FriendlyName = printer.FriendlyName;
            ModelName = printer.ModelName;
            SerialNumber = printer.SerialNumber;
        }

        public string PrinterID { get; private set; }
        public string FriendlyName { get; private set; }
        public string ModelName { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsSmallFormatPrinter { get; set; }
    }
}
