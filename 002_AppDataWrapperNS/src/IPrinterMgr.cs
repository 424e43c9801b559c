/*
 * Exposes a native printer manager to .NET code and, through an IDispatch interface, to COM
 * clients. PrinterMgr starts with a null native pointer, so Init must run before any listing,
 * adding, erasing or saving call; each of those calls forwards straight to that pointer.
 * AddNewPrinter raises onNewPrinterAddedEventHandler only when the native add reports success.
 * GetPompeius builds its wrapper once from the native manager and keeps it until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// StdCall and ComVisible let this callback type be used from native and COM code.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [ComVisible(true)]
    public delegate void OnNewPrinterAddedEventHandler(string printerName);

     /// <summary>
     /// COM clients reach these members by late binding through IDispatch, and the fixed GUID
     /// identifies the interface to them.
     /// </summary>
     [ComVisible(true)]
     [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
     [GuidAttribute("989699b3-ef5a-4aec-b0ab-ce9caf5878e3")]
     public interface IPrinterMgr
     {

         [return: MarshalAs(UnmanagedType.U1)]
         bool Init();

         [return: MarshalAs(UnmanagedType.U1)]
         bool RefreshPrinterList();

         int GetNumAvailablePrinters();
         string GetPrinterFromPos(int pos);
         string GetPrinterDriverNameFromPos(int pos);


         event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler;

         [return: MarshalAs(UnmanagedType.U1)]
         bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, [MarshalAs(UnmanagedType.U1)] bool erasable);
         void ErasePrinter(string printerName);
         void SaveListOfUserPrinters();

         PompeiusWrapper GetPompeius();
     }

    public class PrinterMgr : IDisposable, IPrinterMgr
    {
        /// <summary>
        /// Backing delegate for the event, combined and split by the custom accessors below.
        /// </summary>
        OnNewPrinterAddedEventHandler m_onNewPrinterAdded;

        unsafe HPIP.IPrinterMgr* m_pIPrinterMgr;
        PompeiusWrapper m_pPompeius;

        /// <summary>
        /// The pointer stays null until Init, so any forwarding member called before Init
        /// dereferences null.
        /// </summary>
        public unsafe PrinterMgr()
        {
            m_pIPrinterMgr = null;
            m_pPompeius = null;
        }

        #region Dispose
        /// <summary>
        /// Only the Pompeius wrapper is released here, on either path, and it is nulled so a repeat
        /// Dispose skips it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            if (p)
            {
                if (m_pPompeius != null)
                    m_pPompeius.Dispose();
                m_pPompeius = null;
            }
            else
            {
                if (m_pPompeius != null)
                    m_pPompeius.Dispose();
                m_pPompeius = null;
            }
        }

        public void Dispose()
        {
            // Call our helper method.
            // Specifying true as an argument indicates that
            // it is being called from user code and the
            // managed and unmanaged resources can be disposed.

            Dispose(true);
            // With the Dispose method, there is no reason for
            // the garbage collector to call Finalize.

            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        #region IPrinterMgr Members

        /// <summary>
        /// The result of initWithLog is not checked, so this returns true whatever the engine
        /// reports.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Init()
        {
            HPIPEngineLibW_CSharp_Wrapper.HPIPEngineLibW_initWithLog();
            m_pIPrinterMgr = HPIPEngineLibW_CSharp_Wrapper.PrinterMgr_init();
            return true;
        }

        public virtual event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // each other's changes to the delegate chain.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_onNewPrinterAdded = (OnNewPrinterAddedEventHandler)Delegate.Combine(m_onNewPrinterAdded, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_onNewPrinterAdded = (OnNewPrinterAddedEventHandler)Delegate.Remove(m_onNewPrinterAdded, value);
            }
        }

        protected virtual void raise_onNewPrinterAddedEventHandler(string filename)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            OnNewPrinterAddedEventHandler handler = m_onNewPrinterAdded;
            if (handler == null)
                return;
            handler(filename);
        }

        /// <summary>
        /// Raw native pointer, null before Init.
        /// </summary>
        public unsafe HPIP.IPrinterMgr* GetPrinterMgr()
        {
            return m_pIPrinterMgr;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool RefreshPrinterList()
        {
            return m_pIPrinterMgr->refreshPrinterList();
        }

        public virtual unsafe int GetNumAvailablePrinters()
        {
            return m_pIPrinterMgr->getNumPrinters();
        }

        public virtual unsafe string GetPrinterFromPos(int pos)
        {
            return m_pIPrinterMgr->getPrinterName(pos);
        }

        public virtual unsafe string GetPrinterDriverNameFromPos(int pos)
        {
            return m_pIPrinterMgr->getDriverName(pos);
        }

        /// <summary>
        /// Subscribers hear of the printer only when the engine took it; a name already in the
        /// list is refused.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, [MarshalAs(UnmanagedType.U1)] bool erasable)
        {
            // Subscribers get printerName only when addPrinter returns true; the result is
            // returned either way.
            bool bResult = m_pIPrinterMgr->addPrinter(printerName, printerDriverName, printerID, connection_type, sn, address, erasable);
            if (bResult)
                raise_onNewPrinterAddedEventHandler(printerName);
            return bResult;
        }

        public virtual unsafe void ErasePrinter(string printerName)
        {
            m_pIPrinterMgr->erasePrinter(printerName);
        }

        public virtual unsafe void SaveListOfUserPrinters()
        {
            m_pIPrinterMgr->saveUserPrinters();
        }

        /// <summary>
        /// Made on first use and kept, so callers can use the result without a null check.
        /// </summary>
        public virtual unsafe PompeiusWrapper GetPompeius()
        {
            // Built on the first call from the native manager's getPompeius, then cached.
            if (m_pPompeius == null)
                m_pPompeius = new PompeiusWrapper(m_pIPrinterMgr->getPompeius());
            return m_pPompeius;
        }
        #endregion
    }
}
