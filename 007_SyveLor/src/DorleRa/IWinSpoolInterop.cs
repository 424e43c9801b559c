/*
 * Declares managed shapes of the Windows spooler structures, plus the interface through which
 * printer, port and driver data are fetched. The structs use sequential layout with CharSet.Auto,
 * so their LPTStr strings marshal as Unicode on current Windows. Their field order must match the
 * native structures exactly, or marshalling reads the wrong memory. GalvarexPrinters calls all
 * three interface methods but reads only a few fields: names, monitor, attributes and driver
 * version.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DorleRa
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PortInfo2
    {
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPortName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pMonitorName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDescription;
        public PortType fPortType;
        /// <summary>
        /// Present so the managed layout keeps the same size as the native structure.
        /// </summary>
        internal uint Reserved;
    }

    [Flags]
    public enum PortType
    {
        Write = 1, //Port can be written to.
        Read = 2, //Port can be read from.
        Redirected = 4, //Port is a redirected port.
        NetAttached = 8 //Port is a net-attached port.
    }
    
    /// <summary>
    /// Names only the one attribute bit this code tests; the native attribute set has other bits
    /// that are left unnamed here.
    /// </summary>
    [Flags]
    public enum PrinterInfo2Attributes
    {
        Shared = 0x00000008, // Printer is shared. 
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PrinterInfo2
    {
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pServerName; //optional
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrinterName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pShareName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPortName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDriverName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pComment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pLocation;
        /// <summary>
        /// Left as a raw pointer; nothing shown here reads the device mode.
        /// </summary>
        public IntPtr pDevMode;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pSepFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrintProcessor;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDatatype;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pParameters;
        public IntPtr pSecurityDescriptor;
        /// <summary>
        /// Bit set of printer attributes; the 0x8 bit is PrinterInfo2Attributes.Shared.
        /// </summary>
        public uint Attributes;
        public uint Priority;
        public uint DefaultPriority;
        public uint StartTime;
        public uint UntilTime;
        public uint Status;
        public uint cJobs;
        public uint AveragePPM;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DRIVER_INFO_6
    {
        public uint cVersion;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pEnvironment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDriverPath;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDataFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pConfigFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pHelpFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDependentFiles;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pMonitorName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDefaultDataType;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszzPreviousNames;
        public System.Runtime.InteropServices.FILETIME ftDriverDate;
        /// <summary>
        /// 64-bit packed driver version; GalvarexPrinters turns it into a Version with
        /// ConvertDriverVersion before comparing.
        /// </summary>
        public UInt64 dwlDriverVersion;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszMfgName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszOEMUrl;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszHardwareID;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pszProvider;
    }

    /// <summary>
    /// Mirrors the spooler's printer-defaults structure with its pointers left raw; it is internal,
    /// so only this assembly uses it.
    /// </summary>
    internal struct PrinterDefaults
    {
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public Int32 DesiredAccess;
    }

    /// <summary>
    /// Wraps the spooler calls behind an interface so that GalvarexPrinters can be given a different
    /// implementation.
    /// </summary>
    public interface IWinSpoolInterop
    {
        /// <summary>
        /// GalvarexPrinters calls this once per instance and then looks up each entry's driver by
        /// pPrinterName.
        /// </summary>
        PrinterInfo2[] EnumPrinters();
        PortInfo2[] GetInstalledPorts();
        /// <summary>
        /// Called once per enumerated printer, and GalvarexPrinters uses only dwlDriverVersion from
        /// the result. An ArgumentNullException from any of these methods makes GalvarexPrinters
        /// fall back to empty lists, while other exceptions propagate to its caller.
        /// </summary>
        DRIVER_INFO_6 GetPrinterDriver(string printerName);
    }
}
