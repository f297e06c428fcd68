using System.ServiceModel;
using Galviro.Logging.Contracts.DataContracts;

namespace Galviro.Logging.Contracts.ServiceContracts
{
    /// <summary>
    /// The logging service's contract. Write is one-way, as the queued (net.msmq) binding that
    /// LoggingServiceClientFactory offers requires.
    /// </summary>
    [ServiceContract]
    public interface ILoggingService
    {
        [OperationContract(IsOneWay = true)]
        void Write(LogEntryDTO logEntry);
    }

    /// <summary>
    /// Named by the listener's ServiceLocator setting; gives the endpoint URI to log to.
    /// </summary>
    public interface ILoggingServiceLocator
    {
        string EndpointUri { get; }
    }
}
