/*
 * Downloads a printer firmware file into a local file and sends it to the printer, through a
 * wizard window driven by a FirmwareUpgradeController. Show picks a socket from the printer's
 * connection: TCP port 9100 for driverless TCP/IP printers, or a driver socket by friendly name
 * otherwise. One file stream is shared by the download and upload objects and is closed when Show
 * returns. The result is the controller's success flag after the download command has run.
 */
using SolvoDex;
using SolvoDex.Model;
using SolvoDex.Services;
using SolvoDex.Utils;
using System;
using System.Windows;
using System.IO;
using GalbeLix.FirmwareUpgrade;
using SolvoDex.Model.FirmwareUpgrade;
using SolvoDex.ViewModel.Firmware;

namespace GalbeLix
{
    public class TurboTajFirmwareUpdateService : BaseBlurrScreenService, ITurboTajFirmwareUpdate
    {
        private readonly string userAgent;

        public TurboTajFirmwareUpdateService(Window parent, string userAgent) : base(parent)
        {
            this.userAgent = userAgent;
        }

        /// <summary>
        /// Returns false without building the wizard when a driverless printer is not on TCP/IP.
        /// Otherwise the result comes from the controller.
        /// </summary>
        public bool Show(IPrinter printer, string ttajUrl, string ttajMD5Hash)
        {
            // The firmware folder under the app data directory is created when missing;
            // CreateDirectory does nothing if it already exists.
            string firmwareDir = Path.Combine(SolvoDexDirUtils.GetSolvoDexAppDataDir(), "firmware");
            Directory.CreateDirectory(firmwareDir);

            // The file is named after the printer model, so model X writes to firmware\X.plt.
            // OpenOrCreate reuses an existing file of that name.
            string firmwareFilePath = Path.Combine(firmwareDir, printer.ModelName + ".plt");
            Stream firmwareDestinationStream = new FileStream(firmwareFilePath, FileMode.OpenOrCreate);
            try
            {
                IWebRequest request = new RealWebRequest(new Uri(ttajUrl), userAgent);

                ISocket socket = null;
                if (printer.IsDriverless)
                {
                    if (printer.ConnectionType.Equals("CT_TCPIP"))
                    {
                        string[] printerInfo = printer.PrinterURL.Split(':');
                        if (printerInfo.Length == 0)
                        {
                            System.Diagnostics.Trace.WriteLine("Could not get IP Address for printer: " + printer.ModelName);
                            return false;
                        }
                        string ipAddress = printerInfo[0];

                        // Port 9100 is the common raw printing port.
                        socket = new TCPSocket(ipAddress, 9100);
                    }
                    else
                    {
                        // A driverless printer on any other connection type returns false here.
                        return false;
                    }
                }
                else
                {
                    socket = new DriverSocket(printer.FriendlyName);
                }

                // The same stream is passed to both objects, and the download also receives the
                // expected MD5 hash.
                IFirmwareDownload firmwareDownload = new FirmwareDownload(firmwareDestinationStream, request, ttajMD5Hash);
                IFirmwareUpload firmwareUpload = new FirmwareUpload(firmwareDestinationStream, socket);
                IInternetChecker internetChecker = new RealInternetChecker();

                IFirmwareDownloadViewModel firmwareDownloadViewModel = new FirmwareDownloadViewModel(firmwareDownload, internetChecker);
                IFirmwareUploadViewModel firmwareUploadViewModel = new FirmwareUploadViewModel(firmwareUpload);

                INavigationWindow navigationWindow = new FirmwareUpgradeWindow();

                // Each factory builds a fresh wizard page on demand, and the controller decides
                // which one to show.
                FirmwareUpgradeController firmwareUpgradeController = new FirmwareUpgradeController(firmwareDownloadViewModel, firmwareUploadViewModel, navigationWindow,
                                                                                                    () => new FirmwareDownloadPage(), // showDownloadPage
                                                                                                    () => new FirmwareUploadPage(), // showProgressPage
                                                                                                    () => new FirmwareUpgradeCancelPage(), // showProgressCancelPage
                                                                                                    () => new FirmwareUpgradeNoConnectionPage());  // showNoConnectionPage
                // The view models get the controller after it is built, because the controller's
                // constructor needs the view models first.
                firmwareDownloadViewModel.Controller = firmwareUpgradeController;
                firmwareUploadViewModel.Controller = firmwareUpgradeController;

                if (parent != null)
                {
                    // The parent is cast to IWindow, so a parent window that does not implement it
                    // makes this cast throw.
                    firmwareUpgradeController.NavigationWindow.WindowOwner = (IWindow)parent;

                    CreateBlurEffect();

                    if (firmwareUpgradeController.DownloadFirmwareCommand.CanExecute(null))
                        firmwareUpgradeController.DownloadFirmwareCommand.Execute(null);
                
                    // The blur is removed as soon as Execute returns, and the success flag is read
                    // right after.
                    DeleteBlurEffect();
                }
                else if (firmwareUpgradeController.DownloadFirmwareCommand.CanExecute(null))
                {
                    firmwareUpgradeController.DownloadFirmwareCommand.Execute(null);
                }

                return firmwareUpgradeController.FirmwareUpgradeProcessCompletedSuccesfully;
            }
            finally
            {
                // The file is closed on every path, after the upload has used it.
                firmwareDestinationStream.Close();
            }
        }
    }
}
