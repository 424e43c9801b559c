using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// EmptyAppDataWrapper
    /// </summary>
    public class EmptyAppDataWrapper: IAppDataWrapper, IAppDataEvents, IDisposable
    {
        public virtual event OnStartRenderEventHandler onStartRenderEventHandler;
        protected virtual void raise_onStartRenderEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            // The delegate is copied to a local before the null check, so a handler removed on
            // another thread between the check and the call cannot cause a null invocation. Every
            // raise_ method below follows the same pattern.
            OnStartRenderEventHandler handler = onStartRenderEventHandler;
            if (handler != null)
            {
                handler(value0, value1, value2, value3, value4);
            }
        }
        public virtual event OnStartPrintEventHandler onStartPrintEventHandler;
        protected virtual void raise_onStartPrintEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            OnStartPrintEventHandler handler = onStartPrintEventHandler;
            if (handler != null)
            {
                handler(value0, value1, value2, value3, value4);
            }
        }
        public virtual event EndRenderEventHandler endRenderEventHandler;
        protected virtual void raise_endRenderEventHandler(WrapperJob value0)
        {
            EndRenderEventHandler handler = endRenderEventHandler;
            if (handler != null)
            {
                handler(value0);
            }
        }
        public virtual event EndPrintingEventHandler endPrintingEventHandler;
        protected virtual void raise_endPrintingEventHandler(WrapperJob value0, bool value1)
        {
            EndPrintingEventHandler handler = endPrintingEventHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        public virtual event OnProgressEventHandler onProgressEventHandler;
        protected virtual void raise_onProgressEventHandler(int value0, string value1, uint value2, uint value3, uint value4)
        {
            OnProgressEventHandler handler = onProgressEventHandler;
            if (handler != null)
            {
                handler(value0, value1, value2, value3, value4);
            }
        }
        public virtual event OnJobErrorEventHandler onJobErrorEventHandler;
        protected virtual void raise_onJobErrorEventHandler(WrapperJob value0, bool value1)
        {
            OnJobErrorEventHandler handler = onJobErrorEventHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        public virtual event OnQueueDepletedEventHandler onQueueDepletedEventHandler;
        protected virtual void raise_onQueueDepletedEventHandler()
        {
            OnQueueDepletedEventHandler handler = onQueueDepletedEventHandler;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// SendRenderJob
        /// </summary>
        public virtual bool SendRenderJob(string pFileName, int id)
        {
            // Always false, whatever the file name or id, so every caller sees the render request
            // as not sent.
            return false;
        }

        /// <summary>
        /// SendPrintJob
        /// </summary>
        public virtual bool SendPrintJob(WrapperJob pWJob, string printerName, bool bCollate, System.Collections.Generic.List<PageWrapper> pageWrapperList, PaperOptions paperOptions, RollSelectionW currentMediaSourceTypeBidi, bool allowsPassthrough)
        {
            // Always false, and none of the arguments are read, so no print job is queued.
            return false;
        }

        /// <summary>
        /// CancelPendingTasks
        /// </summary>
        public virtual void CancelPendingTasks()
        {
        }

        /// <summary>
        /// IsReady
        /// </summary>
        public virtual bool IsReady()
        {
            // Never ready, so a caller that waits for IsReady before sending will wait forever on
            // this instance.
            return false;
        }

        void init() { }
        void final() { }
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool p)
        {
            // The true path runs init and returns early, so final runs only when Dispose(false) is
            // called. In this class both methods are empty.
            if (p)
            {
                init();
                return;
            }

            final();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run init, so a finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }

    }

}
