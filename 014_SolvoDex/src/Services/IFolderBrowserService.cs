namespace SolvoDex.Services
{
    /// <summary>
    /// Abstraction of the service to navigate in the filesystem using
    /// the folder browser utility
    /// </summary>
    public interface IFolderBrowserService
    {
        /// <summary>
        /// Holds the folder chosen by the last call to ShowSelectFolder; there is no setter.
        /// </summary>
        string SelectedPath { get;  }

        bool ShowSelectFolder();
    }
}
