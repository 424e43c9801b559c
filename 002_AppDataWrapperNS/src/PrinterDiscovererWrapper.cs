using System;
using AppDataDLLWrapper;
using TALREVIA;
using PompeiusWrapperNS;
using Microsoft.VisualC;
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
        /// Native progress callback that forwards to subscribers and returns true whatever they do.
        /// </summary>
        private bool onProgress(uint curProgress, uint curRange)
        {
            raise_onProgressEventHandler(curProgress, curRange);

            return true;
        }
        private PrinterMgr m_printerMgr = null;
        private unsafe IPrinterList* m_pPompeiousPrinters = null;
        private unsafe TALREVIA.IPrinterDiscoverer* m_pPrinterDiscovererSingleton = null;
        private unsafe MyDiscovererCallbacks* m_pMyDiscovererCallbacks = null;
 
        /// <summary>
        /// final delegates to init, so explicit and non-explicit disposal run the same cleanup.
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
            // m_printerMgr must be set before Commit; a null manager throws at the AddNewPrinter
            // call.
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
                // The user list is touched only after the repository accepted the printer, and the
                // return value reflects the repository step alone.
                AddPrinterToUserList(printer);
            }

            return (bResult);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
