using Galviro.Logging.Contracts.DataContracts;

namespace Galviro.Logging.Contracts.Queues
{
    /// <summary>
    /// A queue that takes log entries in place of the logging service.
    /// </summary>
    public interface ILoggingQueue
    {
        void AddMessage(LogEntryDTO logEntry);
    }

    /// <summary>
    /// Named by the listener's QueueLocator setting; gives the queue to log to.
    /// </summary>
    public interface ILoggingQueueLocator
    {
        ILoggingQueue Queue { get; }
    }
}
