/*
 * Turns a log call into a LogEntryDTO and delivers it either to an ILoggingQueue or to the logging
 * web service, depending on the logToQueue flag given at construction. WriteLogEntry chooses
 * between the thread pool and the calling thread. WriteLogEntryImpl merges the call's arguments
 * with the optional LogEntryData into the DTO, and WriteToQueue or WriteToService sends it. A
 * failure while building or sending is caught and handed to EventLogHelper, together with the
 * failure flags and the fallback folder, instead of being thrown to the caller. The cached client
 * behind Client feeds LoggingEndpoint, while WriteToService creates its own client for each entry.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using Galviro.Logging.Contracts.Helpers;
using Galviro.Logging.Contracts.DataContracts;
using Galviro.Logging.Contracts.Queues;

namespace Galviro.Logging.Facade.Client
{
    public class LoggingServiceHelper
    {
        private string _endpointUri;
        private string _endpointName;
        private string _endpointConfiguration;
        private bool _writeInformationToEventLogOnFailure;
        private bool _writeWarningToEventLogOnFailure;
        private bool _writeActivityTracingToEventLogOnFailure;
        private bool _writeToFileInsteadOfEventLogOnFailure;
        private string _fallbackFileLogFolder;
        private bool _useDefaultWebProxy;
        private bool _multiThreadingAllowed;
        private string _loggingToken;
        private bool _logToQueue;
        private ILoggingQueue _queue;
        private LoggingServiceClient _loggingServiceClient;

        /// <summary>
        /// Any read can replace the cached client, because GetLoggingServiceClient rebuilds it once
        /// it has closed or faulted.
        /// </summary>
        protected LoggingServiceClient Client
        {
            get { return GetLoggingServiceClient(); }
        }

        public ServiceEndpoint LoggingEndpoint
        {
            // Null in queue mode, because no service client is involved then. Otherwise it returns
            // the endpoint of the cached client, which this read may create.
            get { return _logToQueue ? null : (this.Client != null ? this.Client.Endpoint : null); }
        }

        /// <summary>
        /// Only stores the settings. No client or connection is created until Client is read or an
        /// entry is written.
        /// </summary>
        public LoggingServiceHelper(
            string endpointUri, string endpointName, string endpointConfiguration,
            bool writeInformationToEventLogOnFailure, bool writeWarningToEventLogOnFailure,
            bool writeActivityTracingToEventLogOnFailure, bool writeToFileInsteadOfEventLogOnFailure,
            string fallbackFileLogFolder, bool useDefaultWebProxy, bool multiThreadingAllowed, string loggingToken, bool logToQueue, ILoggingQueue queue)
        {
            _endpointUri = endpointUri;
            _endpointName = endpointName;
            _endpointConfiguration = endpointConfiguration;
            _writeInformationToEventLogOnFailure = writeInformationToEventLogOnFailure;
            _writeWarningToEventLogOnFailure = writeWarningToEventLogOnFailure;
            _writeActivityTracingToEventLogOnFailure = writeActivityTracingToEventLogOnFailure;
            _writeToFileInsteadOfEventLogOnFailure = writeToFileInsteadOfEventLogOnFailure;
            _fallbackFileLogFolder = fallbackFileLogFolder;
            _useDefaultWebProxy = useDefaultWebProxy;
            _multiThreadingAllowed = multiThreadingAllowed;
            _loggingToken = loggingToken;
            _logToQueue = logToQueue;
            _queue = queue;
        }

        public bool WriteInformationToEventLogOnFailure
        {
            get { return _writeInformationToEventLogOnFailure; }
        }

        public bool WriteWarningToEventLogOnFailure
        {
            get { return _writeWarningToEventLogOnFailure; }
        }

        public bool WriteActivityTracingToEventLogOnFailure
        {
            get { return _writeActivityTracingToEventLogOnFailure; }
        }

        public bool WriteToFileInsteadOfEventLogOnFailure
        {
            get { return _writeToFileInsteadOfEventLogOnFailure; }
        }

        public string FallbackFileLogFolder
        {
            get { return _fallbackFileLogFolder; }
        }

        public bool UseDefaultWebProxy
        {
            get { return _useDefaultWebProxy; }
        }

        public bool MultiThreadingAllowed
        {
            get { return _multiThreadingAllowed; }
        }

        public bool LogToQueue
        {
            get { return _logToQueue; }
        }

        public ILoggingQueue Queue
        {
            get { return _queue; }
        }

        /// <summary>
        /// Creates the client lazily from the stored endpoint settings and token, and replaces it
        /// once it is Closed or Faulted, because a WCF client in either state cannot be used again.
        /// The old client is aborted first, so its channel releases resources without the exception
        /// that Close throws on a faulted channel.
        /// </summary>
        private LoggingServiceClient GetLoggingServiceClient()
        {
            if (_loggingServiceClient == null)
            {
                _loggingServiceClient = LoggingServiceClientFactory.CreateClient(_endpointUri, _endpointName, _endpointConfiguration, _useDefaultWebProxy, _loggingToken);
            }
            else
            {
                if (_loggingServiceClient.State == CommunicationState.Closed || _loggingServiceClient.State == CommunicationState.Faulted)
                {
                    _loggingServiceClient.Abort();
                    _loggingServiceClient = LoggingServiceClientFactory.CreateClient(_endpointUri, _endpointName, _endpointConfiguration, _useDefaultWebProxy, _loggingToken);
                }
            }

            return _loggingServiceClient;
        }

        /// <summary>
        /// Work goes to the thread pool only when multithreading is allowed and the caller passed
        /// an explicit event type other than Error. A null event type, or Error, is written before
        /// this method returns. On the pool path the caller returns at once, and a failure shows up
        /// only through EventLogHelper.
        /// </summary>
        internal void WriteLogEntry(string source, TraceEventType? eventType, int eventId, string message, TraceEventCache eventCache, string data, string category, LogEntryData logEntryData)
        {
            bool runAsynchronously = _multiThreadingAllowed;
            
            // Kolla om User har skickat in explicit TraceEventType
            if (!(eventType.HasValue && eventType.Value != TraceEventType.Error))
                runAsynchronously = false;

            if (runAsynchronously)
            {
                // The lambda captures the LogEntryData reference, so changes the caller makes to
                // that object after this call can still appear in the entry.
                ThreadPool.QueueUserWorkItem(o => WriteLogEntryImpl(source, eventType, eventId, message, eventCache, data, category, logEntryData));
            }
            else
            {
                WriteLogEntryImpl(source, eventType, eventId, message, eventCache, data, category, logEntryData);
            }
        }

        /// <summary>
        /// Explicit message and category arguments take precedence; a null or empty one falls back
        /// to the value in LogEntryData.
        /// </summary>
        protected void WriteLogEntryImpl(string source, TraceEventType? eventType, int eventId, string message, TraceEventCache eventCache, string data, string category, LogEntryData logEntryData)
        {
            // Declared outside the try so the catch can pass whatever DTO was built to
            // EventLogHelper. It is still null if building failed.
            LogEntryDTO logEntryDTO = null;

            try
            {
                if (string.IsNullOrEmpty(message) && logEntryData != null)
                    message = logEntryData.Message;

                if (string.IsNullOrEmpty(category) && logEntryData != null)
                    category = logEntryData.Category;

                // Lägg ihop ExtendedProperties och exception-information med datafältet
                List<ExtendedPropertyDTO> extendedPropertiesList = null;
                if (logEntryData != null && logEntryData.ExtendedProperties != null)
                {
                    // Each value is flattened with ToString and a null value stays null. Without
                    // ExtendedProperties the DTO gets null, not an empty array.
                    extendedPropertiesList = new List<ExtendedPropertyDTO>();
                    foreach (KeyValuePair<string, object> kvp in logEntryData.ExtendedProperties)
                    {
                        extendedPropertiesList.Add(new ExtendedPropertyDTO { Name = kvp.Key, Value = kvp.Value != null ? kvp.Value.ToString() : null });
                    }
                }

                if (logEntryData != null && logEntryData.Exception != null)
                {
                    if (data == null)
                        data = string.Empty;
                    
                    // The blank-line separator goes only after existing text. Data "abc" becomes
                    // "abc", two line breaks, then the "Exception:" block, while null or empty
                    // data starts directly with "Exception:".
                    if (data.Length > 0)
                        data += "\r\n\r\n";
                    
                    // Both the helper's message and Exception.ToString are appended; ToString also
                    // carries the stack trace and inner exceptions.
                    data += string.Format("Exception:\r\n\r\n{0}\r\n\r\n{1}", ExceptionHelper.GetMessage(logEntryData.Exception), logEntryData.Exception.ToString());
                }

                // EventType and EventId come from LogEntryData, not from the eventType and eventId
                // parameters. Without LogEntryData the DTO gets a null EventType and EventId 0.
                // Most other fields become null, but TraceSessionId falls back to
                // LoggingCallContext and MachineName to Environment.MachineName.
                logEntryDTO = new LogEntryDTO()
                {
                    Source = source,
                    Area = logEntryData != null ? logEntryData.Area : null,
                    EventType = logEntryData != null ? logEntryData.EventType.ToString() : null,
                    EventId = logEntryData != null ? logEntryData.EventId : 0,
                    Category = category,
                    Timestamp = GetTimestamp(logEntryData, eventCache),
                    Message = message,
                    Data = data,

                    OriginalCaller = logEntryData != null ? logEntryData.OriginalCaller : null,
                    ClientIdentity = logEntryData != null ? logEntryData.ClientIdentity : null,
                    ClientVersion = logEntryData != null ? logEntryData.ClientVersion : null,
                    ClientInfo = logEntryData != null ? logEntryData.ClientInfo : null,
                    ExecutingIdentity = logEntryData != null ? logEntryData.ExecutingIdentity : null,
                    TraceSessionId = logEntryData != null ? logEntryData.TraceSessionId : Context.LoggingCallContext.GetTraceSessionId(),
                    ExtRefId = logEntryData != null ? logEntryData.ExtRefId : null,
                    ContinuationToken = logEntryData != null ? logEntryData.ContinuationToken : null,
                    FollowingToken = logEntryData != null ? logEntryData.FollowingToken : null,
                    ActivityId = logEntryData != null ? logEntryData.ActivityId : null,
                    RelatedActivityId = logEntryData != null ? logEntryData.RelatedActivityId : null,
                    MachineName = logEntryData != null ? logEntryData.MachineName : System.Environment.MachineName,
                    AppDomainName = logEntryData != null ? logEntryData.AppDomainName : null,
                    MethodName = logEntryData != null ? logEntryData.MethodName : null,
                    ProcessId = logEntryData != null ? logEntryData.ProcessId : null,
                    ProcessName = logEntryData != null ? logEntryData.ProcessName : null,
                    ThreadId = logEntryData != null ? logEntryData.ThreadId : null,
                    DurationMilliseconds = logEntryData != null ? logEntryData.DurationMilliseconds : null,

                    ExtendedProperties = extendedPropertiesList != null ? extendedPropertiesList.ToArray() : null,
                };

                if (_logToQueue)
                {
                    WriteToQueue(logEntryDTO);
                }
                else
                {
                    WriteToService(logEntryDTO);
                }
            }
            catch (System.Exception ex)
            {
                // Catches failures in building the DTO and in WriteToQueue. Service errors are
                // caught inside WriteToService, so they are logged there with a message that
                // leaves out LogToQueue.
                EventLogHelper.LogException(string.Format("Galviro.Logging.Facade.Client.LoggingServiceHelper.WriteLogEntry failed (LogToQueue={0}, EndpointUri={1})", _logToQueue,
                    string.IsNullOrEmpty(_endpointUri) ? "NullOrEmpty" : _endpointUri), ex, logEntryDTO,
                    WriteInformationToEventLogOnFailure, WriteWarningToEventLogOnFailure, WriteActivityTracingToEventLogOnFailure, WriteToFileInsteadOfEventLogOnFailure, FallbackFileLogFolder);
            }
        }
        
        /// <summary>
        /// Opens a new client per entry, writes once and closes it. A null client from the factory
        /// is turned into an exception so it takes the same failure path.
        /// </summary>
        private void WriteToService(LogEntryDTO logEntryDTO)
        {
            LoggingServiceClient client = null;
            try
            {
                client = LoggingServiceClientFactory.CreateClient(_endpointUri, _endpointName, _endpointConfiguration, _useDefaultWebProxy, _loggingToken);
                if (client == null)
                {
                    throw new ApplicationException("LoggingServiceClient is null.");
                }
                client.Write(logEntryDTO);
                client.Close();
            }
            catch (System.Exception ex)
            {
                // Abort ends the channel without the exception that Close can throw on a faulted
                // channel, which would otherwise escape this handler.
                if (client != null)
                    client.Abort();

                EventLogHelper.LogException(string.Format("Galviro.Logging.Facade.Client.LoggingServiceHelper.WriteLogEntry failed (EndpointUri={0})",
                    string.IsNullOrEmpty(_endpointUri) ? "NullOrEmpty" : _endpointUri), ex, logEntryDTO,
                    WriteInformationToEventLogOnFailure, WriteWarningToEventLogOnFailure, WriteActivityTracingToEventLogOnFailure, WriteToFileInsteadOfEventLogOnFailure, FallbackFileLogFolder);
            }
        }

        private void WriteToQueue(LogEntryDTO logEntryDTO)
        {
            _queue.AddMessage(logEntryDTO);
        }

        /// <summary>
        /// Precedence is LogEntryData.Timestamp as given, with no conversion, then the trace cache
        /// time converted to UTC, then the current UTC time. For example, with LogEntryData present
        /// but no Timestamp and with an event cache, the cache time is used.
        /// </summary>
        private DateTime GetTimestamp(LogEntryData logEntryData, TraceEventCache eventCache)
        {
            DateTime timestamp = DateTime.UtcNow;
            
            if (logEntryData != null)
            {
                if (logEntryData.Timestamp != null)
                {
                    timestamp = logEntryData.Timestamp.Value;
                }
                else if (eventCache != null)
                {
                    timestamp = eventCache.DateTime.ToUniversalTime();
                }
            }
            else if (eventCache != null)
            {
                timestamp = eventCache.DateTime.ToUniversalTime();
            }

            return timestamp;
        }
    }
}
