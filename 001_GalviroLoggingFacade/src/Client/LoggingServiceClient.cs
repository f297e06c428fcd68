/*
 * Typed WCF proxy for ILoggingService built on ClientBase. The constructors only pass an endpoint
 * configuration name, an address or a binding to the base class, which builds the channel, and
 * Write sends each log entry over that channel.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Galviro.Logging.Contracts.DataContracts;
using Galviro.Logging.Contracts.ServiceContracts;

namespace Galviro.Logging.Facade.Client
{
  /// <summary>
  /// For details of ClientBase<T>, ICommunicationObject, IClientChannel, see: 
  /// http://msdn.microsoft.com/en-us/library/system.servicemodel.clientbase.aspx
  /// http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.icommunicationobject.aspx
  /// http://msdn.microsoft.com/en-us/library/system.servicemodel.channels.iclientchannel.aspx
  /// </summary> 
  public class LoggingServiceClient : ClientBase<ILoggingService>, ILoggingService
  {
    #region .Ctor's
    /// <summary>
    /// With no arguments, ClientBase looks up the endpoint for ILoggingService in the application's
    /// configuration.
    /// </summary>
    public LoggingServiceClient()
    {
    }

    public LoggingServiceClient(string endpointConfigurationName) 
      : base(endpointConfigurationName)
    {
    }

    public LoggingServiceClient(string endpointConfigurationName, string remoteAddress)
      : base(endpointConfigurationName, remoteAddress)
    {
    }

    public LoggingServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) 
      : base(endpointConfigurationName, remoteAddress)
    {
    }

    public LoggingServiceClient(Binding binding, EndpointAddress remoteAddress) 
      : base(binding, remoteAddress)
    {
    }
    #endregion .Ctor's

    #region *ILoggingService
    public void Write(LogEntryDTO logEntry)
    {
      // Forwards the entry unchanged to the channel ClientBase created, which ClientBase opens on
      // first use if it is not yet open.
      base.Channel.Write(logEntry);
    }
    #endregion *ILoggingService
  }
}
