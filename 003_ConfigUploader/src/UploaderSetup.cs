using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration.Install;

namespace ConfigUploader
{
    [RunInstaller(true)]
    public class UploaderSetup : Installer
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        public UploaderSetup()
        {
            this.InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary mySavedState)
        {
            base.Install(mySavedState);
            // Without a "source" parameter, no autostart entry is registered and no message is
            // shown.
            if (Context.Parameters.ContainsKey("source"))
            {
                //include backslash
                string parameter = Context.Parameters["source"];
                // The path is appended directly, e.g. "C:\App\" gives
                // "C:\App\ProxyUploader\CyriZo.exe".
                string targetName = parameter + "ProxyUploader\\CyriZo.exe";
                //config set
                bool success = false;
                string errMsg = "";
                if (UploaderConfigOperations.SetRunAtOnce(targetName, ref errMsg))
                {
                    success = true;
                }
                if (!success)
                {
                    // Only a message is shown. Nothing is thrown, so installation still completes.
                    MessageBox.Show("Failure on set autorun::" + errMsg, "Zalleza Uploder Setup Error");
                }
            }
        }

        public override void Uninstall(System.Collections.IDictionary mySavedState)
        {
            // A null saved state skips base.Uninstall and all cleanup.
            if (mySavedState == null)
            {
                MessageBox.Show("Zalleza Uploader::Uninstallation Error !");
                return;
            }
            base.Uninstall(mySavedState);
            bool success = false;
            string errMsg = "";
            // The autostart entry is removed only after the uploader stops. errMsg then holds the
            // failing step's message.
            if (UploaderConfigOperations.StopUploaderProcess(ref errMsg))
            {
                if (UploaderConfigOperations.RemoveRunAtOnce(ref errMsg))
                {
                    success = true;
                }
            }
            if (!success)
            {
                MessageBox.Show("Failure on disable autorun::" + errMsg, "Zalleza Uploder Setup Error");
            }
        }
    }
}
