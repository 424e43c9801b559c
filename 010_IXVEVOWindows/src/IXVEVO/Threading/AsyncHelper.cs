/*
 * Implements IAsyncResult either for running a delegate on a thread-pool thread or for wrapping a
 * value that is already available. BeginInvoke queues ActualInvoke, which stores the return value
 * or the thrown exception, marks the result complete, signals any wait handle and then runs the
 * callback. EndInvoke blocks until completion, then returns the value or rethrows the exception.
 */
using System;
using System.Threading;


namespace IXVEVO.Threading
{
    public class AsyncHelper : IAsyncResult
    {      
        private Delegate work_;
        private object result_;
        private Exception error_;
        private AsyncCallback callback_;
        private EventWaitHandle wait_;

        private AsyncHelper(AsyncCallback callback, object state, Delegate work)
        {
            AsyncState = state;
            CompletedSynchronously = false;
            IsCompleted = false;
            work_ = work;
            callback_ = callback;
        }

        /// <summary>
        /// Used when the result is already known: the object is complete when created, and the
        /// callback runs on the caller's thread before SyncInvoke returns.
        /// </summary>
        private AsyncHelper(AsyncCallback callback, object state, Object result)
        {
            AsyncState = state;
            CompletedSynchronously = true;
            IsCompleted = true;
            result_ = result;
            if (callback != null)
            {
                callback(this);
            }
        }

        public static IAsyncResult SyncInvoke(AsyncCallback callback, object state, Object result)
        {
            return new AsyncHelper(callback, state, result);
        }

        public static IAsyncResult BeginInvoke(Delegate work, AsyncCallback callback, object state, params Object[] args)
        {
            AsyncHelper helper = new AsyncHelper(callback, state, work);
            // The params array travels as the work-item state; ActualInvoke casts it back and
            // spreads it over the delegate's parameters.
            ThreadPool.QueueUserWorkItem(helper.ActualInvoke, args);
            return helper;
        }

        public static object EndInvoke(IAsyncResult async)
        {
            // Only results made by this class are accepted; any other IAsyncResult makes this cast
            // throw.
            AsyncHelper helper = (AsyncHelper)async;
            if (helper.IsCompleted)
            {
                return helper.GetResult();
            }
            helper.AsyncWaitHandle.WaitOne();
            return helper.GetResult();
        }

        private object GetResult()
        {
            // Exceptions from the work delegate, as wrapped by DynamicInvoke, surface here on the
            // thread calling EndInvoke.
            if (error_ != null)
            {
                throw error_;
            }
            return result_;
        }

        internal void ActualInvoke(object arg)
        {
            Object[] args = (Object[])arg;
            try
            {
                result_ = work_.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                error_ = e;
            }
            // IsCompleted is set and wait_ checked under the same lock as AsyncWaitHandle. A
            // handle created concurrently therefore either starts signalled or is set here, so
            // EndInvoke cannot wait forever.
            lock (this)
            {
                IsCompleted = true;
                if (wait_ != null)
                {
                    wait_.Set();
                }
            }
            if (callback_ != null)
            {
                callback_(this);
            }
        }

        public object AsyncState
        {
            get;
            private set;
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this)
                {
                    if(wait_==null)
                    {
                       // The handle starts signalled if the work already finished, so a handle
                       // requested late does not block.
                       wait_ = new EventWaitHandle(IsCompleted, EventResetMode.ManualReset);
                    }
                }
                return wait_;
            }
        }

        public bool CompletedSynchronously
        {
            get;
            private set;
        }

        public bool IsCompleted
        {
            get;
            private set;
        }
    }
}
