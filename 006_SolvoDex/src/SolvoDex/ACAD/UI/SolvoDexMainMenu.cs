using System;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;

using SolvoDex.Utils;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolvoDex.ACAD.UI
{
    public class SolvoDexMainMenu : SolvoDexMenu
    {
        // The AutoCAD popup menu for HP ePrint and Share.
        AcadPopupMenu m_hpipMenu = null;

        public void Attach()
        {
            InsertHPIPMainMenu();
        }

        /// <summary>
        /// This method insert the HPIP menu after the File->Print in 
        /// the main applications menu bar. 
        /// </summary>
        void InsertHPIPMainMenu()
        {
            // Needs an active document; with none open, doc is null and nothing is inserted
            // yet.
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string message;

            // Access the main pull-down menu for the AutoCAD application
            try
            {
                AcadApplication acadApp =
                    (AcadApplication)AcadApp.AcadApplication;

                // Loop through each menu group
                foreach (AcadMenuGroup menuGrp in acadApp.MenuGroups)
                {
                    // Search for the named menu group.
                    // The AutoCAD menu could be CAD or ACADLT for example
                    if (menuGrp.Name == "ACAD" || menuGrp.Name == "ADT")
                    {
                        // Look for popup menus where the TagString is "ID_MnFile"
                        foreach (AcadPopupMenu popMenu in menuGrp.Menus)
                        {
                            if (popMenu.TagString == "ID_MnFile")
                            {
                                // Loop through the menu items searching for a specific menu item tag.
                                for (int idx = 0; idx < popMenu.Count; idx++)
                                {
                                    AcadPopupMenuItem popMenuItem = popMenu.Item(idx);

                                    // If it's the right item put HP ePrint and Share submenu after
                                    // this item.
                                    if (popMenuItem.TagString == "ID_Print")
                                    {
                                        // Inserted entries shift later indexes; the break stops
                                        // scanning the changed collection.
                                        InsertHPIPMenuEntries(popMenu, idx);
                                        break;
                                    }
                                }
                                // Only the first File menu is handled, whether or not ID_Print was
                                // found.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                message = String.Format("\n{0}\n\t: {1}\n{2}\n{3}",
                    PlugInResources.GetString("IDS_EXCEPTION_AT_InsertTALREVIAMainMenu"),
                    ex.TargetSite,
                    ex.Message,
                    ex.StackTrace);
                ed.WriteMessage(message);
            }
            catch (System.Exception exslash)
            {
                // Construct a message for this exception
                message = String.Format("\n{0}\n\t: {1}\n{2}\n{3}",
                    PlugInResources.GetString("IDS_EXCEPTION_AT_InsertTALREVIAMainMenu"),
                    exslash.TargetSite,
                    exslash.Message,
                    exslash.StackTrace);
                // Write message into the Editor window
                ed.WriteMessage(message);
            }
        }

        /// <summary>
        /// Inserts the HP ePrint and Share menu item and creates the HP ePrint and Share 
        /// sub menu items.
        /// </summary>
        /// <param name="popMenu"></param>
        /// <param name="idx"></param>
        void InsertHPIPMenuEntries(AcadPopupMenu popMenu, int idx)
        {
            // Add Seperator.
            popMenu.AddSeparator(idx + 1);

            // After the seperator there is the HP ePrint submenu.
            m_hpipMenu = popMenu.AddSubMenu((idx + 2), "HP ePrint && Share...");

            // The presets and the page setups are inserted.
            InsertHPIPSubMenus(m_hpipMenu);

            // Add Seperator after the HP ePrint and Share sub menu entry (last index)
            popMenu.AddSeparator(idx + 3);
        }

        /// <summary>
        /// Synchronizes the HP ePrint and Share sub menu items to the 
        /// presets, page setups and configuration.
        /// </summary>
        public void Refresh()
        {
            if (m_hpipMenu != null)
            {
                // Before we insert the new preset menu entries, we have to remove
                // the old ones.
                for (int count = m_hpipMenu.Count, i = 0; i < count; i++)
                {
                    m_hpipMenu.Item(0).Delete();
                }

                InsertHPIPSubMenus(m_hpipMenu);
            }
            else
            {
                // The HP ePrint and Share main menu entry is not created yet.
                InsertHPIPMainMenu();
            }
        }

        /// <summary>
        /// Detaches the HP ePrint and Share menu items from the main menu.
        /// </summary>
        public void Detach()
        {
        }

        /// <summary>
        /// Each insert returns the next free index, so the order is presets, separator, page
        /// setups, separator, configuration.
        /// </summary>
        void InsertHPIPSubMenus(AcadPopupMenu hpipMenu)
        {
            // The preset submenu is inserted in the hpip submenu. The return
            // value subMenuIdx indicates the last inserted index.
            int subMenuIdx = InsertPresetsSubMenu(hpipMenu, 0);

            // Insert a seperator.
            hpipMenu.AddSeparator(subMenuIdx++);

            // The page setups are inserted in the hpip submenu. The end index
            // the page setup menu items is incremented by 2 which has to be the
            // configuration entry and the seperator for the page setups and 
            // the configuration entry.
            subMenuIdx = InsertPageSetupsSubMenu(hpipMenu, subMenuIdx);

            // Ddd a seperator.
            hpipMenu.AddSeparator(subMenuIdx++);

            // Add the menu item for HP ePrint and Share configuration.
            hpipMenu.AddMenuItem(subMenuIdx++, 
                    PlugInResources.GetString("IDS_MENU_CONFIGURATION"), 
                    "HPIPConfig ");
        }

        static void InsertStylesSubMenu(AcadPopupMenu menu, System.Collections.Specialized.StringCollection stylesCol)
        {
            int idx = 0;
            foreach (string style in stylesCol)
            {
                string cmd = String.Format("_.hpip2 \"{0}\"\n", style);
                menu.AddMenuItem(idx++, style, cmd);
            }
        }

        static int InsertPresetsSubMenu(AcadPopupMenu menu, int subMenuIdx)
        {
            int currentMenuIdx = subMenuIdx;
            // The preset submenus are inserted, the return value currentMenuIdx indicates
            // the last inserted menu entry.
            foreach (SolvoDex.ACAD.Model.Preset p in GalbeZo.Model.Interface.Instance.GetPresetList())
                InsertSubMenu(menu, currentMenuIdx++, p.Name, "HPIPPreset", 
                        GalbeZo.Model.Interface.IsPlotStyleEnabled(p.PlotStyle));
            
            // was there no presets available?
            if (currentMenuIdx == subMenuIdx)
            {
                menu.AddMenuItem(currentMenuIdx, PlugInResources.GetString("IDS_NO_PRESETS_AVAILABLE"), " ");
                menu.Item(currentMenuIdx).Enable = false;
                currentMenuIdx++;
            }

            return currentMenuIdx;
        }

        static void InsertSubMenu(AcadPopupMenu menu, int currentMenuIdx, string presetName, string acadCmd, bool bEnableMenu)
        {
            // The name is quoted so names with spaces reach the command as one argument. The
            // newline ends the command.
            string cmd = String.Format("_.{0} \"{1}\"\n", acadCmd, presetName);
            menu.AddMenuItem(currentMenuIdx, presetName, cmd);
            menu.Item(currentMenuIdx).Enable = bEnableMenu;
        }

        static int InsertPageSetupsSubMenu(AcadPopupMenu menu, int subMenuIdx)
        {
            return InsertStringSubMenu(menu, GalbeZo.Model.Interface.GetPageSetups(), 
                    "HPIPPS", PlugInResources.GetString("IDS_NO_PAGE_SETUPS_AVAILABLE"), subMenuIdx);
        }

        static int InsertStringSubMenu(AcadPopupMenu menu, 
            System.Collections.Specialized.StringCollection stringCol, 
            string acadCmd, string collectionEmpty, int menuIdx)
        {
            int currentMenuIdx = menuIdx;
            foreach (string psName in stringCol)
                InsertSubMenu(menu, currentMenuIdx++, psName, acadCmd, true);

            // was there no page setups available?
            if (currentMenuIdx == menuIdx)
            {
                // A lone space as the macro does nothing; the item is disabled as well.
                menu.AddMenuItem(currentMenuIdx, collectionEmpty, " ");
                menu.Item(currentMenuIdx).Enable = false;
                currentMenuIdx++;
            }

            return currentMenuIdx;
        }
    }
}
