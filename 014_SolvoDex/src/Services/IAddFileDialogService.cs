namespace SolvoDex.Services
{
    /// <summary>
    /// The dialog that asks the user for files to add.
    /// </summary>
    public interface IAddFileDialogService
    {
        /// <summary>
        /// True when the user chose files.
        /// </summary>
        bool? Show(bool bMultiSelect, string defaultFileName, string defaultExtension, string filter);

        string[] GetFileNames();
    }
}
