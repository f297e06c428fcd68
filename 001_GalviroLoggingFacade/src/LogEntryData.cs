using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galviro.Logging.Facade.Context;

namespace Galviro.Logging.Facade
{
    /// <summary>
    /// One log entry as the facade's callers build it. A new entry takes its context values from
    /// the current WCF operation (WcfOperationContext) where there is one, else from the logical
    /// call context (LoggingCallContext), and the process values from RuntimeHelper.
    /// </summary>
    public class LogEntryData
    {
        public LogEntryData(TraceEventType eventType, string area, string category, string message, string methodName)
            : this(eventType, area, category, message, methodName, null)
        {
        }

        /// <summary>
        /// An empty extRefId leaves the one of the call context in place.
        /// </summary>
        public LogEntryData(TraceEventType eventType, string area, string category, string message, string methodName, string extRefId)
        {
            EventType = eventType;
            Area = area;
            Category = category;
            Message = message;
            MethodName = methodName;

            TraceSessionId = FirstOf(WcfOperationContext.GetTraceSessionId(), LoggingCallContext.GetTraceSessionId());
            OriginalCaller = FirstOf(WcfOperationContext.GetOriginalCaller(), LoggingCallContext.GetOriginalCaller());
            ClientIdentity = FirstOf(WcfOperationContext.GetClientIdentity(), LoggingCallContext.GetClientIdentity());
            ExtRefId = FirstOf(extRefId, LoggingCallContext.GetExtRefId());
            ClientVersion = LoggingCallContext.GetClientVersion();
            ClientInfo = LoggingCallContext.GetClientInfo();
            ActivityId = WcfOperationContext.GetActivityId();
            RelatedActivityId = WcfOperationContext.GetRelatedActivityId();

            ExecutingIdentity = RuntimeHelper.GetExecutingIdentity();
            MachineName = RuntimeHelper.GetMachineName();
            AppDomainName = RuntimeHelper.GetAppDomainName();
            ProcessId = RuntimeHelper.GetProcessId();
            ProcessName = RuntimeHelper.GetProcessName();
            ThreadId = RuntimeHelper.GetThreadId();
        }

        /// <summary>
        /// An entry that continues the work that an earlier entry handed on with this token.
        /// </summary>
        public static LogEntryData CreateContinuation(string area, string category, string message, string methodName, string token)
        {
            return new LogEntryData(TraceEventType.Information, area, category, message, methodName) { ContinuationToken = token };
        }

        /// <summary>
        /// An entry that follows the entries marked with this token.
        /// </summary>
        public static LogEntryData CreateFollower(string area, string category, string message, string methodName, string token)
        {
            return new LogEntryData(TraceEventType.Information, area, category, message, methodName) { FollowingToken = token };
        }

        private static string FirstOf(string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public TraceEventType EventType { get; set; }
        public int EventId { get; set; }
        public string Area { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
        public string MethodName { get; set; }
        public Exception Exception { get; set; }
        public DateTime? Timestamp { get; set; }
        public double? DurationMilliseconds { get; set; }
        public IDictionary<string, object> ExtendedProperties { get; set; }

        public string TraceSessionId { get; set; }
        public string OriginalCaller { get; set; }
        public string ClientIdentity { get; set; }
        public string ExtRefId { get; set; }
        public string ClientVersion { get; set; }
        public string ClientInfo { get; set; }
        public string ContinuationToken { get; set; }
        public string FollowingToken { get; set; }
        public string ActivityId { get; set; }
        public string RelatedActivityId { get; set; }

        public string ExecutingIdentity { get; set; }
        public string MachineName { get; set; }
        public string AppDomainName { get; set; }
        public int? ProcessId { get; set; }
        public string ProcessName { get; set; }
        public int? ThreadId { get; set; }
    }
}
