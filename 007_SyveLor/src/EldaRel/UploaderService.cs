/*
 * Serves account, web-API and repository requests by turning them into calls on a shared
 * coordinator or into file drops under the user's Documents folder. Both static properties must be
 * set before any instance method runs, since every method reads them without a null check. Web-API
 * methods borrow the coordinator's commander through GetWebApiAccess and return it with
 * ReleaseWebApi. Repository methods never upload anything themselves; they copy packages into hot
 * folders under names built from a millisecond timestamp.
 */
using System;
using System.Collections.Generic;
using SyveLor;
using System.IO;
using EldaRel;
using ObvaTo;

namespace EldaRel
{
  public class UploaderService : IUploaderService
  {
    /// <summary>
    /// Shared by all instances; here read only by GetDoNotUpload, which treats an unset value as
    /// false.
    /// </summary>
    public static IApplicationSettings ApplicationSettings { get; set; }
    public static ICoordinator UploaderCoordinator { get; set; }
    /// <summary>
    /// Folder names are joined by string concatenation, so the leading backslash supplies the path
    /// separator.
    /// </summary>
    private const string HELENI_LOCAL_FOLDER = @"\HPrintJobsStorage";
    private const string HELENI_INSTANT_PRINTING_HOTFOLDER = @"\HPIPInbox";
    private const string HELENI_REMOTE_PRINT_HOTFOLDER = @"\RemotePrintInBox";
    /// <summary>
    /// Total number of attempts GetWebApiAccess makes before giving up.
    /// </summary>
    private const int MaxRetries = 5;

    public bool GetDoNotUpload()
    {
      return ApplicationSettings.DoNotUpload.GetValueOrDefault(false);
    }

    #region Helpers
    /// <summary>
    /// Copies packageFileName into Documents plus HELENI_LOCAL_FOLDER, or into its HPIPInbox
    /// subfolder for the "InstantPrinting" target, under a timestamp name. For InstantPrinting the
    /// source's base name and .plt are appended, so job.pkg becomes &lt;timestamp&gt;.job.plt; any
    /// other target gets &lt;timestamp&gt;.pkg. An existing file with the same name is overwritten.
    /// </summary>
    private void GalvarexRepository_SubmitPackage(string packageFileName, string target)
    {
      string localTimeStamp = GetLocalTimeString();
      string hprintLocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      hprintLocalFolder = hprintLocalFolder + HELENI_LOCAL_FOLDER;
      // CreateDirectory does nothing if the folder already exists, so it is safe to call on every
      // submission.
      System.IO.Directory.CreateDirectory(hprintLocalFolder);

      if (target == "InstantPrinting")
      {
        hprintLocalFolder = hprintLocalFolder + HELENI_INSTANT_PRINTING_HOTFOLDER;
        System.IO.Directory.CreateDirectory(hprintLocalFolder);
      }

      string hprintPackageName = hprintLocalFolder + @"\" + localTimeStamp;
      if (target == "InstantPrinting")
      {
        hprintPackageName = hprintPackageName + "." + Path.GetFileNameWithoutExtension(packageFileName) + ".plt";
      }
      else
      {
        hprintPackageName = hprintPackageName + ".pkg";
      }

      System.IO.File.Copy(packageFileName, hprintPackageName, true);
    }

    /// <summary>
    /// Makes up to MaxRetries (5) attempts and sleeps one second after each of the first four
    /// failures, so it waits at most about four seconds. Success is judged by the commander being
    /// non-null, not by the last GetWebApi result. A caller that gets true must call ReleaseWebApi
    /// afterwards.
    /// </summary>
    private bool GetWebApiAccess(out ObvaTo.IWebApiCommander commander)
    {
      int retries = 0;
      while(!UploaderCoordinator.GetWebApi(out commander))
      {
        if(++retries == MaxRetries)
        {
          break;
        }
        System.Threading.Thread.Sleep(1000);
      }

      return commander != null;
    }

    private string GetLocalTimeString()
    {
      DateTime localDateTime = System.DateTime.Now;
      // A 17-digit stamp from year to millisecond. Two calls in the same millisecond produce the
      // same name, and the later copy overwrites the earlier one.
      string localDateTimeStamp = localDateTime.ToString("yyyyMMddHHmmssfff");
      return localDateTimeStamp;
    }
    #endregion

    #region IRestApiInterface overrides
    /// <summary>
    /// Returns "Logged" with the username only when both the logged-in check and the username
    /// lookup succeed. Otherwise userName is empty and the session status is mapped to a string.
    /// Four sign-in failure states all become "WrongCredentials", and any state not listed becomes
    /// "InternalError".
    /// </summary>
    public string Account_GetCurrentUserLogged(out string userName)
    {
      string username;
      if (UploaderCoordinator.IsUserLogged() && UploaderCoordinator.GetUsername(out username))
      {
        userName = username;
        return "Logged";
      }

      userName = string.Empty;
      Coordinator.UserSessionStatus state = UploaderCoordinator.GetUserSessionStatus();

      switch (state)
      {
        case Coordinator.UserSessionStatus.RequestUserDataCancelled:
        case Coordinator.UserSessionStatus.SignInWrongCredentials:
        case Coordinator.UserSessionStatus.SignInTimeOut:
        case Coordinator.UserSessionStatus.SignInInternalError:
          return "WrongCredentials";
        case Coordinator.UserSessionStatus.SignInNotVerified:
          return "NotVerified";
        case Coordinator.UserSessionStatus.RequestedSignIn:
        case Coordinator.UserSessionStatus.SignInProgress:
          return "Signingin";
        case Coordinator.UserSessionStatus.NotSigned:
          return "NotLogged";
        case Coordinator.UserSessionStatus.SignInSucess:
          return "SignedIn";
        case Coordinator.UserSessionStatus.SignOutSucess:
          return "SignedOut";
        default:
          return "InternalError";
      }
    }

    /// <summary>
    /// Returns the commander's service URI with username and sessionToken query parameters
    /// appended. If the user is not logged in, or the username or session lookup fails, url is left
    /// empty. This commander comes from GetWebApiForInfo rather than GetWebApiAccess.
    /// </summary>
    public void Account_GetLoginURL(out string url)
    {
      if (UploaderCoordinator.IsUserLogged())
      {
        string userName;
        if (UploaderCoordinator.GetUsername(out userName))
        {
          string token;
          string loginString;
          if (UploaderCoordinator.GetUserSessionInfo(out loginString, out token))
          {
            ObvaTo.IWebApiCommander WebApiCommander;
            UploaderCoordinator.GetWebApiForInfo(out WebApiCommander);
            url = WebApiCommander.ServiceUri;
            url += "?username=" + userName + "&sessionToken=" + token;
            return;
          }
          else
          {
            url = string.Empty;
            return;
          }
        }
        else
        {
          url = string.Empty;
          return;
        }
      }
      else
      {
        url = string.Empty;
      }
    }

    /// <summary>
    /// Acts only when no user is logged in. An empty userName requests user data, and an empty
    /// password stores the username with an empty password and still requests user data. Only when
    /// both are present is a sign-in requested, always with true as the third SetUserInfo argument.
    /// </summary>
    public void Account_SignIn(string userName, string password)
    {
      if (!UploaderCoordinator.IsUserLogged())
      {
        if (userName.Length == 0)
        {
          UploaderCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedUserData);
          return;
        }

        if (password.Length == 0)
        {
          UploaderCoordinator.SetUserInfo(userName, "", true);
          UploaderCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedUserData);
          return;
        }

        UploaderCoordinator.SetUserInfo(userName, password, true);
        UploaderCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignIn);
      }
    }

    /// <summary>
    /// Like Account_SignIn, but without the empty-field checks and with the expiry flag supplied by
    /// the caller.
    /// </summary>
    public void Account_SessionSignIn(string userName, string password, bool expireSession)
    {
      if (!UploaderCoordinator.IsUserLogged())
      {
        UploaderCoordinator.SetUserInfo(userName, password, expireSession);
        UploaderCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignIn);
        return;
      }
    }

    public void Account_SignOut()
    {
      if (UploaderCoordinator.IsUserLogged())
      {
        UploaderCoordinator.SetUserSessionStatus(Coordinator.UserSessionStatus.RequestedSignOut);
      }
    }

    public void Account_WebAPIBinaryRequest(string request)
    {
      Dictionary<string, string> fields;
      GalriRix.Utils.XmlUri.TypeRequest requestType;
      // An empty url means the request could not be resolved; then no commander is borrowed or
      // released.
      string url = GalriRix.Utils.XmlUri.GetUriAndFields(UploaderCoordinator, request, out fields, out requestType);
      if (url.Length > 0)
      {
        ObvaTo.IWebApiCommander commander;
        if (GetWebApiAccess(out commander))
        {
          switch (requestType)
          {
            case GalriRix.Utils.XmlUri.TypeRequest.Get:
              // Only starts the transfer; Account_WebAPIBinaryProgress and
              // Account_WebAPIBinaryDownload later fetch its progress and result.
              commander.ExecuteBinaryRestApiGetStart(url);
              break;
            case GalriRix.Utils.XmlUri.TypeRequest.Post:
              // Released before throwing because the throw skips the release after the switch;
              // POST is rejected for binary requests.
              UploaderCoordinator.ReleaseWebApi();
              throw new InvalidOperationException();
            case GalriRix.Utils.XmlUri.TypeRequest.Invalid:
            default:
              break;
          }

          UploaderCoordinator.ReleaseWebApi();
        }
      }
    }

    public void Account_WebAPIBinaryProgress(out short progress)
    {
      ObvaTo.IWebApiCommander commander;
      if (GetWebApiAccess(out commander))
      {
        string str;
        if (commander.ExecuteBinaryRestApiGetProgress(out str))
        {
          // TryParse sets progress to 0 when the text is not a valid short, so the out parameter
          // is assigned on every path.
          short.TryParse(str, out progress);
        }
        else
        {
          progress = 0;
        }

        UploaderCoordinator.ReleaseWebApi();
      }
      else
      {
        progress = 0;
      }
    }

    public void Account_WebAPIBinaryDownload(out string fileDescription)
    {
      ObvaTo.IWebApiCommander commander;
      if (GetWebApiAccess(out commander))
      {
        string str;
        if (commander.ExecuteBinaryRestApiGetResult(out str))
        {
          fileDescription = str;
        }
        else
        {
          fileDescription = string.Empty;
        }

        UploaderCoordinator.ReleaseWebApi();
      }
      else
      {
        fileDescription = string.Empty;
      }
    }

    public void Repository_ShowStatus()
    {
      UploaderCoordinator.SetProxyRequest(Coordinator.ProxyRequests.ShowStatus);
    }

    public void Repository_SubmitPackageToPrintPreview(string packageName)
    {
      GalvarexRepository_SubmitPackage(packageName, "InstantPrinting");
    }

    public void Repository_SubmitPackageToUpload(string packageName)
    {
      GalvarexRepository_SubmitPackage(packageName, "Uploader");
    }
  
    /// <summary>
    /// Writes three files that share one timestamp base into the RemotePrintInBox hot folder, in
    /// this order: the copied package (.pkg), the printer id as text (.dat) and the print
    /// parameters (.xml).
    /// </summary>
    public void Repository_PrintJob(string packageName, string printerId, string xmlPrintParams)
    {
      string localTimeStamp = GetLocalTimeString();
      string hprintLocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      hprintLocalFolder = hprintLocalFolder + HELENI_LOCAL_FOLDER;
      System.IO.Directory.CreateDirectory(hprintLocalFolder);

      hprintLocalFolder = hprintLocalFolder + HELENI_REMOTE_PRINT_HOTFOLDER;
      System.IO.Directory.CreateDirectory(hprintLocalFolder);

      string hprintPackageName = hprintLocalFolder + @"\" + localTimeStamp;
      string hprintPackageOnlyName = hprintPackageName + ".pkg";
      string hprintPackageDataName = hprintPackageName + ".dat";
      string hprintPackageParamsName = hprintPackageName + ".xml";

      System.IO.File.Copy(packageName, hprintPackageOnlyName, true);
      System.IO.File.WriteAllText(hprintPackageDataName, printerId);
      System.IO.File.WriteAllText(hprintPackageParamsName, xmlPrintParams);
    }

    public void Account_WebAPIRequest(string request, out string response)
    {
      Dictionary<string, string> fields;
      GalriRix.Utils.XmlUri.TypeRequest requestType;
      // Resolved the same way as the binary request; fields is used only for POST.
      string url = GalriRix.Utils.XmlUri.GetUriAndFields(UploaderCoordinator, request, out fields, out requestType);

      if (url.Length > 0)
      {
        ObvaTo.IWebApiCommander commander;
        if (GetWebApiAccess(out commander))
        {
          string resultResponse = string.Empty;
          bool result = false;
          switch (requestType)
          {
            case GalriRix.Utils.XmlUri.TypeRequest.Get:
              result = commander.ExecuteRestApiGet(url, out resultResponse); 
              break;
            case GalriRix.Utils.XmlUri.TypeRequest.Post:
              result = commander.ExecuteRestApiPost(url, fields, out resultResponse);
              break;
            case GalriRix.Utils.XmlUri.TypeRequest.Invalid:
            default:
              break;
          }

          // Any false result, including an Invalid request type that leaves result false, gives an
          // empty response.
          if (result) { response = resultResponse; }
          else { response = string.Empty; }
        }
        else
        {
          response = string.Empty;
        }
        UploaderCoordinator.ReleaseWebApi();
      }
      else
      {
        response = string.Empty;
      }
    }
    #endregion
  }
}
