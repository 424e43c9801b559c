using SolvoDex.ViewModel.Firmware;

namespace GalbeLix
{
    /// <summary>
    /// Where a window opens; the WPF-free counterpart of WindowStartupLocation.
    /// </summary>
    public enum WindowStartupLoc
    {
        Manual,
        CenterOwner,
        CenterScreen
    }

    /// <summary>
    /// A window as the firmware upgrade controller sees it, so that it does not depend on WPF.
    /// </summary>
    public interface IWindow
    {
        IWindow WindowOwner { get; set; }
        WindowStartupLoc WindowStartupLoc { get; set; }
        object DataContext { get; set; }
        double Top { get; set; }
        double Left { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        bool? ShowDialog();
        void Close();
    }

    /// <summary>
    /// A window that shows one page at a time.
    /// </summary>
    public interface INavigationWindow : IWindow
    {
        object Content { get; set; }
    }

    /// <summary>
    /// A page of the firmware upgrade wizard.
    /// </summary>
    public interface IPage
    {
        object DataContext { get; set; }
        double Height { get; set; }
        double Width { get; set; }
    }

    /// <summary>
    /// A page that asks whether to cancel; its buttons reach the controller's commands.
    /// </summary>
    public interface ICancelPage : IPage
    {
        IFirmwareUpgradeController Controller { get; set; }
    }
}
