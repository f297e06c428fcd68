namespace Galviro.Logging.Facade.Constants
{
    /// <summary>
    /// Tracelog specific configuration constants
    /// </summary>
    public static class AuthConstants
    {
        /// <summary>
        /// Constant value when cliend uses username authentication and does not supply a username 
        /// </summary>
        public const string LoggingClientCredentialsUserName = "logging";
    }
}
