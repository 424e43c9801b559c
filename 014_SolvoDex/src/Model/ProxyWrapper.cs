/*
 * Forwards each IProxy call to the uploader service over a WCF channel built from ConfigRegistry's
 * binding and address. Each member calls through m_pipeProxy inside a try. On any exception it
 * writes a trace line, rebuilds the channel and rethrows, so the caller still sees the failure and
 * the next call uses a fresh channel. The channel is first built in the constructor and afterwards
 * replaced only by ResetWCFChannel.
 */
using System;
using System.ServiceModel;
using EldaRel;
using System.ServiceModel.Channels;
using System.Diagnostics;

namespace SolvoDex.Model
{
    public class ProxyWrapper : IProxy
    {
        /// <summary>
        /// The current channel. A reset replaces it wholesale, and the forwarding calls read it
        /// without taking the lock.
        /// </summary>
        private IUploaderService m_pipeProxy;
        /// <summary>
        /// Serializes rebuilds so two failing calls cannot build channels at the same time; it does
        /// not guard the forwarding calls themselves.
        /// </summary>
        private Object m_uploaderServiceResetLock = new Object();

        public ProxyWrapper()
        {
            ResetWCFChannel();
        }

        /// <summary>
        /// Creates a new factory and channel each time, since a WCF channel that has faulted cannot
        /// be reused.
        /// </summary>
        private void ResetWCFChannel()
        {
            lock (m_uploaderServiceResetLock)
            {
                // Channel creation does not connect; a missing service shows up on the first call.
                // Where the runtime has no named-pipe channel (Mono), there is no channel either,
                // and the calls fail the same way.
                try
                {
                    var pipeFactory = new ChannelFactory<IUploaderService>(ConfigRegistry.GetUploaderServiceBinding(), new EndpointAddress(ConfigRegistry.GetUploaderServiceAddress()));
                    m_pipeProxy = pipeFactory.CreateChannel();
                }
                catch (InvalidOperationException e)
                {
                    // After this failure the field keeps its previous value, which is null on the
                    // first build. The next call then fails and triggers another rebuild.
                    Trace.WriteLine("No channel to the uploader: " + e.Message);
                }
            }
        }

        #region IProxy Members
        #region AccountOperations
        /// <summary>
        /// userName and the result default to empty, but callers see them only on success because
        /// failures are rethrown. A null m_pipeProxy surfaces as a NullReferenceException, which
        /// the catch treats like any other failure.
        /// </summary>
        public string Account_GetCurrentUserLogged(out string userName)
        {
            string res = string.Empty;
            userName = string.Empty;
            try
            {
                res = m_pipeProxy.Account_GetCurrentUserLogged(out userName);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on GetCurrentUserLogged, restarting communication: " + e);
                ResetWCFChannel();
                // throw without an operand keeps the original stack trace; the rebuild does not
                // change this call's outcome.
                throw;
            }
            return res;
        }

        public void Account_GetLoginURL(out string url)
        {
            try
            {
                // url needs no default here because the only path that returns assigns it, and the
                // catch always rethrows.
                m_pipeProxy.Account_GetLoginURL(out url);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on GetLoginURL, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Account_SignIn(string userName, string password)
        {
            try
            {
                m_pipeProxy.Account_SignIn(userName, password);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on SignIn, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Account_SessionSignIn(string userName, string password, bool expireSession)
        {
            try
            {
                m_pipeProxy.Account_SessionSignIn(userName, password, expireSession);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on SessionSignIn, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Account_SignOut()
        {
            try
            {
                m_pipeProxy.Account_SignOut();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on SignOut, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }
        #endregion

        #region WebAPIRequest

        public void Account_WebAPIBinaryRequest(string request)
        {
            try
            {
                m_pipeProxy.Account_WebAPIBinaryRequest(request);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on WebAPIBinaryRequest, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        /// <summary>
        /// progress is passed through exactly as the service reports it, with no range check here.
        /// </summary>
        public void Account_WebAPIBinaryProgress(out short progress)
        {
            try
            {
                m_pipeProxy.Account_WebAPIBinaryProgress(out progress);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on WebAPIBinaryProgress, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Account_WebAPIBinaryDownload(out string fileDescription)
        {
            try
            {
                m_pipeProxy.Account_WebAPIBinaryDownload(out fileDescription);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on WebAPIBinaryDownload, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }
        #endregion

        #region RepositoryOperations
        public void Repository_ShowStatus()
        {
            try
            {
                m_pipeProxy.Repository_ShowStatus();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on ShowStatus, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Repository_SubmitPackageToPrintPreview(string packageName)
        {
            try
            {
                m_pipeProxy.Repository_SubmitPackageToPrintPreview(packageName);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on SubmitPackageToPrintPreview, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Repository_SubmitPackageToUpload(string packageName)
        {
            try
            {
                m_pipeProxy.Repository_SubmitPackageToUpload(packageName);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on SubmitPackageToUpload, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }

        public void Repository_PrintJob(string packageName, string printerId, string xmlPrintParams)
        {
            try
            {
                m_pipeProxy.Repository_PrintJob(packageName, printerId, xmlPrintParams);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on PrintJob, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }     
        
        #endregion

        #region WebAPI
        /// <summary>
        /// Unlike the binary request, this returns the service's answer directly through response.
        /// </summary>
        public void Account_WebAPIRequest(string request, out string response)
        {
            try
            {
                m_pipeProxy.Account_WebAPIRequest(request, out response);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on WebAPIRequest, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }
        }
        #endregion

        #region UploaderSettings

        /// <summary>
        /// The false default is never returned on failure because the catch rethrows, so a false
        /// result always comes from the service.
        /// </summary>
        public Boolean GetDoNotUpload()
        {
            Boolean bIsDoNotUpload = false;
            try
            {
                bIsDoNotUpload = m_pipeProxy.GetDoNotUpload();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Connection with uploader failed on GetDoNotUpload, restarting communication: " + e);
                ResetWCFChannel();
                throw;
            }

            return bIsDoNotUpload;
        }
        #endregion
        #endregion
    }
}
