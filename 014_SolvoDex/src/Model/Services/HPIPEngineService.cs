/*
 * Exposes an IAppDataWrapper as an engine service. Readiness, render, print and cancel calls pass
 * straight to the current wrapper. The wrapper's render, print, progress, error and queue events
 * are re-raised through the service's own events. Setting AppData moves the event subscriptions
 * from the old wrapper to the new one and then raises ServiceChanged, so code subscribed to the
 * service keeps its subscriptions across a swap. Until AppData is set, calls go to an
 * EmptyAppDataWrapper created with the service.
 */
using System;
using System.Collections.Generic;

using AppDataWrapperNS;

namespace SolvoDex.Model.Services
{
    public class HPIPEngineService : IHPIPEngineService
    {
        /// <summary>
        /// Created with the object so the constructor can subscribe right away; any wrapper used
        /// here must also implement IAppDataEvents, because the register methods cast to it.
        /// </summary>
        IAppDataWrapper m_appData = new EmptyAppDataWrapper();

        /// <summary>
        /// Each backing event starts with an empty delegate, so it can be raised without a null
        /// check even when nobody has subscribed.
        /// </summary>
        event EventHandler _ServiceChanged = delegate { };
        event OnStartRenderEventHandler _onStartRenderEventHandler = delegate { };
        event EndRenderEventHandler _endRenderEventHandler = delegate { };
        event OnStartPrintEventHandler _onStartPrintEventHandler = delegate { };
        event EndPrintingEventHandler _endPrintingEventHandler = delegate { };
        event OnProgressEventHandler _onProgressEventHandler = delegate { };
        event OnJobErrorEventHandler _onJobErrorEventHandler = delegate { };
        event OnQueueDepletedEventHandler _onQueueDepletedEventHandler = delegate { };

        public HPIPEngineService()
        {
            RegisterEventHandlers();
        }
        #region IHPIPEngineService Members

        public event EventHandler ServiceChanged
        {
            add { _ServiceChanged += value; }
            remove { _ServiceChanged -= value; }
        }

        public bool IsReady()
        {
            return m_appData.IsReady();
        }

        /// <summary>
        /// Results come from whichever wrapper AppData holds at the moment of the call.
        /// </summary>
        public bool SendRenderJob(string fileName, int id)
        {
            return m_appData.SendRenderJob(fileName, id);
        }

        public bool SendPrintJob(WrapperJob pWJob, string printerName, bool bCollate, List<PageWrapper> pageWrapperList, PaperOptions paperOptions, RollSelectionW currentMediaSourceTypeBidi, bool allowsPassthrough)
        {
            return m_appData.SendPrintJob(pWJob, printerName, bCollate, pageWrapperList, paperOptions, currentMediaSourceTypeBidi, allowsPassthrough);
        }

        public void CancelPendingTasks()
        {
            m_appData.CancelPendingTasks();
        }

        #endregion

        /// <summary>
        /// Subscribers attach to the service's own backing event rather than to the wrapper, which
        /// is why their subscriptions survive a change of AppData.
        /// </summary>
        public event OnStartRenderEventHandler onStartRenderEventHandler
        {
            add { _onStartRenderEventHandler += value; }
            remove { _onStartRenderEventHandler -= value; }
        }

        public event EndRenderEventHandler endRenderEventHandler
        {
            add { _endRenderEventHandler += value; }
            remove { _endRenderEventHandler -= value; }
        }

        public event OnStartPrintEventHandler onStartPrintEventHandler
        {
            add { _onStartPrintEventHandler += value; }
            remove { _onStartPrintEventHandler -= value; }
        }

        public event EndPrintingEventHandler endPrintingEventHandler
        {
            add { _endPrintingEventHandler += value; }
            remove { _endPrintingEventHandler -= value; }
        }

        public event OnProgressEventHandler onProgressEventHandler
        {
            add { _onProgressEventHandler += value; }
            remove { _onProgressEventHandler -= value; }
        }

        public event OnJobErrorEventHandler onJobErrorEventHandler
        {
            add { _onJobErrorEventHandler += value; }
            remove { _onJobErrorEventHandler -= value; }
        }

        public event OnQueueDepletedEventHandler onQueueDepletedEventHandler
        {
            add { _onQueueDepletedEventHandler += value; }
            remove { _onQueueDepletedEventHandler -= value; }
        }

        public IAppDataWrapper AppData
        {
            get { return m_appData; }
            set
            {
                // Order matters: unsubscribing from the old wrapper first stops it from forwarding
                // into this service. Then the new wrapper is hooked up, and ServiceChanged is
                // raised with null event args.
                UnregisterEventHandlers();
                m_appData = value;
                RegisterEventHandlers();
                _ServiceChanged(this, null);
            }
        }

        #region IAppDataEvents Members

        /// <summary>
        /// Casts the wrapper to IAppDataEvents and hooks each of its seven events to the matching
        /// private forwarder; a wrapper lacking that interface throws InvalidCastException.
        /// </summary>
        private void RegisterEventHandlers()
        {
            ((IAppDataEvents)m_appData).onStartRenderEventHandler += new OnStartRenderEventHandler(OnStartRender);
            ((IAppDataEvents)m_appData).endRenderEventHandler += new EndRenderEventHandler(OnEndRender);
            ((IAppDataEvents)m_appData).onStartPrintEventHandler += new OnStartPrintEventHandler(OnStartPrint);
            ((IAppDataEvents)m_appData).endPrintingEventHandler += new EndPrintingEventHandler(OnEndPrint);
            ((IAppDataEvents)m_appData).onProgressEventHandler += new OnProgressEventHandler(OnProgress);
            ((IAppDataEvents)m_appData).onJobErrorEventHandler += new OnJobErrorEventHandler(OnJobError);
            ((IAppDataEvents)m_appData).onQueueDepletedEventHandler += new OnQueueDepletedEventHandler(OnQueueDepleted);
        }

        /// <summary>
        /// Removing freshly created delegates works because delegate equality compares target and
        /// method, so each one matches the delegate added in RegisterEventHandlers.
        /// </summary>
        private void UnregisterEventHandlers()
        {
            ((IAppDataEvents)m_appData).onStartRenderEventHandler -= new OnStartRenderEventHandler(OnStartRender);
            ((IAppDataEvents)m_appData).endRenderEventHandler -= new EndRenderEventHandler(OnEndRender);
            ((IAppDataEvents)m_appData).onStartPrintEventHandler -= new OnStartPrintEventHandler(OnStartPrint);
            ((IAppDataEvents)m_appData).endPrintingEventHandler -= new EndPrintingEventHandler(OnEndPrint);
            ((IAppDataEvents)m_appData).onProgressEventHandler -= new OnProgressEventHandler(OnProgress);
            ((IAppDataEvents)m_appData).onJobErrorEventHandler -= new OnJobErrorEventHandler(OnJobError);
            ((IAppDataEvents)m_appData).onQueueDepletedEventHandler -= new OnQueueDepletedEventHandler(OnQueueDepleted);
        }

        /// <summary>
        /// The forwarders re-raise wrapper events with unchanged arguments, synchronously on
        /// whatever thread the wrapper raised them.
        /// </summary>
        private void OnStartRender(int jobID, string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            _onStartRenderEventHandler(jobID, fileName, curProgress, curRange, queueSize);
        }

        private void OnEndRender(WrapperJob wrapperJob)
        {
            _endRenderEventHandler(wrapperJob);
        }

        private void OnStartPrint(int jobID, string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            _onStartPrintEventHandler(jobID, fileName, curProgress, curRange, queueSize);
        }

        private void OnEndPrint(WrapperJob wrapperJob, bool wasSuccessful)
        {
            _endPrintingEventHandler(wrapperJob, wasSuccessful);
        }

        private void OnProgress(int jobID, string fileName, uint curProgress, uint curRange, uint queueSize)
        {
            // Calling Invoke here behaves the same as the direct calls used by the other
            // forwarders.
            _onProgressEventHandler.Invoke(jobID, fileName, curProgress, curRange, queueSize);
        }

        private void OnJobError(WrapperJob wrapperJob, bool wasSuccessful)
        {
            _onJobErrorEventHandler(wrapperJob, wasSuccessful);
        }

        private void OnQueueDepleted()
        {
            // Each backing event holds an empty delegate, so this raise still runs when the
            // service has no subscribers.
            _onQueueDepletedEventHandler();
        }

        #endregion
    }
}
