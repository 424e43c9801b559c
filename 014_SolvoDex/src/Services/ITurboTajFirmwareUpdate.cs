using SolvoDex.Model;

namespace SolvoDex.Services
{
    /// <summary>
    /// Abstracted method to handle the ASW file firmware upgrading of the
    /// printer object.
    /// </summary>
    public interface ITurboTajFirmwareUpdate
    {
        /// <summary>
        /// Shows the specified file to the printer dependency injection
        /// object. Downloading and uploading according time it takes.
        /// </summary>
        /// <param name="printer">Printer object to upgrade</param>
        /// <param name="ttajUrl">File name ASW package</param>
        /// <returns>True if the process could be finished, false otherwise.</returns>
        bool Show(IPrinter printer, string ttajUrl, string ttajMD5Hash);
    }
}
