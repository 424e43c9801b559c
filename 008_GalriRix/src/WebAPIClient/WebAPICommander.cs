/*
 * Drives a separate process through the CIPC channel. Each public command clears the channel,
 * stores its string parameters, posts a command name and marks the status pending. It then polls
 * the status every 100 ms until the other side moves it off pending or the time limit runs out.
 * Commands that expect an answer then read a result string and pass it to a matching parser, which
 * scans XML entry elements by their key attribute and reports a TaskCompletion code. All commands
 * share the one m_IPCManager and block the calling thread while they poll.
 */
using System;
using System.Diagnostics;

using System.IO;
using System.Xml;

using System.Threading;

using SyveLor;

using GalriRix;

namespace WebAPIClient
{
  public class WebAPICommander
  {
    /// <summary>
    /// Passed to the CIPC constructor together with the completed-OK status value.
    /// </summary>
    const string m_IPCKey = "KeyIPC";

    /// <summary>
    /// These exact strings are what PostCommand posts, so editing one changes the command text sent
    /// over the channel, including the forms CkeckAlive, Autenticate and Deautenticate.
    /// </summary>
    const string m_CkeckAliveCommandStr = "CkeckAlive";
    const string m_AutenticateCommandStr = "Autenticate";
    const string m_SetURICommandStr = "SetUri";
    const string m_SetCertificateCommandStr = "SetCertificate";
    const string m_SetSimulationCommandStr = "SetSimulation";
    const string m_SetProxyCommandStr = "SetProxy";
    const string m_DeautenticateCommandStr = "Deautenticate";

    const string m_Upload_AnnounceCommandStr = "Upload.Announce";
    const string m_Upload_Execute_StartCommandStr = "Upload.Execute.Start";
    const string m_Upload_Execute_ProgressCommandStr = "Upload.Execute.Progress";
    const string m_Upload_Execute_ResultCommandStr = "Upload.Execute.Result";
    const string m_Upload_Execute_CancelCommandStr = "Upload.Execute.Cancel";
    const string m_Upload_CompleteCommandStr = "Upload.Complete";
    const string m_Get_Contact_List = "GetContactList";
    const string m_ShutDownCommandStr = "ShutDown";

	  /// <summary>
	  /// Last URI given to SetServiceURI, empty until then; GetServiceURI returns it without asking
	  /// the other process.
	  /// </summary>
	  string m_CurrentServiceURI;

    // enviar comandos a otro proceso
    CIPC m_IPCManager = null;

    /// <summary>
    /// Status values on the channel: PostCommand writes 0 (pending), the waits stop on any other
    /// value, and WaitForCompletion counts only 1 as success.
    /// </summary>
    private int m_StatusPendingCommand = (int)0;
    private int m_StatusCompletedOK = (int)1;
    private int m_StatusCompletedERROR = (int)2;

    /// <summary>
    /// Most commands preset ShellCommandError, so it remains when setting parameters or posting
    /// fails. EmptyAnswer marks a zero-length result, WrongXML an answer that does not load or
    /// lacks the expected entry, and TimeOut an expired wait. Success or Failure comes from the
    /// answer itself.
    /// </summary>
    public enum TaskCompletion : int
    {
      Success, Failure, TimeOut, WrongXML, ShellCommandError, EmptyAnswer
    };

	  // Constructor
    public WebAPICommander()
    {
      // The channel is created with status completed-OK, and the URI starts empty.
      m_IPCManager = new CIPC(this.m_StatusCompletedOK, m_IPCKey);
			m_CurrentServiceURI = "";
    }

    /// <summary>
    /// The status is set to pending only after the post succeeds. That pending value is what keeps
    /// WaitForCompletion polling until the other side changes it. Returns false if either step
    /// fails.
    /// </summary>
    bool PostCommand(string command)
    {
      bool bResult = m_IPCManager.PostCommandStr(command);

      if (bResult == true)
      {
        bResult = m_IPCManager.SetCommandStatus(this.m_StatusPendingCommand);
      }

      return bResult;
    }

    /// <summary>
    /// Reads entry elements anywhere in the answer. Key status with text 1 gives Success and any
    /// other text gives Failure; sessionid and userid fill the outputs. For &lt;map&gt;&lt;entry
    /// key="status"&gt;1&lt;/entry&gt;&lt;entry key="sessionid"&gt;s1&lt;/entry&gt;&lt;/map&gt; it
    /// returns true with Success and sessionToken s1. When a key repeats, the last entry wins.
    /// </summary>
    bool ParseAutenticationResult(string result, ref bool bAutenticationSuccessful, ref string sessionToken,
      ref string userID, ref TaskCompletion completionCode)
    {
      bool bReturn = false;
      // Set defaults for output parameters
      bAutenticationSuccessful = false;
      sessionToken = "";
      userID = "";

      // Process answer
      if (result.Length > 0)
      {
        // WrongXML is preset so that a well-formed document with no status entry still reports
        // WrongXML and makes the method return false.
        completionCode = TaskCompletion.WrongXML;
        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "status")
                {
                  // Only the exact text 1 counts; any other text, such as true or 1 with
                  // surrounding spaces, gives Failure.
                  bAutenticationSuccessful = (entry.InnerText == "1");
                  completionCode = bAutenticationSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
                else if (keyNode.Value == "sessionid")
                {
                  sessionToken = entry.InnerText;
                }
                else if (keyNode.Value == "userid")
                {
                  userID = entry.InnerText;
                }
              }
            }

            // True when a status entry was seen, whether it said Success or Failure, so the return
            // means the answer was understood, not that login succeeded.
            bReturn = (completionCode != TaskCompletion.WrongXML);
          }
        }
        catch (XmlException ex)
        {
          // A malformed answer keeps the outputs at their reset defaults and returns false.
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        // A zero-length answer returns false without reaching the XML parser.
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }


    /// <summary>
    /// Same scan as the authentication parser but reads only the status entry; returns true exactly
    /// when a status entry was present.
    /// </summary>
    bool ParseDeautenticationResult(string result, ref TaskCompletion completionCode, 
      ref bool bDeautenticationSuccessful)
    {
      bool bReturn = false;
      // Set defaults for output parameters
      bDeautenticationSuccessful = false;
      
      // Process answer
      if (result.Length > 0)
      {
        completionCode = TaskCompletion.WrongXML;
        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          completionCode = TaskCompletion.WrongXML;
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "status")
                {
                  bDeautenticationSuccessful = (entry.InnerText == "1");
                  completionCode = bDeautenticationSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
              }
            }

            bReturn = (completionCode != TaskCompletion.WrongXML);
          }
        }
        catch (XmlException ex)
        {
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }

    /// <summary>
    /// Same scan, reading status plus the authorizationToken and completionToken keys, whose values
    /// the upload methods of this class accept as parameters.
    /// </summary>
    bool ParseAnnounceUploadResult(string result, ref string authorizationToken, ref string completionToken,
       ref TaskCompletion completionCode, ref bool bAnnounceUploadSuccessful)
    {
      bool bReturn = false;
      // Set defaults for output parameters
      authorizationToken = "";
      completionToken = "";
      bAnnounceUploadSuccessful = false;
      
      // Process answer
      if (result.Length > 0)
      {
        completionCode = TaskCompletion.WrongXML;
        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "status")
                {
                  bAnnounceUploadSuccessful = (entry.InnerText == "1");
                  completionCode = bAnnounceUploadSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
                else if (keyNode.Value == "authorizationToken")
                {
                  authorizationToken = entry.InnerText;
                }
                else if (keyNode.Value == "completionToken")
                {
                  completionToken = entry.InnerText;
                }
              }
            }

            bReturn = (completionCode != TaskCompletion.WrongXML);
          }
        }
        catch (XmlException ex)
        {
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }


    /// <summary>
    /// Judges success by a non-empty fileUUID entry instead of a status entry, and the UUID itself
    /// is not passed back. With no fileUUID entry the code stays WrongXML and the method returns
    /// false.
    /// </summary>
    bool ParseExecuteUploadResult(string result, ref TaskCompletion completionCode,
       ref bool bExecuteUploadSuccessful)
    {
      bool bReturn = false;
      // Set defaults for output parameters
      bExecuteUploadSuccessful = false;
      
      // Process answer
      if (result.Length > 0)
      {
        completionCode = TaskCompletion.WrongXML;
        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "fileUUID")
                {
                  string fileUUIDStr = entry.InnerText;
                  // An empty fileUUID element counts as Failure.
                  bExecuteUploadSuccessful = (fileUUIDStr.Length > 0);
                  completionCode = bExecuteUploadSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
              }
            }
            bReturn = (completionCode != TaskCompletion.WrongXML);
          }
        }
        catch (XmlException ex)
        {
          // ex.ToString() puts the exception type, message and stack trace into the log entry.
          GalriRix.ProxyLogs.LogMessage("XmlException at ParseExecuteUploadResult", ex.ToString());
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }

     /// <summary>
     /// Unlike the parsers above, this returns true for any document that loads. A well-formed
     /// answer without a status entry therefore returns true while completionCode stays WrongXML,
     /// and only completionCode tells the two apart.
     /// </summary>
     bool ParseCompleteUploadResult(string result, ref TaskCompletion completionCode, 
       ref bool bCompleteUploadSuccessful)
    {
      bool bReturn = false;
      // Set defaults for output parameters
      bCompleteUploadSuccessful = false;
      
      // Process answer
      if (result.Length > 0)
      {
        completionCode = TaskCompletion.WrongXML;
        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "status")
                {
                  bCompleteUploadSuccessful = (entry.InnerText == "1");
                  completionCode = bCompleteUploadSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
              }
            }
            bReturn = true;
          }
        }
        catch (XmlException ex)
        {
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }

     /// <summary>
     /// completionCode is not preset to WrongXML, and the success flag is reset only for non-empty
     /// input. A well-formed answer with no status entry returns true and leaves completionCode as
     /// the caller set it, which is ShellCommandError when called from Upload_Execute_Cancel.
     /// </summary>
     bool ParseCancelUploadResult(string result, ref TaskCompletion completionCode, 
       ref bool bCancelUploadSuccessful)
    {
      bool bReturn = false;
      // Process answer
      if (result.Length > 0)
      {
        bCancelUploadSuccessful = false;

        XmlDocument XMLDomDoc = new XmlDocument();
        try
        {
          // Load XML
          XMLDomDoc.LoadXml(result);
          XmlNodeList entries = XMLDomDoc.GetElementsByTagName("entry");
          {
            foreach (XmlNode entry in entries)
            {
              XmlAttributeCollection entryAttributes = entry.Attributes;
              XmlAttribute keyNode = entryAttributes["key"];
              if (keyNode != null)
              {
                if (keyNode.Value == "status")
                {
                  bCancelUploadSuccessful = (entry.InnerText == "1");
                  completionCode = bCancelUploadSuccessful ? TaskCompletion.Success : TaskCompletion.Failure;
                }
              }
            }
            bReturn = true;
          }
        }
        catch (XmlException ex)
        {
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
      {
        completionCode = TaskCompletion.EmptyAnswer;
      }

      return bReturn;
    }

    /// <summary>
    /// Classifies by root element. A response root means Success and returns true. A map root is an
    /// error answer, reported as Failure when a child's first attribute has the value message and
    /// as WrongXML otherwise. Any other root returns false and leaves completionCode unchanged.
    /// </summary>
    bool ParseGetContactListResult(string contactsTicket, ref TaskCompletion completionCode)
    {
      bool bRet = false;

      if(contactsTicket.Length>0)
      {
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
          xmlDoc.LoadXml(contactsTicket);
          XmlNode rootNode = xmlDoc.DocumentElement;

          if(rootNode.Name.CompareTo("response")==0)
          {
            bRet = true;
            completionCode = TaskCompletion.Success;
          }
          else if(rootNode.Name.CompareTo("map")==0)
          {
            completionCode = TaskCompletion.WrongXML;
            XmlNodeList nodelist;
            nodelist = rootNode.ChildNodes;
            if(nodelist!=null)
            {
              int count = nodelist.Count;
              for(int i=0;i<count;i++)
              {
                // Only the first attribute of each child is examined, and the loop stops at the
                // first match.
                if(nodelist[i].Attributes[0].Value.CompareTo("message")==0)
                {
                  completionCode = TaskCompletion.Failure;
                  break;
                }
              }
            }
          }

        }
        catch(XmlException e)
        {
          completionCode = TaskCompletion.WrongXML;
        }
      }
      else
        completionCode = TaskCompletion.EmptyAnswer;

      return bRet;
    }

    /// <summary>
    /// Polls every 100 ms until the status leaves pending, whether the other side finished with OK
    /// or ERROR; a failed status query stops the loop and returns false. Unlike WaitForCompletion,
    /// the final status value is not examined.
    /// </summary>
    public bool WaitForServerReady(int maxWaitMs)
    {
      int waitStep = 100;
      int commandStatus = this.m_StatusCompletedERROR;
      bool bResult = false;

      // Wait for a limited time
      while (true)
      {
        // ask for status
        bResult = m_IPCManager.GetCommandStatus(ref commandStatus);

        // ok?
        if (bResult == false)
          break;

        // completed?
        if (commandStatus != this.m_StatusPendingCommand)
        {
          bResult = true;

          break;
        }

        // The check runs before each sleep, so the limit is spent in 100 ms steps: maxWaitMs 250
        // gives four queries with sleeps at 250, 150 and 50, then stops at -50.
        if (maxWaitMs <= 0)
        {
          // Time out!!
          break;
        }
        else
        {
          // Wait a little bit
          Thread.Sleep(waitStep);
          maxWaitMs -= waitStep;
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Returns true only when the status becomes completed-OK; ERROR or any other non-pending value
    /// returns false with timeOut false. On time-out the loop exits right after a successful query,
    /// so the method returns true with timeOut set. That is why callers test timeOut inside their
    /// success branch.
    /// </summary>
    public bool WaitForCompletion(long maxWaitMs, ref bool timeOut)
    {
      int waitStep = 100;
      int commandStatus = this.m_StatusCompletedERROR;
      bool bResult = false;
      timeOut = false;

      // wait for completation
      while (true)
      {
        // ask for status
        bResult = m_IPCManager.GetCommandStatus(ref commandStatus);

        // ok?
        if (bResult == false)
          break;

        // completed?
        if (commandStatus != this.m_StatusPendingCommand)
        {
          // Status 2 (ERROR) gives false here, which callers cannot tell apart from a failed
          // status query.
          bResult = (commandStatus == this.m_StatusCompletedOK);

          break;
        }

        // A limit of 1000 gives ten 100 ms sleeps and an eleventh query before time-out; maxWaitMs
        // is a long so file-size based limits fit.
        if (maxWaitMs <= 0)
        {
          timeOut = true;
          break;
        }
        else
        {
          // Wait
          Thread.Sleep(waitStep);
          maxWaitMs -= waitStep;
        }
      }

      return (bResult);
    }

    /// <summary>
    /// The URI is stored before the command is sent, so GetServiceURI returns it even when this
    /// call fails.
    /// </summary>
    public bool SetServiceURI(string newServiceURI)
    {
			// Save for later
			m_CurrentServiceURI = newServiceURI;

      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[1];
      param[0] = m_CurrentServiceURI;

      // Parameters are stored before PostCommand, so they are in place by the time the status
      // becomes pending.
      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_SetURICommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          // Configuration commands get a fixed 1 s limit. A time-out is turned into false because
          // WaitForCompletion returns true in that case.
          bResult = WaitForCompletion(1000, ref timeOut);

          // A long time?
          if (timeOut == true)
            bResult = false;
        }
      }

      return (bResult);
    }

    /// <summary>
    /// The path is sent as given; this method does not check that the file exists.
    /// </summary>
    public bool SetCertificate(string certificatePath)
    {
      bool bResult = false;
      
      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[1];
      param[0] = certificatePath;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_SetCertificateCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          // A timeout is converted to false here, so a still-pending command is not reported
          // as success.
          bResult = WaitForCompletion(1000, ref timeOut);

          // A long time?
          if (timeOut == true)
            bResult = false;
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Sends the mode string unchanged as the single parameter; the result string is not read.
    /// </summary>
    public bool SetSimulationMode(string newMode)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[1];
      param[0] = newMode;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_SetSimulationCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          bResult = WaitForCompletion(1000, ref timeOut);

          // A long time?
          if (timeOut == true)
            bResult = false;
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Sends no parameters and allows 60 s, longer than the other configuration commands.
    /// </summary>
    public bool SetProxy()
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      if (PostCommand(m_SetProxyCommandStr) == true)
      {      
        // wait for completion
        bool timeOut = false;
        bResult = WaitForCompletion(60000, ref timeOut);

        // A long time?
        if (timeOut == true)
          bResult = false;
      }

      return (bResult);
    }

    /// <summary>
    /// Returns the cached value only; nothing is sent over the channel.
    /// </summary>
    public string GetServiceURI()
    {
      return (m_CurrentServiceURI);
    }

    /// <summary>
    /// A round trip with no parameters and a 1 s limit; true only when the other side answers
    /// completed-OK in time.
    /// </summary>
    public bool CkeckAlive()
    {
      bool bResult = false;
      bool timeOut = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      if (PostCommand(m_CkeckAliveCommandStr) == true)
      {      
        // wait for completion
        bResult = WaitForCompletion(1000, ref timeOut);

        // A long time?
        if (timeOut == true)
          bResult = false;
      }

      return (bResult);
    }

    // Authentication mehtods
    public bool Autenticate(string username, string password, ref bool bAutenticationSucessfull, 
      ref string sessionToken, ref string userID, ref TaskCompletion completionCode)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[2];
      param[0] = username;
      param[1] = password;

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_AutenticateCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          bResult = WaitForCompletion(20000, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              bAutenticationSucessfull = false;
              completionCode = TaskCompletion.TimeOut;
            }
            else
            {
              string result = "";

              // The answer is read only after a completed-OK status; parsing it resets the token
              // outputs.
              bResult = m_IPCManager.GetResult(ref result);

              if (bResult == true)
              {
                bResult = ParseAutenticationResult(result, ref bAutenticationSucessfull, ref sessionToken, ref userID, ref completionCode);
              }
            }
          }

        }
      }

      return (bResult);
    }

    /// <summary>
    /// Parameters go in the order userID, sessionToken. Flow and time-out handling match
    /// Autenticate, with a 20 s limit.
    /// </summary>
    public bool Deautenticate(string userID, string sessionToken, ref TaskCompletion completionCode, 
      ref bool bDeutenticationSuccessful)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[2];
      param[0] = userID;
      param[1] = sessionToken;

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_DeautenticateCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          bResult = WaitForCompletion(20000, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              bDeutenticationSuccessful = false;
              completionCode = TaskCompletion.TimeOut;
            }
            else
            {
              string result = "";

              bResult = m_IPCManager.GetResult(ref result);

              if (bResult == true)
              {
                bResult = ParseDeautenticationResult(result, ref completionCode, ref bDeutenticationSuccessful);
              }
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Sends userID, sessionToken, inAuthorizationToken and announcePackageName in that order and
    /// waits up to 60 s. The returned tokens come from the parsed answer; a time-out returns true
    /// with TimeOut, as in Autenticate.
    /// </summary>
    public bool Upload_Announce(string userID, string sessionToken,  
      string inAuthorizationToken, string announcePackageName,
      ref string outAutorizationToken, ref string completionToken, 
      ref TaskCompletion taskCompletionCode, ref bool bAnnounceSuccessful)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[4];
      param[0] = userID;
      param[1] = sessionToken;
      param[2] = inAuthorizationToken;
      param[3] = announcePackageName;

      // Assume errors
      taskCompletionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_Upload_AnnounceCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          bResult = WaitForCompletion(60000, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              bAnnounceSuccessful = false;
              taskCompletionCode = TaskCompletion.TimeOut;
            }
            else
            {
              string result = "";

              bResult = m_IPCManager.GetResult(ref result);

              if (bResult == true)
              {
                bResult = ParseAnnounceUploadResult(result, 
                  ref outAutorizationToken, ref completionToken, 
                  ref taskCompletionCode, ref bAnnounceSuccessful);
              }
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Waits only for the completion status; no answer text is read. Success means the other side
    /// reported completed-OK, and unlike the authentication commands a time-out makes this method
    /// return false.
    /// </summary>
    public bool Upload_Execute_Start(string userID, string sessionToken, 
      string authorizationToken, string fileToUpload, string completionToken, ref TaskCompletion completionCode)
    {
      bool bResult = false;
      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[5];
      param[0] = userID;
      param[1] = sessionToken;
      param[2] = authorizationToken;
      param[3] = fileToUpload;
      param[4] = completionToken;

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_Upload_Execute_StartCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;

          // Compute a reasonable timeout-value
          System.IO.FileInfo theFile = new System.IO.FileInfo(fileToUpload);
          // The file is measured only after the command is posted, assuming 1 MB/s.
          // FileInfo.Length throws FileNotFoundException if the path does not exist.
          double minExpectedTransfer = 1;
          long maxWaitMs = ComputeTimeoutForAnswer(theFile.Length, minExpectedTransfer);

          bResult = WaitForCompletion(maxWaitMs, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              completionCode = TaskCompletion.TimeOut;
              bResult = false;
            }
            else
            {
              completionCode = TaskCompletion.Success;
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Waits up to 5 s and returns the raw result string as progress without parsing it; a time-out
    /// returns false with TimeOut.
    /// </summary>
    public bool Upload_Execute_Progress(ref string progress, ref TaskCompletion completionCode)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (PostCommand(m_Upload_Execute_ProgressCommandStr) == true)
      {
        // wait for completion
        bool timeOut = false;
        bResult = WaitForCompletion(5000, ref timeOut);

        if (bResult == true)
        {
          if (timeOut == true)
          {
            bResult = false;
            completionCode = TaskCompletion.TimeOut;
          }
          else
          {
            progress = "";
            bResult = m_IPCManager.GetResult(ref progress);

            if (bResult == true)
            {
              completionCode = TaskCompletion.Success;
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// fileSize comes from the caller and only sizes the wait, at 0.5 MB/s, half the rate used by
    /// Upload_Execute_Start. Success then depends on the fileUUID entry in the answer. A time-out
    /// is logged with the limit in ms and returns true with TimeOut.
    /// </summary>
    public bool Upload_Execute_Result(ref TaskCompletion completionCode, ref bool bExecuteSuccessful, long fileSize)
    {
			bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (PostCommand(m_Upload_Execute_ResultCommandStr) == true)
      {
        // wait for completion
        bool timeOut = false;
        
        // Compute a reasonable timeout-value
        double minExpectedTransfer = 0.5;
        long maxWaitMs = ComputeTimeoutForAnswer(fileSize, minExpectedTransfer);

        bResult = WaitForCompletion(maxWaitMs, ref timeOut);

        if (bResult == true)
        {
          if (timeOut == true)
          {
            bExecuteSuccessful = false;
            completionCode = TaskCompletion.TimeOut;
            ProxyLogs.LogMessage("Upload_Execute_Result time-out expired", maxWaitMs.ToString());
          }
          else
          {
            string result = "";

            bResult = m_IPCManager.GetResult(ref result);

            if (bResult == true)
            {
              bResult = ParseExecuteUploadResult(result, ref completionCode, ref bExecuteSuccessful);
            }
          }
        }
      }

      return (bResult);
    }

		/// <summary>
		/// Converts a size to a wait limit in ms: size divided by the rate in bytes per second,
		/// truncated to whole seconds, times 1000, with a floor of 20000. For 104857600 bytes at
		/// 0.5 MB/s this gives 200 s, so 200000 ms. A 1.5 MB file at 1 MB/s truncates to 1000 and
		/// is raised to 20000, as is a size of 0.
		/// </summary>
		private static long ComputeTimeoutForAnswer(long fileSizeInBytes, double ratioMBPerSec)
		{
			long retVal = (long)((double)fileSizeInBytes /
							(ratioMBPerSec * 1024 * 1024)) * 1000;

			// Because of the floor, any file under 20 MB at 1 MB/s, or under 10 MB at 0.5 MB/s,
			// gets the same 20 s.
			retVal = Math.Max(20000, retVal);

			return retVal;
		}

    /// <summary>
    /// Sends userID, sessionToken, authorizationToken and completionToken and waits up to 20 s. A
    /// time-out returns true with TimeOut; ParseCancelUploadResult decides the code for a normal
    /// answer.
    /// </summary>
    public bool Upload_Execute_Cancel(string userID, string sessionToken, 
      string authorizationToken, string completionToken, 
      ref TaskCompletion completionCode, ref bool bCancelSuccessful)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[4];
      param[0] = userID;
      param[1] = sessionToken;
      param[2] = authorizationToken;
      param[3] = completionToken;

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_Upload_Execute_CancelCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;
          bResult = WaitForCompletion(20000, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              bCancelSuccessful = false;
              completionCode = TaskCompletion.TimeOut;
            }
            else
            {
              string result = "";

              bResult = m_IPCManager.GetResult(ref result);

              if (bResult == true)
              {
                bResult = ParseCancelUploadResult(result, ref completionCode, ref bCancelSuccessful);
              }
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// fileSize is not sent; it only sets the wait through ComputeTimeoutForAnswer at 0.5 MB/s. The
    /// four parameters go in the same order as for Upload_Execute_Cancel, and a time-out is logged
    /// and returns true with TimeOut.
    /// </summary>
    public bool Upload_Complete(string userID, string sessionToken, string authorizationToken, string completionToken, 
			long fileSize, ref TaskCompletion completionCode, ref bool bCompleteSuccessful)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[4];
      param[0] = userID;
      param[1] = sessionToken;
      param[2] = authorizationToken;
      param[3] = completionToken;

      // Assume errors
      completionCode = TaskCompletion.ShellCommandError;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_Upload_CompleteCommandStr) == true)
        {
          // wait for completion
          bool timeOut = false;

          double minExpectedTransfer = 0.5;
          long maxWaitMs = ComputeTimeoutForAnswer(fileSize, minExpectedTransfer);

          bResult = WaitForCompletion(maxWaitMs, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              bCompleteSuccessful = false;
              completionCode = TaskCompletion.TimeOut;
              ProxyLogs.LogMessage("Upload complete timeout expired", maxWaitMs.ToString());
            }
            else
            {
              string result = "";

              bResult = m_IPCManager.GetResult(ref result);

              if (bResult == true)
              {
                bResult = ParseCompleteUploadResult(result, ref completionCode, ref bCompleteSuccessful);
              }
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// completionCode is not preset here, so if setting parameters or posting fails it keeps the
    /// caller's value. Waits up to 15 s.
    /// </summary>
    public bool GetContactList(string userID, string mode, ref string contactsTicket, ref TaskCompletion completionCode)
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // set params
      string[] param = new string[2];
			param[0] = userID;
			param[1] = mode;

      if (m_IPCManager.SetParams(param) == true)
      {
        if (PostCommand(m_Get_Contact_List) == true)
        {
          bool timeOut = false;
          bResult = WaitForCompletion(15000, ref timeOut);

          if (bResult == true)
          {
            if (timeOut == true)
            {
              // A time-out returns true with completionCode TimeOut and contactsTicket left as the
              // caller passed it.
              completionCode = TaskCompletion.TimeOut;
            }
            else
            {
              // contactsTicket receives the raw answer before parsing, so the caller gets the text
              // even when the parse reports Failure or WrongXML.
              bResult = m_IPCManager.GetResult(ref contactsTicket);

              if (bResult == true)
              {
                bResult = ParseGetContactListResult(contactsTicket, ref completionCode);
              }
            }
          }
        }
      }

      return (bResult);
    }

    /// <summary>
    /// Sends no parameters and waits up to 15 s for the status; no answer is read and the time-out
    /// flag is not examined.
    /// </summary>
    public bool Shutdown()
    {
      bool bResult = false;

      // clear previous values
      m_IPCManager.ClearIPCValues();

      // Start command
      bResult = PostCommand(m_ShutDownCommandStr);

      if (bResult == true)
      {
        // wait for completion
        bool timeOut = false;
        bResult = WaitForCompletion(15000, ref timeOut);
      }

      return (bResult);
    }
  }
}
