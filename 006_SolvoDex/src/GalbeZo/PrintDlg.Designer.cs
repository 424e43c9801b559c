namespace GalbeZo
{
    partial class PrintDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.PC3ComboBox = new System.Windows.Forms.ComboBox();
            this.PlotStyleComboBox = new System.Windows.Forms.ComboBox();
            this.PrintButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(46, 53);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(103, 13);
            label1.TabIndex = 0;
            label1.Text = "Printer/plotter name:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(49, 116);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(84, 13);
            label2.TabIndex = 0;
            label2.Text = "Plot Style Table:";
            // 
            // PC3ComboBox
            // 
            this.PC3ComboBox.FormattingEnabled = true;
            this.PC3ComboBox.Location = new System.Drawing.Point(158, 53);
            this.PC3ComboBox.Name = "PC3ComboBox";
            this.PC3ComboBox.Size = new System.Drawing.Size(256, 21);
            this.PC3ComboBox.TabIndex = 0;
            this.PC3ComboBox.Text = "Select printer/plotter";
            // 
            // PlotStyleComboBox
            // 
            this.PlotStyleComboBox.FormattingEnabled = true;
            this.PlotStyleComboBox.Location = new System.Drawing.Point(158, 116);
            this.PlotStyleComboBox.Name = "PlotStyleComboBox";
            this.PlotStyleComboBox.Size = new System.Drawing.Size(256, 21);
            this.PlotStyleComboBox.TabIndex = 3;
            this.PlotStyleComboBox.Text = "Select Plot Style Table (pen assignments)";
            // 
            // PrintButton
            // 
            this.PrintButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.PrintButton.Location = new System.Drawing.Point(219, 193);
            this.PrintButton.Name = "PrintButton";
            this.PrintButton.Size = new System.Drawing.Size(75, 23);
            this.PrintButton.TabIndex = 2;
            this.PrintButton.Text = "Print";
            this.PrintButton.UseVisualStyleBackColor = true;
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(339, 193);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(75, 23);
            this.CancelButton1.TabIndex = 1;
            this.CancelButton1.Text = "Cancel";
            this.CancelButton1.UseVisualStyleBackColor = true;
            // 
            // PrintDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(479, 254);
            this.Controls.Add(this.CancelButton1);
            this.Controls.Add(this.PrintButton);
            this.Controls.Add(this.PlotStyleComboBox);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Controls.Add(this.PC3ComboBox);
            this.Name = "PrintDlg";
            this.Text = "IXVEVO ePrint & Share Setting Selection";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox PC3ComboBox;
        private System.Windows.Forms.ComboBox PlotStyleComboBox;
        private System.Windows.Forms.Button PrintButton;
        private System.Windows.Forms.Button CancelButton1;
    }
}
