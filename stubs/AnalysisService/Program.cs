// Starts the replacement analysis service on the 127.0.0.1 address given on the command line.
using System;
using System.ServiceModel;

namespace AnalysisService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono AnalysisService.exe http://127.0.0.1:PORT/PATH");
                return 2;
            }

            using (ServiceHost host = ClientAnalysService.Open(args[0]))
            {
                Console.WriteLine("Analysis service listening on {0}", args[0]);
                Console.Out.Flush();
                // Runs until the process is ended.
                new System.Threading.ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
