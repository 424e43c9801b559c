using System;
using System.Text;
using Extensibility;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;

namespace MisaVik
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	[ComVisible(true)]
	[GuidAttribute("46BF8156-B063-4BA0-9645-3D4AFF7AAFBB"), ProgId("MisaVik.Connect")]
	public partial class Connect : Object, Extensibility.IDTExtensibility2, Office.IRibbonExtensibility
	{
		#region Members
		private Outlook.Application Application = null;
		private Outlook.NameSpace Session = null;
		private Office.COMAddIn Instance = null;
		private Office.CommandBarButton oCBBhpipButton = null;
		private Outlook.AttachmentSelection oAttachments = null;
		#endregion

		#region Constructor, Destructor
		/// <summary>Implements the constructor for the Add-in object.</summary>
		public Connect()
		{
		}
		#endregion

		#region IDTExtensibility2 Members
		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface.</summary>
		/// <param name='application'>Root Outlook object.</param>
		/// <param name='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param name='addInInst'>Object representing this Add-in.</param>
		/// <param name='custom'></param>
		/// <remarks>Must be kept in sync with the <see cref="OnDisconnection"/> method.</remarks>
		public void OnConnection(
		  object application,
		  Extensibility.ext_ConnectMode connectMode,
		  object addInInst,
		  ref System.Array custom)
		{
			// Exceptions are swallowed so that a failure here does not stop Outlook loading the
			// add-in. In that case the fields may stay null.
			try
			{
				System.Windows.Forms.Application.EnableVisualStyles();

				Application = application as Outlook.Application;
				Session = Application.Session;
				Instance = addInInst as Office.COMAddIn;

				InitializeAddin();
			}
			catch (System.Exception)
			{

			}
		}
		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface.</summary>
		/// <param name='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param name='custom'></param>
		/// <remarks>Must be synchronized with the <see cref="OnConnection"/> method.</remarks>
		public void OnDisconnection(
		  Extensibility.ext_DisconnectMode disconnectMode,
		  ref System.Array custom)
		{
			// Shutdown errors are swallowed for the same reason. The references are cleared so the
			// COM objects can be released.
			try
			{
				ShutdownAddin();

				Session = null;
				Application = null;
				Instance = null;
			}
			catch (System.Exception)
			{

			}
		}
		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.</summary>
		/// <param name='custom'></param>
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}
		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface.</summary>
		/// <param name='custom'></param>
		public void OnStartupComplete(ref System.Array custom)
		{

		}
		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface.</summary>
		/// <param name='custom'></param>
		public void OnBeginShutdown(ref System.Array custom)
		{
		}
		#endregion

		#region IXVEVO Events
		private void oCBBhpipButton_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			string sTmpPath, sAttachDir, sPrintSettingsFile, sFileName;
			XmlDocument XmlDoc = new XmlDocument();
			XmlElement root, elem, filesElement, printElement, closeOpEl, invokerElem, clientElem;
			XmlText elemText;

			sTmpPath = GetTmpPath();
			if (sTmpPath != null)
			{
				// Temp attachment directory
				sAttachDir = sTmpPath + "outlook\\";
				if (!System.IO.Directory.Exists(sAttachDir))
				{
					System.IO.Directory.CreateDirectory(sAttachDir);
				}

				// Print settings file
				sPrintSettingsFile = sTmpPath + "hpip2input.tmp";
				// An earlier job file is removed first, so a leftover job is never handed to a
				// tool.
				if (System.IO.File.Exists(sPrintSettingsFile))
				{
					System.IO.File.Delete(sPrintSettingsFile);
				}

				// some initialization of xml document
				XmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><argums/>");
				root = XmlDoc.DocumentElement;

				// save attachment
				filesElement = XmlDoc.CreateElement("files");

				root.AppendChild(filesElement);

				foreach (Outlook.Attachment oAttachment in oAttachments)
				{
					string sName = System.IO.Path.GetFileName(oAttachment.FileName);
					// Attachments without a file name are skipped, so they are neither saved nor
					// listed.
					if (string.IsNullOrEmpty(sName))
					{
						continue;
					}
					sFileName = System.IO.Path.Combine(sAttachDir, sName);
					// Only attachments whose resolved path stays inside the attachment folder are
					// saved and listed. Any other name is skipped.
					if (!System.IO.Path.GetFullPath(sFileName).StartsWith(System.IO.Path.GetFullPath(sAttachDir), StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					// A file already in the folder with the same name is kept as it is, and the
					// attachment is saved under a numbered name instead.
					int nCopy = 1;
					while (System.IO.File.Exists(sFileName))
					{
						sFileName = System.IO.Path.Combine(sAttachDir, System.IO.Path.GetFileNameWithoutExtension(sName) + " (" + nCopy++ + ")" + System.IO.Path.GetExtension(sName));
					}
					oAttachment.SaveAsFile(sFileName);

					// add file to xml
					elem = XmlDoc.CreateElement("file");
					filesElement.AppendChild(elem);
					elemText = XmlDoc.CreateTextNode(sFileName);
					elem.AppendChild(elemText);
				}

				// print section
				printElement = XmlDoc.CreateElement("print");
				root.AppendChild(printElement);

				// delete the files after printing
				closeOpEl = XmlDoc.CreateElement("delete-after-printing");
				printElement.AppendChild(closeOpEl);

				// invoker section
				invokerElem = XmlDoc.CreateElement("invoker");
				root.AppendChild(invokerElem);

				// invoker client
				clientElem = XmlDoc.CreateElement("Outlook");
				invokerElem.AppendChild(clientElem);

				// save XML to the file
				XmlDoc.Save(sPrintSettingsFile);

				// pass the XML file to the first printing application found
				bool bResult = true;
				// Tools are tried in a fixed order: HPIPPro, then Heleni, then HPIP. The first one
				// that starts ends the chain, and the warning is shown only when all three fail.
				bResult = CallHPIPPro(sPrintSettingsFile);
				if (!bResult)
				{
					bResult = CallHeleni(sPrintSettingsFile);
					if (!bResult)
					{
						bResult = CallHPIP(sPrintSettingsFile);
						if (!bResult)
						{
							// Determine the current locale 
							Office.MsoAppLanguageID language = Office.MsoAppLanguageID.msoLanguageIDUI;
							// The warning uses the Office UI language rather than the thread
							// culture, so it matches the Outlook interface.
							int lcid = Application.LanguageSettings.get_LanguageID(language);
							// Create a CultureInfo object for the current UI locale 
							CultureInfo culture = new CultureInfo(lcid);

							System.Resources.ResourceManager rm = new System.Resources.ResourceManager("MisaVik.Resources.strings", Assembly.GetExecutingAssembly());
							MessageBox.Show(rm.GetString("STR_ERROR_HPIP_NOT_INSTALLED", culture), "IXVEVO ePrint and Share Outlook 2007 Add-in", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
		}
		#endregion

		#region Registry Functions
		public RegistryKey GetHPIPRegistryKey()
		{
			RegistryKey rootKey = Registry.LocalMachine;

			// Tries the native registry view first, then the 32-bit view under Wow6432Node.
			// Returns null when neither exists; otherwise the caller must close the key.
			RegistryKey rKey = rootKey.OpenSubKey("Software\\MellaDor\\HPIP");
			if (rKey == null)
			{
				rKey = rootKey.OpenSubKey("SOFTWARE\\Wow6432Node\\MellaDor\\HPIP");
				if (rKey == null)
				{
					rootKey.Close();
					return null;
				}
			}

			rootKey.Close();
			return rKey;
		}
		public RegistryKey GetHPIPProRegistryKey()
		{
			RegistryKey rootKey = Registry.LocalMachine;

			RegistryKey rKey = rootKey.OpenSubKey("Software\\MellaDor\\HPIPPro");
			if (rKey == null)
			{
				rKey = rootKey.OpenSubKey("SOFTWARE\\Wow6432Node\\MellaDor\\HPIPPro");
				if (rKey == null)
				{
					rootKey.Close();
					return null;
				}
			}

			rootKey.Close();
			return rKey;
		}
		public RegistryKey GetHeleniRegistryKey()
		{
			RegistryKey rootKey = Registry.LocalMachine;

			RegistryKey rKey = rootKey.OpenSubKey("Software\\MellaDor\\Heleni");
			if (rKey == null)
			{
				rKey = rootKey.OpenSubKey("SOFTWARE\\Wow6432Node\\MellaDor\\Heleni");
				if (rKey == null)
				{
					rootKey.Close();
					return null;
				}
			}

			rootKey.Close();
			return rKey;
		}
		#endregion

		#region CallHPIPPro
		/// <summary>
		/// Field order and types follow the Win32 layout, because the struct is marshalled by
		/// reference to CreateProcess. Do not reorder the fields.
		/// </summary>
		public struct STARTUPINFO
		{
			public uint cb;
			public string lpReserved;
			public string lpDesktop;
			public string lpTitle;
			public uint dwX;
			public uint dwY;
			public uint dwXSize;
			public uint dwYSize;
			public uint dwXCountChars;
			public uint dwYCountChars;
			public uint dwFillAttribute;
			public uint dwFlags;
			public short wShowWindow;
			public short cbReserved2;
			public IntPtr lpReserved2;
			public System.IntPtr hStdInput;
			public System.IntPtr hStdOutput;
			public System.IntPtr hStdError;
		}

		/// <summary>
		/// CreateProcess fills this struct, so its layout must match the Win32 structure as well.
		/// </summary>
		public struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public uint dwProcessId;
			public uint dwThreadId;
		}

		public struct SECURITY_ATTRIBUTES
		{
			public int length;
			public IntPtr lpSecurityDescriptor;
			public bool bInheritHandle;
		}

		[DllImport("kernel32.dll")]
		static extern bool CreateProcess(
		   string lpApplicationName,
		   string lpCommandLine,
		   IntPtr lpProcessAttributes,
		   IntPtr lpThreadAttributes,
		   bool bInheritHandles,
		   uint dwCreationFlags,
		   System.IntPtr lpEnvironment,
		   string lpCurrentDirectory,
		   ref STARTUPINFO lpStartupInfo,
		   out PROCESS_INFORMATION lpProcessInformation);

		public bool CallHPIP(string arguments)
		{
			bool bResult = true;
			STARTUPINFO startInfo = new STARTUPINFO(); // The start up info contains information about the launched process MainWindow (Size, Caption, etc...)
			PROCESS_INFORMATION procInfo = new PROCESS_INFORMATION();

			RegistryKey regKey = GetHPIPRegistryKey();
			if (regKey != null)
			{
				string executable, workingdir;
				// The key must hold an AppPath value. The executable is HPIP.exe inside that
				// folder, which also serves as the working directory.
				workingdir = regKey.GetValue("AppPath").ToString();
				executable = workingdir + "\\HPIP.exe";

				regKey.Close();

				// Start the process
				bResult = CreateProcess(executable, arguments, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, workingdir, ref startInfo, out procInfo);
			}
			else
			{
				bResult = false;
			}
			return bResult;
		}

		public bool CallHPIPPro(string arguments)
		{
			bool bResult = true;
			STARTUPINFO startInfo = new STARTUPINFO(); // The start up info contains information about the launched process MainWindow (Size, Caption, etc...)
			PROCESS_INFORMATION procInfo = new PROCESS_INFORMATION();

			RegistryKey regKey = GetHPIPProRegistryKey();
			if (regKey != null)
			{
				string executable, workingdir;
				workingdir = regKey.GetValue("AppPath").ToString();
				// HPIPPro also launches an HPIP.exe, taken from its own AppPath folder.
				executable = workingdir + "\\HPIP.exe";

				regKey.Close();

				// Start the process
				bResult = CreateProcess(executable, arguments, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, workingdir, ref startInfo, out procInfo);
			}
			else
			{
				bResult = false;
			}
			return bResult;

		}

		public bool CallHeleni(string arguments)
		{
			bool bResult = true;
			RegistryKey regKey = GetHeleniRegistryKey();
			if (regKey != null)
			{
				string executable, workingdir;
				// The working directory and the executable come from separate registry values,
				// HeleniPath and HeleniApp.
				workingdir = regKey.GetValue("HeleniPath").ToString();
				executable = regKey.GetValue("HeleniApp").ToString();
				regKey.Close();

				Process process = new Process();
				process.StartInfo.FileName = executable;
				// Quoting keeps a job path that contains spaces as a single argument.
				process.StartInfo.Arguments = "\"" + arguments + "\"";
				process.StartInfo.WorkingDirectory = workingdir;
				bResult = process.Start();
			}
			else
			{
				bResult = false;
			}

			return bResult;

		}
		#endregion

		/// <summary>
		/// Path.GetTempPath ends with a backslash, and the string concatenation in the click
		/// handler relies on it.
		/// </summary>
		private string GetTmpPath()
		{
			string tmpDir;
			tmpDir = System.IO.Path.GetTempPath();

			return tmpDir;
		}

		string Office.IRibbonExtensibility.GetCustomUI(string RibbonID)
		{
			// An empty string adds no ribbon customisation.
			return string.Empty;
		}
	}
}
