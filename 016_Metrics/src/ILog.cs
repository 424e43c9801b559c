using System;

namespace Metrics
{
    /// <summary>
    /// A log that the metrics subsystem writes to; MessageAdded tells listeners of each message.
    /// </summary>
    public interface ILog
    {
        event EventHandler<MessageAddedEventArgs> MessageAdded;

        void Write(string msg);

        void WriteLine(string msg);
    }
}
