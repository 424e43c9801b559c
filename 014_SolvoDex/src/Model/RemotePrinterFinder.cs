/*
 * Discovers remote printers by running a printer-list API request through a proxy. It returns the
 * results as RemotePrinterDesc items, each holding an id, friendly name, model and serial number.
 */
using System.Collections.Generic;

using SolvoDex.Utils;

namespace SolvoDex.Model
{
    /// <summary>
    /// Describes a remote printer.
    /// </summary>
    public class RemotePrinterDesc
    {
        public string ID { get; set; }

        public string FriendlyName { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public RemotePrinterDesc(string id, string friendlyName, string modelName, string serialNumber)
        {
            this.ID = id;
            this.FriendlyName = friendlyName;
            this.ModelName = modelName;
            this.SerialNumber = serialNumber;
        }
    }

    /// <summary>
    /// This class provides a mechanism for printer discovery.
    /// </summary>
    public class RemotePrinterFinder
    {
        #region Fields (1)
        
        private IProxy proxy;
        
        #endregion Fields

        #region Constructors (1)

        public RemotePrinterFinder(IProxy proxy)
        {
            this.proxy = proxy;
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        public List<RemotePrinterDesc> GetPrinterList()
        {
            // Run is called before Printers is read, so the list reflects this call's request;
            // each call makes a new request.
            GetPrinterListAPIRequest request = new GetPrinterListAPIRequest(proxy);
            request.Run();

            // A new list is built on every call, so callers can change it without touching the
            // request's own collection.
            var remotePrinterList = new List<RemotePrinterDesc>();
            foreach (var printerItem in request.Printers)
                remotePrinterList.Add(printerItem);

            return remotePrinterList;
        }
        #endregion Methods
    }
}
