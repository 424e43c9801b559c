using System;
using System.Threading;
using System.IO.Pipes;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using SolvoDex.Model;

namespace SolvoDex.Controllers
{
    /// <summary>
    /// Single instance application wrapper
    /// </summary>
    public class SingleInstanceApplicationWrapper : ICommandLineParser
    {
        /// <summary>
        /// Contructor that accepts an IApplication, which is the application to wrap as single instance.
        /// </summary>
        /// <param name="app">IApplication to start in a single-instance manner.</param>
        public SingleInstanceApplicationWrapper(IApplication app)
        {
            m_app = app;
        }

        /// <summary>
        /// Method used to run the wrapped application (IApllication). It will capture and communicate any command line arguments
        /// passed when starting the application. It will create a Mutex to maintain the application instance alive and block
        /// other instances from activating at the same time.
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>bool. True if the new instance of the application should close.</returns>
        public bool Run (string[] args)
        {
            bool res = true;
            m_instanceName = GetTargetInstanceName(args);

            // The mutex name comes from the target instance, so launches aimed at different
            // instances do not block each other; with no arguments the name is "ServiceDriver_".
            m_mutexInstanceName = "ServiceDriver_" + m_instanceName;
            m_instanceMutex = new Mutex(false, m_mutexInstanceName);

            // Waits up to one second, which covers a first instance that is still starting.
            // Passing true exits the synchronization context before waiting.
            if (m_instanceMutex.WaitOne(TimeSpan.FromMilliseconds(1000), true))
            {
                // Not a duplicate
                CreateMainApp();
                // The pipe is registered before the app runs, so forwarded launches can arrive
                // during the run; it is closed only after RunApp returns.
                RegisterPipes();
                RunMainApp();
                ClosePipes();
                try
                {
                    // ReleaseMutex throws if the calling thread does not own the mutex; that
                    // failure is ignored on purpose.
                    m_instanceMutex.ReleaseMutex();
                }
                catch (Exception) { }
            }
            else
            {
                // Duplicate
                // Tell other instance to should show itself
                if (args.Length > 0)
                {
                    res = SendCommandLine(args[0]);
                }
            }

            // A restart requested by the app happens only after the mutex is released, so the new
            // process can take ownership.
            if (m_app != null && m_app.RestartApplication)
            {
                Application.Restart();
            }

            return res;
        }

        /// <summary>
        /// Assigns the running appplication instance to the received one and sets the instance id and mutex instance id.
        /// </summary>
        protected virtual void CreateMainApp()
        {
            m_app.InstanceName = m_instanceName;
            m_app.MutexInstanceName = m_mutexInstanceName;
        }

        /// <summary>
        /// Runs the current application instance
        /// </summary>
        protected virtual void RunMainApp()
        {
            if (m_app != null)
            {
                m_app.RunApp();
            }
        }

        /// <summary>
        /// Retrieves the target instance name from the first argument in args.
        /// </summary>
        /// <param name="args">String containing command line arguments.</param>
        /// <returns></returns>
        protected string GetTargetInstanceName(string[] args)
        {
            if (args.Length > 0)
            {
                return CommandLineParser.GetTargetInstanceName(args[0]);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Sends command line arguments to the system pipe from where they will be retrieved by previously ran
        /// instances of the application. 
        /// </summary>
        /// <param name="args">command line arguments</param>
        /// <returns>bool. Always returns true.</returns>
        protected bool SendCommandLine(string args)
        {

            string pipeNameEscaped = EscapeForbiddenCharactersInPipeName(m_instanceName);

            // The pipe name must match the one built in RegisterPipes for the same instance name.
            using (pipeClient = new NamedPipeClientStream(".", "ServiceDriverPipe_" + pipeNameEscaped, PipeDirection.Out, PipeOptions.Asynchronous))
            {
                try
                {
                    // Connect without a timeout blocks until the running instance has a server
                    // waiting.
                    pipeClient.Connect();

                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.AutoFlush = true;
                        sw.WriteLine(args);
                        sw.Close();
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("");
                    Trace.WriteLine("Error sending command line from pipe: " + exc);
                }
            }

            // Always true, so the duplicate instance always closes even if sending failed.
            return true;
        }

        /// <summary>
        /// Creates previously instantiated pipes to read command line arguments.
        /// </summary>
        private void RegisterPipes()
        {
            try
            {
                string pipeNameEscaped = EscapeForbiddenCharactersInPipeName(m_instanceName);
                // A limit of two server instances lets the next listener be created while the
                // previous one is still being disposed.
                pipeServer = new NamedPipeServerStream("ServiceDriverPipe_" + pipeNameEscaped, PipeDirection.In, 2, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                pipeServer.BeginWaitForConnection(new AsyncCallback(PipeConnected), null);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("");
                Trace.WriteLine("Error registerig pipes: " + exc);
            }
        }

        /// <summary>
        /// Replaces unsopported characters by underscore.
        /// </summary>
        /// <param name="pipeName">Pipe name.</param>
        /// <returns>Pipe name with escaped characters.</returns>
        private string EscapeForbiddenCharactersInPipeName(string pipeName)
        {
            string escapedName = pipeName;

            // Backslashes and other path-forbidden characters would otherwise change the pipe path
            // or make it invalid.
            escapedName = escapedName.Replace('\\', '_');
            escapedName = escapedName.Replace('/', '_');
            escapedName = escapedName.Replace(':', '_');
            escapedName = escapedName.Replace('*', '_');
            escapedName = escapedName.Replace('?', '_');
            escapedName = escapedName.Replace('\"', '_');
            escapedName = escapedName.Replace('<', '_');
            escapedName = escapedName.Replace('>', '_');
            escapedName = escapedName.Replace('|', '_');

            return escapedName;
        }


        /// <summary>
        /// After the pipe spreaded by another instance in order to send command line arguments is connected,
        /// this callback receives the command line arguments and feed CommandLIneReceived, which will process
        /// it in the appropriate manner.
        /// </summary>
        /// <param name="e">Status information about the pipe</param>
        private void PipeConnected(IAsyncResult e)
        {
            string args = string.Empty;
            // After ClosePipes, the callback still fires for the disposed server; this check
            // prevents it from re-registering.
            if (m_pipeDisconnected) return;

            // Disposing the reader also disposes this server stream, so a new server must be
            // registered for the next launch.
            using (StreamReader sr = new StreamReader(pipeServer))
            {
                try
                {
                    pipeServer.EndWaitForConnection(e);
                    // Only the first line is read; the sender writes the whole argument string as
                    // a single line.
                    args = sr.ReadLine();
                    sr.DiscardBufferedData();

                }
                catch (Exception exc)
                {
                    Trace.WriteLine("");
                    Trace.WriteLine("Error reading command line from pipe: " + exc);
                    // Broken pipe occurs when server closes it before client reads command line.
                    // Should happen only during local service shutdown
                }
            }

            // The listener is re-registered before processing, so a slow command does not block
            // the next forwarded launch.
            RegisterPipes();

            // Runs on a thread-pool thread, not the UI thread.
            ProcessCommandLine(args);
        }

        /// <summary>
        /// Disposes the pipe server.
        /// </summary>
        private void ClosePipes()
        {
            m_pipeDisconnected = true;
            if (pipeServer != null)
                pipeServer.Dispose();
        }

        /// <summary>
        /// Sends the received command line to the wrapped application instance.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        public virtual void ProcessCommandLine(string args)
        {
            if (m_app != null && !string.IsNullOrEmpty(args))
            {
                m_app.ProcessAndSendCommandLine(args);
            }
        }

        private string m_instanceName;

        private string m_mutexInstanceName;

        private bool m_pipeDisconnected = false;

        private Mutex m_instanceMutex = null;

        NamedPipeServerStream pipeServer = null;
        NamedPipeClientStream pipeClient = null;

        /// <summary>
        /// Application instance
        /// </summary>
        protected IApplication m_app;
    }
}
