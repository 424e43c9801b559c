/*
 * Loads and unloads the plug-in's user interface. AutoCAD calls Initialize when it loads the
 * extension, which builds a UIMan, calls its Init, and then prints a loaded message on the active
 * document's command line. Terminate calls Destroy on that same UIMan instance. Both methods catch
 * exceptions and write the error heading, target site, message and stack trace to the command line
 * instead of letting them propagate.
 */
#region Using directives

using System;
using System.Text;
using SolvoDex.Utils;
using SolvoDex.ACAD.UI;
using GalbeZo.UI;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;


#endregion

namespace SolvoDex.ACAD
{
    public class PlugInMain : IExtensionApplication
    {

        #region Fields

        /// <summary>
        /// Set only in Initialize; Terminate uses this same instance to tear the UI down.
        /// </summary>
        private UIMan m_solvoDexUI;

        #endregion Fields

        #region Methods

        /// <summary>
        /// IExtensionApplication.Initialize() implementation
        /// </summary>
        public void Initialize()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                // Create the user interface for this plug-in
                m_solvoDexUI = new UIMan();
                m_solvoDexUI.Init();
                // Printed only when Init returns without throwing.
                ed.WriteMessage("\n" + PlugInResources.GetString("IDS_PLUG_IN_LOADED"));
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                // The AutoCAD exception type derives from System.Exception, so this cast reads
                // TargetSite, Message and StackTrace through the base type.
                string msg =
                    $"\n{PlugInResources.GetString("IDS_ERROR_INITIALIZING_UI")}\n\t: {(ex as System.Exception).TargetSite}\n{(ex as System.Exception).Message}\n{(ex as System.Exception).StackTrace}";
                ed.WriteMessage(msg);
            }
            catch (System.Exception ex)
            {
                // Any other failure from building or initialising the UI lands here, with the same
                // message layout.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                string msg = $"\n{PlugInResources.GetString("IDS_ERROR_INITIALIZING_UI")}\n\t: {ex.TargetSite}\n{ex.Message}\n{ex.StackTrace}";
                ed.WriteMessage(msg);
            }
        }

        /// <summary>
        /// IExtensionApplication.Terminate() implementation
        /// </summary>
        public void Terminate()
        {
            try
            {
                // If Initialize failed before m_solvoDexUI was assigned, this throws and lands in
                // the catch below.
                m_solvoDexUI.Destroy();
            }
            catch (System.Exception ex)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                string msg = $"\n{PlugInResources.GetString("IDS_ERROR_DESTROYING_UI")}\n\t: {ex.TargetSite}\n{ex.Message}\n{ex.StackTrace}";
                ed.WriteMessage(msg);
            }
        }

        #endregion Methods
    }
}
