/*
 * Wraps the WPF OpenFileDialog behind IAddFileDialogService so callers can ask for files without
 * touching UI types. Show builds a fresh dialog and keeps it in a field, and GetFileNames reads
 * the selection from that same instance, so Show has to be called first.
 */
using System.Windows;
using System;
using System.Windows.Controls;

using SolvoDex.Services;
using Microsoft.Win32;
using System.Diagnostics;

namespace GalbeLix
{
    public class AddFileDialogService : IAddFileDialogService
    {
        /// <summary>
        /// Holds the most recent dialog between Show and GetFileNames; it stays null until Show
        /// runs.
        /// </summary>
        OpenFileDialog dlg;

        #region IAddFileDialogService Members

        Nullable<bool> IAddFileDialogService.Show(  bool bMultiSelect, string defaultFileName, string defaultExtension, string filter)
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
            // Before any Show call there is no dialog, so an empty array is returned instead of
            // throwing.
            if (dlg == null)
            {
                Trace.WriteLine("AddFileDialogService.GetFileNames: tried to get filenames on a null dialog box");
                return new string[0];
            }

            return dlg.FileNames;
        }

        #endregion
    }   
}
