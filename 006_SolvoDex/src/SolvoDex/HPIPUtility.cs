/*
 * Hands a list of PDF files to one of two external programs by writing an XML ticket file and
 * starting the program with that file's path. Each program's install location comes from a
 * registry key under LocalMachine, checked first at the native path and then under Wow6432Node.
 * The public launch methods first write the ticket and start the program only if that write
 * reports success. The two structs exist only to satisfy the CreateProcess signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace SolvoDex
{
    public class HPIPUtility
    {
        /// <summary>
        /// The P/Invoke declaration used only by the HPIP launch; the two structs below give the
        /// layouts it passes and receives.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool CreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Returns the key still open, so the caller must close it; returns null when neither
        /// registry location exists.
        /// </summary>
        private Microsoft.Win32.RegistryKey GetHPIPRegistryKey()
        {
            Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey regKey = HKLM.OpenSubKey(@"Software\MellaDor\HPIP");
            if (regKey == null)
            {
                // Registry key is different for 64-bit Windows
                regKey = HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\MellaDor\HPIP");
                if (regKey == null)
                {
                    HKLM.Close();
                    return null;
                }
            }
            HKLM.Close();
            return regKey;
        }

        private Microsoft.Win32.RegistryKey GetHeleniRegistryKey()
        {
            Microsoft.Win32.RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey regKey = HKLM.OpenSubKey(@"Software\MellaDor\Heleni");
            if (regKey == null)
            {
                // Registry key is different for 64-bit Windows
                regKey = HKLM.OpenSubKey(@"SOFTWARE\Wow6432Node\MellaDor\Heleni");
                if (regKey == null)
                {
                    HKLM.Close();
                    return null;
                }
            }
            HKLM.Close();
            return regKey;
        }

        /// <summary>
        /// Installation is judged only by whether the registry key exists; the values inside it are
        /// not checked.
        /// </summary>
        public bool IsHPIPInstalled()
        {
            Microsoft.Win32.RegistryKey regKey = GetHPIPRegistryKey();
            if (regKey != null)
            {
                regKey.Close();
                return true;
            }
            return false;
        }

        public bool IsHeleniInstalled()
        {
            Microsoft.Win32.RegistryKey regKey = GetHeleniRegistryKey();
            if (regKey != null)
            {
                regKey.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects the key to hold an AppPath value ending in a path separator, because the
        /// executable name is appended directly: for example "C:\Apps\HPIP\" gives
        /// "C:\Apps\HPIP\HPIP.exe".
        /// </summary>
        bool LaunchHPIP(string hpipTicket)
        {
            if (!IsHPIPInstalled())
                return false;

            Microsoft.Win32.RegistryKey regKey = GetHPIPRegistryKey();
            string hpipAppPath = regKey.GetValue("AppPath").ToString();
            string hpipApp = hpipAppPath + "HPIP.exe";
            regKey.Close();

            STARTUPINFO startupInfo = new STARTUPINFO();
            PROCESS_INFORMATION procInfo = new PROCESS_INFORMATION();
            // The ticket path is passed as the whole command line, and the working directory is
            // the install folder; the result is only whether the process was created.
            bool result = CreateProcess(hpipApp, hpipTicket, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, hpipAppPath, ref startupInfo, out procInfo);
            return result;
        }

        /// <summary>
        /// Reads the executable and working folder from two separate registry values, HeleniApp and
        /// HeleniPath, instead of building the path.
        /// </summary>
        bool LaunchHeleni(string hpipTicket)
        {
            if (!IsHeleniInstalled())
                return false;

            Microsoft.Win32.RegistryKey regKey = GetHeleniRegistryKey();
            string HeleniPath = regKey.GetValue("HeleniPath").ToString();
            string HeleniApp = regKey.GetValue("HeleniApp").ToString();
            regKey.Close();

            // Disposing the Process object releases only this process handle; the started program
            // keeps running.
            using (System.Diagnostics.Process pp = new System.Diagnostics.Process())
            {
                pp.StartInfo.FileName = HeleniApp;
                // The quotes keep a ticket path containing spaces together as one argument.
                pp.StartInfo.Arguments = "\"" + hpipTicket + "\"";
                pp.StartInfo.WorkingDirectory = HeleniPath;
                bool result = pp.Start();
                return result;
            }
        }

        /// <summary>
        /// strTempPath must end with a separator, because the file name is appended directly:
        /// "C:\Temp\" gives "C:\Temp\hpip2input.tmp".
        /// </summary>
        public bool LaunchHPIP(string strTempPath, List<String> pdfList, string printerName, bool bDeleteFiles)
        {
            // name of the hpip ticket file
            string hpipTicketFilename = strTempPath + "hpip2input.tmp";

            // generate an hpip ticket file
            bool result = GenerateHPIPTicket(strTempPath, pdfList, printerName, bDeleteFiles, hpipTicketFilename);
            // The program is not started when ticket creation reports failure.
            if (!result)
                return false;

            // launch HP ePrint and Share
            result = LaunchHPIP(hpipTicketFilename);
            return result;
        }

        /// <summary>
        /// Uses the same ticket file name as the HPIP overload, so a second launch in the same
        /// folder overwrites the first launch's ticket.
        /// </summary>
        public bool LaunchHeleni(string strTempPath, List<String> pdfList, string printerName, bool bDeleteFiles)
        {
            // name of the hpip ticket file
            string hpipTicketFilename = strTempPath + "hpip2input.tmp";

            // generate an hpip ticket file
            bool result = GenerateHPIPTicket(strTempPath, pdfList, printerName, bDeleteFiles, hpipTicketFilename);
            if (!result)
                return false;

            // launch Heleni ePrint and Share
            result = LaunchHeleni(hpipTicketFilename);
            return result;
        }

        /// <summary>
        /// Builds the ticket as argums with files, print and invoker children and saves it as
        /// UTF-8; it returns true, and an error while saving propagates as an exception rather than
        /// a false result.
        /// </summary>
        public bool GenerateHPIPTicket(string strTempPath, List<String> pdfList,
            string printerName, bool bDeleteFiles,
            string hpipTicketFilename)
        {
            // Creates the document
            XmlDocument xmlDoc = new XmlDocument();

            // Delete the temporary ticket if it exists
            if (File.Exists(hpipTicketFilename))
            {
                // A failed delete is only written to the console; the later save still tries to
                // overwrite the file.
                try
                {
                    File.Delete(hpipTicketFilename);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Can't delete the hpip ticket file: {0}", e.ToString());
                }
            }

            // Writes the root element
            xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><argums/>");

            // Gets the root element
            XmlElement root = xmlDoc.DocumentElement;

            // Creates an element.
            XmlElement xmlElem = xmlDoc.CreateElement("files");
            root.AppendChild(xmlElem);

            // Each PDF adds a file element and a display element as adjacent siblings inside
            // files, so the reader must pair them by order; an empty list leaves files empty.
            foreach (string pdfFile in pdfList)
            {
                XmlElement xmlElemFile = xmlDoc.CreateElement("file");
                xmlElem.AppendChild(xmlElemFile);
                XmlText xmlText = xmlDoc.CreateTextNode(pdfFile);
                xmlElemFile.AppendChild(xmlText);

                // The display name drops both folder and extension: "C:\out\A1.pdf" gives "A1".
                string displayFilename = Path.GetFileNameWithoutExtension(pdfFile);

                XmlElement xmlDisplayElem = xmlDoc.CreateElement("display");
                xmlElem.AppendChild(xmlDisplayElem);
                XmlText xmlDisplayText = xmlDoc.CreateTextNode(displayFilename);
                xmlDisplayElem.AppendChild(xmlDisplayText);
            }

            // Creates a "print" element.
            XmlElement printElem = xmlDoc.CreateElement("print");
            root.AppendChild(printElem);

            XmlElement printerElem = xmlDoc.CreateElement("printer");
            printElem.AppendChild(printerElem);

            // The printer element always carries print="false", with the printer name as its text.
            XmlAttribute printAttr = xmlDoc.CreateAttribute("print");
            printAttr.Value = "false";
            printerElem.Attributes.Append(printAttr);

            XmlText xmlPrintText = xmlDoc.CreateTextNode(printerName);
            printerElem.AppendChild(xmlPrintText);

            // The delete-after-printing element is an empty flag; its presence alone carries the
            // meaning.
            if (bDeleteFiles)
            {
                XmlElement xmlDeleteElem = xmlDoc.CreateElement("delete-after-printing");
                printElem.AppendChild(xmlDeleteElem);
            }

            XmlElement xmlInvokerElem = xmlDoc.CreateElement("invoker");
            root.AppendChild(xmlInvokerElem);
            XmlElement xmlAutoCAD = xmlDoc.CreateElement("AutoCAD");
            xmlInvokerElem.AppendChild(xmlAutoCAD);

            // Create HP IPL ticket file
            xmlDoc.Save(hpipTicketFilename);

            return true;
        }

        /// <summary>
        /// Field order and types follow the Win32 STARTUPINFO layout, because the struct is passed
        /// by reference to CreateProcess.
        /// </summary>
        struct STARTUPINFO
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
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// Receives the process and thread handles and IDs from CreateProcess; the launch code does
        /// not read them after the call.
        /// </summary>
        struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }
    }
}
