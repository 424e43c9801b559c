/*
 * Shuts down the running WPF application through Application.Current.
 */
using SolvoDex.Services;
using System.Windows;

namespace GalbeLix
{
    public class ShutdownService : IShutdownService
    {
        #region IShutdownService Members

        public void Shutdown()
        {
            Application.Current.Shutdown();
        }

        #endregion
    }
}
