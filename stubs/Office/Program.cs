// Stands in for Outlook itself: creates a COM add-in by its ProgId and connects it, shows the
// attachment context menu for attachments given as files, clicks its buttons and disconnects
// the add-in, as typed on standard input.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Extensibility;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OfficeHost
{
	public class Host
	{
		private readonly Outlook.Application m_application = new Outlook.Application();
		private IDTExtensibility2 m_addin;
		private Office.CommandBar m_menu;

		/// <summary>Finds the add-in's class by its ProgId in its assembly, creates and connects it.</summary>
		public void Connect(string assemblyPath, string progId)
		{
			Type type = Assembly.LoadFrom(assemblyPath).GetTypes().First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
			m_addin = (IDTExtensibility2)Activator.CreateInstance(type);
			Array custom = new object[0];
			m_addin.OnConnection(m_application, ext_ConnectMode.ext_cm_Startup, new Office.COMAddIn(), ref custom);
			m_addin.OnStartupComplete(ref custom);
		}

		public void Disconnect()
		{
			Array custom = new object[0];
			m_addin.OnBeginShutdown(ref custom);
			m_addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			m_addin = null;
		}

		/// <summary>Right-click on the selected attachments: builds their context menu and lets the add-ins fill it.</summary>
		public Office.CommandBar ShowAttachmentContextMenu(string[] files)
		{
			m_menu = new Office.CommandBar();
			m_application.OnAttachmentContextMenuDisplay(m_menu, new Outlook.AttachmentSelection(files));
			return m_menu;
		}

		/// <summary>Clicks the control of the menu shown last, counted from 1.</summary>
		public void Click(int number)
		{
			m_menu.Controls.ElementAt(number - 1).Execute();
		}

		public static void Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.WriteLine("usage: Outlook.exe ADDIN.dll PROGID");
				return;
			}
			Host host = new Host();
			host.Connect(args[0], args[1]);
			Console.WriteLine(args[1] + " connected. Type: menu FILE..., click N, disconnect, quit");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				if (words[0] == "menu")
				{
					Office.CommandBar menu = host.ShowAttachmentContextMenu(words.Skip(1).ToArray());
					Console.WriteLine("Context menu of " + (words.Length - 1) + " attachment(s), " + menu.Controls.Count + " item(s):");
					int number = 0;
					foreach (Office.CommandBarControl control in menu.Controls)
					{
						Console.WriteLine("  " + ++number + ". " + control.Caption);
					}
				}
				else if (words[0] == "click" && words.Length == 2)
				{
					host.Click(int.Parse(words[1]));
					Console.WriteLine("clicked " + words[1]);
				}
				else if (words[0] == "disconnect" && host.m_addin != null)
				{
					host.Disconnect();
					Console.WriteLine(args[1] + " disconnected");
				}
				else if (words[0] == "quit")
				{
					break;
				}
				else
				{
					Console.WriteLine("?");
				}
			}
			if (host.m_addin != null)
			{
				host.Disconnect();
			}
		}
	}
}
