/*
 * Lists the states a remote print job can report, with fixed numbers.
 */
namespace EldaRel
{
    public enum RemotePrintJobStatus
    {
        Completed = 0,
        Processing = 1,
        Failed = 2,
        NA = 3
    }
}
