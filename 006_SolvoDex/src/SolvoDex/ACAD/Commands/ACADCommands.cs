#region Using directives

using System;
using System.Text;
using System.Collections.Specialized;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using SolvoDex.Utils;
using SolvoDex.ACAD.Model;
using GalbeZo.Model;

#endregion

namespace SolvoDex.ACAD.Commands
{
    /// <summary>
    /// Static helpers the menu uses to type commands into the active document's command line.
    /// </summary>
    public class CommandsForUI
    {
        #region Methods

        /// <summary>
        /// Send to HPIP the command HPIP2 with the given arguments
        /// </summary>
        /// <param name="args">Arguments of the command</param>
        public static void CmdSolvoDex1(string args)
        {
            // The trailing space acts as Enter, ending the command name before the argument is
            // appended.
            SendCommandWithArgs("_.HPIP2 ", args);
        }

        /// <summary>
        /// Send to HPIP the command HPIP with the given arguments
        /// </summary>
        /// <param name="args">Arguments of the command</param>
        public static void CmdSolvoDex2(string args)
        {
            SendCommandWithArgs("_.HPIP ", args);
        }


        public static void CmdSolvoDexSizeStyle(string mediaName, string styleName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                // Sends nothing unless both names are non-empty; a null name throws here, and that
                // exception is not caught below.
                if (mediaName.Length > 0 && styleName.Length > 0)
                {
                    // Each name is quoted and stripped of quotes, so a name with spaces stays one
                    // argument; e.g. media A4 and style Draft give _.HPIPNAMESTYLE "A4" "Draft" .
                    string cmdLine = "_.HPIPNAMESTYLE \"" + StripQuotes(mediaName) + "\" \"" + StripQuotes(styleName) + "\" ";
                    // The string is queued to run once the current command ends, echoing it on the
                    // command line, so no error from running it surfaces in this catch.
                    doc.SendStringToExecute(cmdLine, true, false, false);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                                                , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }


        /// <summary>
        /// Send a given string to HPIP to execute the command Page Setup
        /// </summary>
        /// <param name="args">Name of the page setup</param>
        public static void CmdSolvoDexPageSetup(string args)
        {
            SendCommandWithArgs("_.HPIPPS ", args);
        }

        /// <summary>
        /// Send a given string to HPIP to execute the command Preset
        /// </summary>
        /// <param name="args">Name of the preset</param>
        public static void CmdSolvoDexPreset(string args)
        {
            SendCommandWithArgs("_.HPIPPRESET ", args);
        }

        /// <summary>
        /// Send a string to HPIP to execute the command SolvoDex Config
        /// </summary>
        public static void CmdSolvoDexConfig()
        {
            // An empty argument string makes SendCommandWithArgs send the bare command with no
            // quoted argument.
            SendCommandWithArgs("_.HPIPCONFIG ", "");
        }

        #endregion Methods

        #region Privates

        /// <summary>
        /// cmdLine must end in a space; a non-empty argument is added as "value" followed by a
        /// space to finish the input.
        /// </summary>
        private static void SendCommandWithArgs(string cmdLine, string args)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                // Only an empty string skips the argument; null is not equal to "" and is appended
                // as an empty quoted argument.
                if (args != "")
                    cmdLine += ("\"" + StripQuotes(args) + "\" ");
                doc.SendStringToExecute(cmdLine, true, false, false);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // The message includes the command and argument so a failed send can be matched to
                // the menu entry.
                string msg = String.Format("\n{0}: \n\tcmdLine: {1}\n\targs: {2}: {3}, {4}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                                                , cmdLine, args, ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        /// <summary>
        /// Removes double quotes so that a value cannot end its quoted argument early
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? value : value.Replace("\"", "");
        }
        #endregion
    }

    /// <summary>
    /// Defines the CommandMethods used by the SolvoDex Autocad plug-in
    /// </summary>
    public class ACADCommands
    {
        #region Public

        /// <summary>
        /// Execute the command SolvoDex
        /// </summary>
        public static void SolvoDex2()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                string styleName = PromptForString("\n" + PlugInResources.GetString("IDS_ENTER_STYLE_NAME") + " ");
                if (styleName != "")
                {
                    Interface intf = Interface.Instance;
                    intf.SendToHPIP(styleName);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                            , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        /// <summary>
        /// Execute the command SolvoDex Page Setup. Sends a string to HPIP to execute SolvoDex Page Setup
        /// </summary>
        [CommandMethod("HPIPPS")]
        public static void SolvoDexPageSetup()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                string styleSheetName = PromptForString("\n" + PlugInResources.GetString("IDS_ENTER_PAGE_SETUP_NAME") + " ");
                if (styleSheetName != "")
                {
                    // Only a single leading quote is removed; a trailing quote is kept.
                    styleSheetName = CleanString(styleSheetName);
                    Interface intf = Interface.Instance;
                    intf.SendToHPIPPageSetup(styleSheetName);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                            , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        /// <summary>
        /// Execute the command SolvoDex Preset. Sends a string to HPIP to execute SolvoDex Preset
        /// </summary>
        [CommandMethod("HPIPPRESET")]
        public static void SolvoDexPreset()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                string presetName = PromptForString("\n" + PlugInResources.GetString("IDS_ENTER_PRESET_NAME") + " ");
                if (presetName != "")
                {
                    presetName = CleanString(presetName);
                    Interface intf = Interface.Instance;
                    intf.SendToHPIPPreset(presetName);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                            , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Removes at most one leading double quote; e.g. "Plan A becomes Plan A. Assumes a
        /// non-null string.
        /// </summary>
        private static string CleanString(string presetName)
        {
            if (presetName.StartsWith("\""))
            {
                presetName = presetName.Remove(0, 1);
            }
            return presetName;
        }

        /// <summary>
        ///  Prompts for a string on the command line and echoes it
        /// </summary>
        /// <param name="promptStringToShow">String to show in the prompt when reading a string from the command line</param>
        /// <returns>the string read, or an empty string</returns>
        private static string PromptForString(string promptStringToShow)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // Starts empty so a cancelled prompt or a read error returns "", which every caller
            // treats as nothing to send.
            string styleName = "";

            try
            {
                PromptStringOptions options = new PromptStringOptions(promptStringToShow);
                PromptResult result = ed.GetString(options);

                if (result.Status == PromptStatus.OK)
                {
                    styleName = result.StringResult;
                    // Echoes the entered text after the prompt.
                    ed.WriteMessage(styleName);
                }
            }
            catch
            {
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_ERROR_READING_STRING"));
            }

            return styleName;
        }

        /// <summary>
        /// List the available plot style sheets and send the chosen one to HPIP
        /// </summary>
        public static void SolvoDexCmd()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_AVAILABLE_STYLE_SHEETS"));
                StringCollection styleSheets = Interface.GetPlotStyleSheets();
                // Ends as the number of listed sheets and sets the upper limit of the prompt
                // below.
                int posInCollection = 0;
                foreach (string sheet in styleSheets)
                {
                    // Entries are numbered from 0, matching the index used to read the chosen
                    // sheet.
                    ed.WriteMessage("\n{0}. {1}", posInCollection++, sheet);
                }
                PromptIntegerOptions options = new PromptIntegerOptions("\n" + PlugInResources.GetString("IDS_CHOOSE_STYLE_NUMBER") + " ");

                //Only allow integers from 0 to number of Styles - 1
                options.AllowArbitraryInput = false;
                options.AllowNegative= false;
                options.LowerLimit = 0;
                // With no sheets the upper limit becomes -1, below the lower limit of 0.
                options.UpperLimit = posInCollection - 1;
                PromptIntegerResult result = (PromptIntegerResult)ed.GetInteger(options);

                if (result.Status == PromptStatus.OK)
                {
                    int selectedStyle = result.Value;
                    // The value is range-checked by the prompt, so it indexes the collection
                    // directly.
                    ed.WriteMessage("\n" + PlugInResources.GetString("IDS_CHOSEN_STYLE") + " " + styleSheets[selectedStyle]);

                    Interface intf = Interface.Instance;
                    intf.SendToHPIP(styleSheets[selectedStyle]);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                            , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        /// <summary>
        /// Execute the command HPIP Config
        /// </summary>
        [CommandMethod("HPIPConfig")]
        public void HPIPConfig()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                Interface intf = Interface.Instance;
                intf.HPIPConfig();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                string msg = String.Format("\n{0}: {1}: {2}, {3}", PlugInResources.GetString("IDS_AN_ERROR_OCURRED_PROCESSING_COMMAND")
                                                                            , ex.TargetSite, ex.ErrorStatus, ex.StackTrace);
                ed.WriteMessage(msg);
            }
        }

        #endregion Private
    }
}
