/*
 * Wraps an IPrinterManager as a service. Printer list queries, adding, erasing, saving and stacker
 * state calls pass straight to the current manager. The manager's new-printer event is re-raised
 * through the service's own event. Replacing PrinterMgr moves that subscription to the new manager
 * and raises ServiceChanged. Until then, a PrinterManager created with the service is used.
 */
using System;

using AppDataWrapperNS;

namespace SolvoDex.Model.Services
{
    public class PrinterMgrService : IPrinterMgrService
    {
        IPrinterManager m_printerMgr = new PrinterManager();

        /// <summary>
        /// Empty delegates let both events be raised even when nobody has subscribed.
        /// </summary>
        event EventHandler _ServiceChanged = delegate { };
        event OnNewPrinterAddedEventHandler _onNewPrinterAddedEventHandler = delegate { };

        public PrinterMgrService()
        {
            RegisterEventHandlers();
        }

        public IPrinterManager PrinterMgr
        {
            get { return m_printerMgr; }
            set
            {
                // Unsubscribing before the swap stops the old manager from forwarding additions.
                // Then the new manager is subscribed, and listeners are notified with null event
                // args.
                UnregisterEventHandlers();
                m_printerMgr = value;
                RegisterEventHandlers();
                _ServiceChanged(this, null);
            }
        }

        #region Event Handlers

        private void RegisterEventHandlers()
        {
            m_printerMgr.onNewPrinterAddedEventHandler += new OnNewPrinterAddedEventHandler(OnPrinterAdded);
        }

        private void UnregisterEventHandlers()
        {
            // A new delegate for the same instance method compares equal, so this removes the one
            // added in RegisterEventHandlers.
            m_printerMgr.onNewPrinterAddedEventHandler -= new OnNewPrinterAddedEventHandler(OnPrinterAdded);
        }

        #endregion

        #region IPrinterMgrService Members

        public event EventHandler ServiceChanged
        {
            add { _ServiceChanged += value; }
            remove { _ServiceChanged -= value; }
        }

        public event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler
        {
            add { _onNewPrinterAddedEventHandler += value; }
            remove { _onNewPrinterAddedEventHandler -= value; }
        }

        /// <summary>
        /// Members are virtual so a subclass can replace individual calls; the base versions only
        /// delegate to m_printerMgr.
        /// </summary>
        public virtual bool RefreshPrinterList()
        {
            return m_printerMgr.RefreshPrinterList();
        }

        public virtual int GetNumAvailablePrinters()
        {
            return m_printerMgr.GetNumAvailablePrinters();
        }

        public virtual String GetPrinterFromPos(int pos)
        {
            return m_printerMgr.GetPrinterFromPos(pos);
        }

        public virtual String GetPrinterDriverNameFromPos(int pos)
        {
            return m_printerMgr.GetPrinterDriverNameFromPos(pos);
        }

        public virtual bool AddNewPrinter(String printerName, String printerDriverName, String printerID, int connection_type, String sn, String address, bool erasable)
        {
            return m_printerMgr.AddNewPrinter(printerName, printerDriverName, printerID, connection_type, sn, address, erasable);
        }

        public virtual void ErasePrinter(String printerName)
        {
            m_printerMgr.ErasePrinter(printerName);
        }

        public virtual void SaveListOfUserPrinters()
        {
            m_printerMgr.SaveListOfUserPrinters();
        }

        /// <summary>
        /// Public forwarder for the manager's event; calling it directly also raises
        /// onNewPrinterAddedEventHandler for the given name.
        /// </summary>
        public void OnPrinterAdded(String newPrinterName)
        {
            _onNewPrinterAddedEventHandler(newPrinterName);
        }

        /// <summary>
        /// Both the int result and the out state come unchanged from the current manager.
        /// </summary>
        public virtual int GetStackerState(string printerName, out OutputBinStateW state)
        {
            return m_printerMgr.GetStackerState(printerName, out state);
        }        

        #endregion
    }
}
