/*
 * Declares the balloon notification kinds and the read-only data a balloon view shows: document
 * name, printer, outcome and kind.
 */
namespace ViewModel
{
    public enum BalloonStatus
    {
        Default,
        SentToPrint, 
        FailedToPrint,
        UploadCompleted,
        UploadFailed
    }

    public interface IBalloonWindowViewModel
    {
        string DocumentName { get; }
        string RemotePrinterName { get; }
        bool IsSuccessfullyAction { get;}
        BalloonStatus BalloonStatus { get; }
    }
}
