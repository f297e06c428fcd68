using System.Diagnostics;

namespace Galviro.SharePoint.Core
{
    /// <summary>
    /// One message that ExecutingEnvironment reports through its Reporting event.
    /// </summary>
    public class LogEntry
    {
        public TraceLevel Level { get; set; }
        public string Message { get; set; }
    }
}
