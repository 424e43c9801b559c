// Stand-in for the native imaging and printer engine behind AppDataWrapperNS: its state.
// Printers, the network devices that discovery finds and the paper sources live in
// %APPDATA%\ImagingEngine\engine.xml; native objects are handed out as pointers to a block that
// holds the id of the managed object behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace HPIP
{
    public static unsafe class Engine
    {
        static readonly object s_lock = new object();
        static readonly Dictionary<int, object> s_objects = new Dictionary<int, object>();
        static int s_nextId;
        static XElement s_root;

        public static string Folder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ImagingEngine"); }
        }

        public static string FileName
        {
            get { return Path.Combine(Folder, "engine.xml"); }
        }

        internal static object Lock { get { return s_lock; } }

        /// <summary>The engine's data, read from the file on first use.</summary>
        internal static XElement Root
        {
            get
            {
                if (s_root == null)
                    s_root = Read();
                return s_root;
            }
        }

        internal static XElement Read()
        {
            return File.Exists(FileName) ? XElement.Load(FileName) : new XElement("engine");
        }

        /// <summary>Forgets what was read, so the next use reads the file again.</summary>
        public static void Reset()
        {
            lock (s_lock) { s_root = null; }
        }

        internal static void Write()
        {
            Directory.CreateDirectory(Folder);
            Root.Save(FileName);
        }

        internal static XElement Printer(string nameOrId)
        {
            return Root.Elements("printer").FirstOrDefault(p => (string)p.Attribute("name") == nameOrId || (string)p.Attribute("id") == nameOrId);
        }

        internal static string Text(XElement e, string name)
        {
            return e == null ? "" : ((string)e.Attribute(name) ?? "");
        }

        internal static bool Flag(XElement e, string name)
        {
            return Text(e, name) == "true";
        }

        internal static double Number(XElement e, string name)
        {
            double value;
            return double.TryParse(Text(e, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        internal static T* New<T>(object target) where T : unmanaged
        {
            lock (s_lock)
            {
                int id = ++s_nextId;
                s_objects[id] = target;
                int* block = (int*)Marshal.AllocHGlobal(sizeof(T));
                *block = id;
                return (T*)block;
            }
        }

        internal static object Get(int id)
        {
            lock (s_lock)
            {
                object target;
                return s_objects.TryGetValue(id, out target) ? target : null;
            }
        }

        /// <summary>Drops the object behind a block; the block itself stays until Free.</summary>
        internal static void Forget(void* block)
        {
            if (block == null)
                return;
            lock (s_lock)
            {
                s_objects.Remove(*(int*)block);
            }
        }

        internal static void Free(void* block)
        {
            if (block != null)
                Marshal.FreeHGlobal((IntPtr)block);
        }

        internal static void Delete(void* block)
        {
            Forget(block);
            Free(block);
        }
    }
}
