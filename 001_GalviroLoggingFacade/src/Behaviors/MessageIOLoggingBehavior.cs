using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Galviro.Logging.Facade.Behaviors
{
  /// <summary>
  /// Adds one MessageIOLoggingInspector per endpoint on the side that applies the behavior: the
  /// client runtime for proxies and the dispatch runtime for services.
  /// </summary>
  public class MessageIOLoggingBehavior : Attribute, IEndpointBehavior
  {
    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
    {
    }

    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
    {
      clientRuntime.MessageInspectors.Add(new MessageIOLoggingInspector());
    }

    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
    {
      endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageIOLoggingInspector());
    }

    public void Validate(ServiceEndpoint endpoint)
    {
    }
  }
}
