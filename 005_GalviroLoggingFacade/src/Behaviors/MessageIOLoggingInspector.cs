/*
 * Times and logs each SOAP call as it passes through a WCF endpoint, on both the client side
 * (IClientMessageInspector) and the service side (IDispatchMessageInspector). When a request is
 * sent or received, a CorrelationState is built from the message's action and Galviro headers, a
 * Start entry is written, and the clock is restarted. The state is returned so WCF hands it back
 * as correlationState on the matching reply hook. There the clock is stopped and a Stop entry with
 * the duration is written. Failures while logging are caught and sent to EventLogHelper, so
 * logging never breaks the call itself.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Diagnostics;
using Galviro.Logging.Contracts.Helpers;
using Galviro.Logging.Facade.Client;
using Galviro.Logging.Facade.Constants;
using System.ServiceModel;

namespace Galviro.Logging.Facade.Behaviors
{
    /// <summary>
    /// Implements IClientMessageInspector and IDispatchMessageInspector 
    /// to enable performance logging of messages passed from client to 
    /// server and server to client.
    /// 
    /// This class must be used as an Endpoint Behavior.
    /// </summary>
    /// <remarks>
    /// The interceptors can log the message's:
    /// 
    /// Action - Url, Soap action (identifies the operation).
    /// </remarks>
    public class MessageIOLoggingInspector : IClientMessageInspector, IDispatchMessageInspector
    {
        /// <summary>
        /// Prefix of every event id written here, so ids read as
        /// "MessageIOLogging.BeforeSendRequest" and so on.
        /// </summary>
        private const string CATEGORY = CategoryConstants.MessageIOLogging;
        private const string SOURCE = SourceConstants.GalviroLogging;

        #region IClientMessageInspector

        /// <summary>
        /// Client side, reply arrived: correlationState is the object BeforeSendRequest returned
        /// for this call; if it is null or another type, nothing is logged.
        /// </summary>
        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            CorrelationState state = correlationState as CorrelationState;
            if (state != null)
            {
                // Stopped before logging, so the time spent writing the Stop entry is not counted
                // in the duration.
                state.Stop();

                LogAfterReceiveReply(state);
            }
        }

        /// <summary>
        /// Client side, request leaving: the state is built from the outgoing message, including
        /// any Galviro headers already on it.
        /// </summary>
        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            CorrelationState state = new CorrelationState(ref request);

            LogBeforeSendRequest(state);

            // Restarts the timer after the Start entry is written, which overrides the
            // constructor's timestamp and keeps log-write time out of the measured duration.
            state.Start();

            // WCF passes this object unchanged to AfterReceiveReply for the same call, which is
            // how start time and headers reach the Stop entry.
            return state;
        }

        #endregion IClientMessageInspector

        #region IDispatchMessageInspector

        /// <summary>
        /// Service-side mirror of BeforeSendRequest: timing runs from after the request entry is
        /// logged until BeforeSendReply.
        /// </summary>
        public object AfterReceiveRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            CorrelationState state = new CorrelationState(ref request);

            LogAfterReceiveRequest(state);

            state.Start();

            return state;
        }

        /// <summary>
        /// Service side, reply leaving: same null and type guard as AfterReceiveReply.
        /// </summary>
        public void BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            CorrelationState state = correlationState as CorrelationState;
            if (state != null)
            {
                state.Stop();

                LogBeforeSendReply(state);
            }
        }

        #endregion IDispatchMessageInspector

        private void LogBeforeSendRequest(CorrelationState state)
        {
            // Every log helper wraps its work in try/catch, so a formatting or Logger.Write
            // failure is written to the event log rather than thrown into the WCF pipeline.
            try
            {
                string message =
                    string.Format(
                        "{0}:  {1}"
                        , "BeforeSendRequest"
                        , state.Action);

                string eventId =
                    string.Format(
                        "{0}.{1}"
                        , CATEGORY
                        , "BeforeSendRequest"
                        );

                // Start entry; the segment before the last in the action and the last segment (see
                // SetActionParts) are passed as the second and fifth constructor arguments.
                LogEntryData data =
                    new LogEntryData(
                        TraceEventType.Start
                        , state.PartPreceedingLastPartOfAction
                        , eventId
                        , message
                        , state.LastPartOfAction
                        );

                // Only the client-side entries copy the four header values; the dispatch-side
                // entries leave them unset on LogEntryData.
                data.TraceSessionId = state.TraceSessionId;
                data.ClientIdentity = state.ClientIdentity;
                data.OriginalCaller = state.OriginalCaller;
                data.ExtRefId = state.ExtRefId;

                Logger.Write(SOURCE, data);
            }
            catch (Exception ex)
            {
                // general exception handling
                EventLogHelper.LogException(string.Format("MessageIOLoggingInspector.LogBeforeSendRequest failed ({0})", state.Action), ex);
            }
        }

        private void LogAfterReceiveRequest(CorrelationState state)
        {
            try
            {
                string message =
                    string.Format(
                        "{0}:  {1}"
                        , "AfterReceiveRequest"
                        , state.Action);

                string eventId =
                    string.Format(
                        "{0}.{1}"
                        , CATEGORY
                        , "AfterReceiveRequest"
                        );

                // Same shape as the client Start entry, but without the trace session, identity,
                // caller and reference header values.
                LogEntryData data =
                    new LogEntryData(
                        TraceEventType.Start
                        , state.PartPreceedingLastPartOfAction
                        , eventId
                        , message
                        , state.LastPartOfAction);

                Logger.Write(SOURCE, data);
            }
            catch (Exception ex)
            {
                // general exception handling
                EventLogHelper.LogException(string.Format("MessageIOLoggingInspector.LogAfterReceiveRequest failed ({0})", state.Action), ex);
            }

        }

        private void LogBeforeSendReply(CorrelationState state)
        {
            try
            {
                // Produces text like "BeforeSendReply:  <action> 124ms"; the "0" format prints the
                // already rounded duration with no decimals.
                string message =
                    string.Format(
                        "{0}:  {1} {2}ms"
                        , "BeforeSendReply"
                        , state.Action
                        , state.DurationTotalMilliseconds.ToString("0")
                        );

                string eventId =
                    string.Format(
                        "{0}.{1}"
                        , CATEGORY
                        , "BeforeSendReply"
                        );

                LogEntryData data =
                    new LogEntryData(
                        TraceEventType.Stop
                        , state.PartPreceedingLastPartOfAction
                        , eventId
                        , message
                        , state.LastPartOfAction
                        );

                // The numeric duration is stored as well as shown in the text, so consumers need
                // not parse the message.
                data.DurationMilliseconds = state.DurationTotalMilliseconds;

                Logger.Write(SOURCE, data);
            }
            catch (Exception ex)
            {
                // general exception handling
                EventLogHelper.LogException(string.Format("MessageIOLoggingInspector.LogBeforeSendReply failed ({0})", state.Action), ex);
            }
        }

        private void LogAfterReceiveReply(CorrelationState state)
        {
            try
            {
                string message =
                    string.Format(
                        "{0}:  {1} {2}ms"
                        , "AfterReceiveReply"
                        , state.Action
                        , state.DurationTotalMilliseconds.ToString("0")
                        );


                string eventId =
                    string.Format(
                        "{0}.{1}"
                        , CATEGORY
                        , "AfterReceiveReply"
                        );

                LogEntryData data =
                    new LogEntryData(
                        TraceEventType.Stop
                        , state.PartPreceedingLastPartOfAction
                        , eventId
                        , message
                        , state.LastPartOfAction
                        );

                data.TraceSessionId = state.TraceSessionId;
                data.ClientIdentity = state.ClientIdentity;
                data.OriginalCaller = state.OriginalCaller;
                data.ExtRefId = state.ExtRefId;
                // Client Stop entry carries both the header values and the duration.
                data.DurationMilliseconds = state.DurationTotalMilliseconds;

                Logger.Write(SOURCE, data);
            }
            catch (Exception ex)
            {
                // general exception handling
                EventLogHelper.LogException(string.Format("MessageIOLoggingInspector.LogAfterReceiveReply failed ({0})", state.Action), ex);
            }
        }

        /// <summary>
        /// Per-call data shared between a request hook and its reply hook: action, action segments,
        /// four header values and start and stop times.
        /// </summary>
        private class CorrelationState
        {
            private DateTime _start;
            private DateTime _stop;
            private string _action;
            private string _lastPartOfAction;
            private string _partPreceedingLastPartOfAction;
            private string _traceSessionId;
            private string _clientIdentity;
            private string _originalCaller;
            private string _extRefId;

            public CorrelationState(ref Message message)
            {
                // Provisional start time; the inspector calls Start() again after logging the
                // first entry.
                _start = DateTime.Now;
                // If the message has no Action header this is null; SetActionParts then throws
                // internally and both segments stay null.
                _action = message.Headers.Action;
                // Must run after _action is assigned, since it splits that value.
                SetActionParts();
                _traceSessionId = GetTraceSessionIdBeforeSendRequest(ref message);
                _clientIdentity = GetClientIdentityBeforeSendRequest(ref message);
                _originalCaller = GetOriginalCallerBeforeSendRequest(ref message);
                _extRefId = GetExtRefIdBeforeSendRequest(ref message);
            }

            public string TraceSessionId
            {
                get { return _traceSessionId; }
            }

            public string ExtRefId
            {
                get { return _extRefId; }
            }

            public string ClientIdentity
            {
                get { return _clientIdentity; }
            }

            public string OriginalCaller
            {
                get { return _originalCaller; }
            }

            public string Action
            {
                get { return _action; }
            }

            public string LastPartOfAction
            {
                get { return _lastPartOfAction; }
            }

            public string PartPreceedingLastPartOfAction
            {
                get { return _partPreceedingLastPartOfAction; }
            }

            public double DurationTotalMilliseconds
            {
                get { return CalcDuration(); }
            }

            public void Start()
            {
                _start = DateTime.Now;
            }

            public void Stop() 
            {
                _stop = DateTime.Now;
            }


            /// <summary>
            /// Rounds the elapsed time to whole milliseconds, e.g. 123.7 ms gives 124; -1 is
            /// returned only if the subtraction throws.
            /// </summary>
            private double CalcDuration()
            {
                double d = -1;

                try
                {
                    d = Math.Round(_stop.Subtract(_start).TotalMilliseconds, 0);
                }
                catch (Exception) { }

                return d;
            }

            /// <summary>
            /// Derives the last two '/'-separated segments of the action, falling back to the whole
            /// action for both.
            /// </summary>
            private void SetActionParts()
            {
                // Ensure default values in case of error
                _lastPartOfAction = _action;
                _partPreceedingLastPartOfAction = _action;
                try
                {
                    string tmpActionUri = _action;
                    if (_action.IndexOf("//") > -1)
                    {
                        tmpActionUri = _action.Substring(_action.IndexOf("//") + 1);
                    }
                    // Split always returns at least one element, so the first check always passes.
                    // An action with no '/' such as "Ping" keeps "Ping" for both segments. A
                    // trailing '/' makes the last segment an empty string.
                    string[] parts = tmpActionUri.Split('/');
                    if (parts.Length > 0)
                    {
                        _lastPartOfAction = parts[parts.Length - 1];
                    }
                    // Only overwrites the default when there are at least two segments, so a
                    // single-segment action keeps the whole action as its preceding part.
                    if (parts.Length > 1)
                    {
                        _partPreceedingLastPartOfAction = parts[parts.Length - 2];
                    }
                }
                catch (Exception) { } // return default values, i.e. the entire value is the only part
            }

            /// <summary>
            /// The four header readers share one pattern: FindHeader returns -1 when the header is
            /// absent, giving null, and any failure reading the value as a string is swallowed,
            /// also giving null. They are called for both outgoing and incoming messages.
            /// </summary>
            private string GetExtRefIdBeforeSendRequest(ref Message message)
            {
                string extRefId = null;
                try
                {
                    // Looks up the header by name within the Galviro header namespace, so a header
                    // with the same name in another namespace is ignored.
                    if (message.Headers.FindHeader(MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace) != -1)
                    {
                        extRefId = message.Headers.GetHeader<string>(MessageHeaderConstants.ExtRefIdName, MessageHeaderConstants.Namespace);
                    }
                }
                catch (Exception) { }

                return extRefId;
            }

            private string GetClientIdentityBeforeSendRequest(ref Message message)
            {
                string clientIdentity = null;
                try
                {
                    if (message.Headers.FindHeader(MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace) != -1)
                    {
                        clientIdentity = message.Headers.GetHeader<string>(MessageHeaderConstants.ClientIdentityName, MessageHeaderConstants.Namespace);
                    }
                }
                catch (Exception) { }

                return clientIdentity;
            }

            private string GetOriginalCallerBeforeSendRequest(ref Message message)
            {
                string originalCaller = null;
                try
                {
                    if (message.Headers.FindHeader(MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace) != -1)
                    {
                        originalCaller = message.Headers.GetHeader<string>(MessageHeaderConstants.OriginalCallerName, MessageHeaderConstants.Namespace);
                    }
                }
                catch (Exception) { }

                return originalCaller;
            }

            /// <summary>
            /// Same lookup as the other readers; a null result leaves TraceSessionId unset on
            /// client-side log entries.
            /// </summary>
            private string GetTraceSessionIdBeforeSendRequest(ref Message message)
            {
                string traceSessionId = null;
                try
                {
                    if (message.Headers.FindHeader(MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace) != -1)
                    {
                        traceSessionId = message.Headers.GetHeader<string>(MessageHeaderConstants.TraceSessionIdName, MessageHeaderConstants.Namespace);
                    }
                }
                catch (Exception) { }


                return traceSessionId;
            }
        }
    }
}
