using System;
using AppDataDLLWrapper;
using PompeiusWrapperNS;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// PrinterImpl
    /// </summary>
    public class PrinterImpl: Printer, IDisposable
    {
        private string m_printerName = null;
        private PrinterMgr m_printerMgr = null;
        private string m_printerDriverName = null;
        private string m_printerModelName = null;
        private string m_printerID = null;
        private string m_connectionType = null;
        private string m_serialNumber = null;
        private string m_fwVersion = null;
        /// <summary>
        /// Bidi is assumed supported until set otherwise, while fourth quality and erasable default
        /// to false; the string getters return null until their fields are set.
        /// </summary>
        private bool m_isBidiSupported = true;
        private bool m_is4thQualitySupported = false;
        private bool m_isErasable = false;
        

        void init() { }
        void final() { }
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
        /// GetPrinterName
        /// </summary>
        public virtual string GetPrinterName()
        {
            return m_printerName;
        }

        /// <summary>
        /// GetPrinterDriverName
        /// </summary>
        public virtual string GetPrinterDriverName()
        {
            return m_printerDriverName;
        }

        /// <summary>
        /// GetModelName
        /// </summary>
        public virtual string GetModelName()
        {
            return m_printerModelName;
        }

        /// <summary>
        /// GetPrinterID
        /// </summary>
        public virtual string GetPrinterID()
        {
            return m_printerID;
        }

        /// <summary>
        /// GetPrinterSerialNumber
        /// </summary>
        public virtual string GetPrinterSerialNumber()
        {
            return m_serialNumber;
        }

        /// <summary>
        /// GetPrinterFWVersion
        /// </summary>
        public virtual string GetPrinterFWVersion()
        {
            return m_fwVersion;
        }

        /// <summary>
        /// GetPrinterConnectionType
        /// </summary>
        public virtual string GetPrinterConnectionType()
        {
            return m_connectionType;
        }

        /// <summary>
        /// IsBidiSupported
        /// </summary>
        public virtual bool IsBidiSupported()
        {
            return m_isBidiSupported;
        }

        /// <summary>
        /// IsPrinterAlive
        /// </summary>
        public virtual bool IsPrinterAlive()
        {
            // Reads the field once so the null check and the call use the same reference.
            PrinterMgr printerMgr = m_printerMgr;
            if (null == printerMgr)
            {
                // Without a manager the printer is reported not alive instead of throwing.
                return false;
            }

            // Liveness is looked up by m_printerID, so the ID must match what the manager's
            // Pompeius instance knows; a null ID is passed through unchanged.
            return(printerMgr.GetPompeius().QueryAliveStatus(m_printerID));
        }

        /// <summary>
        /// IsFourthQualitySupported
        /// </summary>
        public virtual bool IsFourthQualitySupported()
        {
            return (m_is4thQualitySupported);
        }

        /// <summary>
        /// IsErasable
        /// </summary>
        public virtual bool IsErasable()
        {
            return (m_isErasable);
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
