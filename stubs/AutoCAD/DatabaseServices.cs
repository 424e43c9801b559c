// Stand-in for AutoCAD's drawing database (Autodesk.AutoCAD.DatabaseServices): objects held in memory,
// the named page setups and layouts of a drawing, and the plot settings validator. Only the members
// the plug-in calls; the host (Host.cs) adds and erases page setups and switches layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    /// <summary>Refers to an object of a database; here the object itself.</summary>
    public struct ObjectId
    {
        internal ObjectId(DBObject obj) { Object = obj; }
        internal DBObject Object { get; }
        public bool IsNull { get { return Object == null; } }
        public override string ToString() { return Object == null ? "(null)" : Object.GetType().Name; }
    }

    public class DBObject : IDisposable
    {
        internal DBDictionary Owner;
        public ObjectId ObjectId { get { return new ObjectId(this); } }
        public Database Database { get; internal set; }

        public virtual void CopyFrom(DBObject source) { }

        /// <summary>Takes the object out of its dictionary and tells the database.</summary>
        public void Erase()
        {
            // There is no open-for-write check and no erased flag: the object leaves its
            // dictionary at once. AutoCAD requires the object to be open for write and keeps it in
            // the database, marked as erased.
            Owner?.Take(this);
            Database?.OnErased(this);
        }

        /// <summary>Closes the object; it stays in its database.</summary>
        public void Dispose() { }
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
    }

    public class DBDictionaryEntry
    {
        internal DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        readonly List<DBDictionaryEntry> m_entries = new List<DBDictionaryEntry>();

        public ObjectId GetAt(string entryName)
        {
            foreach (DBDictionaryEntry entry in m_entries)
                if (string.Equals(entry.Key, entryName, StringComparison.OrdinalIgnoreCase))
                    return entry.Value;
            throw new Exception(ErrorStatus.KeyNotFound, entryName);
        }

        public bool Contains(string entryName)
        {
            return m_entries.Exists(e => string.Equals(e.Key, entryName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds the object under the name and appends it to the database.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            // An existing entry of the same name is not replaced, so a second SetAt under one key
            // leaves two entries and GetAt finds the first. AutoCAD's SetAt replaces the earlier
            // entry.
            m_entries.Add(new DBDictionaryEntry(searchKey, newValue.ObjectId));
            newValue.Owner = this;
            newValue.Database = Database;
            Database?.OnAppended(newValue);
            return newValue.ObjectId;
        }

        internal void Take(DBObject value)
        {
            m_entries.RemoveAll(e => e.Value.Object == value);
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() { return m_entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : EventArgs
    {
        internal ObjectErasedEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
        public bool Erased { get { return true; } }
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (id.IsNull)
                throw new Exception(ErrorStatus.NotApplicable, "null object id");
            return id.Object;
        }

        /// <summary>
        /// Disposing rolls nothing back here and there is no Commit, unlike AutoCAD, where
        /// disposing an uncommitted transaction aborts it. GetObject above also ignores the open
        /// mode.
        /// </summary>
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() { return new Transaction(); }
    }

    public class Database
    {
        internal Database(string fileName)
        {
            Filename = fileName;
            Layouts = new DBDictionary { Database = this };
            PlotSettings = new DBDictionary { Database = this };
            BlockTable blocks = new BlockTable();
            blocks.Records[BlockTableRecord.ModelSpace] = new BlockTableRecord(BlockTableRecord.ModelSpace);
            BlockTableId = blocks.ObjectId;
        }

        internal DBDictionary Layouts { get; }
        internal DBDictionary PlotSettings { get; }
        internal string CurrentLayout;

        public string Filename { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId PlotSettingsDictionaryId { get { return PlotSettings.ObjectId; } }
        public ObjectId BlockTableId { get; }
        /// <summary>
        /// Fixed extents, unlike AutoCAD, where Extmax follows what is drawn.
        /// </summary>
        public Point3d Extmax { get; } = new Point3d(420, 297, 0);

        public event ObjectEventHandler ObjectAppended;
        /// <summary>
        /// ObjectModified is never raised in this stub; AutoCAD raises it when an object changes.
        /// </summary>
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        internal void OnAppended(DBObject obj) { ObjectAppended?.Invoke(this, new ObjectEventArgs(obj)); }
        internal void OnErased(DBObject obj) { ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj)); }
    }

    public class BlockTable : DBObject
    {
        internal readonly Dictionary<string, BlockTableRecord> Records = new Dictionary<string, BlockTableRecord>();
        public ObjectId this[string key] { get { return Records[key].ObjectId; } }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<ObjectId> Entities = new List<ObjectId>();
        internal BlockTableRecord(string name) { Name = name; }
        public string Name { get; }
        public IEnumerator<ObjectId> GetEnumerator() { return Entities.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class BlockReference : Entity
    {
        public string Name { get; set; }
        public Point3d Position { get; set; }
        public List<ObjectId> AttributeCollection { get; } = new List<ObjectId>();
        public ObjectId BlockTableRecord { get; set; }
    }

    public class DBText : Entity
    {
        public string TextString { get; set; }
    }

    public class MText : Entity
    {
        public string Contents { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; }
        public string Prompt { get; set; }
    }

    public enum PlotPaperUnit { Inches, Millimeters, Pixels }

    public enum StdScaleType { StdScale1To1 = 16 }

    public class CustomScale
    {
        public CustomScale(double numerator, double denominator) { Numerator = numerator; Denominator = denominator; }
        public double Numerator { get; }
        public double Denominator { get; }
    }

    /// <summary>The plot settings of a layout or a named page setup. Sizes are in millimetres.</summary>
    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType) { ModelType = modelType; }

        public bool ModelType { get; }
        public string PlotConfigurationName { get; internal set; } = "None";
        public string CanonicalMediaName { get; internal set; } = "";
        public Point2d PlotPaperSize { get; internal set; }
        public PlotPaperUnit PlotPaperUnits { get; internal set; } = PlotPaperUnit.Millimeters;
        public CustomScale CustomPrintScale { get; internal set; } = new CustomScale(1, 1);
        public bool ScaleLineweights { get; set; }
        public string CurrentStyleSheet { get; internal set; } = "";

        public override void CopyFrom(DBObject source)
        {
            PlotSettings other = source as PlotSettings;
            if (other == null)
                throw new Exception(ErrorStatus.InvalidInput, "not plot settings");
            PlotConfigurationName = other.PlotConfigurationName;
            CanonicalMediaName = other.CanonicalMediaName;
            PlotPaperSize = other.PlotPaperSize;
            PlotPaperUnits = other.PlotPaperUnits;
            CustomPrintScale = other.CustomPrintScale;
            ScaleLineweights = other.ScaleLineweights;
            CurrentStyleSheet = other.CurrentStyleSheet;
        }
    }

    public class Layout : PlotSettings
    {
        internal Layout(string name, bool modelType) : base(modelType) { LayoutName = name; }
        public string LayoutName { get; }
    }

    public delegate void LayoutEventHandler(object sender, LayoutEventArgs e);

    public class LayoutEventArgs : EventArgs
    {
        internal LayoutEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The layouts of the active drawing.</summary>
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        public event LayoutEventHandler LayoutSwitched;

        static Database ActiveDatabase
        {
            get { return ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database; }
        }

        public string CurrentLayout
        {
            get { return ActiveDatabase.CurrentLayout; }
            set
            {
                GetLayoutId(value);
                ActiveDatabase.CurrentLayout = value;
                LayoutSwitched?.Invoke(this, new LayoutEventArgs(value));
            }
        }

        public ObjectId GetLayoutId(string name)
        {
            return ActiveDatabase.Layouts.GetAt(name);
        }
    }

    /// <summary>Checks and sets plot settings against the devices and plot styles the host knows.</summary>
    public class PlotSettingsValidator
    {
        /// <summary>
        /// A fixed list, whereas AutoCAD lists the plot style tables found in its plot styles
        /// folder.
        /// </summary>
        internal static readonly string[] StyleSheets = { "acad.ctb", "monochrome.ctb", "Grayscale.ctb", "acad.stb" };

        public static PlotSettingsValidator Current { get; } = new PlotSettingsValidator();

        public StringCollection GetPlotStyleSheetList()
        {
            StringCollection list = new StringCollection();
            list.AddRange(StyleSheets);
            return list;
        }

        public StringCollection GetPlotDeviceList()
        {
            StringCollection list = new StringCollection();
            list.Add("None");
            foreach (string name in PlotConfigManager.Devices.Keys)
                list.Add(name);
            return list;
        }

        /// <summary>
        /// Does nothing here, whereas AutoCAD rebuilds its device and media lists; this stub builds
        /// its lists afresh on each call anyway.
        /// </summary>
        public void RefreshLists(PlotSettings plotSettings) { }

        public void SetPlotConfigurationName(PlotSettings plotSettings, string plotDeviceName, string mediaName)
        {
            PlotConfigManager.Device device;
            if (!PlotConfigManager.Devices.TryGetValue(plotDeviceName, out device))
                throw new Exception(ErrorStatus.InvalidInput, "no plot device " + plotDeviceName);
            PlotConfigManager.Media media;
            if (mediaName == null || !device.Media.TryGetValue(mediaName, out media))
                throw new Exception(ErrorStatus.InvalidInput, "no media " + mediaName + " on " + plotDeviceName);
            plotSettings.PlotConfigurationName = plotDeviceName;
            plotSettings.CanonicalMediaName = mediaName;
            plotSettings.PlotPaperSize = media.Size;
            plotSettings.PlotPaperUnits = PlotPaperUnit.Millimeters;
        }

        public void SetPlotPaperUnits(PlotSettings plotSettings, PlotPaperUnit units)
        {
            plotSettings.PlotPaperUnits = units;
        }

        public void SetCustomPrintScale(PlotSettings plotSettings, CustomScale scale)
        {
            plotSettings.CustomPrintScale = scale;
        }

        public void SetStdScaleType(PlotSettings plotSettings, StdScaleType scaleType)
        {
            // The scale type is ignored and 1:1 is always set, whereas AutoCAD applies the
            // standard scale it is given.
            plotSettings.CustomPrintScale = new CustomScale(1, 1);
        }

        public void SetCurrentStyleSheet(PlotSettings plotSettings, string styleSheetName)
        {
            if (styleSheetName != "" && Array.IndexOf(StyleSheets, styleSheetName) < 0)
                throw new Exception(ErrorStatus.InvalidInput, "no plot style " + styleSheetName);
            plotSettings.CurrentStyleSheet = styleSheetName;
        }
    }
}
