/*
 * Opens a document through the PDK and holds its native handle until it is disposed. Each
 * constructor takes a stream or a file path, with an optional password given either as a string or
 * as a QueryPasswordDelegate; QueryPasswordDelegateFactory wraps a string into a delegate that
 * returns it. Every path ends in the stream overload of AdDocOpenManaged, which passes the stream
 * and password callback to AdDocStorageOpen and turns a nonzero result into an exception through
 * AdException. The handle is kept in hdoc_, and Dispose or the finalizer closes it through
 * ReleaseHandle.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

namespace IXVEVO.Windows.Interop
{
    // This factory has no use outside this module.
    internal class QueryPasswordDelegateFactory
    {
        /// <summary>
        /// The password the delegate hands back each time it is called; a null string is kept and
        /// returned as null.
        /// </summary>
        private string password_;

        public static QueryPasswordDelegate Create(string password)
        {
            // The delegate is bound to a new instance's Password method, so the string lives as
            // long as the delegate does.
            return new QueryPasswordDelegate(new QueryPasswordDelegateFactory(password).Password);
        }

        private QueryPasswordDelegateFactory(string password)
        {
            password_ = password;
        }

        private string Password()
        {
            return password_;
        }
    }
}

namespace IXVEVO.Windows.Interop.AdPDK
{
    public partial class AdDoc : IDisposable
    {
        //
        // Private Methods
        //
        #region Private Methods

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing and finalizer paths release the native handle in the same way.
            ReleaseHandle();
        }

        private unsafe void ReleaseHandle()
        {
            PDK.CAdPrinterToolkit* native = (PDK.CAdPrinterToolkit*)hdoc_.ToPointer();
            if (native != null)
            {
                // hdoc_ is cleared after closing, so a later second Dispose call skips this close.
                PDK.AdDocStorageClose(native);
                hdoc_ = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Opens the document in the PDK and returns its handle; a PDK error code becomes the
        /// matching exception.
        /// </summary>
        private static unsafe IntPtr AdDocOpenManaged(Stream stream, QueryPasswordDelegate password)
        {
            PDK.CAdPrinterToolkit* native;
            // A null delegate stays null, so the PDK gets no password callback; otherwise it is
            // rewrapped as a Func<string> that calls the same method.
            int code = PDK.AdDocStorageOpen(stream, password != null ? new Func<string>(password) : null, out native);
            if (code != 0)
            {
                AdException.ThrowExceptionForAdPDKError(code, "The document could not be opened.");
            }

            // On success the native pointer becomes the IntPtr that the constructor stores in
            // hdoc_.
            return (IntPtr)native;
        }

        private static IntPtr AdDocOpenManaged(String path, QueryPasswordDelegate password)
        {
            // The PDK reads the file through the stream for as long as the document is open.
            Stream stream = File.OpenRead(path);
            try
            {
                return AdDocOpenManaged(stream, password);
            }
            catch
            {
                // If opening fails, the stream is closed here because no AdDoc will own it, and
                // the original exception is rethrown.
                stream.Dispose();
                throw;
            }
        }

        #endregion

        //
        // Constructors
        //
        #region Constructors

        public AdDoc(Stream stream, QueryPasswordDelegate password)
        {
            IntPtr handle = AdDocOpenManaged(stream, password);

            hdoc_ = handle;
        }
        
        public AdDoc(Stream stream, string password)
            : this(stream, QueryPasswordDelegateFactory.Create(password))
        {
        }
        
        public AdDoc(Stream stream)
            : this(stream, (QueryPasswordDelegate)null)
        {
        }
        
        public AdDoc(String path, QueryPasswordDelegate password)
        {
            IntPtr handle = AdDocOpenManaged(path, password);

            hdoc_ = handle;
        }
        
        public AdDoc(String path, string password)
            : this(path, QueryPasswordDelegateFactory.Create(password))
        {
        }
        
        public AdDoc(String path)
            : this(path, (QueryPasswordDelegate)null)
        {
        }

        #endregion

        public AdPage GetPage(uint index)
        {
            return null;
        }

        #region IDisposable Implementation
        
        /// <summary>
        /// Native PDK document handle; IntPtr.Zero once it has been released.
        /// </summary>
        private IntPtr hdoc_;

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        ~AdDoc()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The handle is already closed, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
