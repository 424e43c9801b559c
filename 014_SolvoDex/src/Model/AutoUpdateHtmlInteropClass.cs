/*
 * Bridge object for an auto-update page that is COM-visible, so a COM caller such as page script
 * can invoke its public methods. Each of these methods raises a matching .NET event for the host
 * to handle. The class also keeps the remind-me-in-a-week flag, which the constructor seeds and
 * GetRemindMeInAWeek reads back.
 */
using System;

namespace SolvoDex.Model
{
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class AutoUpdateHtmlInteropClass
    {
        private bool m_initialRemindMe;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never hits a null delegate even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler<DownloadUpdateCalledEventArgs> DownloadUpdateCalled = (c, d) => { };
        public event EventHandler CloseAutoUpdateCalled = (c, d) => { };
        public event EventHandler<SetRemindMeInAWeekEventArgs> SetRemindMeInAWeekCalled = (c, d) => { };

        public AutoUpdateHtmlInteropClass(bool initialRemindMe)
        {
            m_initialRemindMe = initialRemindMe;
        }

        public void DownloadUpdate(string uri) 
        {
            OnDownloadUpdateCalled(uri);
        }

        public void CloseAutoUpdate() 
        {
            OnCloseAutoUpdateCalled();
        }

        public void SetRemindMeInAWeek(bool value) 
        {
            // The flag is stored before the event fires, so a handler that calls
            // GetRemindMeInAWeek already sees the new value.
            m_initialRemindMe = value;
            OnSetRemindMeInAWeekCalled(value);
        }

        public bool GetRemindMeInAWeek() 
        {
            return m_initialRemindMe;
        }

        private void OnDownloadUpdateCalled(string uri)
        {
            var handler = DownloadUpdateCalled;
            if (handler != null) handler(this, new DownloadUpdateCalledEventArgs(uri));
        }

        private void OnCloseAutoUpdateCalled()
        {
            var handler = CloseAutoUpdateCalled;
            // Passes null rather than EventArgs.Empty, so CloseAutoUpdateCalled handlers must not
            // dereference their second argument.
            if (handler != null) handler(this, null);
        }

        private void OnSetRemindMeInAWeekCalled(bool remindMeInAWeek)
        {
            var handler = SetRemindMeInAWeekCalled;
            if (handler != null) handler(this,new SetRemindMeInAWeekEventArgs(remindMeInAWeek));
        }
    }

    public class DownloadUpdateCalledEventArgs : EventArgs
    {
        public DownloadUpdateCalledEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }

    public class SetRemindMeInAWeekEventArgs : EventArgs
    {
        public SetRemindMeInAWeekEventArgs(bool remindMeInAWeek)
        {
            RemindMeInAWeek = remindMeInAWeek;
        }

        public bool RemindMeInAWeek { get; private set; }
    }
}
