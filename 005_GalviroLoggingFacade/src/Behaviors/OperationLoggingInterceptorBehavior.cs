/*
 * Wraps the dispatch invoker of service operations in an OperationLoggingInterceptor that carries
 * three logging switches. Applied to an endpoint, it adds itself to each contract operation that
 * has no OperationLoggingInterceptorBehavior yet. That lets an instance placed on a single
 * operation as an attribute keep its own switches. Applied to an operation, it swaps in the
 * interceptor. The client-side and validation hooks do nothing.
 */
using System;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Galviro.Logging.Facade.Behaviors
{
	public class OperationLoggingInterceptorBehavior : Attribute, IEndpointBehavior, IOperationBehavior
	{
		bool _exceptionLoggingEnabled;
		bool _activityLoggingEnabled;
		bool _messageLoggingEnabled;

		public OperationLoggingInterceptorBehavior(bool exceptionLoggingEnabled, bool activityLoggingEnabled, bool messageLoggingEnabled)
		{
			_exceptionLoggingEnabled = exceptionLoggingEnabled;
			_activityLoggingEnabled = activityLoggingEnabled;
			_messageLoggingEnabled = messageLoggingEnabled;
		}

		#region IEndpointBehavior Members

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{ }

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{ }

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			foreach (OperationDescription operationDescription in endpoint.Contract.Operations)
			{
				//only add the OperationLoggingInterceptorBehavior if one is not already defined locally
				//this allow to override the logging behavior on specific operations
				if (operationDescription.Behaviors.Find<OperationLoggingInterceptorBehavior>() == null)
				{
					// The same instance is shared by every operation it is added to, so all of
					// them receive the endpoint's switches.
					operationDescription.Behaviors.Add(this);
				}
			}
		}

		public void Validate(ServiceEndpoint endpoint)
		{ }

		#endregion

		#region IOperationBehavior Members

		public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
		{ }

		public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
		{ }

		public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
		{
			// The existing invoker becomes the inner one, so the interceptor delegates to it and
			// any wrapping already in place stays in the chain.
			IOperationInvoker wrappedInvoker = dispatchOperation.Invoker; 
			dispatchOperation.Invoker = new OperationLoggingInterceptor(wrappedInvoker, 
				operationDescription.DeclaringContract.Name, dispatchOperation.Name, 
				this._exceptionLoggingEnabled, this._activityLoggingEnabled, this._messageLoggingEnabled);
		}

		public void Validate(OperationDescription operationDescription)
		{ }

		#endregion
	}
}
