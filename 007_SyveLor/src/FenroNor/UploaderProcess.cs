/*
 * Runs one package upload from start to finish for the item named by an event id, reporting every
 * stage to the coordinator. It borrows the coordinator's web-API commander, announces the upload
 * and starts it. It then polls progress until it reaches the maximum, the user goes offline, a
 * cancel is requested or progress stalls. The outcome is written back through SetUploadInfo, and
 * the commander is released before the method returns. The yield flag decides whether the polling
 * loop and the commander wait loop sleep one second between attempts.
 */
using System;
using SyveLor;
using EldaRel;
using GalriRix.Utils;
using ObvaTo;

namespace FenroNor
{
  public class UploaderProcess : IUploaderProcess
  {
    #region Constants
    /// <summary>
    /// Number of consecutive polls without a progress increase that are tolerated; the 31st such
    /// poll aborts the upload.
    /// </summary>
    private const UInt16 MaxLoopsWithoutProgressChange = 30;
    /// <summary>
    /// Attempts GetWebApi makes before returning whatever commander the last attempt produced.
    /// </summary>
    private const UInt16 MaxLoopsWaitForWebApi = 20;
    private const UInt16 MaxMsPerLoop = 1000;
    #endregion

    #region Members
    private readonly ICoordinator m_proxyCoordinator;
    private readonly bool m_yield;
    /// <summary>
    /// Set at the start of UploadPackage and read by ProcessCancel and ProcessCompletion, so an
    /// instance handles one upload at a time.
    /// </summary>
    private String m_eventId;
    #endregion

    #region Constructors
    public UploaderProcess(ICoordinator proxyCoordinator, bool yield)
    {
      m_proxyCoordinator = proxyCoordinator;
      m_yield = yield;
      m_eventId = string.Empty;
    }
    #endregion

    #region Functions
    /// <summary>
    /// Upload a package
    /// </summary>
    /// <returns>server url</returns>
    public string UploadPackage(string eventId, out bool cancelledUpload)
    {
      // Note: eventId corresponds to the system event if the upload is to print
      string result = String.Empty;
      cancelledUpload = false;
      m_eventId = eventId;
      string displayName;
      m_proxyCoordinator.GetUploadItemDisplayName(m_eventId, out displayName);

      ObvaTo.IWebApiCommander restApiCommander = GetWebApi();

      // Start package upload
      if (restApiCommander != null)
      {
        m_proxyCoordinator.SetUploaderStatus(Coordinator.UploaderStatus.Working);
        m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.InProgress, Coordinator.UploadCompletion.NotCompleted);

        String announceFile, uploadFile;
        if (!m_proxyCoordinator.GetUploadFiles(m_eventId, out announceFile, out uploadFile))
        {
          ProxyLogs.LogMessage("Preparing Upload for " + displayName, "Internal error, package names not available");
          m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Failed, Coordinator.UploadCompletion.InternalError);
          // Released here because this early return skips the release at the end of the method.
          m_proxyCoordinator.ReleaseWebApi();
          return string.Empty;
        }

        // Start package upload with the announcetag
        WebApiCommander.TaskCompletion completionCode;
        if (restApiCommander.AnnounceUpload(announceFile, out completionCode))
        {
          bool isUploadToEPrint;
          m_proxyCoordinator.GetUploadItemPurpose(m_eventId, out isUploadToEPrint);
          restApiCommander.StartUpload(uploadFile, isUploadToEPrint);
          bool progressViolation = false, cancelRequested = false, lackOfProgress = false;

          long lastProgressReported;
          long maxProgress;

          // Sets the stall counter's baseline to the progress the coordinator already holds, so
          // only new progress resets the counter; maxProgress is the loop's end condition.
          m_proxyCoordinator.GetUploadProgress(m_eventId, out lastProgressReported, out maxProgress);
          int countNumLoopsWithoutProgressChange = 0; // if MaxLoopsWithoutProgressChange is reached then cancel the process

          long progress;
          do
          {
            // Checked before each poll. Going offline leaves the item Stopped rather than
            // Cancelled, and CancelUpload is not called.
            if (m_proxyCoordinator.GetUserSessionStatus() == Coordinator.UserSessionStatus.OffLine) { progressViolation = true; break; }
            if (m_proxyCoordinator.IsUploadCancelRequested()) { cancelRequested = true; break; }

            // Get and propagate Upload progress
            progress = restApiCommander.GetUploadProgress();
            m_proxyCoordinator.SetUploadProgress(m_eventId, progress);
            if (progress > lastProgressReported)
            {
              lastProgressReported = progress;
              countNumLoopsWithoutProgressChange = 0;
            }
            else
            {
              countNumLoopsWithoutProgressChange++;
              // For example, with progress stuck at 500, polls 1 to 30 only raise the counter and
              // poll 31 raises it to 31, which ends the loop. With yield on that takes about 31
              // seconds; with yield off it can take a fraction of a second.
              if (countNumLoopsWithoutProgressChange > MaxLoopsWithoutProgressChange)
              { 
                lackOfProgress = true;
                break;
              }
            }

            if (m_yield) { System.Threading.Thread.Sleep(MaxMsPerLoop); }
          } while (progress < maxProgress);

          if (cancelRequested || lackOfProgress)
          {
            ProcessCancel(restApiCommander, cancelRequested);
            // Clears the coordinator's cancel flag, after a stall as well as after a user cancel,
            // so the next upload does not stop at once.
            m_proxyCoordinator.ResetCancelRequest();
            cancelledUpload = true;
          }
          else if (progressViolation)
          {
            m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Stopped, Coordinator.UploadCompletion.NotCompleted);
          }
          else
          {
            result = ProcessCompletion(restApiCommander);
          }
        }
        else
        {
          // Failed Announce package
          m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Failed, TraslateCompletionCode(completionCode));
          ProxyLogs.LogMessage("Uploading " + displayName, " Failed Announce Package");
          ProxyLogs.LogMessage("Uploading " + displayName, " Failure cause:" + completionCode.ToString());
        }
      }
      else
      {
        m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Failed, Coordinator.UploadCompletion.InternalError);
        ProxyLogs.LogMessage("Uploading " + displayName, " Web Interface not available");
      }

      m_proxyCoordinator.ReleaseWebApi();

      // Propagate result
      if (result.Length > 0) { ProxyLogs.LogMessage("Uploading event " + displayName, "Success"); }

      return result;
    }

    /// <summary>
    /// Asks the server to cancel and marks the item Cancelled. The completion is Success when
    /// CancelUpload returns true, and the translated failure code otherwise.
    /// </summary>
    private void ProcessCancel(ObvaTo.IWebApiCommander commander, bool isUserCancelRequest)
    {
      WebApiCommander.TaskCompletion completionCode;
      m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Cancelled,
                                        commander.CancelUpload(out completionCode) ?
                                        Coordinator.UploadCompletion.Success :
                                        TraslateCompletionCode(completionCode));
      string displayName;
      m_proxyCoordinator.GetUploadItemDisplayName(m_eventId, out displayName);
      ProxyLogs.LogMessage("Uploading " + displayName, (isUserCancelRequest ? " has been cancelled by user" : " aborted because lack of progress"));
    }

    /// <summary>
    /// Called only when polling reached maxProgress. Returns the string from CompleteUpload, which
    /// UploadPackage returns as the server URL. It stays empty when the commander reports the
    /// upload unsuccessful or completion fails.
    /// </summary>
    private string ProcessCompletion(ObvaTo.IWebApiCommander commander)
    {
      string result = "";
      string displayName;
      m_proxyCoordinator.GetUploadItemDisplayName(m_eventId, out displayName);
      if (commander.UploadSucessfull())
      {
        WebApiCommander.TaskCompletion completionCode;
        if (commander.CompleteUpload(out result, out completionCode))
        {
          m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Completed, TraslateCompletionCode(completionCode));
        }
        else
        {
          m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Failed, TraslateCompletionCode(completionCode));
          ProxyLogs.LogMessage("Uploading " + displayName, " Failed Upload Completion");
          ProxyLogs.LogMessage("Uploading " + displayName, " Failure cause:" + completionCode.ToString());
        }
      }
      else
      {
        m_proxyCoordinator.SetUploadInfo(m_eventId, Coordinator.UploadStatus.Stopped, Coordinator.UploadCompletion.NotCompleted);
        ProxyLogs.LogMessage("Uploading " + displayName, " Interrupted");
      }

      return result;
    }

    /// <summary>
    /// Without yield, the attempts run back to back with no delay. The result can be null after
    /// MaxLoopsWaitForWebApi failures, which UploadPackage treats as an internal error.
    /// </summary>
    private ObvaTo.IWebApiCommander GetWebApi()
    {
      ObvaTo.IWebApiCommander restApiCommander;
      int retries = 0;
      while (!m_proxyCoordinator.GetWebApi(out restApiCommander))
      {
        if (++retries == MaxLoopsWaitForWebApi) { break; }

        if (m_yield) { System.Threading.Thread.Sleep(MaxMsPerLoop); }
      }

      return restApiCommander;
    }

    /// <summary>
    /// Maps commander outcomes to coordinator completion codes. Failure, NotAuthorized, WrongXML
    /// and any unlisted value all become InternalError.
    /// </summary>
    private Coordinator.UploadCompletion TraslateCompletionCode(WebApiCommander.TaskCompletion completionCode)
    {
      switch (completionCode)
      {
        case WebApiCommander.TaskCompletion.Success:
          return Coordinator.UploadCompletion.Success;
        case WebApiCommander.TaskCompletion.Failure:
          return Coordinator.UploadCompletion.InternalError;
        case WebApiCommander.TaskCompletion.NotAuthorized:
          return Coordinator.UploadCompletion.InternalError;
        case WebApiCommander.TaskCompletion.TimeOut:
          return Coordinator.UploadCompletion.TimeOut;
        case WebApiCommander.TaskCompletion.WrongXML:
          return Coordinator.UploadCompletion.InternalError;
        case WebApiCommander.TaskCompletion.QuotaExceeded:
          return Coordinator.UploadCompletion.QuotaExceeded;
        case WebApiCommander.TaskCompletion.SessionExpired:
          return Coordinator.UploadCompletion.SessionExpired;
        default:
          return Coordinator.UploadCompletion.InternalError;
      }
    }
    #endregion
  }
}
