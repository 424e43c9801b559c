// Stand-in for AutoCAD's COM automation objects (Autodesk.AutoCAD.Interop, .Common): the menu bar
// that the plug-in reads and adds to. Only the members the plug-in calls.
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop.Common;

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcMenuItemType { acMenuItem, acMenuSeparator, acMenuSubMenu }
}

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>The application object; its menu bar holds the ACAD menu group with a File menu.</summary>
    public class AcadApplication
    {
        /// <summary>
        /// The menu bar is fixed in this stub: one ACAD group holding a six-item File menu. In
        /// AutoCAD, the menus come from the loaded customization files.
        /// </summary>
        public AcadApplication()
        {
            AcadPopupMenu file = new AcadPopupMenu { Name = "File", TagString = "ID_MnFile" };
            string[,] items = { { "New...", "ID_New", "" }, { "Open...", "ID_Open", "" }, { "Save", "ID_Save", "" },
                { "Page Setup Manager...", "ID_PageSetup", "" }, { "Plot...", "ID_Print", "" }, { "Exit", "ID_Exit", "QUIT " } };
            for (int i = 0; i < items.GetLength(0); i++)
                file.AddMenuItem(i, items[i, 0], items[i, 2]).TagString = items[i, 1];
            AcadMenuGroup acad = new AcadMenuGroup { Name = "ACAD" };
            acad.Menus.Add(file);
            MenuGroups.Add(acad);
        }

        public List<AcadMenuGroup> MenuGroups { get; } = new List<AcadMenuGroup>();
    }

    public class AcadMenuGroup
    {
        public string Name { get; set; }
        public List<AcadPopupMenu> Menus { get; } = new List<AcadPopupMenu>();
    }

    public class AcadPopupMenu
    {
        internal readonly List<AcadPopupMenuItem> Items = new List<AcadPopupMenuItem>();

        public string Name { get; set; }
        public string TagString { get; set; }
        public int Count { get { return Items.Count; } }
        /// <summary>
        /// Only an integer index works in this stub, since the argument is cast to int. A string
        /// name fails the cast, unlike AutoCAD's Item, which also accepts an item's name.
        /// </summary>
        public AcadPopupMenuItem Item(object index) { return Items[(int)index]; }

        public AcadPopupMenuItem AddMenuItem(object index, string label, string macro)
        {
            return Insert(index, new AcadPopupMenuItem { Label = label, Macro = macro });
        }

        public AcadPopupMenuItem AddSeparator(object index)
        {
            return Insert(index, new AcadPopupMenuItem { Type = AcMenuItemType.acMenuSeparator });
        }

        public AcadPopupMenu AddSubMenu(object index, string label)
        {
            AcadPopupMenu subMenu = new AcadPopupMenu { Name = label };
            Insert(index, new AcadPopupMenuItem { Label = label, Type = AcMenuItemType.acMenuSubMenu, SubMenu = subMenu });
            return subMenu;
        }

        AcadPopupMenuItem Insert(object index, AcadPopupMenuItem item)
        {
            item.Parent = this;
            Items.Insert(System.Math.Min((int)index, Items.Count), item);
            return item;
        }
    }

    public class AcadPopupMenuItem
    {
        internal AcadPopupMenu Parent;
        public string Label { get; set; }
        public string TagString { get; set; }
        public string Macro { get; set; }
        public bool Enable { get; set; } = true;
        public AcMenuItemType Type { get; set; }
        public AcadPopupMenu SubMenu { get; set; }
        public void Delete() { Parent.Items.Remove(this); }
    }
}
