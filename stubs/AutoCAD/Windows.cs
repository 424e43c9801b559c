// Stand-in for AutoCAD's menu and ribbon types (Autodesk.AutoCAD.Windows, Autodesk.Windows,
// Autodesk.AutoCAD.Ribbon): only the members the plug-in calls. The host shows the right-click menu
// as text (Host.cs); it has no ribbon, so ComponentManager.Ribbon stays null.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    public class MenuItem
    {
        public MenuItem(string value) { Text = value; }
        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public event EventHandler Click;
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class MenuItemCollection : Collection<MenuItem> { }

    /// <summary>Items the host adds to its right-click menu; Popup is raised before they are shown.</summary>
    public class ContextMenuExtension
    {
        public string Title { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public event EventHandler Popup;
        internal void OnPopup() { Popup?.Invoke(this, EventArgs.Empty); }
    }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }

    public class RibbonItem
    {
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public RibbonItemSize Size { get; set; }
    }

    public class RibbonItemEventArgs : EventArgs { }

    public class RibbonRowBreak : RibbonItem { }
    public class RibbonLabel : RibbonItem { }

    public class RibbonTextBox : RibbonItem
    {
        public string TextValue { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
        public bool ShowImage { get; set; }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public RibbonButton Current { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonTab
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
    }

    public class ApplicationMenu
    {
        /// <summary>
        /// This stub never raises this event, unlike AutoCAD, which raises it as the application
        /// menu opens.
        /// </summary>
        public event EventHandler<EventArgs> Opening;
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; }
        public static ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();
        /// <summary>
        /// This stub never raises this event, whereas AutoCAD raises it as ribbon items are
        /// created.
        /// </summary>
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonPaletteSet
    {
        public Autodesk.Windows.RibbonControl RibbonControl { get { return Autodesk.Windows.ComponentManager.Ribbon; } }
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; } = new RibbonPaletteSet();
    }
}
