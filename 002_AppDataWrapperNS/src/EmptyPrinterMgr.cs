/*
 * A do-nothing printer manager: it reports an empty printer list, accepts initialisation and
 * refresh, refuses every addition and holds no resources. Event subscribers are kept in one
 * multicast delegate field. That field is changed only through the synchronized add and remove
 * accessors and read only by the protected raise method, which this class never calls itself.
 * Dispose has nothing to release but still suppresses finalization.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AppDataWrapperNS
{
    public class EmptyPrinterMgr : IPrinterMgr, System.IDisposable
    {
        private OnNewPrinterAddedEventHandler m_onNewPrinterAddedEventHandler;

        public virtual event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Combining with a null field yields value itself, so the first subscriber needs
                // no special case; Synchronized locks on the instance so concurrent subscribes
                // cannot lose one another.
                this.m_onNewPrinterAddedEventHandler = (OnNewPrinterAddedEventHandler)System.Delegate.Combine(this.m_onNewPrinterAddedEventHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_onNewPrinterAddedEventHandler = (OnNewPrinterAddedEventHandler)System.Delegate.Remove(this.m_onNewPrinterAddedEventHandler, value);
            }
        }

        public EmptyPrinterMgr()
        {
        }

        private void DestroyInstance()
        {
        }

        private void FinalizeInstance()
        {
        }

        /// <summary>
        /// There is no engine to start, so initialisation always succeeds.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Init()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RefreshPrinterList()
        {
            return true;
        }

        public virtual int GetNumAvailablePrinters()
        {
            // With zero printers every position is out of range, so the position getters below
            // return empty strings instead of throwing.
            return 0;
        }

        public virtual string GetPrinterFromPos(int pos)
        {
            return "";
        }

        public virtual string GetPrinterDriverNameFromPos(int pos)
        {
            return "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, [MarshalAs(UnmanagedType.U1)] bool erasable)
        {
            // False tells the caller nothing was added; the new-printer event is not raised.
            return false;
        }

        public virtual void ErasePrinter(string printerName)
        {
        }

        public virtual void SaveListOfUserPrinters()
        {
        }

        public virtual AppDataWrapperNS.PompeiusWrapper GetPompeius()
        {
            // Callers must handle null, since this manager has no such object to offer.
            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_onNewPrinterAddedEventHandler(string value0)
        {
            // Reading the field once into a local means an unsubscribe between the check and the
            // call cannot leave a null delegate to invoke.
            OnNewPrinterAddedEventHandler handler = this.m_onNewPrinterAddedEventHandler;
            if (handler != null)
            {
                handler(value0);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the garbage collector not to finalize this object after explicit disposal.
            System.GC.SuppressFinalize(this);
        }
    }
}
