/*
 * Hosts a demo WCF service with the facade's call-context, message-logging, operation-interceptor
 * and exception-handler behaviors, then checks through a client channel what reaches the service
 * and which log entries are written. DemoHost is a single fixture shared by the tests of
 * BehaviorTests. Each test instance puts a fresh GUID into the logging call context as client
 * info. Entries then filters TestQueue's shared list by that marker and a category, so server-side
 * entries must carry the caller's client info to be found, and entries from other tests don't
 * match.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Galviro.Logging.Contracts.DataContracts;
using Galviro.Logging.Facade.Behaviors;
using Galviro.Logging.Facade.Context;
using Xunit;

namespace Galviro.Logging.Facade.Tests
{
    [ServiceContract]
    public interface IDemoService
    {
        [OperationContract]
        string Succeed();

        [OperationContract]
        void Fail();
    }

    public class DemoService : IDemoService
    {
        /// <summary>
        /// What the service sees of the caller's context.
        /// </summary>
        public string Succeed()
        {
            // Joins three values with '|': the client version, the trace session id as the WCF
            // operation context gives it, and the one the logging call context gives. One string
            // then shows whether the caller's values crossed the wire and landed in both places.
            return string.Join("|", LoggingCallContext.GetClientVersion(), WcfOperationContext.GetTraceSessionId(), LoggingCallContext.GetTraceSessionId());
        }

        public void Fail()
        {
            throw new InvalidOperationException("demo failure");
        }
    }

    /// <summary>
    /// A demo service on 127.0.0.1 with every behavior of the facade on it and on its client.
    /// </summary>
    public class DemoHost : IDisposable
    {
        private readonly ServiceHost _host;
        private readonly ChannelFactory<IDemoService> _factory;

        public DemoHost()
        {
            // FreePort gives a loopback port that was free a moment ago; the same address is used
            // for the client factory below.
            string address = string.Format("http://127.0.0.1:{0}/demo", CapturingLoggingService.FreePort());
            _host = new ServiceHost(typeof(DemoService));
            var endpoint = _host.AddServiceEndpoint(typeof(IDemoService), new BasicHttpBinding(), address);
            endpoint.Behaviors.Add(new CallContextBehavior());
            endpoint.Behaviors.Add(new MessageIOLoggingBehavior());
            endpoint.Behaviors.Add(new OperationLoggingInterceptorBehavior(true, true, false));
            // The exception handler is a service behavior, so it goes on the host description
            // rather than on the endpoint and covers the whole service.
            _host.Description.Behaviors.Add(new ExceptionHandlerBehavior());
            _host.Open();

            _factory = new ChannelFactory<IDemoService>(new BasicHttpBinding(), address);
            // The client gets the call-context and message behaviors too, which is what the tests
            // rely on for the client-side BeforeSendRequest and AfterReceiveReply entries.
            _factory.Endpoint.Behaviors.Add(new CallContextBehavior());
            _factory.Endpoint.Behaviors.Add(new MessageIOLoggingBehavior());
        }

        /// <summary>
        /// Each read creates a new channel; tests never close them, and Dispose aborts the factory
        /// that owns them all.
        /// </summary>
        public IDemoService Client { get { return _factory.CreateChannel(); } }

        public void Dispose()
        {
            _factory.Abort();
            _host.Abort();
        }
    }

    public class BehaviorTests : IClassFixture<DemoHost>
    {
        private readonly DemoHost _demo;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own marker.
        /// </summary>
        private readonly string _marker = Guid.NewGuid().ToString();

        public BehaviorTests(DemoHost demo)
        {
            _demo = demo;
            LoggingCallContext.SetClientInfo(_marker);
        }

        private LogEntryDTO[] Entries(string category)
        {
            return TestQueue.Matching(e => e.ClientInfo == _marker && e.Category == category).ToArray();
        }

        [Fact]
        public void CallContextReachesTheService()
        {
            LoggingCallContext.SetClientVersion("1.2.3");
            string session = LoggingCallContext.GetTraceSessionId();

            // With session "s", the expected reply is "1.2.3|s|s": the version and the client's
            // own trace session id must show up in both contexts on the service side.
            Assert.Equal("1.2.3|" + session + "|" + session, _demo.Client.Succeed());
        }

        [Fact]
        public void OperationInterceptorLogsStartStopAndError()
        {
            _demo.Client.Succeed();
            // The service's InvalidOperationException reaches the client as a plain
            // FaultException.
            Assert.Throws<FaultException>(() => _demo.Client.Fail());

            var entries = Entries("OperationLogging");
            // The messages are matched exactly, two spaces after the colon included; only the Stop
            // entry is required to carry a duration.
            Assert.Contains(entries, e => e.EventType == "Start" && e.Message == "Start:  IDemoService.Succeed");
            Assert.Contains(entries, e => e.EventType == "Stop" && e.Message.StartsWith("Stop:  IDemoService.Succeed") && e.DurationMilliseconds.HasValue);
            Assert.Contains(entries, e => e.EventType == "Error" && e.Message.Contains("demo failure") && e.Data.Contains("InvalidOperationException"));
        }

        [Fact]
        public void MessageInspectorLogsEachMessageInAndOut()
        {
            _demo.Client.Succeed();

            // Single works because this test's one Succeed call is the only call carrying this
            // marker, so each inspector point must log exactly once.
            var request = Entries("MessageIOLogging.BeforeSendRequest").Single();
            Assert.Equal("Start", request.EventType);
            Assert.Equal("Succeed", request.MethodName);
            Assert.Equal("IDemoService", request.Area);
            Assert.Equal(LoggingCallContext.GetTraceSessionId(), request.TraceSessionId);
            Assert.Single(Entries("MessageIOLogging.AfterReceiveRequest"));
            Assert.Single(Entries("MessageIOLogging.BeforeSendReply"));
            Assert.Equal("Stop", Entries("MessageIOLogging.AfterReceiveReply").Single().EventType);
        }

        [Fact]
        public void ExceptionHandlerLogsTheFault()
        {
            Assert.Throws<FaultException>(() => _demo.Client.Fail());

            var fault = Entries("ExceptionLogging").Single();
            Assert.Equal("Error", fault.EventType);
            Assert.Equal("IDemoService", fault.Area);
            Assert.Contains("demo failure", fault.Message);
            Assert.EndsWith("IDemoService/Fail", fault.MethodName);
        }
    }
}
