using System;
using System.Linq;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Runtime.Serialization;
using Galviro.Logging.Facade.Constants;
using Galviro.Logging.Facade.Context;

namespace Galviro.Logging.Facade.Behaviors
{
	/// <summary>
	/// The client side copies six values from LoggingCallContext into headers in the
	/// "galviro.se/logging/v1" namespace. The service side reads them back into WcfOperationContext
	/// and LoggingCallContext.
	/// </summary>
	public class CallContextInspector : IClientMessageInspector, IDispatchMessageInspector
	{
		// An explicit serializer lets a null value through as an empty header on Mono as well.
		private static readonly XmlObjectSerializer StringSerializer = new DataContractSerializer(typeof(string));

		#region IClientMessageInspector Members

		/// <summary>
		/// This method is called when a reply message is receieved from a service.
		/// Is not generated or messages sent one-way. By using correlation state, parameter, you can correlate 
		/// a message that is received by this method with a message inspected earlier in BeforeSendRequest.
		/// correlationState - Correlation state data. The correlation state is the return value from BeforeSendRequest.
		/// </summary>
		/// <param name="reply">The reply message to be inspected. Is a reference to the message that will be passed to the client.</param>
		/// <param name="correlationState">Correlation state data.</param>
		public void AfterReceiveReply(ref Message reply, object correlationState)
		{
		}

		/// <summary>
		/// This method is called before a request message is sent to the service. 
		/// If you add a header, for example, it will be sent to the service. 
		/// (Not sent for one-way messaging.) The return value of the BeforeSendRequest method is returned in the correlationState of the reply. 
		/// You can use this message correlation for a variety of purposes, such as in debugging or logging applications. 
		/// There are situations where you will 	want to use message correlation and others where you will not.
		/// request - The request message. 
		/// channel - The wfc client channel. The inspector can add headers to the message if it is start of a reliable session.
		/// Return value: correlationState - A query state object. The method returns null if this parameter does not make sense in the calling context.
		/// </summary>
		/// <param name="request">The request message. (Can be added headers, for example.)</param>
		/// <param name="channel">The wfc client channel.</param>
		public object BeforeSendRequest(ref Message request, IClientChannel channel)
		{
			// A Message can be read only once and buffering consumes it, so request must be
			// replaced with a fresh copy. Int32.MaxValue puts no cap on the buffered size.
			MessageBuffer buffer = request.CreateBufferedCopy(Int32.MaxValue);
			request = buffer.CreateMessage();

			// Each header is added only when absent. A value already set on the message wins and
			// is not duplicated.
			if (request.Headers.FindHeader(MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace, GetClientIdentityBeforeSend(), StringSerializer));
			}
			if (request.Headers.FindHeader(MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace, GetOriginalCallerBeforeSend(), StringSerializer));
			}
			if (request.Headers.FindHeader(MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace, GetTraceSessionIdBeforeSend(), StringSerializer));
			}
			if (request.Headers.FindHeader(MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace, GetExtRefIdBeforeSend(), StringSerializer));
			}

			if (request.Headers.FindHeader(MessageHeaderConstants.ClientVersionName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.ClientVersionName, MessageHeaderConstants.Namespace, GetClientVersionBeforeSend(), StringSerializer));
			}
			if (request.Headers.FindHeader(MessageHeaderConstants.ClientInfoName, MessageHeaderConstants.Namespace) == -1)
			{
				request.Headers.Add(
					MessageHeader.CreateHeader(MessageHeaderConstants.ClientInfoName, MessageHeaderConstants.Namespace, GetClientInfoBeforeSend(), StringSerializer));
			}

			// There is no correlation state, and AfterReceiveReply does nothing with the reply.
			return null;
		}

		#endregion

		#region IDispatchMessageInspector Members

		/// <summary>
		/// This method is called before a messge is sent to the operation 
		/// and allows the message to be inspected right before being sent to the service. 
		/// request - The request message.
		/// channel - The client channel.
		/// instanceContext - The current service instance.
		/// Returns: Correlation state.
		/// </summary>
		/// <param name="request">The request message.</param>
		/// <param name="channel">The client channel.</param>
		/// <param name="instanceContext">The current service instance.</param>
		/// <returns>Correlation state object, object is passed back to the application by the BeforeSendReply method.</returns>
		public object AfterReceiveRequest(ref Message request, System.ServiceModel.IClientChannel channel, 
																		 InstanceContext instanceContext)
		{
			// WcfOperationContext is filled first, and LoggingCallContext is then set from it, so
			// both hold the same three values.
			WcfOperationContext.Current.ClientIdentity = GetClientIdentityAfterReceive();
			WcfOperationContext.Current.OriginalCaller = GetOriginalCallerAfterReceive();
			WcfOperationContext.Current.TraceSessionId = GetTraceSessionIdAfterReceive();

			LoggingCallContext.SetClientIdentity(WcfOperationContext.Current.ClientIdentity);
			LoggingCallContext.SetOriginalCaller(WcfOperationContext.Current.OriginalCaller);
			LoggingCallContext.SetTraceSessionId(WcfOperationContext.Current.TraceSessionId);
			// ExtRefId, ClientVersion and ClientInfo go only to LoggingCallContext, because
			// WcfOperationContext has no fields for them.
			LoggingCallContext.SetExtRefId(GetExtRefIdAfterReceive());

			LoggingCallContext.SetClientVersion(GetClientVersionAfterReceive());
			LoggingCallContext.SetClientInfo(GetClientInfoAfterReceive());
			return null;
		}

		/// <summary>
		/// This method is called after an operation and before the reply message is returned to the client. 
		/// reply - The reply message, which can be modified.
		/// correlationState - The correlation state returned by the AfterReceiveRequest() method.
		/// </summary>
		/// <param name="reply">The reply message, can be modified.</param>
		/// <param name="correlationState">The correlation state returned by the AfterReceiveRequest method.</param>
		public void BeforeSendReply(ref Message reply, object correlationState)
		{

		}

		#endregion

		private string GetClientIdentityBeforeSend()
		{
			return LoggingCallContext.GetClientIdentity();
		}

		/// <summary>
		/// A present header is used even if its value is empty. The LoggingCallContext value is
		/// used only when the header is absent. Any exception, including a missing OperationContext
		/// or a header that is not a string, is swallowed and gives null.
		/// </summary>
		private static string GetClientIdentityAfterReceive()
		{
			string clientIdentity = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace) != -1)
				{
					clientIdentity = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace);
				}
				else
				{
					clientIdentity = LoggingCallContext.GetClientIdentity();
				}
			}
			catch (Exception ex)
			{ }
			return clientIdentity;
		}

		private string GetOriginalCallerBeforeSend()
		{
			return LoggingCallContext.GetOriginalCaller();
		}

		public static string GetOriginalCallerAfterReceive()
		{
			string originalCaller = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace) != -1)
				{
					originalCaller = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace);
				}
				else
				{
					originalCaller = LoggingCallContext.GetOriginalCaller();
				}
			}
			catch (Exception ex)
			{ }
			return originalCaller;
		}

		private string GetTraceSessionIdBeforeSend()
		{
			return LoggingCallContext.GetTraceSessionId();
		}

		/// <summary>
		/// Unlike ClientIdentity and OriginalCaller, a header that is present but null or empty
		/// also falls back to LoggingCallContext. The same holds for the three readers below.
		/// </summary>
		public static string GetTraceSessionIdAfterReceive()
		{
			string traceSessionId = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace) != -1)
				{
					traceSessionId = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace);
				}
				if (string.IsNullOrEmpty(traceSessionId))
				{
					traceSessionId =  LoggingCallContext.GetTraceSessionId();
				}
			}
			catch (Exception ex)
			{ }
			return traceSessionId;
		}

		private string GetExtRefIdBeforeSend()
		{
			return LoggingCallContext.GetExtRefId();
		}

		public static string GetExtRefIdAfterReceive()
		{
			string extRefId = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace) != -1)
				{
					extRefId = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace);
				}
				if (string.IsNullOrEmpty(extRefId))
				{
					extRefId =  LoggingCallContext.GetExtRefId();
				}
			}
			catch (Exception ex)
			{ }
			return extRefId;
		}

		private string GetClientVersionBeforeSend()
		{
			return LoggingCallContext.GetClientVersion();
		}

		public static string GetClientVersionAfterReceive()
		{
			string clientVersion = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.ClientVersionName, MessageHeaderConstants.Namespace) != -1)
				{
					clientVersion = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.ClientVersionName, MessageHeaderConstants.Namespace);
				}
				if (string.IsNullOrEmpty(clientVersion))
				{
					clientVersion = LoggingCallContext.GetClientVersion();
				}
			}
			catch (Exception ex)
			{ }
			return clientVersion;
		}

		private string GetClientInfoBeforeSend()
		{
			return LoggingCallContext.GetClientInfo();
		}

		public static string GetClientInfoAfterReceive()
		{
			string clientInfo = null;
			try
			{
				if (OperationContext.Current.IncomingMessageHeaders.FindHeader(
					MessageHeaderConstants.ClientInfoName, MessageHeaderConstants.Namespace) != -1)
				{
					clientInfo = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(
						MessageHeaderConstants.ClientInfoName, MessageHeaderConstants.Namespace);
				}
				if (string.IsNullOrEmpty(clientInfo))
				{
					clientInfo = LoggingCallContext.GetClientInfo();
				}
			}
			catch (Exception ex)
			{ }
			return clientInfo;
		}
	}
}
