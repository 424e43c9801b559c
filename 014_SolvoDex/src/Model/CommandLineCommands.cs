using SolvoDex.Controllers;

namespace SolvoDex.Model
{
    /// <summary>
    /// An hpeps:// line as the command line parser reads it: parsing checks the link only, and
    /// CommandEpsProtocol runs it.
    /// </summary>
    public class CommandLineEpsProtocol : Command
    {
        private readonly string m_commandLine;

        public CommandLineEpsProtocol(string commandLine)
        {
            m_commandLine = commandLine;
        }

        public override bool Parse()
        {
            WasParsedOk = new HPEPSProtocol().Parse(m_commandLine);
            return WasParsedOk;
        }
    }

    /// <summary>
    /// A command line the program does not know.
    /// </summary>
    public class NullCommand : Command
    {
    }

    /// <summary>
    /// Does nothing: the command of a line the program does not know.
    /// </summary>
    public class NullAppCommand : CommandApplicationBase
    {
    }

    /// <summary>
    /// The files of a parsed command, added as jobs to preview and print them; the program comes
    /// to the front for the user.
    /// </summary>
    public class PreviewCommand : CommandApplicationBase
    {
        protected readonly IApplicationController m_applicationController;

        public PreviewCommand(ICommandBase command, IApplicationController applicationController)
            : base(command)
        {
            m_applicationController = applicationController;
        }

        public override bool Process()
        {
            return SubmitNewFiles(m_applicationController);
        }

        public override bool RequiresPreview()
        {
            return true;
        }

        public override bool RequiresUserAttention()
        {
            return true;
        }
    }

    /// <summary>
    /// The files of a parsed command, added as jobs to be shared through the cloud, which needs
    /// the user signed in.
    /// </summary>
    public class UploadCommand : PreviewCommand
    {
        private readonly IProxy m_proxy;

        public UploadCommand(ICommandBase command, IApplicationController applicationController, IProxy proxy)
            : base(command, applicationController)
        {
            m_proxy = proxy;
        }

        public override bool IsLoginRequired()
        {
            return true;
        }

        public override bool RequiresUpload()
        {
            return true;
        }
    }

    /// <summary>
    /// The files of a parsed command, added as jobs, with the user told to choose a printer for
    /// them.
    /// </summary>
    public class AskForNewPrinterCommand : PreviewCommand
    {
        public AskForNewPrinterCommand(ICommandBase command, IApplicationController applicationController)
            : base(command, applicationController)
        {
        }

        public override bool NotifyUser()
        {
            return true;
        }
    }
}
