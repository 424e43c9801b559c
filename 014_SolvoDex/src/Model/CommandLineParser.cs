using SolvoDex.Controllers;
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml;


namespace SolvoDex.Model
{
    public class CommandLineParser
    {
        #region constructors
        public CommandLineParser(ApplicationController applicationController, IProxy proxy)
        {
            m_applicationController = applicationController;
            m_proxy = proxy;
        }
        #endregion

        #region Parse Commandline to create Commands
        
        /// <summary>
        /// Given a commandline string it parses and creates the appropriate command object.
        /// </summary>
        /// <param name="commandLine">Commandline</param>
        /// <returns>Returns a Command subclass depending on the commandline</returns>
        public CommandApplicationBase Parse(string commandLine)
        {
            Command incomingAction;
            try
            {
                if (IsPackage(commandLine))
                {
                    incomingAction = new CommandPackage(commandLine, null);
                }
                else if (IsCommandFromStreamer(commandLine))
                {
                    Uri isComingFromStreamer = new Uri(commandLine);
                    incomingAction = new CommandXmlV(isComingFromStreamer.LocalPath);
                }
                else if (IsPlugInXML(commandLine))
                {
                    // Loads the file as XML to tell the two plug-in formats apart; a load error
                    // counts as the older format.
                    if (IsPlugInXMLV(commandLine))
                    {
                        incomingAction = new CommandXmlV(commandLine);
                    }
                    else
                    {
                        incomingAction = new CommandXml(commandLine);
                    }
                }
                else if (IsURLFromServer(commandLine))
                {
                    incomingAction = new CommandLineEpsProtocol(commandLine);
                }
                else
                {
                    incomingAction = new NullCommand();
                    Trace.WriteLine(@"Received command line: " + commandLine, @". Don't know what to do with it");
                }
            }
            catch (Exception ex)
            {
                // Any exception during classification or construction falls back to a NullCommand,
                // so incomingAction is always set before Parse is called.
                incomingAction = new NullCommand();
                Trace.WriteLine(@"Received command line: " + commandLine, @". Don't know what to do with it");
                Trace.WriteLine(@"Exception processing command: " + ex.Message);
            }
            // Called outside the try, so exceptions thrown by Parse reach the caller.
            incomingAction.Parse();
            CommandApplicationBase appCommand;

            if (incomingAction is CommandLineEpsProtocol)
            {
                // The server URL case ignores Action and hands the original string to
                // CommandEpsProtocol, which parses it again.
                appCommand = new CommandEpsProtocol(commandLine, m_applicationController, m_proxy);
            }
            else if (incomingAction is NullCommand)
            {
                appCommand = new NullAppCommand();
            }
            else if (incomingAction.Action == "Preview")
            {
                appCommand = new PreviewCommand(incomingAction, m_applicationController);
            }
            else if (incomingAction.Action == "Upload")
            {
                appCommand = new UploadCommand(incomingAction, m_applicationController, m_proxy);
            }
            else if (incomingAction.Action == "AskForNewPrinter")
            {
                appCommand = new AskForNewPrinterCommand(incomingAction, m_applicationController);
            }
            else
            {
                // Any other Action, including null, falls back to a preview.
                appCommand = new PreviewCommand(incomingAction, m_applicationController);
            }

            return appCommand;
        }

        private static Boolean IsURLFromServer(String commandLine)
        {
            return commandLine.StartsWith("hpeps://");
        }

        private static Boolean IsCommandFromStreamer(String commandLine)
        {
            return commandLine.StartsWith("file://");
        }

        private static Boolean IsPlugInXML(String commandLine)
        {
            // Matches ".tmp" anywhere in the string, not only as the extension.
            return commandLine.Contains(@".tmp");
        }

        private static Boolean IsPlugInXMLV(String commandLine)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Load treats the command line as a file path or URI.
                doc.Load(commandLine);
                // On the document node, this path matches only a root element named Command.
                XmlNode node = doc.SelectSingleNode("Command");

                if (node != null)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// this function tells whether the commandline names a package
        /// </summary>
        /// <param name="commandLine">Commandline</param>
        /// <returns></returns>
        private static Boolean IsPackage(String commandLine)
        {
            //if package contains .pkg
            return commandLine.Contains(@".pkg");
        }


        /// <summary>
        /// This method returns the instance name of the printer
        /// to switch to with documents originating from eProps, Photos and MS Office
        /// </summary>
        public static String GetTargetInstanceName(String commandLine)
        {
            // Returned as empty when no test matches or an exception occurs.
            String printerInstanceName=@"";
            //if it is from plugin check the file for an appropriate field
            try
            {
                // There is no package test here, so a ".pkg" command line gets a name only if it
                // also matches one of the tests below.
                if (IsCommandFromStreamer(commandLine))
                {
                    Uri isComingFromStreamer = new Uri(commandLine);
                    printerInstanceName = CommandXmlV.GetTargetPrinterName(isComingFromStreamer.LocalPath);
                }
                else if (IsPlugInXML(commandLine))
                {
                    if (IsPlugInXMLV(commandLine))
                    {
                        printerInstanceName = CommandXmlV.GetTargetPrinterName(commandLine);
                    }
                    else
                    {
                        printerInstanceName = CommandXml.GetTargetPrinterName(commandLine);
                    }
                }
                else if (IsURLFromServer(commandLine))
                {
                    // Server URLs always map to this fixed instance name, without reading
                    // anything.
                    printerInstanceName = "ServiceDriver_ePSLibrary";

                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(@"Received command line: " + commandLine, @". Don't know what to do with it");
                Trace.WriteLine(@"Exception processing command: " + ex.Message);
            }

            return printerInstanceName;
        }
        #endregion

        private ApplicationController m_applicationController;
        private readonly IProxy m_proxy;
    }
}
