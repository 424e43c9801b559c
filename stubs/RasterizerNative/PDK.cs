// Stands in for the native PDK document toolkit behind AdDoc (005): it opens and closes document
// handles. It holds no document reader or renderer, so opening answers the toolkit's "not
// implemented" code, which AdException turns into a NotImplementedException.
using System;
using System.IO;
using System.Runtime.InteropServices;

public static unsafe class PDK
{
    /// <summary>
    /// The toolkit's code for a call it cannot serve.
    /// </summary>
    public const int E_NOTIMPL = -20;

    /// <summary>
    /// An open document, in unmanaged memory.
    /// </summary>
    public struct CAdPrinterToolkit
    {
    }

    /// <summary>
    /// Returns 0 and the document, or an error code and null. password is asked for when the
    /// document is locked; null means none is known.
    /// </summary>
    public static int AdDocStorageOpen(Stream stream, Func<string> password, out CAdPrinterToolkit* document)
    {
        document = null;
        return E_NOTIMPL;
    }

    public static void AdDocStorageClose(CAdPrinterToolkit* document)
    {
        Marshal.FreeHGlobal((IntPtr)document);
    }
}
