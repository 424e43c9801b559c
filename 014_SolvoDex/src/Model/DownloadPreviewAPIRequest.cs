/*
 * Asks the remote API for the preview image of one page of a job. It builds a GET on the
 * previewJob command, keyed by file id and page number, and hands that command to the base class
 * download.
 */
using System.Diagnostics;

namespace SolvoDex.Model
{
    public class DownloadPreviewAPIRequest : BinaryFileAPIRequest
    {
        private RestApiCommand m_restApiCommand;

        public int PageNumber { get; set; }

        public DownloadPreviewAPIRequest(IProxy proxy)
            : base(proxy)
        {
            m_restApiCommand = new RestApiCommand();
            FileID = string.Empty;
            // Page numbers start at 1; JobDownloader also counts pages from 1.
            PageNumber = 1;
        }

        public override bool DownloadSync()
        {
            if (string.IsNullOrEmpty(FileID))
            {
                Trace.WriteLine("Requesting a file without providing a file id");
                return false;
            }

            // The command object is kept between calls, so its query is reset and rebuilt each
            // time; this lets one request be downloaded again with a different PageNumber.
            m_restApiCommand.ResetQuery();
            m_restApiCommand.Type = SolvoDex.Model.RestApiCommand.REQUEST_TYPE.GET;
            m_restApiCommand.UseUserIDToken();
            m_restApiCommand.Command = "previewJob";
            m_restApiCommand.UseSessionToken = true;
            m_restApiCommand.FieldsFileID = FileID;
            m_restApiCommand.SetKeyValue("pageNumber", PageNumber.ToString());

            this.RestApiCommand = m_restApiCommand;
            return base.DownloadSync();
        }

        public string PreviewPath
        {
            get { return GetPathToReturnedFile(); }
        }
    }
}
