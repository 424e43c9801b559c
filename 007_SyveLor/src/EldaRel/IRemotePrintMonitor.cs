/*
 * Tracks remote print jobs by event id and item id, and raises RemotePrintJobStatusChanged with
 * their status.
 */
using System;

namespace EldaRel
{
    public interface IRemotePrintMonitor
    {
        void AddRemotePrint(string eventId, string itemId);
        void RemotePrintFailed(string eventId, string itemId);
        event EventHandler<RemotePrintJobStatusChangedEventArgs> RemotePrintJobStatusChanged;
    }
}
