namespace Galviro.Logging.Facade.Constants
{
    /// <summary>
    /// Constants used for logging category. I.e. a reserved segment in the EventId to
    /// categorize messages into broader groups.
    /// </summary>
    public static class CategoryConstants
    {
        /// <summary>
        /// Each value is used as the first segment of an event id, e.g.
        /// "MessageIOLogging.BeforeSendReply".
        /// </summary>
        public const string OperationLogging = "OperationLogging";
        public const string MessageIOLogging = "MessageIOLogging";
        public const string EFLogging = "EFLogging";
    }
}
