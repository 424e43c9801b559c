/*
 * Turns a nonzero PDK error code into a .NET exception and throws it. An AdException is always
 * created first; a known code wraps it as the inner exception of a matching standard exception
 * carrying the given message, and any other code throws the AdException itself.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace IXVEVO.Windows.Interop.AdPDK
{
    public class AdException : ExternalException
    {
        private AdException(int code)
        {
        }

        public static void ThrowExceptionForAdPDKError(
            Int32 code,
            string message)
        {
            Exception exception = new AdException(code);

            // Example: code -5 throws an IOException with the message and an AdException inside;
            // code -3 matches no case and throws the bare AdException.
            switch (code)
            {
                case -22:
                    exception = new OperationCanceledException(message, exception);
                    break;
                case -20:
                    exception = new NotImplementedException(message, exception);
                    break;
                case -18:
                    exception = new UnauthorizedAccessException(message, exception);
                    break;
                case -13:
                    exception = new OutOfMemoryException(message, exception);
                    break;
                case -11:
                case -10:
                case -9:
                    exception = new InvalidDataException(message, exception);
                    break;
                case -8:
                    exception = new ArgumentException(message, exception);
                    break;
                case -6:
                case -5:
                case -4:
                    exception = new IOException(message, exception);
                    break;
                case -1:
                    // Code -1 is reported as invalid data, the same as codes -9 to -11.
                    exception = new InvalidDataException(message, exception);
                    break;
                default:
                    break;
            }

            throw exception;
        }
    }
}
