/*
 * Keeps the add-on's context menu and main menu in step with AutoCAD by refreshing both when the
 * active drawing changes, the preset repository changes, or a PlotSettings object is added, edited
 * or erased. Init subscribes to document-collection events, hooks object events on the database of
 * each drawing already open, listens to the preset repository, and then creates and attaches both
 * menus. Databases are hooked when a document is created and unhooked just before it is destroyed.
 * Destroy detaches the menus, so it depends on Init having created them. Refresh errors are
 * written to the active document's command line and are not rethrown.
 */
using System;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using SolvoDex.ACAD.UI;

namespace GalbeZo.UI
{
    /// <summary>
    /// Handles all of the UI elements required for the ACAD Add-On
    /// </summary>
    class UIMan
    {
        /// <summary>
        /// Private variables
        /// </summary>
        private SolvoDexMenu m_contextMenu;
        /// <summary>
        /// Both menu fields stay null until Init creates them, and every refresh handler and
        /// Destroy dereferences them.
        /// </summary>
        private SolvoDexMainMenu m_mainMenu;

        /// <summary>
        /// Constructor
        /// </summary>
        public UIMan()
        {
        }

        /// <summary>
        /// Initialize nessesary UI items
        /// </summary>
        /// <returns>Indication if initilization was successful</returns>
        public bool Init()
        {
            try
            {
                Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);
                Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
                Application.DocumentManager.DocumentToBeDestroyed += new DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
                LayoutManager.Current.LayoutSwitched += new LayoutEventHandler(Current_LayoutSwitched);

                DocumentCollection dm = Application.DocumentManager;
                // Drawings that are already open when Init runs never raise DocumentCreated, so
                // their databases are hooked here directly.
                foreach (Document doc in dm)
                {
                    Database db = doc.Database;
                    AddDatabaseEventHandlers(db);
                }
                Model.Interface uiInterface = Model.Interface.Instance;
                uiInterface.PresetRepository.PresetRepositoryChanged+=new EventHandler(PresetRepository_PresetRepositoryChanged);

                
                // The field is typed SolvoDexMenu but holds the preset-specific context menu.
                m_contextMenu = new SolvoDexContextMenuPreset();
                m_contextMenu.Attach();

                m_mainMenu = new SolvoDexMainMenu();
                m_mainMenu.Attach();

                return true;
            }
            catch (Exception e)
            {
                // On failure the error is reported in the active document's editor and Init
                // returns false; any subscriptions made before the failure remain in place.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nA generic error occurred.Exception caught at UIMan.Init\n\t{0}\n{1}", e.TargetSite, e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Destory/cleanup UI items
        /// </summary>
        /// <returns>Indication if the destuction was successful</returns>
        public bool Destroy()
        {
            //Remove our context menu from AutoCad's menu tree
            m_contextMenu.Detach();
            m_mainMenu.Detach();

            return true;
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Mirrors DocumentCreated so that a closing drawing's database drops the handlers
            // added for it.
            Database db = e.Document.Database;
            DeleteDatabaseEventHandlers(db);
        }

        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            Database db = e.Document.Database;
            AddDatabaseEventHandlers(db);
        }

        private void AddDatabaseEventHandlers(Database db)
        {
            db.ObjectAppended +=new ObjectEventHandler(db_ObjectAppended);
            // ObjectModified reuses the appended handler, so an edited object goes through the
            // same type check as a new one.
            db.ObjectModified += new ObjectEventHandler(db_ObjectAppended);
            db.ObjectErased+=new ObjectErasedEventHandler(db_ObjectErased);
        }

        private void DeleteDatabaseEventHandlers(Database db)
        {
            // Unsubscribing with new delegate instances works because delegates compare equal by
            // target and method, so these remove the handlers added above.
            db.ObjectAppended -= new ObjectEventHandler(db_ObjectAppended);
            db.ObjectModified -= new ObjectEventHandler(db_ObjectAppended);
            db.ObjectErased -= new ObjectErasedEventHandler(db_ObjectErased);
        }

        void db_ObjectAppended(object sender, ObjectEventArgs e)
        {
            // The full runtime type name, for example
            // "Autodesk.AutoCAD.DatabaseServices.PlotSettings", is the value TriggerUIUpdate
            // compares against.
            String type = e.DBObject.GetType().ToString();
            TriggerUIUpdate(type);
        }
        void db_ObjectErased(object sender, ObjectErasedEventArgs e)
        {
            String type = e.DBObject.GetType().ToString();
            TriggerUIUpdate(type);
        }
        /// <summary>
        /// Layout switches are subscribed to in Init, but this handler takes no action.
        /// </summary>
        void Current_LayoutSwitched(object sender, LayoutEventArgs e)
        {
        }

        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                //Must refresh the ui on document change for the preview (thumbnail) header label
                m_contextMenu.Refresh();
                m_mainMenu.Refresh();
            }
            catch (Exception except)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nAn error occurred refreshing IXVEVO ePrint & Share UI\n\t{0}\n{1}", except.TargetSite, except.StackTrace);
            }
        }

        /// <summary>
        /// Any change raised by the preset repository refreshes both menus, in the same way as a
        /// document switch.
        /// </summary>
        void PresetRepository_PresetRepositoryChanged(object sender, EventArgs e)
        {
            try
            {
                m_contextMenu.Refresh();
                m_mainMenu.Refresh();
            }
            catch (Exception except)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nAn error occurred refreshing IXVEVO ePrint & Share UI\n\t{0}\n{1}", except.TargetSite, except.StackTrace);
            }
        }

        private void TriggerUIUpdate(string type)
        {
            try
            {
                // This is an exact comparison of type names, so an object whose runtime type
                // derives from PlotSettings reports its own name and does not trigger a refresh.
                if (type == "Autodesk.AutoCAD.DatabaseServices.PlotSettings")
                {
                    m_contextMenu.Refresh();
                    m_mainMenu.Refresh();
                }
            }
            catch (Exception except)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nAn error occurred refreshing IXVEVO ePrint & Share UI\n\t{0}\n{1}", except.TargetSite, except.StackTrace);
            }
        }
    }
}
