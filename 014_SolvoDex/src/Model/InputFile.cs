using SolvoDex.Controllers;
using System.IO;

namespace SolvoDex.Model
{
    /// <summary>
    /// A local file to print together with its label, cleanup flag and scaling mode.
    /// </summary>
    public class InputFile
    {
        public enum ScaleMode
        {
            AsSpecifiedByFile,
            FitToRoll,
        };

        public InputFile(string fileName, string displayName, bool deleteAfterPrinting, ScaleMode scale)
        {
            FileName = fileName;
            DisplayName = displayName;
            DeleteAfterPrinting = deleteAfterPrinting;
            Scale = scale;
        }

        public string FileName { get; private set; }
        public string DisplayName { get; private set; }
        public bool DeleteAfterPrinting { get; private set; }
        public InputFile.ScaleMode Scale { get; private set; }

        public virtual bool FileExists
        {
            get { return System.IO.File.Exists(FileName); }
        }
    }

    /// <summary>
    /// A representation of a file that exists at a remote location (e.g. eprint or google docs),
    /// but which hasn't yet been download to the local machine o_O
    /// 
    /// It doesn't yet exist! ##bangandwhimper##
    /// </summary>
    public class RemoteInputFile : InputFile
    {
        public string FileID { get; private set; }
        public bool IsCheckedInEvent { get; private set; }

        /// <summary>
        /// Remote files have no local path yet, so FileName is empty, scaling follows the file, and
        /// by default they are deleted after printing.
        /// </summary>
        public RemoteInputFile(string fileID, string displayName, bool isSelectedInEvent = false,
            bool deleteAfterPrinting = true)
            : base(string.Empty, displayName, deleteAfterPrinting, ScaleMode.AsSpecifiedByFile)
        {
            FileID = fileID;
            IsCheckedInEvent = isSelectedInEvent;
        }

        /// <summary>
        /// Always reports true, because the file is fetched later and cannot be checked on disk
        /// now.
        /// </summary>
        public override bool FileExists
        {
            get { return true; }
        }
    }
}
