/*
 * Shows a WPF open-file dialog and returns the picks in two steps: Show creates, configures and
 * displays a new dialog and keeps it, then GetFileNames reads that dialog's selection.
 */
using SolvoDex.Services;
using Microsoft.Win32;
using System.Diagnostics;

namespace GalbeLix
{
    public class AddFileDialogService : IAddFileDialogService
    {
        OpenFileDialog dlg;

        bool? IAddFileDialogService.Show(bool bMultiSelect, string defaultFileName,
                                        string defaultExtension, string filter)
        {
            dlg = new OpenFileDialog();
            dlg.Multiselect = bMultiSelect;
            dlg.FileName = defaultFileName;
            dlg.DefaultExt = defaultExtension;
            dlg.Filter = filter;
            return dlg.ShowDialog();
        }

        string[] IAddFileDialogService.GetFileNames()
        {
            // Before any Show call there is no dialog, so an empty array is returned and the
            // misuse is only traced.
            if (dlg == null)
            {
                Trace.WriteLine("AddFileDialogService.GetFileNames: tried to get filenames on a null dialog box");
                return new string[0];
            }
            else
                return dlg.FileNames;
        }
    }
}
