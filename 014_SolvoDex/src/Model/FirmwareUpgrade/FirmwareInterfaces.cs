using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace SolvoDex.Model.FirmwareUpgrade
{
    /// <summary>
    /// Fetches a firmware file and checks it against its MD5 hash.
    /// </summary>
    public interface IFirmwareDownload
    {
        void StartDownloadAsync(Action<FirmwareDownloadResult> downloadCompleted, Action<DownloadProgressChangedEventArgs> progress);
        void CancelAsync();
    }

    /// <summary>
    /// Sends a firmware file to a printer.
    /// </summary>
    public interface IFirmwareUpload
    {
        void StartUploadAsync(Action<bool> uploadCompleted, Action<UploadProgressChangedEventArgs> progress);
        void CancelAsync();
    }

    public class FirmwareDownloadResult
    {
        public Stream Stream { get; set; }
        public bool IsDownloadedCorrectly { get; set; }
    }

    /// <summary>
    /// Progress of a firmware download: the percentage and the bytes received of the total.
    /// </summary>
    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public DownloadProgressChangedEventArgs(int progressPercentage, object userState, long bytesReceived, long totalBytesToReceive)
            : base(progressPercentage, userState)
        {
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }

        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; }
    }

    /// <summary>
    /// Progress of a firmware upload: the percentage and the bytes sent of the total.
    /// </summary>
    public class UploadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public UploadProgressChangedEventArgs(int progressPercentage, object userState, long bytesSent, long totalBytesToSend)
            : base(progressPercentage, userState)
        {
            BytesSent = bytesSent;
            TotalBytesToSend = totalBytesToSend;
        }

        public long BytesSent { get; private set; }
        public long TotalBytesToSend { get; private set; }
    }

    /// <summary>
    /// A connection to a printer's port.
    /// </summary>
    public interface ISocket
    {
        bool Open();
        int Send(byte[] buffer, int offset, int size);
        void Close();
    }

    public interface IWebRequest
    {
        IWebResponse GetResponse();
    }

    public interface IWebResponse
    {
        Stream GetResponseStream();
        long ContentLength { get; }
    }

    public interface IInternetChecker
    {
        bool IsConnectedToInternet { get; }
    }

    /// <summary>
    /// An HTTP request of System.Net for the address given, sent with the application's user agent.
    /// </summary>
    public class RealWebRequest : IWebRequest
    {
        private readonly HttpWebRequest m_request;

        public RealWebRequest(Uri uri, string userAgent)
        {
            m_request = (HttpWebRequest)WebRequest.Create(uri);
            m_request.UserAgent = userAgent;
        }

        public IWebResponse GetResponse()
        {
            return new RealWebResponse(m_request.GetResponse());
        }
    }
}
