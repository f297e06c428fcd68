/*
 * A service behavior, usable as an attribute on the service class, that adds an error handler to
 * each channel dispatcher when WCF builds the dispatch runtime. Its other two members do nothing,
 * so it adds no binding parameters and rejects no service description.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Galviro.Logging.Facade.Behaviors
{
  /// <summary>
  /// Adds one ExceptionHandler to each of the service's channel dispatchers, named by the contract
  /// and the address that the dispatcher serves.
  /// </summary>
  public class ExceptionHandlerBehavior : Attribute, IServiceBehavior
  {
    public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
    {
    }

    public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
    {
      foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
      {
        // ChannelDispatchers holds the base type, and only a ChannelDispatcher has ErrorHandlers,
        // so any other kind is skipped.
        ChannelDispatcher channelDispatcher = dispatcherBase as ChannelDispatcher;
        if (channelDispatcher == null)
          continue;

        // Only the first endpoint's contract names the handler; with no endpoints, or with no
        // listener on the next line, the handler gets null for that value.
        string contractName = channelDispatcher.Endpoints.Count > 0 ? channelDispatcher.Endpoints[0].ContractName : null;
        string endpointUri = channelDispatcher.Listener != null ? channelDispatcher.Listener.Uri.ToString() : null;
        channelDispatcher.ErrorHandlers.Add(new ExceptionHandler(contractName, endpointUri));
      }
    }

    public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
    {
    }
  }
}
