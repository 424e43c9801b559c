/*
 * Shows a CIPWindow modally, seeded with a nullable metrics choice, and keeps the choice the
 * window ends with so EnableMetrics can report it; an owner window is blurred while the dialog is
 * open.
 */
using SolvoDex.Services;
using System.Windows;


namespace GalbeLix
{
    public class CIPScreenService : BaseBlurrScreenService,ICIPDialogService
    {
        /// <summary>
        /// Null until Show runs, then the window's final EnableMetrics value.
        /// </summary>
        private bool? m_enableMetrics = null;

        public CIPScreenService(Window parent): base(parent)
        {
           
        }

        void ICIPDialogService.Show(bool? metricsEnabled)
        {
            m_enableMetrics = metricsEnabled;
            CIPWindow dlg = new CIPWindow(m_enableMetrics);

            if (parent != null)
            {
                dlg.Owner = parent;

                CreateBlurEffect();
                dlg.ShowDialog();
                DeleteBlurEffect();
            }
            else
                dlg.ShowDialog();

            m_enableMetrics = dlg.EnableMetrics;

        }

        bool? ICIPDialogService.EnableMetrics()
        {
            return m_enableMetrics;
        }

    }
}
