/*
 * Gives the facade tests two sinks. TestQueue is a queue locator whose queue is itself; it stores
 * every added entry in one static list. CapturingLoggingService is a WCF logging service hosted on
 * a loopback port that records what it receives. The assembly attribute turns off parallel test
 * runs, so tests sharing that list and the WCF hosts don't run at once. Tests tell their own
 * entries apart by a unique marker in the message or client info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Galviro.Logging.Contracts.DataContracts;
using Galviro.Logging.Contracts.Queues;
using Galviro.Logging.Contracts.ServiceContracts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galviro.Logging.Facade.Tests
{
    /// <summary>
    /// The queue that App.config's listener names: it keeps every entry it is given.
    /// </summary>
    public class TestQueue : ILoggingQueueLocator, ILoggingQueue
    {
        /// <summary>
        /// Static, so whichever instance the logging setup creates and the tests' static reads
        /// share one list; it is never cleared and grows over the run.
        /// </summary>
        public static readonly List<LogEntryDTO> Entries = new List<LogEntryDTO>();

        public ILoggingQueue Queue { get { return this; } }

        public void AddMessage(LogEntryDTO logEntry)
        {
            lock (Entries) Entries.Add(logEntry);
        }

        public static List<LogEntryDTO> Matching(Func<LogEntryDTO, bool> match)
        {
            // Copies the matches under the lock, so callers iterate a snapshot while writers keep
            // adding.
            lock (Entries) return Entries.Where(match).ToList();
        }
    }

    /// <summary>
    /// A logging service hosted in the test on 127.0.0.1 that keeps what it receives.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CapturingLoggingService : ILoggingService, IDisposable
    {
        public readonly List<LogEntryDTO> Received = new List<LogEntryDTO>();
        private readonly ServiceHost _host;
        public readonly string Address;

        public CapturingLoggingService()
        {
            Address = string.Format("http://127.0.0.1:{0}/log", FreePort());
            // Hosting this very object requires InstanceContextMode.Single;
            // ConcurrencyMode.Multiple lets calls overlap, hence the locks on Received.
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(ILoggingService), new BasicHttpBinding(), Address);
            _host.Open();
        }

        public void Write(LogEntryDTO logEntry)
        {
            lock (Received) Received.Add(logEntry);
        }

        /// <summary>
        /// Write is one-way, so the entry may arrive after the call returns: waits up to 10 s.
        /// </summary>
        public LogEntryDTO WaitFor(Func<LogEntryDTO, bool> match)
        {
            // 100 tries 100 ms apart make the 10 s; null if nothing matched by then.
            for (int i = 0; i < 100; i++)
            {
                lock (Received)
                {
                    LogEntryDTO found = Received.FirstOrDefault(match);
                    if (found != null) return found;
                }
                Thread.Sleep(100);
            }
            return null;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped before
            // returning, so the caller binds the port itself.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _host.Abort();
        }
    }
}
