/*
 * Shows the upload queue of a packages folder in a fixed, non-resizable dialog. RefreshLists fills
 * the pending list from the sorted package files and the uploaded list from the log file; it runs
 * once at construction and again after each delete. Deletes go through the shared uploader
 * process, so the dialog only re-reads the folder afterwards and never removes files itself. The
 * coordinator is told the dialog is gone from FormClosed, which runs however the form is closed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GalriRix.Utils;

namespace GalriRix
{
    /// <summary>
    /// Lists the packages waiting in the packages folder (oldest first, the one uploaded next on
    /// top) and the uploaded ones logged in Uploaded\uploaded.txt. The pending packages can be
    /// deleted one (the current) or all. Closing tells the coordinator that no queue dialog is open.
    /// </summary>
    public class PackageViewer : Form
    {
        /// <summary>
        /// Root folder of the queue. Both the pending packages and the uploaded log are found from
        /// it.
        /// </summary>
        private string m_PackagesFolder;
        private SyveLor.Coordinator m_ProxyCoordinator;
        private FenroNor.UploaderProcess m_Uploader;

        private Label labelPending;
        private ListBox listBoxPending;
        private Label labelUploaded;
        private ListBox listBoxUploaded;

        /// <summary>
        /// The ref parameters are only read. The current coordinator and uploader objects are kept
        /// in fields, so reassigning the caller's variables later does not reach this dialog.
        /// </summary>
        public PackageViewer(string packagesFolder, ref SyveLor.Coordinator proxyCoordinator, ref FenroNor.UploaderProcess uploader)
        {
            m_PackagesFolder = packagesFolder;
            m_ProxyCoordinator = proxyCoordinator;
            m_Uploader = uploader;

            labelPending = new Label();
            listBoxPending = new ListBox();
            labelUploaded = new Label();
            listBoxUploaded = new ListBox();
            Button buttonDeleteCurrent = new Button();
            Button buttonDeleteAll = new Button();
            Button buttonClose = new Button();

            labelPending.SetBounds(12, 9, 400, 20);
            listBoxPending.SetBounds(12, 30, 400, 100);
            listBoxPending.Name = "listBoxPending";
            buttonDeleteCurrent.Text = "Delete current";
            buttonDeleteCurrent.SetBounds(12, 135, 120, 23);
            buttonDeleteCurrent.Name = "buttonDeleteCurrent";
            buttonDeleteCurrent.Click += new EventHandler(buttonDeleteCurrent_Click);
            buttonDeleteAll.Text = "Delete all";
            buttonDeleteAll.SetBounds(138, 135, 120, 23);
            buttonDeleteAll.Name = "buttonDeleteAll";
            buttonDeleteAll.Click += new EventHandler(buttonDeleteAll_Click);
            labelUploaded.Text = ProxyResources.GetString("IDS_UPLOADED_EVENTS");
            labelUploaded.SetBounds(12, 170, 400, 20);
            listBoxUploaded.SetBounds(12, 191, 400, 100);
            listBoxUploaded.Name = "listBoxUploaded";
            buttonClose.Text = "Close";
            buttonClose.SetBounds(337, 300, 75, 23);
            buttonClose.Click += new EventHandler(buttonClose_Click);

            this.Text = "Document Share Uploader";
            this.ClientSize = new System.Drawing.Size(424, 335);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            // Escape clicks the Close button, which calls Close, so it reaches the same FormClosed
            // handler as every other way of closing.
            this.CancelButton = buttonClose;
            this.Controls.AddRange(new Control[] { labelPending, listBoxPending, buttonDeleteCurrent, buttonDeleteAll, labelUploaded, listBoxUploaded, buttonClose });
            this.FormClosed += new FormClosedEventHandler(PackageViewer_FormClosed);

            RefreshLists();
        }

        private void RefreshLists()
        {
            // Both lists are cleared before they are refilled, so calling this repeatedly never
            // duplicates entries. Only file names are shown, not full paths.
            labelPending.Text = PendingUploads.GetText();
            listBoxPending.Items.Clear();
            foreach (string package in PendingPackages.GetSorted(m_PackagesFolder))
            {
                listBoxPending.Items.Add(Path.GetFileName(package));
            }

            // One line per uploaded package: friendly name;email;local time.
            listBoxUploaded.Items.Clear();
            string sentLog = m_PackagesFolder + "\\" + Definitions.SolvoDexUploadedFolder + "\\" + Definitions.UploadedFilesLog;
            if (File.Exists(sentLog))
            {
                foreach (string line in File.ReadAllLines(sentLog))
                {
                    // Lines with fewer than three fields are skipped, and any fields after the
                    // third are ignored. For example, "A;B;C;D" is shown as A, the from-text, B,
                    // the at-text, C.
                    string[] fields = line.Split(';');
                    if (fields.Length >= 3)
                    {
                        listBoxUploaded.Items.Add(fields[0] + " " + ProxyResources.GetString("IDS_PACKAGE_FROM") + " " + fields[1] + " " + ProxyResources.GetString("IDS_PACKAGE_AT") + " " + fields[2]);
                    }
                }
            }
            // A placeholder line is shown when the log is missing, empty or has no usable line, so
            // the list is never blank.
            if (listBoxUploaded.Items.Count == 0)
            {
                listBoxUploaded.Items.Add(ProxyResources.GetString("IDS_NO_UPLOADED_EVENTS_INFO"));
            }
        }

        private void buttonDeleteCurrent_Click(object sender, EventArgs e)
        {
            // The uploader removes the file; the refresh then shows whatever is left in the
            // folder.
            m_Uploader.DeleteCurrentFileToUpload();
            RefreshLists();
        }

        private void buttonDeleteAll_Click(object sender, EventArgs e)
        {
            m_Uploader.DeleteAllFilesToUpload();
            RefreshLists();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void PackageViewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close path, so the coordinator's open flag is reset even when the
            // window is closed from its title bar.
            m_ProxyCoordinator.SetQueueDialogOpenStatus(false);
        }
    }
}
