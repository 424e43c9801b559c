// Stand-in for WPF's System.Windows.Input.CommandManager under Mono, which has no WPF: it keeps the
// handlers of the commands' CanExecuteChanged and calls them when a view model asks for the
// commands to be queried again.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            EventHandler handler = RequerySuggested;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
