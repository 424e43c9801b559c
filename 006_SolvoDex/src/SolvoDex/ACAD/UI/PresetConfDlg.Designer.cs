namespace SolvoDex.ACAD.UI
{
    partial class PresetConfDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresetConfDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.plotStylesComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.importButton = new System.Windows.Forms.Button();
            this.exportButton = new System.Windows.Forms.Button();
            this.scaleLineWeightsCheckBox = new System.Windows.Forms.CheckBox();
            this.scaleComboBox = new System.Windows.Forms.ComboBox();
            this.paperSpaceUnitTextBox = new System.Windows.Forms.TextBox();
            this.unitsComboBox = new System.Windows.Forms.ComboBox();
            this.paperUnitTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.presetNameComboBox = new System.Windows.Forms.ComboBox();
            this.deleteButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // plotStylesComboBox
            // 
            this.plotStylesComboBox.AccessibleDescription = null;
            this.plotStylesComboBox.AccessibleName = null;
            resources.ApplyResources(this.plotStylesComboBox, "plotStylesComboBox");
            this.plotStylesComboBox.BackgroundImage = null;
            this.plotStylesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plotStylesComboBox.Font = null;
            this.plotStylesComboBox.FormattingEnabled = true;
            this.plotStylesComboBox.Name = "plotStylesComboBox";
            this.plotStylesComboBox.SelectedIndexChanged += new System.EventHandler(this.plotStylesComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // OKButton
            // 
            this.OKButton.AccessibleDescription = null;
            this.OKButton.AccessibleName = null;
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.BackgroundImage = null;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Font = null;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // importButton
            // 
            this.importButton.AccessibleDescription = null;
            this.importButton.AccessibleName = null;
            resources.ApplyResources(this.importButton, "importButton");
            this.importButton.BackgroundImage = null;
            this.importButton.Font = null;
            this.importButton.Name = "importButton";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exportButton
            // 
            this.exportButton.AccessibleDescription = null;
            this.exportButton.AccessibleName = null;
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.BackgroundImage = null;
            this.exportButton.Font = null;
            this.exportButton.Name = "exportButton";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // scaleLineWeightsCheckBox
            // 
            this.scaleLineWeightsCheckBox.AccessibleDescription = null;
            this.scaleLineWeightsCheckBox.AccessibleName = null;
            resources.ApplyResources(this.scaleLineWeightsCheckBox, "scaleLineWeightsCheckBox");
            this.scaleLineWeightsCheckBox.BackgroundImage = null;
            this.scaleLineWeightsCheckBox.Font = null;
            this.scaleLineWeightsCheckBox.Name = "scaleLineWeightsCheckBox";
            this.scaleLineWeightsCheckBox.UseVisualStyleBackColor = true;
            this.scaleLineWeightsCheckBox.CheckedChanged += new System.EventHandler(this.scaleLineWeightsCheckBox_CheckedChanged);
            // 
            // scaleComboBox
            // 
            this.scaleComboBox.AccessibleDescription = null;
            this.scaleComboBox.AccessibleName = null;
            resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
            this.scaleComboBox.BackgroundImage = null;
            this.scaleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scaleComboBox.Font = null;
            this.scaleComboBox.FormattingEnabled = true;
            this.scaleComboBox.Name = "scaleComboBox";
            this.scaleComboBox.SelectedIndexChanged += new System.EventHandler(this.scaleComboBox_SelectedIndexChanged);
            // 
            // paperSpaceUnitTextBox
            // 
            this.paperSpaceUnitTextBox.AccessibleDescription = null;
            this.paperSpaceUnitTextBox.AccessibleName = null;
            resources.ApplyResources(this.paperSpaceUnitTextBox, "paperSpaceUnitTextBox");
            this.paperSpaceUnitTextBox.BackgroundImage = null;
            this.paperSpaceUnitTextBox.Font = null;
            this.paperSpaceUnitTextBox.Name = "paperSpaceUnitTextBox";
            this.paperSpaceUnitTextBox.Leave += new System.EventHandler(this.paperSpaceUnitTextBox_Leave);
            // 
            // unitsComboBox
            // 
            this.unitsComboBox.AccessibleDescription = null;
            this.unitsComboBox.AccessibleName = null;
            resources.ApplyResources(this.unitsComboBox, "unitsComboBox");
            this.unitsComboBox.BackgroundImage = null;
            this.unitsComboBox.Font = null;
            this.unitsComboBox.FormattingEnabled = true;
            this.unitsComboBox.Name = "unitsComboBox";
            this.unitsComboBox.SelectedIndexChanged += new System.EventHandler(this.unitsComboBox_SelectedIndexChanged);
            // 
            // paperUnitTextBox
            // 
            this.paperUnitTextBox.AccessibleDescription = null;
            this.paperUnitTextBox.AccessibleName = null;
            resources.ApplyResources(this.paperUnitTextBox, "paperUnitTextBox");
            this.paperUnitTextBox.BackgroundImage = null;
            this.paperUnitTextBox.Font = null;
            this.paperUnitTextBox.Name = "paperUnitTextBox";
            this.paperUnitTextBox.Leave += new System.EventHandler(this.paperUnitTextBox_Leave);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.scaleLineWeightsCheckBox);
            this.groupBox1.Controls.Add(this.paperUnitTextBox);
            this.groupBox1.Controls.Add(this.scaleComboBox);
            this.groupBox1.Controls.Add(this.unitsComboBox);
            this.groupBox1.Controls.Add(this.paperSpaceUnitTextBox);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // saveButton
            // 
            this.saveButton.AccessibleDescription = null;
            this.saveButton.AccessibleName = null;
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.BackgroundImage = null;
            this.saveButton.Font = null;
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // presetNameComboBox
            // 
            this.presetNameComboBox.AccessibleDescription = null;
            this.presetNameComboBox.AccessibleName = null;
            resources.ApplyResources(this.presetNameComboBox, "presetNameComboBox");
            this.presetNameComboBox.BackgroundImage = null;
            this.presetNameComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.presetNameComboBox.FormattingEnabled = true;
            this.presetNameComboBox.Name = "presetNameComboBox";
            this.presetNameComboBox.SelectedIndexChanged += new System.EventHandler(this.presetNameComboBox_SelectedIndexChanged);
            this.presetNameComboBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.presetNameComboBox_KeyUp);
            // 
            // deleteButton
            // 
            this.deleteButton.AccessibleDescription = null;
            this.deleteButton.AccessibleName = null;
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.BackgroundImage = null;
            this.deleteButton.Font = null;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // PresetConfDlg
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.presetNameComboBox);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.plotStylesComboBox);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = null;
            this.Name = "PresetConfDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PresetConfDlg_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox plotStylesComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.Button exportButton;
        private System.Windows.Forms.CheckBox scaleLineWeightsCheckBox;
        private System.Windows.Forms.ComboBox scaleComboBox;
        private System.Windows.Forms.TextBox paperSpaceUnitTextBox;
        private System.Windows.Forms.ComboBox unitsComboBox;
        private System.Windows.Forms.TextBox paperUnitTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.ComboBox presetNameComboBox;
        private System.Windows.Forms.Button deleteButton;
    }
}
