using System;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;
using System.Windows.Media.Imaging;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using GalbeZo.Model;
using SolvoDex.Utils;

namespace GalbeZo.UI
{
    /// <summary>
    /// Builds the print tab on the AutoCAD ribbon and keeps the preset and page setup split buttons
    /// as members so Refresh can repopulate the same instances already placed on the panel.
    /// </summary>
    public class Ribbon
    {
        #region Public methods (core)
        /// <summary>
        /// Attach to the AutoCAD ribbon.
        /// </summary>
        public void Attach()
        {
            // The handler is subscribed before the direct check so a ribbon that is not ready yet
            // still gets the tab once a ribbon item initializes.
            ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
            if (Autodesk.Windows.ComponentManager.Ribbon != null)
            {
                //AutoCAD 2013 ribbon will not be ready yet, additionally 
                //the 2012 version seems to be working fine so just check for null
                CreateHeleniRibbonTab();
            }
        }

        /// <summary>
        /// Detach from the AutoCAD ribbon.
        /// </summary>
        public void Detach()
        {
            // Only the ItemInitialized subscription is undone; a tab already added to the ribbon
            // stays there.
            ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
        }

        /// <summary>
        /// Current is cleared before Items so the split buttons never point at a button that has
        /// been removed from their list.
        /// </summary>
        public void Refresh()
        {
            m_pageSetupsList.Current = null;
            m_pageSetupsList.Items.Clear();
            m_presetsList.Current = null;
            m_presetsList.Items.Clear();

            // Presets are loaded before page setups, the same order the panel shows them in.
            LoadPresetsIntoUIList(m_presetsList);
            LoadPageSetupsIntoUIList(m_pageSetupsList);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// This fires for every initialized ribbon item, so it runs many times;
        /// CreateHeleniRibbonTab skips the work while the workspace is unchanged.
        /// </summary>
        private void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon != null)
            {
                CreateHeleniRibbonTab();
            }
        }

        /// <summary>
        /// Adds the tab at most once per workspace name; a switch to another workspace adds it
        /// again.
        /// </summary>
        private void CreateHeleniRibbonTab()
        {
            try
            {
                Autodesk.Windows.RibbonControl ribCtrl = Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl;

                // WSCURRENT is read as a string; m_currentWorkspace starts null, so the first call
                // always proceeds.
                string currentWorkspace = (string)Application.GetSystemVariable("WSCURRENT");
                if (m_currentWorkspace == currentWorkspace)
                {
                    return;
                }
                // The workspace is recorded before the tab is built, so if building throws, later
                // calls for the same workspace do nothing.
                m_currentWorkspace = currentWorkspace;

                RibbonTab ribTab = new RibbonTab();
                ribTab.Title = "HP ePrint & Share";
                ribTab.Id = HELENI_TAB_ID;
                // The tab joins the ribbon before its panels are added, and it is then made
                // inactive so the user's current tab stays selected.
                ribCtrl.Tabs.Add(ribTab);

                AddHeleniPrintPanelPresetPageSetup(ribTab);

                //ensure our tab isn't activated by default
                ribTab.IsActive = false;
            }
            catch (System.Exception ex)
            {
                // Errors are reported on the active document's command line; with no active
                // document, doc is null and this line throws inside the catch.
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                ed.WriteMessage("\nAn error occurred creating the ribbon: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds one panel with three rows: preset label and list, page setup label and list, then
        /// the configuration button.
        /// </summary>
        private void AddHeleniPrintPanelPresetPageSetup(RibbonTab ribTab)
        {
            RibbonPanelSource ribSourcePanel = new RibbonPanelSource();
            ribSourcePanel.Title = "Print";
            RibbonPanel ribPanel = new RibbonPanel();
            ribPanel.Source = ribSourcePanel;
            ribTab.Panels.Add(ribPanel);

            // Start with the dropdown for the presets.
            AddPresetsComboBox(ribSourcePanel);
            // A row break places each following group on its own row within the panel.
            ribSourcePanel.Items.Add(new RibbonRowBreak());

            // Next for page setups.
            AddPageSetupsComboBox(ribSourcePanel);
            ribSourcePanel.Items.Add(new RibbonRowBreak());

            // The empty icon path makes AddButton skip the image, so this button shows text only.
            AddButton(ribSourcePanel, "", PlugInResources.GetString("IDS_MENU_CONFIGURATION"), "HPIPCONFIG");
        }

        // Start of add page setups combobox.
        private void AddPageSetupsComboBox(RibbonPanelSource ribSourcePanel)
        {
            // Label
            RibbonLabel psl = new RibbonLabel();
            psl.Text = "Page Setup: ";
            psl.ShowText = true;
            psl.Size = RibbonItemSize.Standard;
            ribSourcePanel.Items.Add(psl);

            // Combobox
            LoadPageSetupsIntoUIList(m_pageSetupsList);
            // The member split button is added, not a copy, so later Refresh calls change what the
            // panel shows.
            ribSourcePanel.Items.Add(m_pageSetupsList);
        }
        // End of add page setups combobox.

        // Start of add presets combobox.
        private void AddPresetsComboBox(RibbonPanelSource ribSourcePanel)
        {
            // Label
            RibbonLabel pl = new RibbonLabel();
            pl.Text = "Preset: ";
            pl.ShowText = true;
            pl.Size = RibbonItemSize.Standard;
            ribSourcePanel.Items.Add(pl);

            // Combobox
            LoadPresetsIntoUIList(m_presetsList);
            // As with page setups, the shared member instance goes on the panel so Refresh can
            // update it in place.
            ribSourcePanel.Items.Add(m_presetsList);
        }
        // End of add presets combobox.

        // Start of load presets into the combobox.
        private void LoadPresetsIntoUIList(RibbonSplitButton splitButton)
        {
            // The first name in the collection becomes the displayed text; an empty string means
            // no name has been taken yet.
            string current = "";

            // Each preset becomes a button that runs HPIPPRESET; the name shows only as the
            // button's text.
            StringCollection presetNames = Interface.Instance.GetPresetNamesList();

            foreach (String presetName in presetNames)
            {
                if (current == "")
                {
                    current = presetName;
                }
                RibbonButton newButton = Ribbon.CreateRibbonButton(presetName, "HPIPPRESET");
                splitButton.Items.Add(newButton);
            }

            // An empty collection leaves the list without buttons and shows a placeholder message
            // instead.
            if (presetNames.Count == 0)
            {
                // Text is written to m_presetsList, not the splitButton argument, so this only
                // agrees when the two are the same object.
                m_presetsList.Text = "No preset defined in this drawing";
                m_presetsList.ShowText = true;
            }
            else
            {
                m_presetsList.Text = current;
                m_presetsList.ShowText = true;
            }
        }
        // End of load presets into the combobox.

        // Start of load page setups into the combobox.
        private void LoadPageSetupsIntoUIList(RibbonSplitButton pageSetupsList)
        {
            String current = "";

            // Each page setup becomes a button that runs HPIPPS.
            StringCollection pageSetupNames = Interface.GetPageSetups();

            foreach (String pageSetupName in pageSetupNames)
            {
                // ToUpper returns a new string that is discarded, so names are shown with their
                // original case.
                pageSetupName.ToUpper();
                if (current == "")
                {
                    current = pageSetupName;
                }
                RibbonButton newButton = Ribbon.CreateRibbonButton(pageSetupName, "HPIPPS");
                pageSetupsList.Items.Add(newButton);
            }

            if (pageSetupNames.Count == 0)
            {
                // As in the presets loader, the text goes to the member field rather than the
                // parameter.
                m_pageSetupsList.Text = "No page setup defined in this drawing";
                m_pageSetupsList.ShowText = true;
            }
            else
            {
                m_pageSetupsList.Text = current;
                m_pageSetupsList.ShowText = true;
            }
        }
        // End of load page setups into the combobox.

        /// <summary>
        /// Add a button to a panel in the tab.
        /// </summary>
        /// <param name="ribSourcePanel">The target panel.</param>
        /// <param name="iconPath">Path of the icon, or an empty string for none.</param>
        /// <param name="buttonLabel">The name of the button, which will appear on the panel.</param>
        /// <param name="command">AutoCAD command to be run when the button is clicked.</param>
        private static void AddButton(RibbonPanelSource ribSourcePanel, string iconPath, string buttonLabel, string command)
        {
            RibbonButton ribButton = Ribbon.CreateRibbonButton(buttonLabel, command);
            // An ordinal comparison with the empty string decides whether to load an icon; a
            // non-empty value must be an absolute URI or the Uri constructor throws.
            if (System.String.CompareOrdinal("", iconPath) != 0)
            {
                BitmapImage bmi = new BitmapImage(new Uri(iconPath));
                ribButton.LargeImage = bmi;
                ribButton.Image = bmi;
                ribButton.ShowImage = true;
            }
            ribButton.Size = RibbonItemSize.Standard;
            // Text and ShowText are set again here after CreateRibbonButton; the values are the
            // same.
            ribButton.Text = buttonLabel;
            ribButton.ShowText = true;
            ribSourcePanel.Items.Add(ribButton);
        }

        /// <summary>
        /// Get current path of the plug-in assembly.
        /// </summary>
        /// <returns>A string containing the current path of the plug-in assembly.</returns>
        private static string GetPlugInLoadDirectory()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return Path.GetDirectoryName(asm.Location);
        }

        /// <summary>
        /// Create a single ribbon button.
        /// </summary>
        /// <param name="name">The name of the button which is displayed on the ribbon.</param>
        /// <param name="command">The AutoCAD command to be run when the button is clicked.</param>
        /// <returns>A target ribbon button instance.</returns>
        private static RibbonButton CreateRibbonButton(
            string name, string command)
        {
            RibbonButton ribButton = new RibbonButton();
            ribButton.Text = name;
            ribButton.ShowText = true;
            // The command is prefixed with "_." and followed by a space. For "HPIPPS" the string
            // sent is "_.HPIPPS ", and the trailing space ends the command input as Enter would.
            string parameter = String.Format("_.{0} ", command);
            ribButton.CommandParameter = parameter;
            // Each button gets its own handler, which reads CommandParameter from the button
            // passed to Execute.
            ribButton.CommandHandler = new RibbonCommandHandler();
            return ribButton;
        }
        #endregion

        #region Members
        private const string HELENI_TAB_ID = "HELENI_TAB_ID";
        private String m_currentWorkspace;

        private RibbonSplitButton m_pageSetupsList = new RibbonSplitButton();
        private RibbonSplitButton m_presetsList = new RibbonSplitButton();
        /// <summary>
        /// The label is created with the ribbon but is never placed on any panel.
        /// </summary>
        private RibbonLabel m_fullSizeLabel = new RibbonLabel();
        #endregion
    }
}
