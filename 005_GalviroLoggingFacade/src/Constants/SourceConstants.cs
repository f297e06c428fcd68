namespace Galviro.Logging.Facade.Constants
{
    /// <summary>
    /// Constants used for the Source segment.
    /// </summary>
    public static class SourceConstants
    {
        /// <summary>
        /// Constant value for the Galviro Logging facade
        /// </summary>
        public const string GalviroLogging = "Galviro.Logging";
    }
}
