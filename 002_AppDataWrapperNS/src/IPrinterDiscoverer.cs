using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace AppDataWrapperNS
{
     [ComVisible(true)]
     public delegate void OnDiscoveryProgressEventHandler(uint curProgress, uint curRange);

     /// <summary>
     /// This is a dispatch-only interface. COM clients bind its members by name at run time, so
     /// renaming a member breaks them even though the GUID is unchanged.
     /// </summary>
     [ComVisible(true)]
     [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
     [GuidAttribute("3cf9cb95-36f0-4c05-8a56-a0c9a54e02ba")]
     public interface IPrinterDiscoverer
     {
         /// <summary>
         /// Each bool here crosses as one byte (U1), not a four-byte BOOL.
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

         event OnDiscoveryProgressEventHandler onProgressEventHandler;

     }

}
