using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// Each instance pairs one engine initialisation in the constructor with one close in Dispose.
    /// Both dispose paths close the engine the same way.
    /// </summary>
    public class HPIPEngineLibWrapper : IDisposable
    {
        bool m_isInitializedOk;

        unsafe public HPIPEngineLibWrapper()
        {
            m_isInitializedOk = HPIPEngineLibW_CSharp_Wrapper.HPIPEngineLibW_initWithLog();
        }

        #region IDisposable Members

        #region Dispose
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            if (p)
            {
                HPIPEngineLibW_CSharp_Wrapper.HPIPEngineLibW_close();
            }
            else
            {
                HPIPEngineLibW_CSharp_Wrapper.HPIPEngineLibW_close();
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

        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsReady()
        {
            return m_isInitializedOk;
        }        
    }
}
