/*
 * Shows the small-format discovery window as a modal dialog owned by the window given at
 * construction.
 */
using System.Windows;
using SolvoDex.Services;
using SolvoDex.ViewModel;

namespace GalbeLix
{
    public class SmallFormatDiscoveryService : ISmallFormatDiscoveryService
    {
        private Window parent;

        public SmallFormatDiscoveryService(Window parent)
        {
            this.parent = parent;
        }

        #region ISmallFormatDiscoveryService Members

        public void Show(DiscoveryViewModel datacontext) {
             
            // The view model is handed to the window constructor and also set as DataContext;
            // ShowDialog blocks until the window closes.
            new SmallFormatDiscoveryWindow(datacontext) { Owner = parent, DataContext=datacontext}.ShowDialog();
        }

        #endregion
    }
}
