/*
 * Carries a remote print job's event id, item id, status and printer name to event handlers, and
 * defines a plain holder pairing an event id with an item id.
 */
using System;

namespace EldaRel
{
  public class RemotePrintJobStatusChangedEventArgs : EventArgs
  {
    public RemotePrintJobStatusChangedEventArgs(string eventId, string itemId, RemotePrintJobStatus status, string remotePrinterName)
    {
      EventId = eventId;
      ItemId = itemId;
      Status = status;
      RemotePrinterName = remotePrinterName;
    }

    public string EventId { get; private set; }
    public string ItemId { get; private set; }
    public RemotePrintJobStatus Status { get; private set;  }
    /// <summary>
    /// Unlike the other properties, this one can be set after construction.
    /// </summary>
    public string RemotePrinterName { get; set; }
  }

  public class RemotePrintJobInfo
  {
    public string EventId
    {
      get;
      set;
    }

    public string ItemId
    {
      get;
      set;
    }
  }
}
