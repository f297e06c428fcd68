// Replacement for the logging service, which can't be had here: it hosts ILoggingService over
// BasicHttpBinding on the address given on its command line and prints each entry it receives.
using System;
using System.ServiceModel;
using Galviro.Logging.Contracts.DataContracts;
using Galviro.Logging.Contracts.ServiceContracts;

namespace LoggingService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PrintingLoggingService : ILoggingService
    {
        private static readonly object _console = new object();

        public void Write(LogEntryDTO logEntry)
        {
            lock (_console)
            {
                Console.WriteLine("=== Log entry ===");
                Console.Write(logEntry);
                Console.WriteLine();
                Console.Out.Flush();
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono LoggingService.exe http://127.0.0.1:PORT/PATH");
                return 2;
            }

            using (ServiceHost host = new ServiceHost(new PrintingLoggingService()))
            {
                host.AddServiceEndpoint(typeof(ILoggingService), new BasicHttpBinding(), new Uri(args[0]));
                host.Open();
                Console.WriteLine("Logging service listening on {0}", args[0]);
                Console.Out.Flush();
                // Runs until the process is ended; without a console to read, it waits forever.
                new System.Threading.ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
