using System;
using SolvoDex.Model;

namespace SolvoDex.Controllers
{
    /// <summary>
    /// What the commands and the program ask of the running application.
    /// </summary>
    public interface IApplicationController
    {
        event EventHandler RequestClose;

        bool AddNewFile(InputFile file);
        void ProcessCommandLine(CommandApplicationBase command);
        void Shutdown();
    }
}
