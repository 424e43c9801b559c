/*
 * A Printer that reads its facts from the engine's printer manager using string keys. The
 * constructor caches identity strings and three flags. The other capability queries ask the engine
 * again on every call, going through prv_engine, which gives an engine only when the manager is a
 * PrinterMgr. Without an engine, the cached strings stay null, bidi stays true, fourth quality and
 * erasable stay false, and each query returns false, 0 or an empty result. IsPrinterAlive bypasses
 * the engine and asks the manager's Pompeius object, using the cached printer ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// PrinterImpl
    /// </summary>
    public class PrinterImpl: Printer, IDisposable
    {
        private string m_printerName = null;
        /// <summary>
        /// Kept so that prv_engine and IsPrinterAlive can reach the engine and the status library
        /// after construction.
        /// </summary>
        private IPrinterMgr m_printerMgr = null;
        private string m_printerDriverName = null;
        private string m_printerModelName = null;
        private string m_printerID = null;
        private string m_connectionType = null;
        private string m_serialNumber = null;
        private string m_fwVersion = null;
        /// <summary>
        /// Starts true and stays true when there is no engine, so a printer known only by name is
        /// treated as bidirectional.
        /// </summary>
        private bool m_isBidiSupported = true;
        private bool m_is4thQualitySupported = false;
        private bool m_isErasable = false;
        

        /// <summary>
        /// Takes what the engine knows of the printer. With a manager that has no engine behind
        /// it (EmptyPrinterMgr, or one not yet initialised) only the name is known.
        /// </summary>
        public unsafe PrinterImpl(string printerName, IPrinterMgr printerMgr)
        {
            m_printerName = printerName;
            m_printerMgr = printerMgr;

            // With no engine behind the manager, construction stops here, leaving only the name
            // and the field defaults.
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            if (pPrinterMgr == null)
                return;
            m_printerDriverName = pPrinterMgr->getString(printerName, "driver");
            m_printerModelName = pPrinterMgr->getString(printerName, "model");
            m_printerID = pPrinterMgr->getString(printerName, "id");
            m_connectionType = pPrinterMgr->getString(printerName, "connection");
            m_serialNumber = pPrinterMgr->getString(printerName, "sn");
            m_fwVersion = pPrinterMgr->getString(printerName, "fw");
            // Any string other than exactly "false" counts as supported, including an empty string
            // or "False".
            m_isBidiSupported = pPrinterMgr->getString(printerName, "bidi") != "false";
            m_is4thQualitySupported = pPrinterMgr->getBool(printerName, "fourthQuality");
            m_isErasable = pPrinterMgr->getBool(printerName, "erasable");
        }

        private unsafe HPIP.IPrinterMgr* prv_engine()
        {
            // The as cast gives null for any other IPrinterMgr implementation and for a null
            // manager, and every caller treats null as having no engine.
            PrinterMgr printerMgr = m_printerMgr as PrinterMgr;
            return printerMgr == null ? null : printerMgr.GetPrinterMgr();
        }

        /// <summary>
        /// A printer with a network address.
        /// </summary>
        public virtual unsafe bool IsNetworkPrinter()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            // Any address other than the empty string makes the printer a network printer. Without
            // an engine the answer is false.
            return pPrinterMgr != null && pPrinterMgr->getString(m_printerName, "address") != "";
        }

        /// <summary>
        /// A printer whose port is a file (FILE:).
        /// </summary>
        public virtual unsafe bool IsPrinterConnectedToFile()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            // An exact, case-sensitive match, so a port named "file:" does not count.
            return pPrinterMgr != null && pPrinterMgr->getString(m_printerName, "port") == "FILE:";
        }

        public virtual unsafe bool IsPaperOptionsPrinter()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            return pPrinterMgr != null && pPrinterMgr->getBool(m_printerName, "paperOptions");
        }

        public virtual unsafe bool IsSmallFormatPrinter()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            return pPrinterMgr != null && pPrinterMgr->getBool(m_printerName, "smallFormat");
        }

        /// <summary>
        /// The printer's margins for sheets or for rolls; all zero when the engine has none.
        /// </summary>
        public virtual unsafe WPrinterMargins GetWPrinterMargins(bool sheet)
        {
            // Returned as is when there is no engine, so the units keep their enum's zero value.
            WPrinterMargins margins = new WPrinterMargins();
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            if (pPrinterMgr == null)
                return margins;
            int units;
            // The values are read by position as left, top, right and bottom, so the engine must
            // return at least four of them.
            double[] values = pPrinterMgr->getMargins(m_printerName, sheet, out units);
            margins.units = (WPaperLengthUnits)units;
            margins.left = values[0];
            margins.top = values[1];
            margins.right = values[2];
            margins.bottom = values[3];
            return margins;
        }

        public virtual unsafe List<WMediaSource> GetWMediaSources()
        {
            List<WMediaSource> list = new List<WMediaSource>();
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            if (pPrinterMgr == null)
                return list;
            // A source's single units value is applied to both extents and to the margins. For
            // example, a source in millimetres with minWidth 210 gives a minExtent of 210 wide in
            // those same units.
            foreach (HPIP.MediaSourceInfo source in pPrinterMgr->getMediaSources(m_printerName))
            {
                WMediaSource media = new WMediaSource();
                media.id = source.id;
                media.isRoll = source.isRoll;
                media.minExtent = new WPaperSize();
                media.minExtent.units = (WPaperLengthUnits)source.units;
                media.minExtent.width = source.minWidth;
                media.minExtent.height = source.minLength;
                media.maxExtent = new WPaperSize();
                media.maxExtent.units = (WPaperLengthUnits)source.units;
                media.maxExtent.width = source.maxWidth;
                media.maxExtent.height = source.maxLength;
                media.marginIdx = source.marginIdx;
                media.margins = new WPaperMargins();
                media.margins.units = (WPaperLengthUnits)source.units;
                media.margins.left = source.left;
                media.margins.top = source.top;
                media.margins.right = source.right;
                media.margins.bottom = source.bottom;
                list.Add(media);
            }
            return list;
        }

        /// <summary>
        /// Dots per inch the printer prints a quality at; 0 for a quality it lacks.
        /// </summary>
        public virtual unsafe uint GetResolutionForQuality(EQualityW equalityw)
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            // The quality is passed to the engine as its integer value, so the enum values must
            // match the engine's numbering.
            return pPrinterMgr == null ? 0 : pPrinterMgr->getResolution(m_printerName, (int)equalityw);
        }

        /// <summary>
        /// The widest paper the printer takes, in mm.
        /// </summary>
        public virtual unsafe int GetMaxWidth()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            // The int cast truncates toward zero, so an engine value of 1117.6 becomes 1117.
            return pPrinterMgr == null ? 0 : (int)pPrinterMgr->getNumber(m_printerName, "maxWidth");
        }

        public virtual unsafe bool GetGrayscaleCompositeModeSupport()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            return pPrinterMgr != null && pPrinterMgr->getBool(m_printerName, "grayscaleComposite");
        }

        public virtual unsafe bool GetOutputBinSupport()
        {
            HPIP.IPrinterMgr* pPrinterMgr = prv_engine();
            return pPrinterMgr != null && pPrinterMgr->getBool(m_printerName, "outputBin");
        }

        void init() { }
        void final() { }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool p)
        {
            // The true path runs init and the false path runs final. Both are empty, because this
            // class holds no native resource.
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
            // A manager is required, but the engine is not. With no engine the cached ID is still
            // null, and that null is what gets passed to QueryAliveStatus.
            IPrinterMgr printerMgr = m_printerMgr;
            if (null == printerMgr)
            {
                return false;
            }

            // Liveness is asked afresh on every call and is never cached.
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
            // Dispose(true) does nothing further, so suppressing finalization loses nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
