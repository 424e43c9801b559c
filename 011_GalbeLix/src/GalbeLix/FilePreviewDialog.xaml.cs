namespace GalbeLix
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using IXVEVO.Windows.Controls;
    using IXVEVO.Windows.Documents;
    using SolvoDex.Model;
    using SolvoDex.Utils;
    using SolvoDex.ViewModel;
    using Constants = SolvoDex.Constants;

    /// <summary>
    /// Interaction logic for FilePreviewDialog.xaml
    /// </summary>
    public partial class FilePreviewDialog : Window, IDisposable
    {
        public FilePreviewDialog(FilePreviewViewModel filePreviewViewModel)
        {
            // DataContext is set before InitializeComponent so the XAML bindings see the view
            // model from the start.
            DataContext = filePreviewViewModel;
            
            InitializeComponent();
        }

        #region Cleanup

        /// <summary>
        /// Called from Window_Closed, so the view model status is reset whenever the window closes.
        /// </summary>
        public void Dispose()
        {
            ((FilePreviewViewModel)DataContext).ResetStatus();
        }
        #endregion

        #region Service Methods
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = (FilePreviewViewModel)DataContext;
            // The page size is held in tenths of a millimetre; WPF units are 1/96 inch. For
            // example, 2100 (210 mm) becomes about 793.7.
            var pageSize = new Size(
                Unit.ConvertToWPFUnits(vm.CurrentPageVM.Size.Width, Unit.Standard.TenthMillimeters),
                Unit.ConvertToWPFUnits(vm.CurrentPageVM.Size.Height, Unit.Standard.TenthMillimeters));

            try
            {
                var jobStream = File.Open(vm.JobPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                using (var thumbStream = File.Open(vm.CurrentPageVM.Thumbnail, FileMode.Open,
                   FileAccess.Read, FileShare.Read))
                {
                    // PageNumber is 1-based and the document index is 0-based, so page 1 opens
                    // index 0. thumbStream is closed as soon as OpenDocument returns.
                    Viewer.Document = DocumentFactory.OpenDocument(
                        jobStream, (ushort)(vm.CurrentPageVM.PageNumber - 1), pageSize, thumbStream, vm.CropBox);
                }
            }
            catch (Exception)
            {
                // Any failure opening either file or the document shows an error and closes the
                // dialog. The fit request below is then never posted.
                var caption = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;
                SolvoDexMessageBox.Show(Constants.getLiteralString("litDetailedPreviewNotAvailable"), caption, button, icon);
                Close();
                return;
            }

            // Post fit to page request in the message pump. Else we get wrong PageSize while computing zoom factors

            Dispatcher.BeginInvoke(
                new Action(DoFitPictureToPage),
                DispatcherPriority.Loaded);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // For safety, clean up the image artifacts forecfully
            Dispose();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            var location = e.GetPosition(Viewer);

            if (RenderingWarningPopup != null)
            {
                // Offsets are relative to Viewer (Placement Relative), so the warning trails the
                // pointer 8 units right and 8 units down, clear of the cursor.
                RenderingWarningPopup.HorizontalOffset = location.X + 8;
                RenderingWarningPopup.VerticalOffset = location.Y + 8;
            }
        }

        private bool ValidateActualSizeInput(string input)
        {
            // Allwed characters: Only 1% - 999%
            input = input.Trim();
            // Accepts 1 to 999 without leading zeros, optionally followed by %. The input is
            // trimmed first, so " 50% " and "999" pass, while "0", "050", "1000" and "12.5" fail.
            const string regExPattern = @"^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])$";
            const string regExPercentPattern = regExPattern + @"|^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])\%$";

            var match = Regex.Match(input, regExPercentPattern);
            if (!match.Success)
            {
                var caption = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");                
                var button = MessageBoxButton.OK;
                var icon = MessageBoxImage.Error;

                // The literal stores "\r\n" as escaped text, which is turned into real line breaks
                // here.
                var message = Constants.getLiteralString("litCustomZoomError").Replace("\\r\\n", Environment.NewLine);

                MessageBox.Show(message, caption, button, icon);
            }

            return match.Success;
        }

        private void cmbCustomSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No item is added when the selection is cleared, for example while the user types
            // free text.
            if(e.AddedItems.Count == 0)
            {
                // No new items anything reset, so return
                return;
            }

            var selectedItem = (ComboBoxItem)e.AddedItems[0];
            var combo = (ComboBox)selectedItem.Parent;
            if (selectedItem.Tag != null)
            {
                if (selectedItem.Tag.ToString() == "ActualSize")
                {
                    // Dont ask me why am I doing this. If I dont do this way, A totally differnet event is firing!
                    combo.Text = "99.999%";
                    combo.Text = "100%";
                }
                else if (selectedItem.Tag.ToString() == "FitToScreen")
                {
                    combo.Text = "100%";
                    // This messes up the zoom drop down value. So, we need to fuss around in the spy function instead of using commands
                    DoFitPictureToPage();
                    // Fit bypasses validation and the Zoom command, so the box reads 100% whatever
                    // the fitted zoom is.
                    return;
                }
            }
            else
            {
                // Items without a Tag use their displayed content as the zoom text.
                combo.Text = selectedItem.Content.ToString();
            }

            if (!ValidateActualSizeInput(combo.Text))
            {
                // Custom input validation error. Restore combo box value
                combo.Text = ((FilePreviewViewModel)DataContext).FormattedCurrentZoomFactor;
            }

            double parsedValue;
            // The invariant culture keeps "100%" parsing as 100 regardless of the user's locale.
            var success = double.TryParse(
                combo.Text.Replace("%", string.Empty), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out parsedValue);
            
            var cmd = NavigationCommands.Zoom;
            // The Zoom command takes a percentage, for example 150 for 150%.
            if (success && cmd.CanExecute(parsedValue, Viewer))
            {
                cmd.Execute(parsedValue, Viewer);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Desperate times require desperate measures!
        /// </summary>
        private void DoFitPictureToPage()
        {
            var cmd = DocumentViewer.FitToMaxPagesAcrossCommand;
            // Fits exactly one page across the viewer's width.
            cmd.Execute(1, Viewer);
        }
        
        /// <summary>
        /// Reset the crop box to full page
        /// </summary>
        private void ResetCrop(object sender, RoutedEventArgs e)
        {
            ((FilePreviewViewModel)DataContext).ResetCropCommand.Execute(null);
        }

        /// <summary>
        /// Persist CropBox and Ink settings
        /// </summary>
        private void ApplyCrop(object sender, RoutedEventArgs e)
        {
            ((FilePreviewViewModel)DataContext).ApplyCropCommand.Execute(null);
        }

        /// <summary>
        /// Close the window without saving
        /// </summary>
        private void CloseCrop(object sender, RoutedEventArgs e)
        {
            ((FilePreviewViewModel)DataContext).CloseCropCommand.Execute(null);
        }

        /// <summary>
        /// The pending flag is the inverse of the viewer's ready state and is updated on every
        /// rendering status change.
        /// </summary>
        private void OnRenderingStatusChanged(object sender, RenderStatusEventArgs e)
        {
            ((FilePreviewViewModel)DataContext).IsRenderPending = !e.IsReady;
        }
        #endregion
    }
}
