/*
 * Hosts DemoService in the same process, then calls it through a channel built from the client
 * endpoint named "demo" in App.config: Hello first, then Fail. The client version is set on
 * LoggingCallContext after the host opens and before either call, and Hello returns whatever
 * GetClientVersion gives inside the service. Both operations carry the facade's interceptor
 * attribute with the same three flags.
 */
using System;
using System.ServiceModel;
using Galviro.Logging.Facade.Behaviors;
using Galviro.Logging.Facade.Context;

namespace LoggingExample
{
    [ServiceContract]
    public interface IDemoService
    {
        [OperationContract]
        [OperationLoggingInterceptorBehavior(true, true, false)]
        string Hello(string name);

        [OperationContract]
        [OperationLoggingInterceptorBehavior(true, true, false)]
        void Fail();
    }

    public class DemoService : IDemoService
    {
        public string Hello(string name)
        {
            return "Hello " + name + ", client version " + LoggingCallContext.GetClientVersion();
        }

        public void Fail()
        {
            // WCF sends this unhandled exception back as a fault, and it reaches the client as the
            // FaultException that Main catches.
            throw new InvalidOperationException("The demo operation failed.");
        }
    }

    /// <summary>
    /// Hosts the demo service and calls it; the facade is joined in by App.config alone, and its
    /// entries go to the logging service that the listener's initializeData names.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var host = new ServiceHost(typeof(DemoService)))
            {
                host.Open();
                LoggingCallContext.SetClientVersion("1.0.0-example");

                var factory = new ChannelFactory<IDemoService>("demo");
                IDemoService client = factory.CreateChannel();
                Console.WriteLine(client.Hello("example"));
                try
                {
                    client.Fail();
                }
                catch (FaultException ex)
                {
                    Console.WriteLine("Fault: " + ex.Message);
                }
                factory.Close();
            }
        }
    }
}
