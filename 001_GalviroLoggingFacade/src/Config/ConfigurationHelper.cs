using System.Collections.Generic;
using System.Diagnostics;

namespace Galviro.Logging.Facade.Config
{
    public static class ConfigurationHelper
    {
        private static readonly Dictionary<string, TraceSource> _traceSources = new Dictionary<string, TraceSource>();

        /// <summary>
        /// The TraceSource of that name as system.diagnostics configures it. Each name is made
        /// once, so its listeners are built once, and found again on later calls.
        /// </summary>
        public static TraceSource GetTraceSource(string name)
        {
            lock (_traceSources)
            {
                TraceSource traceSource;
                if (!_traceSources.TryGetValue(name, out traceSource))
                {
                    traceSource = new TraceSource(name);
                    _traceSources.Add(name, traceSource);
                }
                return traceSource;
            }
        }
    }
}
