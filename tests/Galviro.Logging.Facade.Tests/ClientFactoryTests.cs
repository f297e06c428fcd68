using System.ServiceModel;
using Galviro.Logging.Facade.Client;
using Xunit;

namespace Galviro.Logging.Facade.Tests
{
    public class ClientFactoryTests
    {
        [Fact]
        public void FactoryPicksBindingByEndpointNameConfigurationAndProtocol()
        {
            // Under an endpoint name, the binding comes from configuration, but the address passed
            // in still wins over the configured one.
            var named = LoggingServiceClientFactory.CreateClient("http://127.0.0.1:2/override", "LogEndpoint", null, true, null);
            Assert.IsType<BasicHttpBinding>(named.Endpoint.Binding);
            Assert.Equal("http://127.0.0.1:2/override", named.Endpoint.Address.Uri.ToString());

            var configured = LoggingServiceClientFactory.CreateClient("http://127.0.0.1:2/log", null, "WsHttpBinding_No_Security", true, null);
            Assert.Equal(SecurityMode.None, Assert.IsType<WSHttpBinding>(configured.Endpoint.Binding).Security.Mode);

            var http = LoggingServiceClientFactory.CreateClient("http://127.0.0.1:2/log", null, null, false, null);
            // The fourth argument decides UseDefaultWebProxy.
            Assert.False(Assert.IsType<BasicHttpBinding>(http.Endpoint.Binding).UseDefaultWebProxy);
            Assert.IsType<NetTcpBinding>(LoggingServiceClientFactory.CreateClient("net.tcp://127.0.0.1:2/log", null, null, true, null).Endpoint.Binding);

            // An unknown scheme or binding configuration gives null, not an exception.
            Assert.Null(LoggingServiceClientFactory.CreateClient("ftp://127.0.0.1:2/log", null, null, true, null));
            Assert.Null(LoggingServiceClientFactory.CreateClient("http://127.0.0.1:2/log", null, "no_such_configuration", true, null));
        }
    }
}
