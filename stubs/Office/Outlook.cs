// Stands in for the Outlook interop types (Microsoft.Office.Interop.Outlook) that the add-in
// calls: the application with its session, UI language and attachment context menu event, and
// attachments, each backed here by a file on this machine.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	public delegate void AttachmentContextMenuDisplayEventHandler(CommandBar CommandBar, AttachmentSelection Attachments);

	public class Application
	{
		internal Application()
		{
			Session = new NameSpace();
			LanguageSettings = new LanguageSettings(CultureInfo.CurrentUICulture.LCID);
		}

		public NameSpace Session { get; private set; }

		public LanguageSettings LanguageSettings { get; private set; }

		/// <summary>Raised before the context menu of the selected attachments is shown.</summary>
		public event AttachmentContextMenuDisplayEventHandler AttachmentContextMenuDisplay;

		internal void OnAttachmentContextMenuDisplay(CommandBar commandBar, AttachmentSelection attachments)
		{
			if (AttachmentContextMenuDisplay != null)
			{
				AttachmentContextMenuDisplay(commandBar, attachments);
			}
		}
	}

	public class NameSpace
	{
	}

	/// <summary>The attachments selected in a mail.</summary>
	public class AttachmentSelection : IEnumerable
	{
		private readonly List<Attachment> m_attachments = new List<Attachment>();

		internal AttachmentSelection(IEnumerable<string> files)
		{
			foreach (string file in files)
			{
				m_attachments.Add(new Attachment(file));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_attachments.GetEnumerator();
		}
	}

	public class Attachment
	{
		private readonly string m_file;

		internal Attachment(string file)
		{
			m_file = file;
		}

		public string FileName
		{
			get { return Path.GetFileName(m_file); }
		}

		public void SaveAsFile(string Path)
		{
			File.Copy(m_file, Path, true);
		}
	}
}
