using SolvoDex.Services;
using System.Windows.Forms;

namespace GalbeLix
{
    public class FolderBrowserService : IFolderBrowserService
    {
        /// <summary>
        /// The folder chosen by the last ShowSelectFolder that the user confirmed.
        /// </summary>
        public string SelectedPath { get; private set; }

        public bool ShowSelectFolder()
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dlg.SelectedPath;
                return true;
            }
        }
    }
}
