/*
 * Builds a ClientAnalysServiceClient for a given address, picking a BasicHttpBinding whose
 * security mode follows the URL scheme.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Tormeto.SP.UI.Analys.Data.AnalyseService;

namespace Tormeto.SP.UI.Analys.Data
{
  public class WCFHelper
  {
    public static ClientAnalysServiceClient GetServiceFactory(Uri url)
    {
      ClientAnalysServiceClient client = new ClientAnalysServiceClient(GetBinding(url.Scheme == "https"), new EndpointAddress(url));

      return client;
    }

    private static Binding GetBinding(bool https = false)
    {
      // An https URL gets Transport security; any other scheme gets TransportCredentialOnly.
      BasicHttpSecurityMode securityMode = https ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly;
      // Setting MaxReceivedMessageSize to Int32.MaxValue lifts the binding's default size limit on
      // received replies.
      return new BasicHttpBinding(securityMode) { MaxReceivedMessageSize = Int32.MaxValue };
    }
  }
}
