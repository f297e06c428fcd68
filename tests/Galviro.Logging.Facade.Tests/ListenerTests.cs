/*
 * Exercises LoggingServiceTraceListener and Logger end to end. It covers entries sent over HTTP to
 * a CapturingLoggingService, entries routed by Logger through a configured trace source into
 * TestQueue, and entries written to a fallback folder when the service can't be reached. It also
 * covers how the listener parses its semicolon-separated initialize data. The delivery tests set
 * MultiThreadingAllowed=false, and the fallback test reads its folder as soon as TraceData
 * returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Galviro.Logging.Facade.Client;
using Galviro.Logging.Facade.Config;
using Galviro.Logging.Facade.Listeners;
using Xunit;

namespace Galviro.Logging.Facade.Tests
{
    public class ListenerTests
    {
        [Fact]
        public void ListenerDeliversEntryToLoggingService()
        {
            using (var service = new CapturingLoggingService())
            {
                var listener = new LoggingServiceTraceListener("EndpointUri=" + service.Address + "; MultiThreadingAllowed=false");
                var entry = new LogEntryData(TraceEventType.Warning, "Area", "Cat", "to-the-service", "Method");

                // Source and event type come from the TraceData arguments and the area from the
                // entry; the machine name and a trace session id are filled in on the way.
                listener.TraceData(new TraceEventCache(), "Src", TraceEventType.Warning, 3, entry);

                var received = service.WaitFor(e => e.Message == "to-the-service");
                Assert.NotNull(received);
                Assert.Equal("Src", received.Source);
                Assert.Equal("Warning", received.EventType);
                Assert.Equal("Area", received.Area);
                Assert.Equal(Environment.MachineName, received.MachineName);
                Assert.False(string.IsNullOrEmpty(received.TraceSessionId));
            }
        }

        [Fact]
        public void LoggerWritesThroughConfiguredSourceToTheQueueItsLocatorNames()
        {
            var marker = Guid.NewGuid().ToString();

            // The source name must match the trace source configured for the test assembly; both
            // the inner exception's message and the extra argument are expected in Data.
            Logger.WriteError("Galviro.Logging", "Area", "Cat", marker, "Method", new InvalidOperationException("inner cause"), "extra");

            var entry = TestQueue.Matching(e => e.Message == marker).Single();
            Assert.Equal("Error", entry.EventType);
            Assert.Equal("Galviro.Logging", entry.Source);
            Assert.Equal("Method", entry.MethodName);
            Assert.Contains("extra", entry.Data);
            Assert.Contains("inner cause", entry.Data);
        }

        [Fact]
        public void UndeliverableEntriesLandInFallbackFileWhenTheirFlagIsOn()
        {
            string folder = Path.Combine(Path.GetTempPath(), "galviro-fallback-" + Guid.NewGuid().ToString("N"));
            // A port that was free moments ago, with no service listening, so every delivery
            // fails.
            string unreachable = string.Format("http://127.0.0.1:{0}/log", CapturingLoggingService.FreePort());
            var listener = new LoggingServiceTraceListener(string.Format(
                "EndpointUri={0};WriteToFileInsteadOfEventLogOnFailure=true;FallbackFileLogFolder={1};WriteInformationToEventLogOnFailure=false;MultiThreadingAllowed=false",
                unreachable, folder));

            listener.TraceData(null, "Src", TraceEventType.Error, 1, new LogEntryData(TraceEventType.Error, "A", "C", "kept-error", "M"));
            listener.TraceData(null, "Src", TraceEventType.Warning, 1, new LogEntryData(TraceEventType.Warning, "A", "C", "kept-warning", "M"));
            // Information is turned off by WriteInformationToEventLogOnFailure=false, so only the
            // error and the warning should reach the fallback files.
            listener.TraceData(null, "Src", TraceEventType.Information, 1, new LogEntryData(TraceEventType.Information, "A", "C", "dropped-information", "M"));

            // The files hold Key=Value text, hence the "Message=" checks, and may be split across
            // several files, so all of them are concatenated.
            string text = string.Concat(Directory.GetFiles(folder).Select(File.ReadAllText));
            Assert.Contains("Message=kept-error", text);
            Assert.Contains("Message=kept-warning", text);
            Assert.DoesNotContain("dropped-information", text);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InitializeDataParsingRulesAndDefaults()
        {
            // Keys match regardless of case and surrounding spaces, and only the first '=' splits
            // a pair, so the URL keeps "a=b". "yes" gives false, an unknown key is ignored, an
            // empty value gives null, and a trailing ';' is accepted.
            var settings = new LoggingServiceTraceListener(
                "endpointuri = http://127.0.0.1:1/a=b ; WriteWarningToEventLogOnFailure=yes; Unknown=1; EndpointName=; UseDefaultWebProxy=False;").Settings;

            Assert.Equal("http://127.0.0.1:1/a=b", settings.EndpointUri);
            Assert.Null(settings.EndpointName);
            Assert.False(settings.WriteWarningToEventLogOnFailure);
            Assert.False(settings.UseDefaultWebProxy);
            // Flags not named keep their defaults: information and activity tracing on, file
            // fallback off, multithreading on.
            Assert.True(settings.WriteInformationToEventLogOnFailure);
            Assert.True(settings.WriteActivityTracingToEventLogOnFailure);
            Assert.False(settings.WriteToFileInsteadOfEventLogOnFailure);
            Assert.True(settings.MultiThreadingAllowed);
            // InitData.ToString must produce a string this parser reads back, checked here with
            // the token.
            Assert.Equal("token", new LoggingServiceTraceListener(new InitData { EndpointUri = "http://127.0.0.1:1/t", LoggingToken = "token" }.ToString()).Settings.LoggingToken);

            // A string with no '=' is taken whole as the endpoint URI.
            Assert.Equal("http://127.0.0.1:1/bare", new LoggingServiceTraceListener("http://127.0.0.1:1/bare").Settings.EndpointUri);
            // A configuration name alone, and a queue locator type that doesn't resolve, both fail
            // at construction with ApplicationException.
            Assert.Throws<ApplicationException>(() => new LoggingServiceTraceListener("EndpointConfiguration=x"));
            Assert.Throws<ApplicationException>(() => new LoggingServiceTraceListener("QueueLocator=No.Such.Type,NoSuchAssembly"));
        }
    }
}
