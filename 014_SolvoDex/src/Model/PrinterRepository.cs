using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    /// <summary>
    /// The printers of this computer, read from the engine's printer manager by Init.
    /// </summary>
    public class PrinterRepository : IPrinterRepository
    {
        private readonly IPrinterManager m_printerMgr;
        private readonly PaperRepository m_paperRepository;
        private readonly List<IPrinter> m_printers = new List<IPrinter>();

        public event EventHandler PrintersAvailable;

        public PrinterRepository(IPrinterManager printerMgr, PaperRepository paperRepository)
        {
            m_printerMgr = printerMgr;
            m_paperRepository = paperRepository;
        }

        public IPrinterManager PrinterMgr
        {
            get { return m_printerMgr; }
        }

        public ReadOnlyCollection<IPrinter> Printers
        {
            get
            {
                lock (m_printers)
                {
                    return new List<IPrinter>(m_printers).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Starts the printer manager, reads its list and tells that the printers are there.
        /// </summary>
        public void Init()
        {
            m_printerMgr.Init();
            Refresh();
            if (PrintersAvailable != null)
            {
                PrintersAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the printer list again, as after a printer was added.
        /// </summary>
        public void Refresh()
        {
            m_printerMgr.RefreshPrinterList();
            var printers = new List<IPrinter>();
            for (int i = 0; i < m_printerMgr.GetNumAvailablePrinters(); i++)
            {
                printers.Add(PrinterFactory.MakeLocal(m_printerMgr.GetPrinterFromPos(i), m_printerMgr, m_paperRepository));
            }
            lock (m_printers)
            {
                m_printers.Clear();
                m_printers.AddRange(printers);
            }
        }
    }
}
