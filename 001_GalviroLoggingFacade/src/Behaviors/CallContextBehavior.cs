/*
 * Attaches a CallContextInspector to both sides of a WCF endpoint. ApplyClientBehavior adds a new
 * inspector to the client runtime, and ApplyDispatchBehavior adds another to the service's
 * dispatch runtime. Binding parameters and validation are left empty, so the behavior changes
 * nothing else about the endpoint.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Security.Principal;
using Galviro.Logging.Facade.Context;

namespace Galviro.Logging.Facade.Behaviors
{
  public class CallContextBehavior : Attribute, IEndpointBehavior
  {
    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
    {
    }

    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
    { 
      clientRuntime.MessageInspectors.Add(new CallContextInspector());
    }

    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
    {
      endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CallContextInspector());
    }

    public void Validate(ServiceEndpoint endpoint)
    {
    }
  }
}
