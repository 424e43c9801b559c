namespace GalriRix
{
    partial class UploadDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadDialog));
            this.DaldeMexUploadTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.IconContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.statusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.queueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.timerWatch = new System.Windows.Forms.Timer(this.components);
            this.textBoxUserSessionStatus = new System.Windows.Forms.Label();
            this.textBoxUploadStatus = new System.Windows.Forms.Label();
            this.buttonCancelUpload = new System.Windows.Forms.Button();
            this.progressBarUpload = new System.Windows.Forms.ProgressBar();
            this.textBoxPendingUploads = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.IconContextMenu.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // DaldeMexUploadTrayIcon
            // 
            resources.ApplyResources(this.DaldeMexUploadTrayIcon, "DaldeMexUploadTrayIcon");
            this.DaldeMexUploadTrayIcon.ContextMenuStrip = this.IconContextMenu;
            this.DaldeMexUploadTrayIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.DaldeMexUploadTrayIcon_MouseDoubleClick);
            // 
            // IconContextMenu
            // 
            this.IconContextMenu.AccessibleDescription = null;
            this.IconContextMenu.AccessibleName = null;
            resources.ApplyResources(this.IconContextMenu, "IconContextMenu");
            this.IconContextMenu.BackgroundImage = null;
            this.IconContextMenu.Font = null;
            this.IconContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusToolStripMenuItem,
            this.queueToolStripMenuItem,
            this.toolStripSeparator1,
            this.aboutToolStripMenuItem,
            this.closeToolStripMenuItem});
            this.IconContextMenu.Name = "IconContextMenu";
            // 
            // statusToolStripMenuItem
            // 
            this.statusToolStripMenuItem.AccessibleDescription = null;
            this.statusToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.statusToolStripMenuItem, "statusToolStripMenuItem");
            this.statusToolStripMenuItem.BackgroundImage = null;
            this.statusToolStripMenuItem.Name = "statusToolStripMenuItem";
            this.statusToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.statusToolStripMenuItem.Click += new System.EventHandler(this.restoreToolStripMenuItem_Click);
            // 
            // queueToolStripMenuItem
            // 
            this.queueToolStripMenuItem.AccessibleDescription = null;
            this.queueToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.queueToolStripMenuItem, "queueToolStripMenuItem");
            this.queueToolStripMenuItem.BackgroundImage = null;
            this.queueToolStripMenuItem.Name = "queueToolStripMenuItem";
            this.queueToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.queueToolStripMenuItem.Click += new System.EventHandler(this.queueToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AccessibleDescription = null;
            this.toolStripSeparator1.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.AccessibleDescription = null;
            this.aboutToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.BackgroundImage = null;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.AccessibleDescription = null;
            this.closeToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.closeToolStripMenuItem, "closeToolStripMenuItem");
            this.closeToolStripMenuItem.BackgroundImage = null;
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.AccessibleDescription = null;
            this.toolStripSeparator2.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // timerWatch
            // 
            this.timerWatch.Tick += new System.EventHandler(this.timerWatch_Tick);
            // 
            // textBoxUserSessionStatus
            // 
            this.textBoxUserSessionStatus.AccessibleDescription = null;
            this.textBoxUserSessionStatus.AccessibleName = null;
            resources.ApplyResources(this.textBoxUserSessionStatus, "textBoxUserSessionStatus");
            this.textBoxUserSessionStatus.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxUserSessionStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxUserSessionStatus.Name = "textBoxUserSessionStatus";
            this.textBoxUserSessionStatus.UseMnemonic = false;
            // 
            // textBoxUploadStatus
            // 
            this.textBoxUploadStatus.AccessibleDescription = null;
            this.textBoxUploadStatus.AccessibleName = null;
            resources.ApplyResources(this.textBoxUploadStatus, "textBoxUploadStatus");
            this.textBoxUploadStatus.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxUploadStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxUploadStatus.Name = "textBoxUploadStatus";
            this.textBoxUploadStatus.UseMnemonic = false;
            // 
            // buttonCancelUpload
            // 
            this.buttonCancelUpload.AccessibleDescription = null;
            this.buttonCancelUpload.AccessibleName = null;
            resources.ApplyResources(this.buttonCancelUpload, "buttonCancelUpload");
            this.buttonCancelUpload.BackColor = System.Drawing.Color.FromArgb(38, 121, 181);
            this.buttonCancelUpload.BackgroundImage = null;
            this.buttonCancelUpload.Font = null;
            this.buttonCancelUpload.ForeColor = System.Drawing.Color.White;
            this.buttonCancelUpload.Name = "buttonCancelUpload";
            this.buttonCancelUpload.UseVisualStyleBackColor = false;
            this.buttonCancelUpload.Click += new System.EventHandler(this.buttonCancelUpload_Click);
            // 
            // progressBarUpload
            // 
            this.progressBarUpload.AccessibleDescription = null;
            this.progressBarUpload.AccessibleName = null;
            resources.ApplyResources(this.progressBarUpload, "progressBarUpload");
            this.progressBarUpload.BackgroundImage = null;
            this.progressBarUpload.Font = null;
            this.progressBarUpload.Name = "progressBarUpload";
            // 
            // textBoxPendingUploads
            // 
            this.textBoxPendingUploads.AccessibleDescription = null;
            this.textBoxPendingUploads.AccessibleName = null;
            resources.ApplyResources(this.textBoxPendingUploads, "textBoxPendingUploads");
            this.textBoxPendingUploads.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxPendingUploads.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxPendingUploads.Name = "textBoxPendingUploads";
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxUploadStatus);
            this.groupBox1.Controls.Add(this.textBoxPendingUploads);
            this.groupBox1.Controls.Add(this.progressBarUpload);
            this.groupBox1.Controls.Add(this.buttonCancelUpload);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.textBoxUserSessionStatus);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // UploadDialog
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.Name = "UploadDialog";
            this.Load += new System.EventHandler(this.UploadDialog_Load);
            this.Shown += new System.EventHandler(this.MainDialog_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UploadDialog_FormClosing);
            this.IconContextMenu.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NotifyIcon DaldeMexUploadTrayIcon;
        private System.Windows.Forms.ContextMenuStrip IconContextMenu;
        private System.Windows.Forms.ToolStripMenuItem statusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Timer timerWatch;
        private System.Windows.Forms.Label textBoxUserSessionStatus;
        private System.Windows.Forms.Label textBoxUploadStatus;
        private System.Windows.Forms.Button buttonCancelUpload;
        private System.Windows.Forms.ToolStripMenuItem queueToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ProgressBar progressBarUpload;
        private System.Windows.Forms.Label textBoxPendingUploads;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
    }
}
