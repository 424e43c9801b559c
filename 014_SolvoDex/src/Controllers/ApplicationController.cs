using System;
using SolvoDex.Model;
using SolvoDex.Services;
using SolvoDex.ViewModel;

namespace SolvoDex.Controllers
{
    /// <summary>
    /// The running application as the commands and the program see it: it adds files to the
    /// package's jobs, runs the commands that the command line gives, and closes the program.
    /// </summary>
    public class ApplicationController : IApplicationController
    {
        private readonly JobRepository m_jobRepository;
        private readonly HPIPLink m_hpip;
        private readonly ServerConnection m_serverConnection;
        private readonly MainWindowViewModel m_mainWindowVM;
        private readonly IShutdownService m_shutdownService;
        private string m_invokingApplication;

        /// <summary>
        /// Asks the program to close its main window.
        /// </summary>
        public event EventHandler RequestClose;

        public ApplicationController(JobRepository jobRepository, HPIPLink hpip, ServerConnection serverConnection,
                                     MainWindowViewModel mainWindowVM, IShutdownService shutdownService)
        {
            m_jobRepository = jobRepository;
            m_hpip = hpip;
            m_serverConnection = serverConnection;
            m_mainWindowVM = mainWindowVM;
            m_shutdownService = shutdownService;
        }

        /// <summary>
        /// Adds a file as a job, which the engine then analyses (a file of the cloud is fetched
        /// first); false for a local file that is not there.
        /// </summary>
        public bool AddNewFile(InputFile file)
        {
            if (!file.FileExists)
            {
                return false;
            }
            return m_jobRepository.AddNewFile(file, m_invokingApplication) != null;
        }

        /// <summary>
        /// Runs a command of the command line: a command that needs the user signed in first asks
        /// for the sign-in, then its files are added as jobs, and the window comes to the front
        /// when the command wants the user. The jobs it adds carry the application that invoked it.
        /// </summary>
        public void ProcessCommandLine(CommandApplicationBase command)
        {
            m_invokingApplication = command.InvokingApplication;
            if (command is CommandEpsProtocol)
            {
                m_mainWindowVM.IsAppStartedFromWeb = true;
            }
            if (command.IsLoginRequired() && !m_serverConnection.IsLogged && m_mainWindowVM.LoginDialogFromRemoteCommand.CanExecute(null))
            {
                m_mainWindowVM.LoginDialogFromRemoteCommand.Execute(null);
            }
            command.Process();
            m_invokingApplication = null;
            if (command.RequiresUserAttention() || command.NotifyUser())
            {
                m_mainWindowVM.RequestUserAttention(command.NotifyUser());
            }
        }

        /// <summary>
        /// Ends the program: the main window is asked to close (its handler lets go of the view
        /// model), then the shutdown service ends the application. Closing the window comes back
        /// here, so the request may come twice.
        /// </summary>
        public void Shutdown()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
            if (m_shutdownService != null)
            {
                m_shutdownService.Shutdown();
            }
        }
    }
}
