/*
 * Supplies SharePoint-specific runtime values to the logging facade. SharePointRuntimeHelper
 * returns null for caller and client identity, and takes its external reference id from
 * SharePointContext.GetCorrelationId. That method reads the calling thread's ETW activity id
 * through the native EventActivityIdControl function and returns it as text. SharePointContext's
 * instance properties are independent settable strings that nothing in this code reads.
 */
using System;

using System.Runtime.InteropServices;

namespace Galviro.Logging.Facade.SharePoint.Context
{
    public class SharePointRuntimeHelper : Galviro.Logging.Facade.Context.ISpecificRuntimeHelper
    {

        public string GetOriginalCaller()
        {
            // Always null: this helper supplies no caller.
            return null;
        }

        public string GetClientIdentity()
        {
            return null;
        }

        public string GetExtRefId()
        {
            // Read afresh on every call, so the value follows whichever thread is logging.
            return SharePointContext.GetCorrelationId();
        }
    }

    public class SharePointContext
    {
        /// <summary>
        /// Control code 1 makes EventActivityIdControl copy the current thread's activity id into
        /// the ref argument.
        /// </summary>
        private const uint EVENT_ACTIVITY_CTRL_GET_ID = 1;

        private string _ClientIdentity;
        private string _OriginalCaller;
        private string _TraceSessionId;
        private string _ActivityId;
        private string _RelatedActivityId;

        /// <summary>
        /// Gets or sets the client identity.
        /// </summary>
        /// <value>The client identity.</value>
        public string ClientIdentity
        {
            get { return _ClientIdentity; }
            set { _ClientIdentity = value; }
        }

        /// <summary>
        /// Gets or sets the caller.
        /// </summary>
        /// <value>The caller.</value>
        public string OriginalCaller
        {
            get { return _OriginalCaller; }
            set { _OriginalCaller = value; }
        }

        public string TraceSessionId
        {
            set { _TraceSessionId = value; }
            get { return _TraceSessionId; }
        }

        public string ActivityId
        {
            get { return _ActivityId; }
            set { _ActivityId = value; }
        }

        public string RelatedActivityId
        {
            get { return _RelatedActivityId; }
            set { _RelatedActivityId = value; }
        }

        public static string GetCorrelationId()
        {
            string result = string.Empty;
            try
            {
                Guid activityId = Guid.Empty;
                // The returned status code is discarded, so only an exception, such as the DLL
                // failing to load, reaches the catch branch.
                EventActivityIdControl(EVENT_ACTIVITY_CTRL_GET_ID, ref activityId);
                result = activityId.ToString();
            }
            catch (Exception e)
            {
                // The exception text replaces the id, so callers may get a string that is not a
                // GUID.
                result = "Exception in Galviro.Logging.Facade.Context.SharepointContext.GetCorrelationId() : " + e.ToString();
            }
            return result;
        }

        [DllImport("advapi32.dll")]
        private static extern uint EventActivityIdControl(uint controlCode, ref Guid activityId);
    }
}
