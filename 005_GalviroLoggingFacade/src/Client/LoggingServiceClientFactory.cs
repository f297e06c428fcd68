/*
 * Builds and opens a LoggingServiceClient from one of three sources: a named configuration
 * endpoint, an explicit endpointConfiguration key, or a binding picked from the URI scheme. Any
 * exception while building or opening is written through EventLogHelper and not rethrown. A caller
 * can therefore receive null, or a client whose Open failed, and must check before use.
 */
using Galviro.Logging.Contracts.Helpers;
using Galviro.Logging.Facade.Config;
using Galviro.Logging.Facade.Constants;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net.Security;

namespace Galviro.Logging.Facade.Client
{
	public static class LoggingServiceClientFactory
	{
		public static LoggingServiceClient CreateClient(string endpointUri, string endpointName, string endpointConfiguration,
			bool useDefaultWebProxy, string loggingToken)
		{
			LoggingServiceClient logger = null;
			bool usernameAsClientCredential = false;

			try
			{
				// A configured endpoint name wins over endpointConfiguration and the scheme rules.
				// On this path useDefaultWebProxy and loggingToken are not applied.
				if (!string.IsNullOrEmpty(endpointName))
				{
					//Create Endpoint by reading from already configured endpoints.
					logger = new LoggingServiceClient(endpointName);

					//If we have a endpointUri lets override.
					if (!string.IsNullOrEmpty(endpointUri))
					{
						logger.Endpoint.Address = new EndpointAddress(endpointUri);
					}
				}
				else
				{
					//Default what we can do.
					Binding binding = null;
					if (!string.IsNullOrEmpty(endpointConfiguration))
					{
						// The key is lowercased before matching, so a mixed-case key still matches
						// a lowercase constant.
						switch (endpointConfiguration.ToLower())
						{
							case EndpointConfiguration.WsHttpBinding_No_Security:
								binding = new WSHttpBinding(SecurityMode.None);
								break;
							case EndpointConfiguration.WsHttpBinding_TransportWithMessageCredentialUserName:
								binding = new WSHttpBinding(SecurityMode.TransportWithMessageCredential);
								((WSHttpBinding)binding).Security.Message.EstablishSecurityContext = false;
								((WSHttpBinding)binding).Security.Message.ClientCredentialType = MessageCredentialType.UserName;
								usernameAsClientCredential = true;
								// This assigns the process-wide ServicePointManager callback,
								// which then applies to every HTTPS connection in the application
								// domain, not just to this client.
								ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
								break;
							default:
								throw new ApplicationException(string.Format("Not supported EndpointConfiguration [{0}]",
									endpointConfiguration));
						}
					}
					else
					{
						string protocol = endpointUri.Substring(0, endpointUri.IndexOf(":")).ToLower();
						switch (protocol)
						{
							case "net.tcp":
								binding = new NetTcpBinding();
								break;
							case "net.msmq":
								binding = new NetMsmqBinding(NetMsmqSecurityMode.None) { ExactlyOnce = true, Durable = true };
								break;
							case "http":
								binding = new BasicHttpBinding();
								break;
							case "https":
								binding = new WSHttpBinding(SecurityMode.Transport);
								ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
								break;
							case "net.pipe":
								binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
								break;
							default:
								throw new ApplicationException(string.Format("Not supported protocol [{0}]", protocol));
						}
					}

					logger = new LoggingServiceClient(binding, new EndpointAddress(new Uri(endpointUri)));
					if (usernameAsClientCredential)
					{
						logger.ClientCredentials.UserName.UserName = AuthConstants.LoggingClientCredentialsUserName;
						logger.ClientCredentials.UserName.Password = loggingToken;
					}

					// Only the HTTP bindings expose UseDefaultWebProxy, so the flag is ignored for
					// TCP, MSMQ and named-pipe clients.
					if (binding is BasicHttpBinding)
						((BasicHttpBinding)logger.Endpoint.Binding).UseDefaultWebProxy = useDefaultWebProxy;
					else if (binding is WSHttpBinding)
						((WSHttpBinding)logger.Endpoint.Binding).UseDefaultWebProxy = useDefaultWebProxy;
				}

				logger.Open();
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException("Facade.LoggingServiceClientFactory.CreateClient failed.", ex);
			}
			return logger;
		}

		private static bool CertificateValidationCallBack(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}
	}
}
