using System.Windows.Input;
using AppDataWrapperNS;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The progress window shown while the engine renders: its cancel drops the engine's pending
    /// work.
    /// </summary>
    public class ProgressRenderViewModel : ViewModelBase
    {
        private readonly IAppDataWrapper m_appData;
        private RelayCommand m_cancelCommand;

        public ProgressRenderViewModel(IAppDataWrapper appData)
        {
            m_appData = appData;
        }

        public ICommand CancelCommand
        {
            get { return m_cancelCommand ?? (m_cancelCommand = new RelayCommand(param => m_appData.CancelPendingTasks())); }
        }
    }
}
