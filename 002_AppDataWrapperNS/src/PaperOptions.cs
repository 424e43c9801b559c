using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// Plain public fields plus a native CPaperOptions pointer that this object frees on Dispose. A
    /// null pointer means there is nothing to free.
    /// </summary>
    public class PaperOptions : IDisposable
    {
	    public string			Source;
	    public bool				Portrait;
	    public string			PaperType;
	    public string			PaperTypeRasterLib;
	    public string			Size;
        public unsafe CPaperOptions* m_pPaperOptions;

        public unsafe PaperOptions()
        {
            m_pPaperOptions = null;
        }
        #region Dispose
        [HandleProcessCorruptedStateExceptions]
        unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            if (p)
            {
                if (m_pPaperOptions!=null)
                {
                    // Close runs before delete, while the native object is still allocated. The
                    // pointer is then nulled so a repeated Dispose skips both calls.
                    HPIPEngineLibW_CSharp_Wrapper.CPaperOptions_close(m_pPaperOptions);
                    HPIPEngineLibW_CSharp_Wrapper.CPaperOptions_delete(m_pPaperOptions);
                    m_pPaperOptions = null;
                }
            }
            else
            {
                if (m_pPaperOptions!=null)
                {
                    HPIPEngineLibW_CSharp_Wrapper.CPaperOptions_close(m_pPaperOptions);
                    HPIPEngineLibW_CSharp_Wrapper.CPaperOptions_delete(m_pPaperOptions);
                    m_pPaperOptions = null;
                }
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
    };
}
