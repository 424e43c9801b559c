using System;
using System.Windows;

namespace HPePrintNShareProxyUI
{
    public static class Program
    {
        /// <summary>
        /// Starts the uploader's core with the windows of its view models, and runs until the
        /// history manager's window is closed.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var core = new UploaderCore();
            core.Start(new WindowController());
            application.Run();
            core.Stop();
        }
    }
}
