/*
 * Keeps presets keyed by name in memory, reads them from and writes them to an XML file shaped as
 * plugin/presets/preset, and tells listeners when the set changes. Adding and deleting follow the
 * same sequence: change the dictionary, save to the automatic-save file if one is set, then raise
 * PresetRepositoryChanged. Load feeds each parsed preset through AddNewPreset, so loading also
 * triggers those saves and events, and it can raise DuplicatedPreset. Save writes the same element
 * names that Load reads, so a saved file loads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace SolvoDex.ACAD.Model
{
    public class PresetRepository
    {
        /// <summary>
        /// Keyed by the exact, case-sensitive preset name; each value is a private copy, never the
        /// caller's object.
        /// </summary>
        Dictionary<string, Preset> m_presets = new Dictionary<string, Preset>();
        /// <summary>
        /// An empty string means automatic saving is off; any other value is the path rewritten
        /// after each add or delete.
        /// </summary>
        string m_automaticSaveFileName = "";

        public event EventHandler PresetRepositoryChanged;

        /// <summary>
        /// A DuplicatedPreset handler sets Override to true to replace the stored preset; Override
        /// starts as false.
        /// </summary>
        public class DuplicatedPresetEventArgs : EventArgs
        {
            public string Name {get; set;}
            public bool Override { get; set; }
        }

        public event EventHandler<DuplicatedPresetEventArgs> DuplicatedPreset;

        /// <summary>
        /// Returns true only when a new entry was created; an overwrite or a declined overwrite
        /// both return false, and the save and change event still run in all three cases.
        /// </summary>
        public bool AddNewPreset(Preset preset)
        {
            bool bCreatedNew = false;
            Preset existingPreset;

            // The lookup is case-sensitive, so "A3" and "a3" become two entries even though
            // FindPreset would treat them as one.
            if (m_presets.TryGetValue(preset.Name, out existingPreset))
            {
                // Found a preset with the same name
                // ask to override
                bool overridePreset = true;
                // With no handler attached, a duplicate is overwritten silently; with a handler,
                // the handler's answer decides.
                if (DuplicatedPreset != null)
                {
                    DuplicatedPresetEventArgs args = new DuplicatedPresetEventArgs();
                    args.Name = preset.Name;
                    args.Override = false;
                    DuplicatedPreset(this, args);
                    overridePreset = args.Override;
                }
                if (overridePreset)
                {
                    // Updates the stored object in place, so any reference already handed out
                    // through Presets or FindPreset sees the new values.
                    existingPreset.CopyFrom(preset);
                    bCreatedNew = false;
                }
            }
            else
            {
                // Preset doesn't exist
                // Add a clone to the dictionary
                Preset newPreset = new Preset();
                // Stores a copy so later edits to the argument do not change the repository.
                newPreset.CopyFrom(preset);
                m_presets.Add(preset.Name, newPreset);
                bCreatedNew = true;
            }

            // if the output file was set(m_automaticSaveFileName)
            if (m_automaticSaveFileName != "")
                Save(m_automaticSaveFileName);

            // raise the PresetRepositoryChanged event.
            if (PresetRepositoryChanged != null)
                PresetRepositoryChanged(this, null);

            // Return true if added as new and false if it was overridden.
            return bCreatedNew;
        }

        /// <summary>
        /// Removes by exact name only; a name that is not present changes nothing, yet the file is
        /// still saved and the event still raised.
        /// </summary>
        public void DeletePreset(Preset preset)
        {
            if (preset == null)
                return;

            // Remove the entry by key
            m_presets.Remove(preset.Name);

            // if the output file was set(m_automaticSaveFileName)
            if (m_automaticSaveFileName != "")
                Save(m_automaticSaveFileName);

            // raise the PresetRepositoryChanged event.
            if (PresetRepositoryChanged != null)
                PresetRepositoryChanged(this, null);
        }

        /// <summary>
        /// Returns a live view of the dictionary values; it reflects later adds and deletes, and
        /// the dictionary must not be modified while the view is being enumerated.
        /// </summary>
        public Dictionary<string, Preset>.ValueCollection Presets
        {
            get
            {
                return m_presets.Values;
            }
        }

        public Preset FindPreset(string presetName)
        {
            // Loop through the pressets in the repository and look for the one with the same name.
            foreach (Preset p in m_presets.Values)
            {
                // Compares upper-cased names, so "a3" finds "A3"; this is a linear scan, and the
                // first match in dictionary order wins.
                if (p.Name.ToUpper() == presetName.ToUpper())
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Merges the file into the current presets rather than replacing them; returns false on
        /// any parse or read error, and presets added before that error remain.
        /// </summary>
        public bool Load(string presetFileName)
        {
            bool result = false;

            try
            {
                // Open XML file and load the preset definitions
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver the parser does not fetch external resources that the file
                // refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(presetFileName);
                // The path is relative to the document node, so the root element must be named
                // plugin.
                XmlNodeList presetNodes = xmlDoc.SelectNodes("plugin/presets/preset");
                foreach (XmlNode presetNode in presetNodes)
                {
                    Preset newPreset = new Preset();
                    XmlNode presetChildNode = presetNode.SelectSingleNode("name");
                    // The six child elements are checked in a fixed nesting; if any one is
                    // missing, that preset is skipped without error and the loop moves on.
                    if (presetChildNode != null)
                    {
                        newPreset.Name = presetChildNode.InnerText;
                        presetChildNode = presetNode.SelectSingleNode("plotstyle");
                        if (presetChildNode != null)
                        {
                            newPreset.PlotStyle = presetChildNode.InnerText;
                            presetChildNode = presetNode.SelectSingleNode("paperspaceunit");
                            if (presetChildNode != null)
                            {
                                // The invariant culture means the number must use a period as the
                                // decimal mark, for example "0.5", which matches what Save writes.
                                newPreset.PaperSpaceUnit = Convert.ToDouble(presetChildNode.InnerText, CultureInfo.InvariantCulture);
                                presetChildNode = presetNode.SelectSingleNode("paperunit");
                                if (presetChildNode != null)
                                {
                                    newPreset.PaperUnit = Convert.ToDouble(presetChildNode.InnerText, CultureInfo.InvariantCulture);
                                    presetChildNode = presetNode.SelectSingleNode("units");
                                    if (presetChildNode != null)
                                    {
                                        // Parses the stored number and casts it to the enum, so
                                        // "0" gives INCH and "1" gives MM.
                                        newPreset.Units = (Preset.PaperUnits)Convert.ToDecimal(presetChildNode.InnerText, CultureInfo.InvariantCulture);
                                        presetChildNode = presetNode.SelectSingleNode("scalelineweights");
                                        if (presetChildNode != null)
                                        {
                                            // Only the exact lowercase text "true" sets the flag;
                                            // "True" or "1" read as false.
                                            newPreset.ScaleLineWeights = (presetChildNode.InnerText == "true" ? true : false);
                                            AddNewPreset(newPreset);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                result = true;
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file counts as success and leaves the repository unchanged, so a first
                // run without a preset file is not an error.
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Overwrites the whole file with every current preset in dictionary order; returns false
        /// instead of throwing on any error.
        /// </summary>
        public bool Save(String outFileName)
        {
            bool result = false;

            try
            {
                // Save the preset definitions in XML format
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                // Opening the writer truncates any existing file, so a failure partway can leave a
                // partial file behind.
                using (XmlWriter writer = XmlWriter.Create(outFileName))
                {
                    writer.WriteStartElement("plugin");
                    writer.WriteStartElement("presets");

                    foreach (Preset p in m_presets.Values)
                    {
                        writer.WriteStartElement("preset");
                        writer.WriteStartElement("name");
                        writer.WriteString(p.Name);
                        writer.WriteEndElement();

                        writer.WriteStartElement("plotstyle");
                        writer.WriteString(p.PlotStyle);
                        writer.WriteEndElement();

                        writer.WriteStartElement("paperspaceunit");
                        // Writing the value this way uses culture-independent formatting, which
                        // keeps the invariant-culture parse in Load working.
                        writer.WriteValue(p.PaperSpaceUnit);
                        writer.WriteEndElement();

                        writer.WriteStartElement("paperunit");
                        writer.WriteValue(p.PaperUnit);
                        writer.WriteEndElement();

                        writer.WriteStartElement("units");
                        // Written as the enum's numeric value (INCH 0, MM 1), which is the form
                        // Load casts back.
                        writer.WriteValue((decimal)p.Units);
                        writer.WriteEndElement();

                        writer.WriteStartElement("scalelineweights");
                        // Written as lowercase "true" or "false", the exact text Load tests for.
                        writer.WriteValue(p.ScaleLineWeights);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        // Define a new file name for automatic save and 
        // if bEnabled is true the presets are saved in the file
        // preset repository is changed.
        public  void SetAutomaticSaveMode(bool bEnabled, string outFileName)
        {
            // Only stores the path and does not save right away; enabling with an empty path
            // behaves the same as disabling.
            if (bEnabled)
                m_automaticSaveFileName = outFileName;
            else
                m_automaticSaveFileName = "";
        }
    }
}
