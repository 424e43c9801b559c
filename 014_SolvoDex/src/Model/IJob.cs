namespace SolvoDex.Model
{
    /// <summary>
    /// What a job state acts on.
    /// </summary>
    public interface IJob
    {
        JobState State { get; set; }

        void ExecuteDownload();
        void ExecuteUpload(string packageName, string printerName, string userName);
        void ExecutePrint();
    }
}
