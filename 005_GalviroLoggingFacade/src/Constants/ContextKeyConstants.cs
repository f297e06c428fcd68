namespace Galviro.Logging.Facade.Constants
{
    /// <summary>
    /// Only used for special internal implementations, e.g. MessageHeader. Not for end users!
    /// </summary>
    public static class ContextKeyConstants
    {
        /// <summary>
        /// Keys are prefixed with the source name so they are unlikely to clash with other entries
        /// in a shared context.
        /// </summary>
        public const string TraceSessionIdKey = "Galviro.Logging.TraceSessionId";
        public const string OriginalCallerKey = "Galviro.Logging.OriginalCaller";
        public const string ClientIdentityKey = "Galviro.Logging.ClientIdentity";
        public const string ExtRefIdKey = "Galviro.Logging.ExtRefId";
        public const string ClientVersionKey = "Galviro.Logging.ClientVersion";
        public const string ClientInfoKey = "Galviro.Logging.ClientInfo";
    }
}
