namespace Galviro.Logging.Facade.Constants
{
    /// <summary>
    /// Constants for Galviro specific MessageHeaders
    /// </summary>
    /// <remarks>
    ///  This is necessary since there is no easy way to 
    /// get hold of the original Message/Envelope when inside an operation context.
    /// I.e. message is obsolete when deserialization has been done.
    /// </remarks>
    public static class MessageHeaderConstants
    {
        /// <summary>
        /// MessageHeader namespace
        /// </summary>
        public const string Namespace = "galviro.se/logging/v1";

        /// <summary>
        /// Header local names; together with Namespace they identify a header, so both must match
        /// on client and service.
        /// </summary>
        public const string ClientIdentityName = "ClientIdentity";
        public const string OriginalCallerName = "OriginalCaller";
        public const string TraceSessionIdName = "TraceSessionId";
        public const string ExtRefIdName = "ExtRefId";
        public const string ClientVersionName = "ClientVersion";
        public const string ClientInfoName = "ClientInfo";
        public const string ActivityId = "ActivityId";
        public const string RelatedActivityId = "RelatedActivityId";
    }
}
