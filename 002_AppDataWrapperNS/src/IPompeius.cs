using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using HPIP;

namespace AppDataWrapperNS
{
/// <summary>
/// These callbacks receive the job as a raw IJob pointer, so they must be declared and invoked in
/// an unsafe context.
/// </summary>
[ComVisible(true)]
unsafe internal delegate void OnProgressDelegate ( IJob* pJob, uint curProgress, uint curRange, uint queueSize );
unsafe internal delegate void StartRenderDelegate ( IJob* pJob, uint curProgress, uint curRange, uint queueSize );
/// <summary>
/// U1 marshals the bool as a single byte rather than the default four-byte Win32 BOOL, so the
/// native side must use one byte.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal delegate bool OnDiscovererProgressDelegate ( uint curProgress, uint curRange );
unsafe internal delegate void JobErrorDelegate ( IJob* pJob, [MarshalAs(UnmanagedType.U1)] bool wasSuccessful );
unsafe internal delegate void StartPrintDelegate ( IJob* pJob, uint curProgress, uint curRange, uint queueSize );
internal delegate void QueueDepletedDelegate ();                                                               

/// <summary>
/// This interface has no access modifier, so it stays internal to this assembly.
/// </summary>
interface IPompeius
{

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsRollStandard ( float lmWidthIn, MediumProperties medium );
    string GetPrinterURL ( string printerID );
    string GetPrinterFWVersion ( string refPrinterName );
    string GetPrinterSerialNumber ( string refPrinterName );
    int QueryMedium ( string printerName, List<MediumProperties> mediums );
    int QueryMediumSheets ( string printerName, List<MediumProperties> mediums );
    [return: MarshalAs(UnmanagedType.U1)]
    bool QueryAliveStatus ( string printerID );
    /// <summary>
    /// The state comes back boxed as System.Enum, so callers cast it to the concrete enum type.
    /// It is passed by ref, so a state the printer does not report keeps the caller's value.
    /// </summary>
    int GetStackerState ( string printerName, ref Enum state );
};
}
