/*
 * Declares the COM-visible event delegates that report job progress, render start, print start,
 * queue depletion and job errors. It also declares the dispatch interface Printer, which exposes a
 * printer's identity, capabilities, margins, media sources and per-quality resolution. These
 * public delegates identify a job by an int ID and a file name, where IPompeius's internal
 * delegates take a native IJob pointer.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;

using HPIP;

namespace AppDataWrapperNS
{
[ComVisible(true)]
public delegate void OnStartRenderEventHandler(int jobID, string pFileName, uint curProgress, uint curRange, uint queueSize);

[ComVisible(true)]
public delegate void OnStartPrintEventHandler(int jobID, string pFileName, uint curProgress, uint curRange, uint queueSize);

[ComVisible(true)]
public delegate void OnQueueDepletedEventHandler();

/// <summary>
/// Unlike the other job events, this one passes the whole WrapperJob plus a one-byte success flag.
/// </summary>
[ComVisible(true)]
public delegate void OnJobErrorEventHandler(WrapperJob pWJob, [MarshalAs(UnmanagedType.U1)] bool wasSuccessful); 

[ComVisible(true)]
public delegate void OnProgressEventHandler ( int jobID, string pFileName, uint curProgress, uint curRange, uint queueSize );



[ComVisible(true)][InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[GuidAttribute("114bc20c-419e-4cec-bfbd-5b2cf97eb605")]
public interface Printer
{
    string GetPrinterName();
    string GetPrinterDriverName();
    string GetModelName();
    string GetPrinterID();
    string GetPrinterSerialNumber();
    string GetPrinterFWVersion();
    string GetPrinterConnectionType();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsBidiSupported();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsNetworkPrinter();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsPrinterConnectedToFile();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsPrinterAlive();    

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsPaperOptionsPrinter();  

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsSmallFormatPrinter(); 

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsFourthQualitySupported();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsErasable();

    WPrinterMargins GetWPrinterMargins( [MarshalAs(UnmanagedType.U1)] bool sheet );


    	
	List<WMediaSource> GetWMediaSources();

	/// <summary>
	/// Aliases share values, so BEST and Better both arrive as 2 (eq_good) and yield the same
	/// resolution.
	/// </summary>
	uint GetResolutionForQuality(EQualityW equalityw);
	int GetMaxWidth();

    [return: MarshalAs(UnmanagedType.U1)]
	bool  GetGrayscaleCompositeModeSupport();

    [return: MarshalAs(UnmanagedType.U1)]
    bool GetOutputBinSupport();
};
}
