/*
 * Uploads a package for an event and tells the caller whether the upload was cancelled.
 */
namespace FenroNor
{
    public interface IUploaderProcess
    {
        string UploadPackage(string eventId, out bool cancelledUpload); // return completion status
    }
}
