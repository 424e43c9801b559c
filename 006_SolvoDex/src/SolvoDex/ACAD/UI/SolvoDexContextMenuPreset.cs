using System;
using System.Collections.Generic;
using System.Text;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;

using SolvoDex.ACAD.Commands;
using SolvoDex.ACAD.Model;
using SolvoDex.Utils;
using GalbeZo.Model;

namespace SolvoDex.ACAD.UI
{
    /// <summary>
    /// Builds its items lazily. Refresh only marks the menu stale and clears it, and the next popup
    /// rebuilds it.
    /// </summary>
    public abstract class SolvoDexContextMenu : SolvoDexMenu
    {
        ContextMenuExtension m_cme;
        bool m_bInvalidMenu = true;

        /// <summary>
        /// Method to attach the context menu
        /// </summary>
        public virtual void Attach()
        {
            if (m_cme == null)
            {
                // Allocate the ContextMenu
                m_cme = new ContextMenuExtension();
                // Each "&&" gives one literal ampersand in the menu text, since a single & marks
                // an access key.
                m_cme.Title = "HP ePrint &&&& Share";
                m_cme.Popup += new EventHandler(m_cme_Popup);
            }
            // Attach the context menu to the AutoCAD menu
            Autodesk.AutoCAD.ApplicationServices.Application.AddDefaultContextMenuExtension(m_cme);
        }

        /// <summary>
        /// Synchronizes the context menu items with Preset objects.
        /// </summary>
        public virtual void Refresh()
        {
            m_bInvalidMenu = true;
            // Throws if Attach has not run yet, because m_cme is still null.
            m_cme.MenuItems.Clear();
        }

        /// <summary>
        /// Detaches the context menu.
        /// </summary>
        public virtual void Detach()
        {
            Autodesk.AutoCAD.ApplicationServices.Application.RemoveDefaultContextMenuExtension(m_cme);
        }

        /// <summary>
        /// Inserts the page setups in to the context menu.
        /// </summary>
        protected void InsertPageSetupSubmenus()
        {
            // Get a list of PageSetups and add the page setups items
            System.Collections.Specialized.StringCollection sc = Interface.GetPageSetups();
            foreach (string psname in sc)
            {
                MenuItem mi = new MenuItem(psname);
                mi.Click += new EventHandler(miPageSetup_Click);
                mi.Enabled = true;
                m_cme.MenuItems.Add(mi);
            }

            // was there no page setups available?
            if (sc.Count == 0)
            {
                MenuItem mi = new MenuItem(PlugInResources.GetString("IDS_NO_PAGE_SETUPS_AVAILABLE"));
                m_cme.MenuItems.Add(mi);
            }
        }

        /// <summary>
        /// Inserts the HP ePrint and Share Presets to the ContextMenu.
        /// </summary>
        protected void InsertPresetSubmenus()
        {
            // Get the prestets list and create the Context Menu sub items.
            List<Preset> presetList = Interface.Instance.GetPresetList();
            foreach (Preset p in presetList)
            {
                MenuItem mi = new MenuItem(p.Name);
                // if the preset is not available reflect this in the menu
                mi.Click += new EventHandler(miPreset_Click);
                mi.Enabled = Interface.IsPlotStyleEnabled(p.PlotStyle);
                // Goes through the ContextMenu property, which is the same m_cme object as the
                // other adds.
                ContextMenu.MenuItems.Add(mi);
            }

            // Was there no presets available?
            if (presetList.Count == 0)
            {
                MenuItem mi = new MenuItem(PlugInResources.GetString("IDS_NO_PRESETS_AVAILABLE"));
                m_cme.MenuItems.Add(mi);
            }
        }

        /// <summary>
        /// Returns true if the context menu is not up to date and needs to be redrawn.
        /// </summary>
        /// <returns></returns>
        protected bool IsUIInvalid()
        {
            return m_bInvalidMenu;
        }

        /// <summary>
        /// Marks the context menu to be up to date.
        /// </summary>
        protected void UIUpdated()
        {
            m_bInvalidMenu = false;
        }

        /// <summary>
        /// On the context menu popup we gotta build the context menu again if it is not
        /// up to date.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void m_cme_Popup(object sender, EventArgs e);

        protected Autodesk.AutoCAD.Windows.ContextMenuExtension ContextMenu
        {
            get{return m_cme;}
        }

        /// <summary>
        /// Executed when the user clicked on a page setup on the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void miPageSetup_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            CommandsForUI.CmdSolvoDexPageSetup(mi.Text);
        }

        /// <summary>
        /// Executed when the user clicked on a preset on the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void miPreset_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            CommandsForUI.CmdSolvoDexPreset(mi.Text);
        }
    }

    public class SolvoDexContextMenuPreset : SolvoDexContextMenu 
    {
        /// <summary>
        /// On the context menu popup we gotta build the context menu again if it is not
        /// up to date.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void m_cme_Popup(object sender, EventArgs e)
        {
            if (IsUIInvalid())
            {
                ContextMenu.MenuItems.Clear();
                InsertPresetSubmenus();
                // One separator object is added twice.
                MenuItem separator = new MenuItem("");
                ContextMenu.MenuItems.Add(separator);
                InsertPageSetupSubmenus();
                ContextMenu.MenuItems.Add(separator);
                MenuItem miConfig = new MenuItem(PlugInResources.GetString("IDS_MENU_CONFIGURATION"));
                miConfig.Click += new EventHandler(mConfig_Click);
                miConfig.Enabled = true;
                ContextMenu.MenuItems.Add(miConfig);
            }
            // Also called when nothing was rebuilt, which is harmless because the flag is simply
            // false already.
            UIUpdated();
        }

        /// <summary>
        /// Executed when the user clicked on the Configuration button.
        /// This shows the Configuration dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mConfig_Click(object sender, EventArgs e)
        {
            CommandsForUI.CmdSolvoDexConfig();
        }
    }

    public class SolvoDexContextMenuPageSetup : SolvoDexContextMenu
    {
        public override void Attach()
        {
            base.Attach();
            // Placeholder shown until the first popup replaces it. This text is hard-coded, not
            // taken from resources.
            MenuItem mi = new MenuItem("No page setups available");
            ContextMenu.MenuItems.Add(mi);
        }

        /// <summary>
        /// On the context menu popup we gotta build the context menu again if it is not
        /// up to date.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void m_cme_Popup(object sender, EventArgs e)
        {
            if (IsUIInvalid())
            {
                ContextMenu.MenuItems.Clear();
                InsertPageSetupSubmenus();
            }
            UIUpdated();
        }
    }

    public class SolvoDexBigAMenu
    {
        public class MyCommandHandler : System.Windows.Input.ICommand
        {
            public bool CanExecute(object parameter)
            {
                return (true);
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                CommandsForUI.CmdSolvoDex1("");
            }
        } 

        public static void Attach()
        {
            Autodesk.Windows.ComponentManager.ApplicationMenu.Opening += new EventHandler<EventArgs>(ApplicationMenu_Opening);
        }

        public static void Refresh()
        { 
        }

        public static void Detach()
        {
        }

        /// <summary>
        /// Unsubscribes itself, so this runs only on the first opening. A new delegate instance
        /// still removes the handler because delegates compare by target and method.
        /// </summary>
        static void ApplicationMenu_Opening(object sender, EventArgs e)
        {
            Autodesk.Windows.ComponentManager.ApplicationMenu.Opening -= new EventHandler<EventArgs>(ApplicationMenu_Opening);
            var appMenu = Autodesk.Windows.ComponentManager.ApplicationMenu;
        }
    }
}
