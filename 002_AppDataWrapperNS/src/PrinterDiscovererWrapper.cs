/*
 * Drives the engine's printer discoverer singleton and reports its progress as a managed event.
 * The constructor creates native callbacks bound to onProgress. Every search passes those
 * callbacks, so onProgress raises onProgressEventHandler with the current progress and range.
 * GetList copies the devices the engine found. Commit first registers a printer with the printer
 * manager and, only if that succeeds, adds it to the status library's printer list. Dispose
 * releases only the callbacks; this class never releases the singleton or the printer list.
 */
using System;
using System.Collections.Generic;
using TALREVIA;
using nmspc_pompeius;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    public partial class PrinterDiscovererWrapper: IPrinterDiscoverer, IDisposable
    {
        public virtual event OnDiscoveryProgressEventHandler onProgressEventHandler;
        protected virtual void raise_onProgressEventHandler(uint value0, uint value1)
        {
            OnDiscoveryProgressEventHandler handler = onProgressEventHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        /// <summary>
        /// Forwards each progress report to the event subscribers and returns true in every case,
        /// whether or not anyone is subscribed.
        /// </summary>
        private bool onProgress(uint curProgress, uint curRange)
        {
            raise_onProgressEventHandler(curProgress, curRange);

            return true;
        }
        /// <summary>
        /// The manager that Commit registers printers with. It also supplies the Pompeius printer
        /// list in the constructor.
        /// </summary>
        private IPrinterMgr m_printerMgr = null;
        private unsafe IPrinterList* m_pPompeiousPrinters = null;
        private unsafe TALREVIA.IPrinterDiscoverer* m_pPrinterDiscovererSingleton = null;
        /// <summary>
        /// The callbacks are owned by this object, created in the constructor and deleted by init.
        /// </summary>
        private unsafe MyDiscovererCallbacks* m_pMyDiscovererCallbacks = null;
 
        /// <summary>
        /// Takes the engine's discoverer and the status library's printer list; a committed
        /// printer goes into printerMgr.
        /// </summary>
        public unsafe PrinterDiscovererWrapper(IPrinterMgr printerMgr)
        {
            m_printerMgr = printerMgr;
            m_pPrinterDiscovererSingleton = TALREVIA.IPrinterDiscoverer.GetInstance();
            // Bound to this instance's onProgress, so progress from every search made through this
            // wrapper reaches its event.
            m_pMyDiscovererCallbacks = MyDiscovererCallbacks.Create(new DiscovererProgressCallback(onProgress));
            // The printer list is fetched once here. AddPrinterToUserList writes into it later.
            m_pPompeiousPrinters = printerMgr.GetPompeius().GetPrinterList();
        }

        /// <summary>
        /// Releases the callbacks; a second call finds them released and does nothing.
        /// </summary>
        unsafe void init()
        {
            if (m_pMyDiscovererCallbacks != null)
                MyDiscovererCallbacks.Delete(m_pMyDiscovererCallbacks);
            m_pMyDiscovererCallbacks = null;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool IsAvailable()
        {
            return m_pPrinterDiscovererSingleton->isAvailable();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool GeneralSearch()
        {
            // Returns the engine's result unchanged. The discovered devices are read afterwards
            // through GetList.
            return m_pPrinterDiscovererSingleton->generalSearch(m_pMyDiscovererCallbacks);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool SearchByIP(string pIPAddress)
        {
            return m_pPrinterDiscovererSingleton->searchByIP(pIPAddress, m_pMyDiscovererCallbacks);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool SearchByHostName(string pHostName)
        {
            return m_pPrinterDiscovererSingleton->searchByHostName(pHostName, m_pMyDiscovererCallbacks);
        }

        /// <summary>
        /// The printers the last search found.
        /// </summary>
        public virtual unsafe List<DriverlessPrinter> GetList()
        {
            List<DriverlessPrinter> list = new List<DriverlessPrinter>();
            // Each device becomes a managed DriverlessPrinter, and a new list is built on every
            // call.
            foreach (DiscoveredDevice d in m_pPrinterDiscovererSingleton->getList())
                list.Add(new DriverlessPrinter(d.name, d.address, d.hostName, d.serialNumber, d.fwVersion, d.isUPDPCL6, d.printerID, d.connectionType, d.index));
            return list;
        }

        /// <summary>
        /// Has the status library watch the printer, so its status can be asked by its ID.
        /// </summary>
        private unsafe void AddPrinterToUserList(DriverlessPrinter printer)
        {
            m_pPompeiousPrinters->add(printer.PrinterID, printer.Address);
        }

        /// <summary>
        /// final simply calls init, so both Dispose paths free the callbacks in the same way.
        /// </summary>
        void final() { init();  } 
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool p)
        {
            if (p)
            {
                init();
                return;
            }

            final();

        }

        
        /// <summary>
        /// Commit
        /// </summary>
        public virtual bool Commit(DriverlessPrinter printer)
        {
            // Stays false unless the printer manager accepts the printer.
            bool bResult = false;

            //
            // First adds the printer into the printer repository.
            // If this step fails, let it fail gracefully.
            //
            bResult = m_printerMgr.AddNewPrinter(printer.FriendlyName, printer.Model, printer.PrinterID, printer.ConnectionType, printer.SerialNumber, printer.Address, true);

            //
            // Now adds the printer into the user's list.
            //
            if (true == bResult)
            {
                // Runs only after the manager accepted the printer, so a failed add leaves the
                // status library's list unchanged.
                AddPrinterToUserList(printer);
            }

            // Reports the manager's result. The step that adds the printer to the user's list
            // returns nothing.
            return (bResult);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) has already deleted the callbacks, so a finalizer would have nothing
            // left to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
