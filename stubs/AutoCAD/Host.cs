// Stand-in for the AutoCAD program itself: a command line that opens one drawing (from a plain
// template: Model, Layout1, Layout2 and two named page setups), loads plug-ins (NETLOAD: creates their
// IExtensionApplication, calls Initialize, registers their [CommandMethod]s), runs commands by name
// from typed input and from what plug-ins send, shows the File menu and the right-click menu as text,
// switches layouts (CTAB) and adds or erases named page setups (PSETUP, PSETUPDEL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace AutoCADHost
{
    public static class Program
    {
        /// <summary>
        /// FILE and RCLICK are not AutoCAD commands. They print the File menu and the right-click
        /// menu as text, so that picking from them can be done by typing.
        /// </summary>
        static readonly Dictionary<string, Action> s_commands = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase)
        {
            { "NETLOAD", NetLoad }, { "FILE", FileMenu }, { "RCLICK", RightClickMenu },
            { "CTAB", SwitchLayout }, { "PSETUP", AddPageSetup }, { "PSETUPDEL", ErasePageSetup },
        };
        static readonly Dictionary<string, MethodInfo> s_pluginCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<Type, object> s_commandObjects = new Dictionary<Type, object>();
        static readonly List<IExtensionApplication> s_applications = new List<IExtensionApplication>();
        static readonly HashSet<string> s_loaded = new HashSet<string>();

        static TextReader s_input;
        static bool s_echo;
        static string s_typed = "";
        static string s_sent = "";
        static string s_queued = "";

        public static void Main(string[] args)
        {
            Open(args.Length > 0 ? args[0] : "Drawing1.dwg");
            Run(Console.In);
            Quit();
        }

        /// <summary>Opens a new drawing of that name and makes it the active one.</summary>
        public static void Open(string fileName)
        {
            // The file is never read. Every drawing gets the same three layouts on DWG To PDF.pc3,
            // the page setups Draft A4 and Plan A3, and Layout1 as the current layout. AutoCAD
            // loads layouts and page setups from the DWG.
            Document doc = Application.DocumentManager.Open(Path.GetFullPath(fileName));
            Database db = doc.Database;
            PlotSettingsValidator psv = PlotSettingsValidator.Current;
            foreach (var sheet in new[] { ("Model", "ISO_A4_(297.00_x_210.00_MM)", "acad.ctb"), ("Layout1", "ISO_A3_(420.00_x_297.00_MM)", "acad.ctb"), ("Layout2", "ISO_A4_(210.00_x_297.00_MM)", "monochrome.ctb") })
            {
                Layout layout = new Layout(sheet.Item1, sheet.Item1 == "Model");
                psv.SetPlotConfigurationName(layout, "DWG To PDF.pc3", sheet.Item2);
                psv.SetCurrentStyleSheet(layout, sheet.Item3);
                db.Layouts.SetAt(sheet.Item1, layout);
            }
            foreach (var setup in new[] { ("Draft A4", "Layout2"), ("Plan A3", "Layout1") })
            {
                PlotSettings ps = new PlotSettings(false);
                ps.CopyFrom(db.Layouts.GetAt(setup.Item2).Object);
                db.PlotSettings.SetAt(setup.Item1, ps);
            }
            db.CurrentLayout = "Layout1";
            Console.Write("\nOpened " + doc.Name + ", layout " + db.CurrentLayout + ".");
        }

        /// <summary>Reads commands until the input ends or QUIT is typed.</summary>
        public static void Run(TextReader input)
        {
            s_input = input;
            s_echo = input != Console.In || Console.IsInputRedirected;
            while (true)
            {
                s_queued = s_sent + s_queued;
                s_sent = "";
                Console.Write("\nCommand: ");
                string name;
                do
                {
                    bool fromMenu = s_queued.Length > 0;
                    name = Read();
                    if ((fromMenu || s_echo) && name != null)
                        Console.Write(name);
                } while (name == "");
                if (name == null || name.Equals("QUIT", StringComparison.OrdinalIgnoreCase))
                    break;
                // Leading underscores and dots are stripped and then ignored, whereas AutoCAD uses
                // them to pick the English command name and the built-in command.
                Execute(name.TrimStart('_', '.'));
            }
            Console.WriteLine();
        }

        /// <summary>Tells the loaded plug-ins that the program ends.</summary>
        public static void Quit()
        {
            foreach (IExtensionApplication application in s_applications)
                application.Terminate();
            s_applications.Clear();
        }

        /// <summary>Text sent by a plug-in or picked from a menu: it runs once the current command ends.</summary>
        internal static void Send(string text)
        {
            s_sent += text;
        }

        /// <summary>
        /// The next input item: a word ended by a space or Enter, or a quoted text (quotes dropped);
        /// "" when Enter or a space comes first; null when the input has ended.
        /// </summary>
        internal static string Read()
        {
            bool queued = s_queued.Length > 0;
            if (!queued && s_typed.Length == 0)
            {
                string line = s_input.ReadLine();
                if (line == null)
                    return null;
                s_typed = line + "\n";
            }
            string text = queued ? s_queued : s_typed;
            int start = text[0] == '"' ? 1 : 0;
            int end = start == 1 ? text.IndexOf('"', 1) : text.IndexOfAny(new[] { ' ', '\n' });
            if (end < 0)
                end = text.Length;
            string item = text.Substring(start, end - start);
            int rest = Math.Min(text.Length, end + start);
            if (rest < text.Length && (text[rest] == ' ' || text[rest] == '\n'))
                rest++;
            if (queued)
                s_queued = text.Substring(rest);
            else
                s_typed = text.Substring(rest);
            return item;
        }

        static void Execute(string name)
        {
            Action command;
            MethodInfo method;
            try
            {
                if (s_commands.TryGetValue(name, out command))
                    command();
                else if (s_pluginCommands.TryGetValue(name, out method))
                    method.Invoke(method.IsStatic ? null : CommandObject(method.DeclaringType), null);
                else
                    Console.Write("\nUnknown command \"" + name.ToUpperInvariant() + "\".");
            }
            catch (System.Exception e)
            {
                Console.Write("\nUnhandled exception in " + name + ": " + (e is TargetInvocationException ? e.InnerException : e));
            }
        }

        /// <summary>Instance commands run on one object of their class per document.</summary>
        static object CommandObject(Type type)
        {
            object obj;
            if (!s_commandObjects.TryGetValue(type, out obj))
                s_commandObjects[type] = obj = Activator.CreateInstance(type);
            return obj;
        }

        static Editor Editor { get { return Application.DocumentManager.MdiActiveDocument.Editor; } }
        static Database Database { get { return Application.DocumentManager.MdiActiveDocument.Database; } }

        static string Ask(string prompt)
        {
            PromptResult result = Editor.GetString(new PromptStringOptions(prompt));
            if (s_echo)
                Console.Write(result.StringResult);
            return result.Status == PromptStatus.OK ? result.StringResult : "";
        }

        static void NetLoad()
        {
            string path = Ask("\nAssembly file name: ");
            if (path == "")
                return;
            path = Path.GetFullPath(path);
            if (!s_loaded.Add(path))
            {
                Console.Write("\n" + path + " is already loaded.");
                return;
            }
            // The plug-in's own dependencies are taken from its folder, whatever version it names.
            string folder = Path.GetDirectoryName(path);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly assembly = Assembly.LoadFrom(path);
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    CommandMethodAttribute attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null)
                        s_pluginCommands[attribute.GlobalName] = method;
                }
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(type);
                    s_applications.Add(application);
                    application.Initialize();
                }
            }
        }

        /// <summary>Shows the File menu; an item is picked by its number (7 or 7.3).</summary>
        static void FileMenu()
        {
            AcadPopupMenu file = ((AcadApplication)Application.AcadApplication).MenuGroups
                .Where(g => g.Name == "ACAD").SelectMany(g => g.Menus).First(m => m.TagString == "ID_MnFile");
            Console.Write("\n" + file.Name);
            ShowMenu(file, "");
            string pick = Ask("\nPick an item number or <Enter>: ");
            AcadPopupMenuItem item = null;
            foreach (string number in pick.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index;
                if (!int.TryParse(number, out index) || index < 1 || index > file.Count)
                    return;
                item = file.Item(index - 1);
                file = item.SubMenu;
                if (file == null)
                    break;
            }
            if (item != null && item.Enable && item.Type == AcMenuItemType.acMenuItem)
                Send(item.Macro);
        }

        static void ShowMenu(AcadPopupMenu menu, string number)
        {
            for (int i = 0; i < menu.Count; i++)
            {
                AcadPopupMenuItem item = menu.Item(i);
                string label = item.Type == AcMenuItemType.acMenuSeparator ? "--" : item.Label.Replace("&&", "&");
                Console.Write("\n  {0}{1,-6}{2}{3}{4}", new string(' ', number.Length * 2), number + (i + 1), label,
                    item.Type == AcMenuItemType.acMenuSubMenu ? "  >" : "", item.Enable ? "" : "  (disabled)");
                if (item.SubMenu != null)
                    ShowMenu(item.SubMenu, number + (i + 1) + ".");
            }
        }

        /// <summary>Shows the right-click menu that plug-ins added; an item is picked by its number.</summary>
        static void RightClickMenu()
        {
            List<MenuItem> items = new List<MenuItem>();
            foreach (ContextMenuExtension extension in Application.ContextMenus.ToList())
            {
                extension.OnPopup();
                Console.Write("\n" + extension.Title.Replace("&&", "&"));
                foreach (MenuItem item in extension.MenuItems)
                {
                    items.Add(item);
                    Console.Write("\n  {0,-4}{1}{2}", items.Count, item.Text == "" ? "--" : item.Text, item.Enabled ? "" : "  (disabled)");
                }
            }
            int index;
            if (int.TryParse(Ask("\nPick an item number or <Enter>: "), out index) && index >= 1 && index <= items.Count && items[index - 1].Enabled)
                items[index - 1].OnClick();
        }

        static void SwitchLayout()
        {
            string name = Ask("\nEnter new value for CTAB <" + Database.CurrentLayout + ">: ");
            if (name == "")
                return;
            if (!Database.Layouts.Contains(name))
                Console.Write("\nNo layout " + name + ".");
            else
                LayoutManager.Current.CurrentLayout = name;
        }

        /// <summary>Saves the settings of the current layout as a named page setup.</summary>
        static void AddPageSetup()
        {
            string name = Ask("\nNew page setup name: ");
            if (name == "")
                return;
            if (Database.PlotSettings.Contains(name))
            {
                Console.Write("\nPage setup " + name + " already exists.");
                return;
            }
            Layout layout = (Layout)Database.Layouts.GetAt(Database.CurrentLayout).Object;
            PlotSettings ps = new PlotSettings(layout.ModelType);
            ps.CopyFrom(layout);
            Database.PlotSettings.SetAt(name, ps);
            Console.Write("\nPage setup " + name + " added from " + layout.LayoutName + " (" + ps.CanonicalMediaName + ").");
        }

        static void ErasePageSetup()
        {
            string name = Ask("\nPage setup to erase: ");
            if (name == "")
                return;
            if (!Database.PlotSettings.Contains(name))
            {
                Console.Write("\nNo page setup " + name + ".");
                return;
            }
            Database.PlotSettings.GetAt(name).Object.Erase();
            Console.Write("\nPage setup " + name + " erased.");
        }
    }
}
