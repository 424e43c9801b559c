using System.Collections.ObjectModel;
using SolvoDex.Controllers;

namespace SolvoDex.Model
{
    /// <summary>
    /// The files and origin of a command.
    /// </summary>
    public interface ICommandBase
    {
        ReadOnlyCollection<InputFile> JobList { get; }
        string InvokingApplication { get; }
        string TargetPrinter { get; }
    }

    /// <summary>
    /// A command the application runs.
    /// </summary>
    public interface IApplicationCommand
    {
        bool Process();
        bool IsLoginRequired();
        bool RequiresUserAttention();
        bool NotifyUser();
        bool RequiresPreview();
        bool RequiresUpload();
    }

    /// <summary>
    /// Adds one file to the application's package.
    /// </summary>
    public class CommandAddNewFile : CommandApplicationBase
    {
        private readonly InputFile m_file;
        private readonly IApplicationController m_applicationController;

        public CommandAddNewFile(InputFile file, IApplicationController applicationController)
        {
            m_file = file;
            m_applicationController = applicationController;
        }

        public override bool Process()
        {
            return m_applicationController.AddNewFile(m_file);
        }
    }
}
