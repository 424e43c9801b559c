using System;
using Microsoft.VisualC;
using nmspc_pompeius;
using AppDataDLLWrapper;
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
