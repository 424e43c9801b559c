using System;
using AppDataWrapperNS;

namespace SolvoDex.Model.Services
{
    /// <summary>
    /// The engine's render and print queue, with its events, over an engine that can be replaced.
    /// </summary>
    public interface IHPIPEngineService : IAppDataWrapper, IAppDataEvents
    {
        event EventHandler ServiceChanged;

        IAppDataWrapper AppData { get; set; }
    }

    /// <summary>
    /// The printer list, with its events, over a printer manager that can be replaced.
    /// </summary>
    public interface IPrinterMgrService
    {
        event EventHandler ServiceChanged;
        event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler;

        IPrinterManager PrinterMgr { get; set; }

        bool RefreshPrinterList();
        int GetNumAvailablePrinters();
        string GetPrinterFromPos(int pos);
        string GetPrinterDriverNameFromPos(int pos);
        bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, bool erasable);
        void ErasePrinter(string printerName);
        void SaveListOfUserPrinters();
        int GetStackerState(string printerName, out OutputBinStateW state);
    }
}
