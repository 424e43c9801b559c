/*
 * Declares the COM-visible, dispatch-only contract for finding printers that need no installed
 * driver, and the DriverlessPrinter record it hands back. Searches cover the whole network, a
 * single IP address or a host name. GetList returns the found printers as DriverlessPrinter
 * objects, and Commit takes one of them back. Progress is raised through an event that carries the
 * current position and range.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace AppDataWrapperNS
{
     /// <summary>
     /// A printer that discovery found on the network; it prints without an installed driver.
     /// Its name is the device's own, which is also its model.
     /// </summary>
     public class DriverlessPrinter
     {
         /// <summary>
         /// The discovered name fills both FriendlyName and Model. Only FriendlyName keeps a public
         /// setter, so renaming a printer leaves its Model unchanged.
         /// </summary>
         public DriverlessPrinter(string name, string address, string hostName, string serialNumber, string fwVersion, bool isUPDPCL6Printer, string printerID, int connectionType, uint index)
         {
             FriendlyName = name;
             Model = name;
             Address = address;
             HostName = hostName;
             SerialNumber = serialNumber;
             FWVersion = fwVersion;
             IsUPDPCL6Printer = isUPDPCL6Printer;
             PrinterID = printerID;
             ConnectionType = connectionType;
             Index = index;
         }

         public string FriendlyName { get; set; }
         public string Model { get; private set; }
         public string Address { get; private set; }
         public string HostName { get; private set; }
         public string SerialNumber { get; private set; }
         public string FWVersion { get; private set; }
         public bool IsUPDPCL6Printer { get; private set; }
         public string PrinterID { get; private set; }
         public int ConnectionType { get; private set; }
         public uint Index { get; private set; }
     }

     [ComVisible(true)]
     public delegate void OnDiscoveryProgressEventHandler(uint curProgress, uint curRange);

     [ComVisible(true)]
     [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
     [GuidAttribute("3cf9cb95-36f0-4c05-8a56-a0c9a54e02ba")]
     public interface IPrinterDiscoverer
     {
         /// <summary>
         /// Every bool result in this interface is marshalled as a single byte (U1) rather than the
         /// interop default width.
         /// </summary>
         [return: MarshalAs(UnmanagedType.U1)]
         bool IsAvailable();

         [return: MarshalAs(UnmanagedType.U1)]
         bool GeneralSearch();

         [return: MarshalAs(UnmanagedType.U1)]
         bool SearchByIP(string pIPAddress);

         [return: MarshalAs(UnmanagedType.U1)]
         bool SearchByHostName(string pHostName);

         List<DriverlessPrinter> GetList();

         [return: MarshalAs(UnmanagedType.U1)]
         bool Commit(DriverlessPrinter printer);

         /// <summary>
         /// Handlers receive only curProgress and curRange, with no printer or job reference.
         /// </summary>
         event OnDiscoveryProgressEventHandler onProgressEventHandler;

     }

}
