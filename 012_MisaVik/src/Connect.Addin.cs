using System;
using System.Drawing;
using System.Reflection;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace MisaVik
{
	/// <summary>The add-in's part in Outlook: the print button on the attachment context menu.</summary>
	public partial class Connect
	{
		#region Add-in
		/// <summary>Has Outlook call back each time it shows the context menu of attachments.</summary>
		private void InitializeAddin()
		{
			Application.AttachmentContextMenuDisplay += Application_AttachmentContextMenuDisplay;
		}

		/// <summary>Stops adding the button and removes the one added last.</summary>
		private void ShutdownAddin()
		{
			Application.AttachmentContextMenuDisplay -= Application_AttachmentContextMenuDisplay;
			if (oCBBhpipButton != null)
			{
				oCBBhpipButton.Click -= oCBBhpipButton_Click;
				oCBBhpipButton.Delete();
				oCBBhpipButton = null;
			}
			oAttachments = null;
		}

		/// <summary>
		/// Adds the print button to the menu and keeps the selected attachments for its click.
		/// </summary>
		private void Application_AttachmentContextMenuDisplay(Office.CommandBar CommandBar, Outlook.AttachmentSelection Attachments)
		{
			oAttachments = Attachments;

			oCBBhpipButton = (Office.CommandBarButton)CommandBar.Controls.Add(Office.MsoControlType.msoControlButton, Temporary: true);
			oCBBhpipButton.Caption = "Print attachments";
			oCBBhpipButton.Click += oCBBhpipButton_Click;
			try
			{
				using (Image icon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("MisaVik.Resources.hpip.png")))
				{
					oCBBhpipButton.Picture = ConvertImage.Convert(icon);
				}
			}
			catch (NotImplementedException)
			{
				// Mono's AxHost makes no OLE pictures: there the button shows without its icon.
			}
		}
		#endregion
	}
}
