using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace DorleRa
{
  public class WinSpoolInterop : IWinSpoolInterop
  {
    private const int PrinterEnumLocal = 0x00000002;
    private const int PrinterAccessUse = 0x00000008;
    private const int ErrorInsufficientBuffer = 122;

    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd162692(v=vs.85).aspx
    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool EnumPrinters(Int32 flags, [MarshalAs(UnmanagedType.LPTStr)]string name, UInt32 level, IntPtr pPrinterEnum, UInt32 cbBuf, ref UInt32 pcbNeeded, ref UInt32 pcReturned);

    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd162807(v=vs.85).aspx
    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool EnumPorts(String pName, UInt32 level, IntPtr lpbPorts, UInt32 cbBuf, ref UInt32 pcbNeeded, ref UInt32 pcReturned);

    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd183114(v=vs.85).aspx
    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PrinterDefaults pDefault);

    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd144929(v=vs.85).aspx
    [DllImport("winspool.drv", SetLastError = true)]
    private static extern int ClosePrinter(IntPtr hPrinter);

    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd144916(v=vs.85).aspx
    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern int GetPrinterDriver(IntPtr hPrinter, String pEnvironment, UInt32 Level, IntPtr pDriverInfo, UInt32 cbBuf, out UInt32 pcbNeeded); 

    public PrinterInfo2[] EnumPrinters()
    {
      // get size
      uint cbNeeded = 0;
      uint cReturned = 0;
      if (EnumPrinters(PrinterEnumLocal, null, 2, IntPtr.Zero, 0, ref cbNeeded, ref cReturned))
      {
        return null;
      }
      int lastWin32Error = Marshal.GetLastWin32Error();
      if (lastWin32Error == ErrorInsufficientBuffer)
      {
        IntPtr pAddr = Marshal.AllocHGlobal((int)cbNeeded);
        if (EnumPrinters(PrinterEnumLocal, null, 2, pAddr, cbNeeded, ref cbNeeded, ref cReturned))
        {
          PrinterInfo2[] printers = new PrinterInfo2[cReturned];
          long offset = pAddr.ToInt64();
          Type type = typeof(PrinterInfo2);
          int increment = Marshal.SizeOf(type);
          for (int i = 0; i < cReturned; i++)
          {
            printers[i] = (PrinterInfo2)Marshal.PtrToStructure(new IntPtr(offset), type);
            offset += increment;
          }
          Marshal.FreeHGlobal(pAddr);
          return printers;
        }
        lastWin32Error = Marshal.GetLastWin32Error();
      }

      throw new Win32Exception(lastWin32Error);
    }


    public PortInfo2[] GetInstalledPorts()
    {
      // get size
      UInt32 bufferSize = 0;
      UInt32 numberOfPorts = 0;
      if (EnumPorts(null, 2, IntPtr.Zero, 0, ref bufferSize, ref numberOfPorts))
      {
        throw new Exception("EnumPorts should fail!");
      }
      int lastWin32Error = Marshal.GetLastWin32Error();
      if (lastWin32Error == ErrorInsufficientBuffer)
      {
        IntPtr pAddr = Marshal.AllocHGlobal((int)bufferSize);
        if (EnumPorts(null, 2, pAddr, bufferSize, ref bufferSize, ref numberOfPorts))
        {
          IntPtr ptr = pAddr;
          PortInfo2[] data = new PortInfo2[numberOfPorts];
          for (int i = 0; i < numberOfPorts; i++)
          {
            data[i] = (PortInfo2)Marshal.PtrToStructure(ptr, typeof(PortInfo2));
            ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(typeof(PortInfo2)));
          }
          Marshal.FreeHGlobal(pAddr);
          return data;
        }
        else
        {
          throw new Win32Exception(Marshal.GetLastWin32Error());
        }
      }
      throw new Win32Exception(lastWin32Error);
    }


    public DRIVER_INFO_6 GetPrinterDriver(string printerName)
    {
      DRIVER_INFO_6 retVal = new DRIVER_INFO_6();

      PrinterDefaults printerDefaults = new PrinterDefaults()
      {
        pDatatype = IntPtr.Zero,
        pDevMode = IntPtr.Zero,
        DesiredAccess = PrinterAccessUse
      };

      IntPtr hPrinter = IntPtr.Zero;
      if (OpenPrinter(printerName, out hPrinter, ref printerDefaults) == 0)
      {
        // OpenPrinter failed
        return retVal;
      }

      if (hPrinter == IntPtr.Zero)
      {
        return retVal;
      }

      uint cbNeeded;
      uint cbBuf = 0;
      GetPrinterDriver(hPrinter, null, 6, IntPtr.Zero, cbBuf, out cbNeeded);

      cbBuf = cbNeeded;

      IntPtr pDrvInfo = Marshal.AllocHGlobal((int)cbNeeded);

      if (GetPrinterDriver(hPrinter, null, 6, pDrvInfo, cbBuf, out cbNeeded) != 0)
      {
        retVal = (DRIVER_INFO_6)Marshal.PtrToStructure(pDrvInfo, typeof(DRIVER_INFO_6));
      }

      ClosePrinter(hPrinter);

      Marshal.FreeHGlobal(pDrvInfo);

      return retVal;
    }
  }
}
