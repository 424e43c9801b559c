/*
 * Preview window for one page of a print job, driven by a FilePreviewViewModel that must already
 * be its DataContext when it loads. On load it opens the job file and the page thumbnail and hands
 * both to DocumentFactory to build the viewer's document, then queues a fit-to-page once layout
 * has run. A zoom combo box takes preset items or typed percentages from 1 to 999, checked before
 * a Zoom command is sent to the viewer. Crop buttons and render-status events are forwarded to the
 * view model, and closing the window resets the view model's status through Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IXVEVO.Windows.Controls;
using IXVEVO.Windows.Documents;
using SolvoDex;
using SolvoDex.Model;
using SolvoDex.Utils;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Commit baseline")]
    public partial class FilePreviewDialog : Window, IDisposable {
        public FilePreviewDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs from Window_Closed; the cast fails if DataContext is no longer a
        /// FilePreviewViewModel.
        /// </summary>
        public void Dispose() {
            var filePreviewVM = (FilePreviewViewModel)DataContext;
            filePreviewVM.ResetStatus();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000", Justification = "In this case, ownership of the instance, if it is created, is conferred to the DocumentViewer's Document member.  The DocumentViewer will Dispose the object when it is no longer using it.")]
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            var filePreviewVM = (FilePreviewViewModel)DataContext;
            // The job stream is not disposed here because the viewer's document takes ownership of
            // it; it is opened outside the try, so a missing job file throws out of the handler
            // instead of showing the preview message.
            var fileStream = System.IO.File.Open(filePreviewVM.JobPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            var pageDimensions = filePreviewVM.CurrentPageVM.Size;
            // The view model gives the page size in inches, and both sides are converted to WPF
            // units before reaching the document factory.
            Size pageDimension = new Size(Unit.ConvertToWPFUnits(pageDimensions.Width, Unit.Standard.Inch), Unit.ConvertToWPFUnits(filePreviewVM.CurrentPageVM.Size.Height, Unit.Standard.Inch));
            try {
                using (var thumbnailStream = System.IO.File.Open(filePreviewVM.CurrentPageVM.Thumbnail, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    // The view model's page numbers start at 1 while the factory takes a
                    // zero-based ushort index, so page 1 becomes 0; a PageNumber of 0 would wrap
                    // to 65535.
                    Viewer.Document = DocumentFactory.OpenDocument(fileStream, (ushort)(filePreviewVM.CurrentPageVM.PageNumber - 1), pageDimension, thumbnailStream, filePreviewVM.CropBox);
                }
            }
            catch (Exception) {
                // Any failure opening the thumbnail or building the document shows a not-available
                // message and closes the window, skipping the fit-to-page step.
                string appPrettyName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Hand;
                SolvoDexMessageBox.Show(Constants.getLiteralString("litDetailedPreviewNotAvailable"), appPrettyName, button, icon);
                Close();
                return;
            }

            // Queued at Loaded priority so the fit runs only after the viewer holds the new
            // document.
            Dispatcher.BeginInvoke(new Action(DoFitPictureToPage), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void Window_Closed(object sender, EventArgs e) {
            Dispose();
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // The rendering warning popup follows the pointer, placed 8 units right of and below
            // its position relative to the viewer.
            var pt = e.GetPosition(Viewer);
            if (RenderingWarningPopup != null) {
                RenderingWarningPopup.HorizontalOffset = pt.X + 8;
                RenderingWarningPopup.VerticalOffset = pt.Y + 8;
            }
        }

        private bool ValidateActualSizeInput(string input) {
            input = input.Trim();
            // Accepts 1 to 999 without leading zeros, with an optional trailing %, after trimming:
            // "250" and "250%" pass, while "0", "050", "1000" and "12.5%" fail.
            string pattern = @"^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])$";  // Whole numbers between 1-999
            pattern += "|^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])%$";       // w/ optional % at the end

            var regex = new Regex(pattern);

            Match m = regex.Match(input);

            if (!m.Success) {
                string appPrettyName = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Hand;
                // The localized text holds the two-character sequences \r\n literally, so they are
                // turned into real line breaks before display.
                string errMessage = Constants.getLiteralString("litCustomZoomError").Replace("\\r\\n", Environment.NewLine);
                MessageBox.Show(errMessage, appPrettyName, button, icon);
            }

            return m.Success;
        }

        void cmbCustomSize_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // A change that only removes the selection adds no item and is ignored.
            if (e.AddedItems.Count == 0) {
                return;
            }

            // Each item is taken to be a ComboBoxItem whose Parent is the combo box.
            var newSelectionComboItem = (ComboBoxItem)e.AddedItems[0];
            var cmb = (ComboBox)newSelectionComboItem.Parent;

            // Set the combo's text depending on the selected item
            if (newSelectionComboItem.Tag != null) {
                // Tagged items are actions rather than zoom levels: ActualSize ends as 100% and
                // continues to validation, and any other tag leaves the current text unchanged.
                if (newSelectionComboItem.Tag.ToString() == "ActualSize") {
                    //this needs to be done for it to "notice" we really selected 100% even if it was what it was...
                    cmb.Text = "99.999%";
                    cmb.Text = "100%";
                } else if (newSelectionComboItem.Tag.ToString() == "FitToScreen") {
                    // FitToScreen returns before the Zoom command so the fit is not overridden by
                    // a 100% zoom.
                    cmb.Text = "100%";
                    DoFitPictureToPage();
                    return;
                }
            } else {
                cmb.Text = newSelectionComboItem.Content.ToString();
            }

            // Invalid text such as "0%" or "1500" shows the error and is replaced by the view
            // model's current zoom, which then goes through the parse below.
            if (!ValidateActualSizeInput(cmb.Text)) {
                //revert
                var fpvm = (FilePreviewViewModel)DataContext;
                cmb.Text = fpvm.FormattedCurrentZoomFactor;
            }

            // The following will fire the zoom command if input is valid
            double newZoom;
            // The % is stripped and parsed with invariant culture, so "150%" sends 150.0, and only
            // when the viewer can execute Zoom.
            if (double.TryParse(cmb.Text.Replace("%", string.Empty), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out newZoom) && NavigationCommands.Zoom.CanExecute(newZoom, Viewer)) {
                NavigationCommands.Zoom.Execute(newZoom, Viewer);
            }
        }

        // NB: Required to perform fit to width due to initialization restriction of the Command (see note below)
        private void DoFitPictureToPage() {
            //  Note: This command can only be used when a document is loaded into the DocumentViewer instance,
            //        so on load it is scheduled through Dispatcher.BeginInvoke.
            RoutedUICommand fitPictureToPage = DocumentViewer.FitToMaxPagesAcrossCommand;
            // The parameter 1 fits a single page across the viewer's width.
            fitPictureToPage.Execute(1, Viewer);
        }

        /*
         * Event handlers for button clicks for the batch of 3 crop buttons
         * Note that I could have used the 3 ICommands directly, but doing this
         * gives us something to set a breakpoint on
         */
        private void ResetCrop(object sender, RoutedEventArgs e) {
            ((FilePreviewViewModel)DataContext).ResetCropCommand.Execute(null);
        }
        private void ApplyCrop(object sender, RoutedEventArgs e) {
            ((FilePreviewViewModel)DataContext).ApplyCropCommand.Execute(null);
        }
        private void CloseCrop(object sender, RoutedEventArgs e) {
            ((FilePreviewViewModel)DataContext).CloseCropCommand.Execute(null);
        }

        /// <summary>
        /// IsRenderPending is true while the viewer reports rendering not ready and false once it
        /// is.
        /// </summary>
        private void OnRenderingStatusChanged(object sender, IXVEVO.Windows.Controls.RenderStatusEventArgs e) {
            ((FilePreviewViewModel)DataContext).IsRenderPending = !e.IsReady; ;
        }
    }
}
