/*
 * Manages one helper process named ObvaToShell and the WebAPICommander that talks to it. The
 * constructor adopts a single running helper if it answers CkeckAlive and kills any others. Init
 * starts the helper from the executable's folder when none was adopted, waits for it to answer,
 * then sets the service URI and proxy. ShutDown stops the helper through the commander, Kill ends
 * the process directly, and GetCommander hands out the shared commander.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

namespace WebAPIClient
{
  class WebAPIShell
  {
    private WebAPICommander m_Commander;
    private Process m_ShellProcess;
    private bool m_ShellRunning;

    public WebAPIShell()
    {
      m_Commander     = new WebAPICommander();
      m_ShellRunning  = false;
      m_ShellProcess  = null;

      // Matches processes by name without the .exe extension.
      Process[] candidates = Process.GetProcessesByName("ObvaToShell");
      if (candidates.Length > 0)
      {
        // When several helpers are found, none is adopted: all are killed and m_ShellRunning stays
        // false, so Init will start a fresh one.
        if (candidates.Length > 1) // To avoid garbage
        {
          for (int i = 0; i < candidates.Length; i++)
          {
            candidates[i].Kill();
          }
        }
        else
        {
          m_ShellProcess = candidates[0];
          if (m_Commander.CkeckAlive())
          {
            m_ShellRunning = true;
            m_Commander.SetServiceURI(GalriRix.ConfigRegistry.getServiceURI());
            // If SetProxy fails, CkeckAlive is polled up to 31 times with no delay. The result is
            // not stored, and the helper stays marked as running.
            if (!m_Commander.SetProxy())
            {
              int nRetries = 30;
              while ((!m_Commander.CkeckAlive()) && (nRetries-- > 0))
              {
              }
            }
          }
          else // kill, created by other user
          { 
            try
            {
              // A Win32Exception from Kill is ignored, and the process handle is dropped either
              // way.
              m_ShellProcess.Kill();
            }
            catch (Win32Exception)
            {
            }
            m_ShellProcess = null;
          }
        }
      }
    }

    public bool Init(ref string errMsg)
    {
      errMsg = "";
      if (!m_ShellRunning)
      {
        m_ShellProcess = new Process();

        string[] args = System.Environment.GetCommandLineArgs();
        // The prefix runs up to and including the last backslash. For example, "C:\App\x.exe"
        // gives "C:\App\ObvaToShell.exe", while a path with no backslash gives the bare
        // "ObvaToShell.exe".
        string prefix = args[0].Substring(0, args[0].LastIndexOf('\\') + 1);
        m_ShellProcess.StartInfo.FileName = prefix + "ObvaToShell.exe";

        m_ShellProcess.StartInfo.CreateNoWindow = true;
        try
        {
          m_ShellProcess.Start();
          int nRetries = 30;
          // Polls with up to 31 CkeckAlive calls and a short sleep between them, so the helper
          // has time to start before it is given up on.
          while ((!m_Commander.CkeckAlive()) && (nRetries-- > 0))
          {
            System.Threading.Thread.Sleep(100);
          }
          // One final check after the polling decides the outcome. An unresponsive helper is
          // killed, so the next Init starts over.
          if (m_Commander.CkeckAlive())
          {
            m_ShellRunning = true;
            m_Commander.SetServiceURI(GalriRix.ConfigRegistry.getServiceURI());
            if (!m_Commander.SetProxy())
            {
              nRetries = 30;
              while ((!m_Commander.CkeckAlive()) && (nRetries-- > 0))
              {
              }
            }
          }
          else
          {
            m_ShellProcess.Kill();
            m_ShellProcess = null;
          }
        }
        catch (Win32Exception initExcp)
        {
          // errMsg holds the executable path, "::" and the exception message. m_ShellRunning stays
          // false, so Init returns false.
          errMsg = m_ShellProcess.StartInfo.FileName + "::" + initExcp.Message;
          m_ShellProcess = null;
        }
        catch (InvalidOperationException invExcp)
        {
          errMsg = m_ShellProcess.StartInfo.FileName + "::" + invExcp.Message;
          m_ShellProcess = null;
        }
      }
      // Also returns true, with an empty errMsg, when the constructor adopted a running helper.
      return m_ShellRunning;
    }

    public bool ShutDown()
    {
      // Returns true whenever the helper is not running afterwards, including when it never ran.
      // If the commander's Shutdown fails, the helper stays marked as running and the call returns
      // false.
      if (m_ShellRunning && m_Commander.Shutdown())
      {
        m_ShellRunning = false;
      }
      return !m_ShellRunning;
    }

    public void Kill()
    {
      // Does nothing when no process is held, for example after a failed Init. It never goes
      // through the commander.
      if (m_ShellProcess != null)
      {
        m_ShellProcess.Kill();
        m_ShellProcess = null;
        m_ShellRunning = false;
      }
    }

    public void GetCommander(ref WebAPICommander commander)
    { 
      // Every caller receives the same commander instance, the one created in the constructor.
      commander = m_Commander;
    }
  }
}
