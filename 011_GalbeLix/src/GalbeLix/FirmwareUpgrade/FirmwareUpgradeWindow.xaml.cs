/*
 * Wraps a WPF NavigationWindow so it can be used through the INavigationWindow and IWindow
 * abstractions. Each interface member forwards to the matching Window property or method. Window
 * startup positions are translated between WPF's WindowStartupLocation and the interface's
 * WindowStartupLoc.
 */
namespace GalbeLix.FirmwareUpgrade
{
    using System.Windows;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for FirmwareUpgradeWindow.xaml
    /// </summary>
    public partial class FirmwareUpgradeWindow : NavigationWindow, INavigationWindow, IWindow
    {
        #region Constructor
        public FirmwareUpgradeWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region IWindow Members

        public IWindow WindowOwner
        {
            // Returns null when the owner is missing or is not itself an IWindow.
            get { return Owner as IWindow; }
            // An IWindow that is not a WPF Window clears the owner, because the cast gives null.
            set { Owner = value as Window; }
        }

        public WindowStartupLoc WindowStartupLoc
        {
            get
            {
                // Each WPF value maps to the enum value with the same name, and any other value
                // falls back to CenterOwner.
                switch (WindowStartupLocation)
                {
                    case WindowStartupLocation.Manual:
                        return WindowStartupLoc.Manual;
                    case WindowStartupLocation.CenterOwner:
                        return WindowStartupLoc.CenterOwner;
                    case WindowStartupLocation.CenterScreen:
                        return WindowStartupLoc.CenterScreen;
                    default:
                        return WindowStartupLoc.CenterOwner;
                }
            }
            set
            {
                // Unrecognised values are stored as CenterOwner, the same fallback the getter
                // uses.
                switch (value)
                {
                    case WindowStartupLoc.Manual:
                        WindowStartupLocation = WindowStartupLocation.Manual;
                        break;
                    case WindowStartupLoc.CenterOwner:
                        WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        break;
                    case WindowStartupLoc.CenterScreen:
                        WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        break;
                    default:
                        WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        break;
                }
            }
        }

        #endregion

        #region IWindow Members

        object IWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        double IWindow.Top
        {
            get { return Top; }
            set { Top = value; }
        }

        double IWindow.Left
        {
            get { return Left; }
            set { Left = value; }
        }

        bool? IWindow.ShowDialog()
        {
            // Shows the window modally and returns the dialog result once it closes.
            return ShowDialog();
        }

        void IWindow.Close()
        {
            Close();
        }
    }
        #endregion
}
