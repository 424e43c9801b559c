using System.Runtime.InteropServices;


namespace AppDataWrapperNS
{
     [ComVisible(true)]
     public delegate void OnNewPrinterAddedEventHandler(string printerName);

     /// <summary>
     /// COM clients locate this interface by this fixed GUID. Changing it, or renaming members of
     /// this dispatch interface, breaks existing callers.
     /// </summary>
     [ComVisible(true)]
     [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
     [GuidAttribute("989699b3-ef5a-4aec-b0ab-ce9caf5878e3")]
     public interface IPrinterMgr
     {

         [return: MarshalAs(UnmanagedType.U1)]
         bool Init();

         [return: MarshalAs(UnmanagedType.U1)]
         bool RefreshPrinterList();

         int GetNumAvailablePrinters();
         string GetPrinterFromPos(int pos);
         string GetPrinterDriverNameFromPos(int pos);


         event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler;

         /// <summary>
         /// erasable is marshalled as one byte, matching the U1 bool returns. The connection type
         /// crosses as a plain int.
         /// </summary>
         [return: MarshalAs(UnmanagedType.U1)]
         bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, [MarshalAs(UnmanagedType.U1)] bool erasable);
         void ErasePrinter(string printerName);
         void SaveListOfUserPrinters();

         PompeiusWrapper GetPompeius();
     }

}
