/*
 * Wraps the low-level PrinterMgr behind IPrinterManager and forwards every call unchanged.
 * Listing, registration and saving calls go to the manager itself. Firmware version, serial
 * number, URL, roll, alive, medium and stacker queries go through the object returned by its
 * GetPompeius(). The manager's new-printer event is re-raised from this class, so subscribers
 * never handle the low-level object's event directly.
 */
using System;
using System.Collections.Generic;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    public class PrinterManager : IPrinterManager
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarding method and
        /// PrinterMgr() share one instance and one event subscription.
        /// </summary>
        private readonly IPrinterMgr m_lowLevelPrinterMgr;

        public PrinterManager()
        {
            m_lowLevelPrinterMgr = new PrinterMgr();
            m_lowLevelPrinterMgr.onNewPrinterAddedEventHandler += new OnNewPrinterAddedEventHandler(m_lowLevelPrinterMgr_onNewPrinterAddedEventHandler);
        }

        /// <summary>
        /// Relays the low-level notification to this class's own event; when nothing is subscribed,
        /// the notification is dropped.
        /// </summary>
        void m_lowLevelPrinterMgr_onNewPrinterAddedEventHandler(string printerName)
        {
            if (onNewPrinterAddedEventHandler != null)
            {
                onNewPrinterAddedEventHandler(printerName);
            }
        }

        public event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler;

        public bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, bool erasable)
        {
            return m_lowLevelPrinterMgr.AddNewPrinter(printerName, printerDriverName, printerID, connection_type, sn, address, erasable);
        }

        public void ErasePrinter(string printerName)
        {
            m_lowLevelPrinterMgr.ErasePrinter(printerName);
        }

        public int GetNumAvailablePrinters()
        {
            return m_lowLevelPrinterMgr.GetNumAvailablePrinters();
        }

        public string GetPrinterDriverNameFromPos(int pos)
        {
            return m_lowLevelPrinterMgr.GetPrinterDriverNameFromPos(pos);
        }

        public string GetPrinterFromPos(int pos)
        {
            return m_lowLevelPrinterMgr.GetPrinterFromPos(pos);
        }

        public bool Init()
        {
            return m_lowLevelPrinterMgr.Init();
        }

        public bool RefreshPrinterList()
        {
            return m_lowLevelPrinterMgr.RefreshPrinterList();
        }

        public void SaveListOfUserPrinters()
        {
            m_lowLevelPrinterMgr.SaveListOfUserPrinters();
        }

        /// <summary>
        /// Returns the wrapped instance itself, so callers can use it directly rather than through
        /// this wrapper.
        /// </summary>
        public IPrinterMgr PrinterMgr()
        {
            return m_lowLevelPrinterMgr;
        }

        public string GetPrinterFWVersion(string refPrinterName)
        {
            return m_lowLevelPrinterMgr.GetPompeius().GetPrinterFWVersion(refPrinterName);
        }

        public string GetPrinterSerialNumber(string refPrinterName)
        {
            return m_lowLevelPrinterMgr.GetPompeius().GetPrinterSerialNumber(refPrinterName);
        }

        public string GetPrinterURL(string printerID)
        {
            return m_lowLevelPrinterMgr.GetPompeius().GetPrinterURL(printerID);
        }

        public bool IsRollStandard(float lmWidthIn, AppDataWrapperNS.MediumProperties medium)
        {
            return m_lowLevelPrinterMgr.GetPompeius().IsRollStandard(lmWidthIn, medium);
        }

        public bool QueryAliveStatus(string printerID)
        {
            return m_lowLevelPrinterMgr.GetPompeius().QueryAliveStatus(printerID);
        }

        public int QueryMedium(string printerName, List<MediumProperties> mediums)
        {
            return m_lowLevelPrinterMgr.GetPompeius().QueryMedium(printerName, mediums);
        }

        public int QueryMediumSheets(string printerName, List<MediumProperties> mediums)
        {
            return m_lowLevelPrinterMgr.GetPompeius().QueryMediumSheets(printerName, mediums);
        }

        /// <summary>
        /// The low-level call takes a ref Enum, so the state is boxed into an Enum variable preset
        /// to OutputBinEmpty and cast back afterwards. If the call leaves that variable unchanged,
        /// the caller receives OutputBinEmpty along with the returned code.
        /// </summary>
        public int GetStackerState(string printerName, out OutputBinStateW state)
        {
            Enum enumState = OutputBinStateW.OutputBinEmpty;
            int result = m_lowLevelPrinterMgr.GetPompeius().GetStackerState(printerName, ref enumState);
            state = (OutputBinStateW)enumState;
            return result;
        }
    }
}
