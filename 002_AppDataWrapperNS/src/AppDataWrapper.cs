/*
 * Bridges a native job-queue engine to .NET events and calls. The constructor builds a native
 * callback table from seven private handlers and starts the engine with it. When the engine
 * reports that a job started, made progress, was rendered, was printed or failed, or that the
 * queue emptied, the matching handler turns the native job into an id and path or a CWrapperJob
 * and raises a public event. SendRenderJob and SendPrintJob send requests the other way;
 * SendPrintJob first turns PageWrapper settings into PageTicket values and native paper options.
 * Dispose closes the engine object before deleting the callback table it was given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using HPIP;

namespace AppDataWrapperNS
{
    /// <summary>
    /// StdCall lets this delegate be marshalled to and from a native function pointer that uses
    /// that calling convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void EndRenderEventHandler(WrapperJob job);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void EndPrintingEventHandler(WrapperJob job, [MarshalAs(UnmanagedType.U1)] bool isOk);

    public partial class AppDataWrapper : IDisposable, IAppDataWrapper, IAppDataEvents
    {
        public virtual event OnStartRenderEventHandler onStartRenderEventHandler;
        public virtual event OnStartPrintEventHandler onStartPrintEventHandler;
        public virtual event EndRenderEventHandler endRenderEventHandler;
        public virtual event EndPrintingEventHandler endPrintingEventHandler;
        public virtual event OnProgressEventHandler onProgressEventHandler;
        public virtual event OnJobErrorEventHandler onJobErrorEventHandler;
        public virtual event OnQueueDepletedEventHandler onQueueDepletedEventHandler;

        #region message handler 
        /// <summary>
        /// Argument order follows onStartRender: job id, job full path, current progress, progress
        /// range, queue size.
        /// </summary>
        protected virtual void raise_onStartRenderEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            // Reading the event into a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            OnStartRenderEventHandler handler = onStartRenderEventHandler;
            if (handler == null)
                return;
            handler(value0, value1, value2, value3, value4);
        }
        protected virtual void raise_onStartPrintEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            OnStartPrintEventHandler handler = onStartPrintEventHandler;
            if (handler == null)
                return;
            handler(value0, value1, value2, value3, value4);
        }
        protected virtual void raise_endRenderEventHandler(WrapperJob value0)
        {
            EndRenderEventHandler handler = endRenderEventHandler;
            if (handler == null)
                return;
            handler(value0);
        }
        protected virtual void raise_endPrintingEventHandler(WrapperJob value0, [MarshalAs(UnmanagedType.U1)] bool value1)
        {
            EndPrintingEventHandler handler = endPrintingEventHandler;
            if (handler == null)
                return;
            handler(value0, value1);
        }
        protected virtual void raise_onProgressEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            OnProgressEventHandler handler = onProgressEventHandler;
            if (handler == null)
                return;
            handler(value0, value1, value2,value3,value4);
        }
        /// <summary>
        /// value1 is the flag the engine passed with its error callback, forwarded unchanged.
        /// </summary>
        protected virtual void raise_onJobErrorEventHandler(WrapperJob value0, [MarshalAs(UnmanagedType.U1)] bool value1)
        {
            OnJobErrorEventHandler handler = onJobErrorEventHandler;
            if (handler == null)
                return;
            handler(value0,value1);
        }
        protected virtual void raise_onQueueDepletedEventHandler()
        {
            OnQueueDepletedEventHandler handler = onQueueDepletedEventHandler;
            if (handler == null)
                return;
            handler();
        }
        #endregion

        #region member
        /// <summary>
        /// Native engine object made by AppData_init; null after prv_free.
        /// </summary>
        unsafe IAppData* m_pAppData;
        /// <summary>
        /// Native callback table handed to the engine in AppData_init; prv_free deletes it only
        /// after the engine is closed.
        /// </summary>
        unsafe MyRenderCallbacks* m_myRenderCallbacks;
        #endregion member
        unsafe public AppDataWrapper()
        {
            prv_init();
        }
        #region Dispose
        /// <summary>
        /// Both branches free the same way, so disposing from user code or otherwise releases the
        /// engine and the callback table alike.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            if (p)
            {
                prv_free();
            }
            else
            {
                prv_free();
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


        #region enforcing Abstract
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsReady()
        {
            return true;
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SendRenderJob(string pFileName, int id)
        {
            // Dereferences m_pAppData directly, so this must not be called after Dispose, which
            // sets it to null.
            return m_pAppData->sendRenderJob(pFileName, id);
        }

        /// <summary>
        /// Only a job the engine rendered can be printed; any other WrapperJob is refused. Each
        /// page goes with its own settings; the paper options become native ones on first use
        /// and are freed when the PaperOptions is disposed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SendPrintJob(WrapperJob pWJob, string printerName, bool bCollate, List<PageWrapper> pageWrapperList, PaperOptions paperOptions, RollSelectionW currentMediaSourceTypeBidi, bool allowsPassthrough)
        {
            // A null wrapper, or one whose Job pointer is null (the WrapperJob base returns null),
            // yields false without touching the engine.
            if (pWJob == null || pWJob.Job == null)
                return false;

            // One ticket per PageWrapper, in list order; an empty list sends a job with no page
            // tickets.
            List<PageTicket> pages = new List<PageTicket>();
            foreach (PageWrapper page in pageWrapperList)
            {
                PageTicket ticket = new PageTicket();
                ticket.index = page.PageIndex;
                ticket.copies = page.Copies;
                // Enum settings cross to native code as their integer values.
                ticket.quality = (int)page.Quality;
                ticket.colorMode = (int)page.RGBColorMode;
                ticket.rotation = page.Rotation;
                ticket.roll = (int)page.RollSelection;
                ticket.medium = page.MediumName;
                ticket.width = page.GetWantedSize().cx;
                ticket.height = page.GetWantedSize().cy;
                PageCropBox crop = page.GetCropBox();
                // Crop goes as top, left, bottom, right: SetCropBox(1, 2, 3, 4) gives {1, 2, 3,
                // 4}.
                ticket.crop = new[] { crop.top, crop.left, crop.bottom, crop.right };
                pages.Add(ticket);
            }

            // With no PaperOptions, a null pointer is passed.
            CPaperOptions* pPaperOptions = null;
            if (paperOptions != null)
            {
                // The native copy is built on the first send and reused afterwards, so a Source,
                // Size or other field changed after that first send does not reach it.
                if (paperOptions.m_pPaperOptions == null)
                    paperOptions.m_pPaperOptions = HPIPEngineLibW_CSharp_Wrapper.CPaperOptions_new(paperOptions.Source, paperOptions.Portrait, paperOptions.PaperType, paperOptions.PaperTypeRasterLib, paperOptions.Size);
                pPaperOptions = paperOptions.m_pPaperOptions;
            }

            // The bidi media source is passed as its int value.
            return m_pAppData->sendPrintJob(pWJob.Job, printerName, bCollate, pages, pPaperOptions, (int)currentMediaSourceTypeBidi, allowsPassthrough);
        }

        /// <summary>
        /// Drops the queued jobs that have not started; the one running goes on.
        /// </summary>
        public virtual unsafe void CancelPendingTasks()
        {
            m_pAppData->cancelPendingTasks();
        }

        #region private function
        /// <summary>
        /// Starts the engine's job queue with this object's handlers as its callbacks.
        /// </summary>
        private unsafe void prv_init()
        {
            // Argument order must match Create's parameters: start render, progress, rendered,
            // start print, printed, error, queue depleted.
            m_myRenderCallbacks = MyRenderCallbacks.Create(new JobProgressCallback(onStartRender), new JobProgressCallback(onProgress),
                new JobCallback(onJobRendered), new JobProgressCallback(onStartPrint), new JobResultCallback(onJobPrinted),
                new JobResultCallback(onJobError), new QueueCallback(onQueueDepleted));
            // The engine receives the callback table here and can call the handlers below from
            // this point on.
            m_pAppData = HPIPEngineLibW_CSharp_Wrapper.AppData_init(m_myRenderCallbacks);
        }

        /// <summary>
        /// Both pointers are nulled, so a second call does nothing.
        /// </summary>
        private unsafe void prv_free()
        {
            // The engine is closed before its callback table is deleted, so it never holds a table
            // that has already been freed.
            if (m_pAppData != null)
                HPIPEngineLibW_CSharp_Wrapper.AppData_close(m_pAppData);
            m_pAppData = null;
            if (m_myRenderCallbacks != null)
                MyRenderCallbacks.Delete(m_myRenderCallbacks);
            m_myRenderCallbacks = null;
        }

        /// <summary>
        /// Only the job's "id" and "fullPath" values reach subscribers; the three counters pass
        /// through as given.
        /// </summary>
        private unsafe void onStartRender(HPIP.IJob* pJob, uint curProgress, uint curRange, uint queueSize)
        {
            raise_onStartRenderEventHandler(pJob->getInt("id"), pJob->getString("fullPath"), curProgress, curRange, queueSize);
        }

        private unsafe void onStartPrint(HPIP.IJob* pJob, uint curProgress, uint curRange, uint queueSize)
        {
            raise_onStartPrintEventHandler(pJob->getInt("id"), pJob->getString("fullPath"), curProgress, curRange, queueSize);
        }

        private unsafe void onProgress(HPIP.IJob* pJob, uint curProgress, uint curRange, uint queueSize)
        {
            raise_onProgressEventHandler(pJob->getInt("id"), pJob->getString("fullPath"), curProgress, curRange, queueSize);
        }

        /// <summary>
        /// Each callback builds a new CWrapperJob around the native job, so two events for the same
        /// job carry different wrapper objects.
        /// </summary>
        private unsafe void onJobRendered(HPIP.IJob* pJob)
        {
            // create the wrapper job
            CWrapperJob job = new CWrapperJob(pJob);

            // notify whoever is interested that the job has
            // completed rendering
            raise_endRenderEventHandler(job);
        }

        private unsafe void onJobPrinted(HPIP.IJob* pJob,[MarshalAs(UnmanagedType.U1)] bool wasSuccessful)
        {
            // create the wrapper job
            CWrapperJob job = new CWrapperJob(pJob);

            // notify whoever is interested that the job has
            // completed printing
            raise_endPrintingEventHandler(job, wasSuccessful);
        }

        /// <summary>
        /// wasSuccessful from the engine is passed on as the error event's flag.
        /// </summary>
        private unsafe void onJobError(HPIP.IJob* pJob,[MarshalAs(UnmanagedType.U1)] bool wasSuccessful)
        {
            // create the wrapper job
            CWrapperJob job = new CWrapperJob(pJob);

            // notify whoever is interested that there was an
            // error with the job
            raise_onJobErrorEventHandler(job, wasSuccessful);
        }
        private void onQueueDepleted()
        {
            //notify whoever is interested that the queue is empty
            raise_onQueueDepletedEventHandler();
        }
        #endregion
    }
}
