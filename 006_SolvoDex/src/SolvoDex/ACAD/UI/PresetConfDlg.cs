/*
 * Edits a set of named plot presets kept in a PresetRepository through a Windows Forms dialog. The
 * constructor takes the repository, and Init must be called next: it fills the plot style, scale
 * and unit lists, then shows either the first stored preset or a blank one. All edits go into the
 * single working copy m_currentPreset, and a stored preset is copied into it whenever a name is
 * picked. The PresetDirty flag is raised by edits, cleared by save or load, and drives the Save
 * button and the unsaved-changes prompt on close. Import and export go through the repository's
 * Load and Save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;

using SolvoDex.Utils;
using SolvoDex.ACAD.Model;

namespace SolvoDex.ACAD.UI
{
    public partial class PresetConfDlg : Form
    {
        #region Nested types

        /// <summary>
        /// One entry of the scale table passed to Init; Init lists it in the scale combo box as
        /// "PaperSpaceUnit:PaperUnit", so (…, 1, 50) shows as "1:50".
        /// </summary>
        public struct PlotScale
        {
            private int stdScaleType;
            private double paperSpaceUnit;
            private double paperUnit;

            public PlotScale( int stdScaleType, 
                              double paperSpaceUnit, 
                              double paperUnit )
            {
                this.stdScaleType = stdScaleType;
                this.paperSpaceUnit = paperSpaceUnit;
                this.paperUnit = paperUnit;
            }

            public int StdScaleType 
            { 
                get { return this.stdScaleType; } 
            }

            public double PaperSpaceUnit 
            { 
                get { return this.paperSpaceUnit; }
            }

            public double PaperUnit 
            { 
                get { return this.paperUnit; } 
            }
        }

        /// <summary>
        /// Pairs a unit name shown in the units combo box with the factor that
        /// unitsComboBox_SelectedIndexChanged multiplies PaperUnit by when that unit is chosen.
        /// </summary>
        private struct UnitConvToMM
        {
            public UnitConvToMM(string unitName, double convFactor)
            {
                this.unitName = unitName;
                this.convFactorToMM = convFactor;
            }

            public string unitName;
            public double convFactorToMM;
        }
        
        #endregion 
        
        #region Constants

        /// <summary>
        /// Always item 0 of the scale combo box, so table entry i sits at combo index i + 1.
        /// </summary>
        private readonly String CUSTOM_TEXT = "Custom";
        /// <summary>
        /// The list order matters: a combo box position is cast straight to and from
        /// Preset.PaperUnits, so entry k must match the enum value k. Switching to index 0 turns a
        /// PaperUnit of 25.4 into 1, and switching to index 1 turns 1 into 25.4.
        /// </summary>
        private readonly IList<UnitConvToMM> m_unitConvToMM =
            new ReadOnlyCollection<UnitConvToMM>(new UnitConvToMM[]
            {
                new UnitConvToMM("inches", 1/25.4),
                new UnitConvToMM("mm", 25.4)
            });

        #endregion

        #region Members and properties

        /// <summary>
        /// The working copy the controls edit; stored presets are copied into it, never edited in
        /// place.
        /// </summary>
        private Preset m_currentPreset;
        private PresetRepository m_presetRep;
        private IList<PlotScale> m_plotScalesTable;
        
        private bool m_bPresetDirty;
        /// <summary>
        /// The setter also enables or disables the Save button, so assigning the property keeps the
        /// flag and the button in step.
        /// </summary>
        private bool PresetDirty
        {
            get
            {
                return this.m_bPresetDirty;
            }
            set
            {
                this.saveButton.Enabled = value;
                this.m_bPresetDirty = value;
            }
        }

        #endregion

        /// <summary>
        /// The field is set directly rather than through PresetDirty because saveButton does not
        /// exist until InitializeComponent has run.
        /// </summary>
        public PresetConfDlg( PresetRepository presetRep )
        {
            this.m_presetRep = presetRep;
            this.m_currentPreset = new Preset();
            this.m_bPresetDirty = false;
            
            InitializeComponent();
        }
        
        /// <summary>
        /// Must run once before the dialog is shown, since the scale handlers index
        /// m_plotScalesTable, which is null until this runs.
        /// </summary>
        public void Init( StringCollection plotStyles, 
                          IList<PlotScale> plotScalesTable )
        {
            this.m_plotScalesTable = plotScalesTable;
                
            foreach (String styleName in plotStyles)
            {
                this.plotStylesComboBox.Items.Add(styleName);
            }

            // Added before the table entries so that index 0 means "no table match".
            this.scaleComboBox.Items.Add(CUSTOM_TEXT);

            foreach (PlotScale plotScale in this.m_plotScalesTable)
            {
                String text = plotScale.PaperSpaceUnit.ToString()
                                    + ":"
                                    + plotScale.PaperUnit.ToString();
                this.scaleComboBox.Items.Add(text);
            }

            foreach ( UnitConvToMM conv in this.m_unitConvToMM )
            {
                this.unitsComboBox.Items.Add(conv.unitName);
            }


            // We need to set up the dialog for the first time. If available,
            // load the first preset, else just reset the current preset and
            // update its params in the dialog.
            if ( 0 < this.m_presetRep.Presets.Count )
            {
                // LoadPresets makes the first stored preset current, and ShowCurrentPresetDetails
                // pushes its values into the controls.
                LoadPresets();
                ShowCurrentPresetDetails();
            }
            else
            {
                // With an empty repository, a placeholder preset is shown instead, and the Delete
                // button keeps its designer state.
                SetEmptyCurrentPreset();
            }

            // At this point, the preset is not yet dirty
            PresetDirty = false;
        }
        
        /// <summary>
        /// Fills the working preset with defaults and shows them; PresetDirty ends false, so an
        /// untouched placeholder is never offered for saving.
        /// </summary>
        private void SetEmptyCurrentPreset()
        {
            this.m_currentPreset.Name = "Enter preset name";
            this.m_currentPreset.PlotStyle = "None";
            this.m_currentPreset.PaperSpaceUnit = 1;
            this.m_currentPreset.PaperUnit = 1;
            this.m_currentPreset.Units = Preset.PaperUnits.MM;
            this.m_currentPreset.ScaleLineWeights = false;
            
            this.presetNameComboBox.Text = this.m_currentPreset.Name;
            ShowCurrentPresetDetails();
        }

        /// <summary>
        /// Rebuilds the name list from the repository and makes the first preset current. After
        /// Clear, the IsEmpty test picks out the first preset in the loop. Selecting index 0 also
        /// raises presetNameComboBox_SelectedIndexChanged.
        /// </summary>
        private void LoadPresets()
        {
            this.presetNameComboBox.Items.Clear();
            this.m_currentPreset.Clear();

            // Load the item names into the combobox.
            // Also update the current preset members.
            foreach (Preset preset in this.m_presetRep.Presets)
            {
                this.presetNameComboBox.Items.Add(preset.Name);

                // On first preset encountered, set the
                // current preset values to the first one in
                // the collection.
                if (this.m_currentPreset.IsEmpty())
                {
                    this.presetNameComboBox.SelectedIndex = 0;
                    this.m_currentPreset.CopyFrom(preset);
                }
            }
            // Delete is only enabled here, never disabled; with no presets it keeps its earlier
            // state.
            if ( 0 < this.m_presetRep.Presets.Count )
            {
                this.deleteButton.Enabled = true;
            }
        }

        /// <summary>
        /// Setting the controls raises their change handlers. The units and plot style handlers see
        /// no difference and return, but the scale and check box handlers can still raise
        /// PresetDirty. That is why the flag is cleared as the last step.
        /// </summary>
        private void ShowCurrentPresetDetails()
        {
            // Plot style
            this.plotStylesComboBox.SelectedItem = this.m_currentPreset.PlotStyle;

            // Scale
            this.paperSpaceUnitTextBox.Text = this.m_currentPreset.PaperSpaceUnit.ToString();
            // UpdateScaleComboBox parses these two text boxes, so they have to be filled before it
            // runs.
            this.paperUnitTextBox.Text = this.m_currentPreset.PaperUnit.ToString();

            // Units
            this.unitsComboBox.SelectedIndex = (int)this.m_currentPreset.Units;

            // And do after units has been set.
            UpdateScaleComboBox();

            // Scale line weights
            this.scaleLineWeightsCheckBox.Checked = this.m_currentPreset.ScaleLineWeights;

            // Mark as unchanged
            PresetDirty = false;
        }

        #region Event Handlers

        private void SaveButton_Click(object sender, EventArgs e)
        {
            SavePreset();
        }

        /// <summary>
        /// AddNewPreset reports whether the name was new. Only a new name is added to the list and
        /// selected; otherwise the list is left as it is. In both cases the preset now counts as
        /// stored, so Delete is enabled.
        /// </summary>
        private void SavePreset()
        {
            bool bIsNew = this.m_presetRep.AddNewPreset(this.m_currentPreset);
            if (bIsNew)
            {
                int index = this.presetNameComboBox.Items.Add(
                        this.m_currentPreset.Name
                    );

                this.presetNameComboBox.SelectedIndex = index;
            }
            PresetDirty = false;
            this.deleteButton.Enabled = true; 
        }

        /// <summary>
        /// Removes by name from both the repository and the list. If names remain, selecting index
        /// 0 lets the selection handler load that preset. If none remain, the placeholder is shown
        /// and Delete is disabled.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            this.m_presetRep.DeletePreset(this.m_currentPreset);

            this.presetNameComboBox.Items.Remove(this.m_currentPreset.Name);

            // If any item still in the combo box -
            // use it as the next preset
            if ( 0 < this.presetNameComboBox.Items.Count )
            {
                this.presetNameComboBox.SelectedIndex = 0;
            }
            else
            {
                SetEmptyCurrentPreset();
                this.deleteButton.Enabled = false;
            }
        }

        /// <summary>
        /// Looks the selected name up in the repository; a name with no stored preset leaves the
        /// working copy untouched.
        /// </summary>
        private void presetNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Load the selected preset settings into
            // the current preset.
            ComboBox presetNameCombo = (ComboBox)sender;
            
            Preset selectedPreset = this.m_presetRep.FindPreset(presetNameCombo.Text);
            if (null != selectedPreset)
            {
                m_currentPreset.CopyFrom(selectedPreset);
                ShowCurrentPresetDetails();
            }
        }

        /// <summary>
        /// Compares before assigning, so re-selecting the current style, as
        /// ShowCurrentPresetDetails does, does not mark the preset dirty.
        /// </summary>
        private void plotStylesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox styleCombo = (ComboBox)sender;

            if ( this.m_currentPreset.PlotStyle != styleCombo.Text )
            {
                this.m_currentPreset.PlotStyle = styleCombo.Text;
                PresetDirty = true;
            }
        }

        /// <summary>
        /// A table entry copies its pair into the preset and both text boxes. "Custom" changes no
        /// values but still marks the preset dirty.
        /// </summary>
        private void scaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox scaleCombo = (ComboBox)sender;

            if (scaleCombo.Text != this.CUSTOM_TEXT)
            {
                // Subtracts one to undo the "Custom" offset: combo index 3 reads table entry 2.
                int scaleIndex = scaleCombo.SelectedIndex - 1;
                this.m_currentPreset.PaperSpaceUnit = 
                    this.m_plotScalesTable[scaleIndex].PaperSpaceUnit;
                this.m_currentPreset.PaperUnit = 
                    this.m_plotScalesTable[scaleIndex].PaperUnit;

                this.paperSpaceUnitTextBox.Text = 
                    this.m_plotScalesTable[scaleIndex].PaperSpaceUnit.ToString();
                this.paperUnitTextBox.Text = 
                    this.m_plotScalesTable[scaleIndex].PaperUnit.ToString();
            }
                
            PresetDirty = true;
        }

        /// <summary>
        /// Text that does not parse is replaced with the stored value, so the box never keeps a
        /// value the preset lacks. Only a real change updates the preset, reselects the matching
        /// scale entry and marks it dirty.
        /// </summary>
        private void paperSpaceUnitTextBox_Leave(object sender, EventArgs e)
        {
            double val;
            if (!double.TryParse(this.paperSpaceUnitTextBox.Text, out val))
            {
                this.paperSpaceUnitTextBox.Text = this.m_currentPreset.PaperSpaceUnit.ToString();
                return;
            }
            
            // Make sure we actually changed this field.
            if ( this.m_currentPreset.PaperSpaceUnit != val)
            {
                this.m_currentPreset.PaperSpaceUnit = val;
                UpdateScaleComboBox();
                PresetDirty = true;
            }
        }

        /// <summary>
        /// Same rules as paperSpaceUnitTextBox_Leave, applied to PaperUnit.
        /// </summary>
        private void paperUnitTextBox_Leave(object sender, EventArgs e)
        {
            double val;
            if (!double.TryParse(this.paperUnitTextBox.Text, out val))
            {
                this.paperUnitTextBox.Text = this.m_currentPreset.PaperUnit.ToString();
                return;
            }

            // Make sure we actually changed this field.
            if (this.m_currentPreset.PaperUnit != val)
            {
                this.m_currentPreset.PaperUnit = val;
                UpdateScaleComboBox();
                PresetDirty = true;
            }
        }

        private void UpdateScaleComboBox()
        {
            double paperSpace = System.Convert.ToDouble(this.paperSpaceUnitTextBox.Text);
            double paperUnit = System.Convert.ToDouble(this.paperUnitTextBox.Text);

            this.scaleComboBox.SelectedIndex = 0;

            int i = 0;
            foreach (PlotScale plotScale in this.m_plotScalesTable)
            {
                // Select the appropriate entry
                if ((plotScale.PaperSpaceUnit == paperSpace) &&
                    (plotScale.PaperUnit == paperUnit))
                {
                    this.scaleComboBox.SelectedIndex = i + 1;
                    break;
                }

                i++;
            }
        }

        /// <summary>
        /// Returns early when the index matches the stored unit; ShowCurrentPresetDetails relies on
        /// this when it sets the index. Otherwise it stores the new unit and rescales PaperUnit
        /// with that unit's factor.
        /// </summary>
        private void unitsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox unitsCombo = (ComboBox) sender;

            int newUnits = unitsCombo.SelectedIndex;
            if (newUnits == (int)this.m_currentPreset.Units)
            {
                return;
            }

            this.m_currentPreset.Units = (Preset.PaperUnits)newUnits;
            
            // Update paper unit accordingly
            double paperUnitInMM = this.m_currentPreset.PaperUnit;
            this.m_currentPreset.PaperUnit = paperUnitInMM * 
                this.m_unitConvToMM[newUnits].convFactorToMM;
            
            this.paperUnitTextBox.Text = this.m_currentPreset.PaperUnit.ToString();

            PresetDirty = true;
        }

        /// <summary>
        /// Marks the preset dirty on every change, including changes made by
        /// ShowCurrentPresetDetails, which then clears the flag.
        /// </summary>
        private void scaleLineWeightsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox lineWeightCheck = (CheckBox) sender;
            this.m_currentPreset.ScaleLineWeights = lineWeightCheck.Checked;

            PresetDirty = true;
        }

        /// <summary>
        /// The duplicate handler is attached only for the length of Load, so only an import can ask
        /// about overriding a preset. LoadPresets then rebuilds the list and makes the first preset
        /// current, which discards unsaved edits.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();

            openFile.FileName = "presets.xml";
            openFile.DefaultExt = ".xml";
            openFile.Filter = "Preset files (.xml)|*.xml";

            DialogResult result = openFile.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Ask the user about existing presets of the same
                // name.
                this.m_presetRep.DuplicatedPreset += this.m_presetRep_DuplicatedPreset;
                this.m_presetRep.Load(openFile.FileName);
                this.m_presetRep.DuplicatedPreset -= this.m_presetRep_DuplicatedPreset;

                LoadPresets();
            }
        }

        /// <summary>
        /// Answering Yes sets Override, which tells the repository to replace the stored preset
        /// that has the same name.
        /// </summary>
        private void m_presetRep_DuplicatedPreset(object sender, PresetRepository.DuplicatedPresetEventArgs e)
        {
            String question = PlugInResources.GetString("IDS_PRESET_EXISTING_ASK_OVERRIDE");
            DialogResult res = MessageBox.Show(
                                            question,
                                            e.Name,
                                            MessageBoxButtons.YesNo
                                        );
            
            e.Override = (DialogResult.Yes == res);
        }

        /// <summary>
        /// The filter's description comes from a resource string, while the "*.xml" pattern is
        /// fixed.
        /// </summary>
        private void exportButton_Click(object sender, EventArgs e)
        {
            String filter = PlugInResources.GetString("IDS_PRESET_FILES_FILTER");

            SaveFileDialog saveFile = new SaveFileDialog();

            saveFile.FileName = "presets.xml";
            saveFile.DefaultExt = ".xml";
            saveFile.Filter = filter + " (.xml)|*.xml";

            DialogResult result = saveFile.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.m_presetRep.Save(saveFile.FileName);
            }
        }

        /// <summary>
        /// Offers to save unsaved edits, but the close is never cancelled whatever the answer.
        /// </summary>
        private void PresetConfDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (PresetDirty)
            {
                String title = PlugInResources.GetString("IDS_PRESET_NOT_SAVED");
                String question = PlugInResources.GetString("IDS_PRESET_NOT_SAVED_ASK_SAVE");

                DialogResult res = MessageBox.Show(
                                                question, 
                                                title, 
                                                MessageBoxButtons.YesNo
                                           );

                if (DialogResult.Yes == res)
                {
                    SavePreset();
                }
            }
        }
        
        /// <summary>
        /// Runs on each key release, so the name follows typing. Delete is enabled only while the
        /// typed text matches a stored preset's name.
        /// </summary>
        private void presetNameComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Update current preset name
            ComboBox presetNameCombo = (ComboBox)sender;
            if ( m_currentPreset.Name != presetNameCombo.Text )
            {
                m_currentPreset.Name = presetNameCombo.Text;
                PresetDirty = true;
            }

            // Reapplied after every key, even when the name did not change, so the button always
            // matches the flag.
            this.saveButton.Enabled = PresetDirty;

            // Check if a preset in presets collection contains the same name
            Preset preset = this.m_presetRep.FindPreset(presetNameCombo.Text);
            if(null == preset)
            {
                this.deleteButton.Enabled = false;
            }
            else
            {
                this.deleteButton.Enabled = true;
            }
        }
        #endregion
    }
}
