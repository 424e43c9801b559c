using System;
using System.Collections.Generic;
using nmspc_pompeius;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// PompeiusWrapper
    /// </summary>
    public class PompeiusWrapper: IPompeius, IDisposable
    {
        private unsafe IPompeiusLib* m_pPompeiusLib = null;
        /// <summary>
        /// Stores the pointer as given; nothing here checks it for null or releases it, so its
        /// lifetime stays with the caller.
        /// </summary>
        public unsafe PompeiusWrapper(IPompeiusLib* p) { m_pPompeiusLib = p; }

        /// <summary>
        /// True when a standard roll lies within 0.2 inch of the width; medium then takes the
        /// standard roll's width.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool IsRollStandard(float lmWidthIn, MediumProperties medium)
        {
            double standardWidth = m_pPompeiusLib->standardRollWidth(lmWidthIn);
            if (standardWidth == 0)
                return false;
            if (medium != null)
                medium.WidthInch = standardWidth;
            return true;
        }

        public virtual unsafe string GetPrinterURL(string printerID)
        {
            return m_pPompeiusLib->getPrinterURL(printerID);
        }

        public virtual unsafe string GetPrinterFWVersion(string refPrinterName)
        {
            return m_pPompeiusLib->getPrinterFWVersion(refPrinterName);
        }

        public virtual unsafe string GetPrinterSerialNumber(string refPrinterName)
        {
            return m_pPompeiusLib->getPrinterSerialNumber(refPrinterName);
        }

        /// <summary>
        /// Appends the printer's loaded rolls to mediums and returns how many it holds then, or
        /// -1 for a printer the library does not know.
        /// </summary>
        public virtual unsafe int QueryMedium(string printerName, List<MediumProperties> mediums)
        {
            return prv_queryMedium(printerName, false, mediums);
        }

        /// <summary>
        /// As QueryMedium, for the printer's loaded sheets.
        /// </summary>
        public virtual unsafe int QueryMediumSheets(string printerName, List<MediumProperties> mediums)
        {
            return prv_queryMedium(printerName, true, mediums);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool QueryAliveStatus(string printerID)
        {
            return m_pPompeiusLib->queryAliveStatus(printerID);
        }

        /// <summary>
        /// 0 with the stacker's OutputBinStateW in state; -1, and state left as it was, for a
        /// printer without stacker.
        /// </summary>
        public virtual unsafe int GetStackerState(string printerName, ref Enum state)
        {
            int nativeState;
            int result = m_pPompeiusLib->getStackerState(printerName, out nativeState);
            if (result == 0)
                state = (OutputBinStateW)nativeState;
            return result;
        }

        /// <summary>
        /// The list of network printers the library watches.
        /// </summary>
        public unsafe IPrinterList* GetPrinterList()
        {
            return m_pPompeiusLib->getPrinterList();
        }

        private unsafe int prv_queryMedium(string printerName, bool sheets, List<MediumProperties> mediums)
        {
            List<MediumInfo> nativeMediums = new List<MediumInfo>();
            int result = m_pPompeiusLib->queryMedium(printerName, sheets, nativeMediums);
            foreach (MediumInfo m in nativeMediums)
            {
                MediumProperties medium = new MediumProperties();
                medium.MediaSourceNumber = m.number;
                medium.PaperType = m.paperType;
                medium.WidthInch = m.widthInch;
                medium.IsLoaded = m.isLoaded;
                medium.IsReady = m.isReady;
                mediums.Add(medium);
            }
            return result < 0 ? result : mediums.Count;
        }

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

            return;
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
