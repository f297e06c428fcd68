using System;
using System.Diagnostics;
using System.IO;
using Galviro.Logging.Contracts.DataContracts;

namespace Galviro.Logging.Contracts.Helpers
{
    /// <summary>
    /// The facade's own diagnostics and the fallback for entries that could not be delivered.
    /// Nothing here throws: a failure to write is dropped.
    /// </summary>
    public static class EventLogHelper
    {
        private const string SOURCE = "Galviro.Logging";

        public static void LogInformation(string message)
        {
            WriteEventLog(message, EventLogEntryType.Information);
        }

        public static void LogException(string message)
        {
            WriteEventLog(message, EventLogEntryType.Error);
        }

        public static void LogException(string message, Exception exception)
        {
            WriteEventLog(FormatException(message, exception), EventLogEntryType.Error);
        }

        /// <summary>
        /// Writes an entry that could not be delivered, with the reason, to the event log, or to a
        /// file in fallbackFileLogFolder when writeToFileInsteadOfEventLog is set. Information and
        /// verbose entries are kept only with writeInformation, warnings only with writeWarning and
        /// activity tracing (start, stop, suspend, resume, transfer) only with writeActivityTracing;
        /// errors, critical entries and entries without a type always are.
        /// </summary>
        public static void LogException(string message, Exception exception, LogEntryDTO logEntry,
            bool writeInformation, bool writeWarning, bool writeActivityTracing,
            bool writeToFileInsteadOfEventLog, string fallbackFileLogFolder)
        {
            TraceEventType eventType;
            if (logEntry != null && Enum.TryParse(logEntry.EventType, out eventType))
            {
                switch (eventType)
                {
                    case TraceEventType.Information:
                    case TraceEventType.Verbose:
                        if (!writeInformation) return;
                        break;
                    case TraceEventType.Warning:
                        if (!writeWarning) return;
                        break;
                    case TraceEventType.Start:
                    case TraceEventType.Stop:
                    case TraceEventType.Suspend:
                    case TraceEventType.Resume:
                    case TraceEventType.Transfer:
                        if (!writeActivityTracing) return;
                        break;
                }
            }

            string text = FormatException(message, exception);
            if (logEntry != null)
                text += string.Format("\r\n\r\nLog entry:\r\n{0}", logEntry);

            if (writeToFileInsteadOfEventLog && !string.IsNullOrEmpty(fallbackFileLogFolder))
            {
                try
                {
                    Directory.CreateDirectory(fallbackFileLogFolder);
                    string path = Path.Combine(fallbackFileLogFolder, string.Format("{0}.{1:yyyyMMdd}.log", SOURCE, DateTime.Now));
                    lock (typeof(EventLogHelper))
                    {
                        File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}\r\n\r\n", DateTime.Now, text));
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                WriteEventLog(text, EventLogEntryType.Error);
            }
        }

        private static string FormatException(string message, Exception exception)
        {
            return exception == null ? message : string.Format("{0}\r\n\r\n{1}\r\n\r\n{2}", message, ExceptionHelper.GetMessage(exception), exception);
        }

        private static void WriteEventLog(string message, EventLogEntryType type)
        {
            try
            {
                EventLog.WriteEntry(SOURCE, message, type);
            }
            catch (Exception)
            {
            }
        }
    }
}
