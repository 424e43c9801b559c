using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// The imaging engine's job queue: render (analyse) a job file, print a rendered job. Both
    /// calls only queue the work; its outcome comes through the IAppDataEvents events.
    /// </summary>
    public interface IAppDataWrapper
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsReady();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SendRenderJob(string pFileName, int id);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SendPrintJob(WrapperJob pWJob, string printerName, bool bCollate, List<PageWrapper> pageWrapperList, PaperOptions paperOptions, RollSelectionW currentMediaSourceTypeBidi, bool allowsPassthrough);

        void CancelPendingTasks();
    }

    /// <summary>
    /// The events of an IAppDataWrapper; they are raised on the engine's thread.
    /// </summary>
    public interface IAppDataEvents
    {
        event OnStartRenderEventHandler onStartRenderEventHandler;
        event OnStartPrintEventHandler onStartPrintEventHandler;
        event EndRenderEventHandler endRenderEventHandler;
        event EndPrintingEventHandler endPrintingEventHandler;
        event OnProgressEventHandler onProgressEventHandler;
        event OnJobErrorEventHandler onJobErrorEventHandler;
        event OnQueueDepletedEventHandler onQueueDepletedEventHandler;
    }
}
