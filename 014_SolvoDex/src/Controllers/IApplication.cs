namespace SolvoDex.Controllers
{
    /// <summary>
    /// The application that SingleInstanceApplicationWrapper runs once per instance name: the
    /// wrapper names it, runs it, hands it the command lines of later starts and asks it whether
    /// to restart.
    /// </summary>
    public interface IApplication
    {
        string InstanceName { get; set; }
        string MutexInstanceName { get; set; }
        bool RestartApplication { get; }

        void RunApp();
        void ProcessAndSendCommandLine(string commandLine);
    }

    /// <summary>
    /// Takes the command line that a later start hands on.
    /// </summary>
    public interface ICommandLineParser
    {
        void ProcessCommandLine(string args);
    }
}
