/*
 * A tool window that shows appended trace text, can append its whole contents to a log file or
 * clear it, and minimizes instead of closing when the user closes it. Calls from other threads are
 * passed to the UI thread with Invoke, which blocks the caller until the UI thread has run them.
 * CloseTraces sets m_closeRequested before closing, so the FormClosing handler lets that close
 * through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace ServiceRestApi
{
	public class TracesWindow : Form
	{
		private delegate void ClearTextCallback();
		private delegate void CloseTracesCallback();
		private delegate void DisplaySaveFileDialogCallback();
		private delegate void SetTextCallback(String text);

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBoxTraces;
		private System.Windows.Forms.Button buttonSaveTraces;
		private System.Windows.Forms.Button buttonClearTraces;

		private String m_logpath;
		/// <summary>
		/// Set only by CloseTraces. Once it is true, a close by the user is no longer turned into
		/// minimizing.
		/// </summary>
		private bool m_closeRequested;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))

				components.Dispose();
		
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textBoxTraces = new System.Windows.Forms.TextBox();
			this.buttonSaveTraces = new System.Windows.Forms.Button();
			this.buttonClearTraces = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.textBoxTraces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.textBoxTraces.Location = new Point(-2, -1);
			this.textBoxTraces.MaxLength = 60000;
			this.textBoxTraces.Multiline = true;
			this.textBoxTraces.Name = "textBoxTraces";
			this.textBoxTraces.ReadOnly = true;
			this.textBoxTraces.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxTraces.Size = new Size(497, 327);
			this.textBoxTraces.TabIndex = 0;
			this.textBoxTraces.WordWrap = false;
			
			this.buttonSaveTraces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSaveTraces.Location = new Point(279, 332);
			this.buttonSaveTraces.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonSaveTraces.Name = "buttonSaveTraces";
			this.buttonSaveTraces.Size = new Size(101, 26);
			this.buttonSaveTraces.TabIndex = 1;
			this.buttonSaveTraces.Text = "Save Traces";
			this.buttonSaveTraces.UseVisualStyleBackColor = true;
			this.buttonSaveTraces.Click += new System.EventHandler(this.ButtonSaveTracesClick);

			this.buttonClearTraces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClearTraces.Location = new Point(385, 332);
			this.buttonClearTraces.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonClearTraces.Name = "buttonClearTraces";
			this.buttonClearTraces.Size = new Size(101, 26);
			this.buttonClearTraces.TabIndex = 2;
			this.buttonClearTraces.Text = "Clear Traces";
			this.buttonClearTraces.UseVisualStyleBackColor = true;
			this.buttonClearTraces.Click += new System.EventHandler(this.ButtonClearTracesClick);

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new Size(495, 368);
			this.Controls.Add(this.buttonClearTraces);
			this.Controls.Add(this.buttonSaveTraces);
			this.Controls.Add(this.textBoxTraces);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TracesWindow";
			this.ShowIcon = false;
			this.Text = "Rest Api Traces";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UploadDialogFormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public TracesWindow(String logpath)
		{
			InitializeComponent();
			m_logpath = logpath;
		}

		public void DisplayTrace(String text)
		{
			// The window's own check: under Mono the text box answers false on another thread
			// until its handle is made, and the text was then laid out on two threads at once.
			if (this.InvokeRequired) {
				SetTextCallback d = new SetTextCallback(DisplayTrace);
				// Invoke is synchronous. It runs this method again on the UI thread, where
				// InvokeRequired is false, and the caller waits until the text is appended.
				Invoke(d, new object[] { text });
			} else {
				this.textBoxTraces.AppendText(text);
				// Keeps the newest trace in view after each append.
				this.textBoxTraces.ScrollToCaret();
			}
		}

		public void CloseTraces()
		{
			if (this.InvokeRequired) {
				CloseTracesCallback d = new CloseTracesCallback(CloseTraces);
				Invoke(d, new object[] { });
			} else {
				m_closeRequested = true;
				this.Close();
			}
		}

		private void ClearTraceContents()
		{
			if (this.textBoxTraces.InvokeRequired) {
				ClearTextCallback d = new ClearTextCallback(ClearTraceContents);
				Invoke(d, new object[] { });
			} else {
				this.textBoxTraces.Text = String.Empty;
			}
		}

		private void DisplaySaveTraceDialog()
		{
			// Opens the file in append mode, so each save adds the whole current text after
			// earlier saves instead of replacing the file.
			using (StreamWriter sw = new StreamWriter(m_logpath, true)) {
				sw.Write(this.textBoxTraces.Text);
			}
		}

		private void UploadDialogFormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
		{		
			// Only a close by the user is cancelled and turned into minimizing; closes for other
			// reasons, such as CloseTraces, Windows shutdown or Application.Exit, go ahead.
			if (e.CloseReason == CloseReason.UserClosing && !m_closeRequested) {
				e.Cancel = true;
				this.WindowState = FormWindowState.Minimized;
			}
		}

		private void ButtonSaveTracesClick(System.Object sender, EventArgs e)
		{
			DisplaySaveTraceDialog();
		}

		private void ButtonClearTracesClick(System.Object sender, EventArgs e)
		{
			ClearTraceContents();
		}
	}
}
