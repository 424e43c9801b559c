/*
 * Finds driverless printers through a printer discoverer and passes its progress to the caller's
 * BackgroundWorker. The discoverer is either given to the constructor or built from the
 * repository's printer manager on the first run call. The repository's PrintersAvailable event is
 * raised again as DiscovererReady. Each run call first stores its worker in shared state, so
 * progress events raised during the search report to it. It then checks availability, searches and
 * reads the result list. Commit hands a found printer back to the same discoverer.
 */
using System;
using System.Net;

using System.Collections.Generic;
using System.ComponentModel;

using AppDataWrapperNS;

namespace SolvoDex.Model
{
    public class Discoverer : IDiscovery
    {
        public event EventHandler DiscovererReady = delegate { };

        private IPrinterDiscoverer m_printerDiscoverer;
        private readonly IPrinterRepository m_printerRepository;
        private BackgroundWorker m_bgWorker;


        public Discoverer(IPrinterRepository printerRepository)
        {
            m_printerRepository = printerRepository;
            m_printerRepository.PrintersAvailable += PrintersAvailable;
        }

        public Discoverer(IPrinterRepository printerRepository, IPrinterDiscoverer printerDiscoverer)
        {
            m_printerRepository = printerRepository;
            m_printerRepository.PrintersAvailable += PrintersAvailable;

            Init(printerDiscoverer);
        }


        /// <summary>
        /// With no discoverer passed in, this wraps the repository's printer manager. Either way it
        /// subscribes to progress, and run calls reach it only while the field is null.
        /// </summary>
        private void Init(IPrinterDiscoverer printerDiscoverer = null)
        {
            // Are we mocking this call?
            if (printerDiscoverer == null)
            {
                m_printerDiscoverer = new PrinterDiscovererWrapper(m_printerRepository.PrinterMgr.PrinterMgr());
            }
            else
            {
                m_printerDiscoverer = printerDiscoverer;
            }

            m_printerDiscoverer.onProgressEventHandler += m_printerDiscoverer_onProgressEventHandler;
        }


        #region EventHandlers

        private void PrintersAvailable(object sender, EventArgs e)
        {
            DiscovererReady(this, null);
        }

        /// <summary>
        /// Forwards only the progress value, cast to int, to the worker stored by the latest run
        /// call; curRange is not used.
        /// </summary>
        private void m_printerDiscoverer_onProgressEventHandler(uint curProgress, uint curRange)
        {
            m_bgWorker.ReportProgress((int)curProgress);
        }

        #endregion


        /// <summary>
        /// Returns the first printer found at the address. Returns null when the discoverer is
        /// unavailable, the search fails or the list is empty.
        /// </summary>
        public DriverlessPrinter RunDiscovery(IPAddress ipAdr, BackgroundWorker bgWorker)
        {
            if (null == m_printerDiscoverer)
                Init();

            m_bgWorker = bgWorker;

            if (m_printerDiscoverer.IsAvailable() == false)
                return null;

            bool found = m_printerDiscoverer.SearchByIP(ipAdr.ToString());
            if (found == false) return null;

            List<DriverlessPrinter> list = m_printerDiscoverer.GetList();

            if (0 < list.Count)
            {
                return list[0];
            }

            return null;
        }

        public DriverlessPrinter RunDiscovery(string hostname, BackgroundWorker bgWorker)
        {
            if (null == m_printerDiscoverer)
                Init();

            m_bgWorker = bgWorker;

            if (m_printerDiscoverer.IsAvailable() == false)
                return null;

            bool found = m_printerDiscoverer.SearchByHostName(hostname);
            if (found == false)
                return null;

            List<DriverlessPrinter> list = m_printerDiscoverer.GetList();

            if (0 < list.Count)
                return list[0];

            return null;
        }

        /// <summary>
        /// Unlike the single lookups, this returns the whole list read after the search and ignores
        /// the search result. It returns null only when the discoverer is unavailable.
        /// </summary>
        public List<DriverlessPrinter> RunGlobal(BackgroundWorker bgWorker)
        {
            if (null == m_printerDiscoverer)
                Init();

            m_bgWorker = bgWorker;

            if (m_printerDiscoverer.IsAvailable() == false)
                return null;

            m_printerDiscoverer.GeneralSearch();

            List<DriverlessPrinter> list = m_printerDiscoverer.GetList();

            return list;
        }

        /// <summary>
        /// Expects the discoverer to be set already, either by the two-argument constructor or by
        /// an earlier run call.
        /// </summary>
        public bool Commit(DriverlessPrinter printer)
        {
            return m_printerDiscoverer.Commit(printer);
        }
    
    }
}
