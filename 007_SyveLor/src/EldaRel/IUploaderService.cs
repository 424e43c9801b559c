/*
 * Defines a WCF service contract whose operations let a client drive sign-in, web API requests and
 * package submission for preview, upload or printing.
 */
using System.ServiceModel;

namespace EldaRel
{
    [ServiceContract]
    public interface IUploaderService
    {
        [OperationContract]
        bool GetDoNotUpload();

        /// <summary>
        /// WCF returns each out parameter in the reply message, so void operations below still
        /// deliver data such as a URL, progress or a file description.
        /// </summary>
        [OperationContract]
        string Account_GetCurrentUserLogged(out string userName);

        [OperationContract]
        void Account_GetLoginURL(out string url);

        [OperationContract]
        void Account_SignIn(string userName, string password);

        [OperationContract]
        void Account_SessionSignIn(string userName, string password, bool expireSession);

        [OperationContract]
        void Account_SignOut();

        [OperationContract]
        void Account_WebAPIBinaryRequest(string request);

        [OperationContract]
        void Account_WebAPIBinaryProgress(out short progress);

        [OperationContract]
        void Account_WebAPIBinaryDownload(out string fileDescription);

        [OperationContract]
        void Repository_ShowStatus();

        [OperationContract]
        void Repository_SubmitPackageToPrintPreview(string packageName);

        [OperationContract]
        void Repository_SubmitPackageToUpload(string packageName);

        /// <summary>
        /// The print parameters cross the service boundary as an XML string.
        /// </summary>
        [OperationContract]
        void Repository_PrintJob(string packageName, string printerId, string xmlPrintParams);

        [OperationContract]
        void Account_WebAPIRequest(string request, out string response);
    }
}
