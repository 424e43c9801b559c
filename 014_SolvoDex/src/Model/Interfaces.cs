using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    /// <summary>
    /// The printer list of this computer and what the engine knows of each printer.
    /// </summary>
    public interface IPrinterManager
    {
        event OnNewPrinterAddedEventHandler onNewPrinterAddedEventHandler;

        bool Init();
        bool RefreshPrinterList();
        int GetNumAvailablePrinters();
        string GetPrinterFromPos(int pos);
        string GetPrinterDriverNameFromPos(int pos);
        bool AddNewPrinter(string printerName, string printerDriverName, string printerID, int connection_type, string sn, string address, bool erasable);
        void ErasePrinter(string printerName);
        void SaveListOfUserPrinters();
        IPrinterMgr PrinterMgr();
        string GetPrinterFWVersion(string refPrinterName);
        string GetPrinterSerialNumber(string refPrinterName);
        string GetPrinterURL(string printerID);
        bool IsRollStandard(float lmWidthIn, MediumProperties medium);
        bool QueryAliveStatus(string printerID);
        int QueryMedium(string printerName, List<MediumProperties> mediums);
        int QueryMediumSheets(string printerName, List<MediumProperties> mediums);
        int GetStackerState(string printerName, out OutputBinStateW state);
    }

    /// <summary>
    /// The printers of this computer, ready once PrintersAvailable is raised.
    /// </summary>
    public interface IPrinterRepository
    {
        event EventHandler PrintersAvailable;

        IPrinterManager PrinterMgr { get; }

        ReadOnlyCollection<IPrinter> Printers { get; }
    }

    /// <summary>
    /// Finds network printers and adds them to the printer list.
    /// </summary>
    public interface IDiscovery
    {
        event EventHandler DiscovererReady;

        DriverlessPrinter RunDiscovery(IPAddress ipAdr, BackgroundWorker bgWorker);
        DriverlessPrinter RunDiscovery(string hostname, BackgroundWorker bgWorker);
        List<DriverlessPrinter> RunGlobal(BackgroundWorker bgWorker);
        bool Commit(DriverlessPrinter printer);
    }
}
