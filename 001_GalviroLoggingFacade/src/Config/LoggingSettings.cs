/*
 * Holds the logging facade's configuration as plain read and write properties. They cover service
 * and queue location, the endpoint in use, the event-log and file fallback flags, the proxy and
 * threading switches and the logging token. It can render all of them as an indented, multi-line
 * text block for diagnostics. No property checks its value or depends on another one, and ToString
 * only reads them.
 */
using System.Text;
using System.ServiceModel.Description;

namespace Galviro.Logging.Facade.Config
{
    public class LoggingSettings
    {
        #region --- Properties ---

        private string _serviceLocator;
        public string ServiceLocator
        {
            get { return _serviceLocator; }
            set { _serviceLocator = value; }
        }
        
        private string _endpointUri;
        public string EndpointUri
        {
            get { return _endpointUri; }
            set { _endpointUri = value; }
        }
        
        private string _endpointName;
        public string EndpointName
        {
            get { return _endpointName; }
            set { _endpointName = value; }
        }
        
        private string _endpointConfiguration;
        public string EndpointConfiguration
        {
            get { return _endpointConfiguration; }
            set { _endpointConfiguration = value; }
        }
        
        private string _queueLocator;
        public string QueueLocator
        {
            get { return _queueLocator; }
            set { _queueLocator = value; }
        }

        private bool _writeInformationToEventLogOnFailure;
        public bool WriteInformationToEventLogOnFailure
        {
            get { return _writeInformationToEventLogOnFailure; }
            set { _writeInformationToEventLogOnFailure = value; }
        }

        private bool _writeWarningToEventLogOnFailure;
        public bool WriteWarningToEventLogOnFailure
        {
            get { return _writeWarningToEventLogOnFailure; }
            set { _writeWarningToEventLogOnFailure = value; }
        }

        private bool _writeActivityTracingToEventLogOnFailure;
        public bool WriteActivityTracingToEventLogOnFailure
        {
            get { return _writeActivityTracingToEventLogOnFailure; }
            set { _writeActivityTracingToEventLogOnFailure = value; }
        }

        private bool _writeToFileInsteadOfEventLogOnFailure;
        public bool WriteToFileInsteadOfEventLogOnFailure
        {
            get { return _writeToFileInsteadOfEventLogOnFailure; }
            set { _writeToFileInsteadOfEventLogOnFailure = value; }
        }

        private string _fallbackFileLogFolder;
        public string FallbackFileLogFolder
        {
            get { return _fallbackFileLogFolder; }
            set { _fallbackFileLogFolder = value; }
        }

        private bool _useDefaultWebProxy;
        public bool UseDefaultWebProxy
        {
            get { return _useDefaultWebProxy; }
            set { _useDefaultWebProxy = value; }
        }

        private bool _multiThreadingAllowed;
        public bool MultiThreadingAllowed
        {
            get { return _multiThreadingAllowed; }
            set { _multiThreadingAllowed = value; }
        }

        /// <summary>
        /// ToString never prints this value and shows only whether it is set.
        /// </summary>
        private string _loggingToken;
        public string LoggingToken
        {
            get { return _loggingToken; }
            set { _loggingToken = value; }
        }
        
        /// <summary>
        /// Kept apart from EndpointUri, EndpointName and EndpointConfiguration. ToString prints it
        /// in its own section labelled as the actual endpoint, below the configured values.
        /// </summary>
        private ServiceEndpoint _loggingEndpoint;
        public ServiceEndpoint LoggingEndpoint
        {
            get { return _loggingEndpoint; }
            set { _loggingEndpoint = value; }
        }

        #endregion

        #region --- Overrides ---

        public override string ToString()
        {
            // Same as ToString(0), so no line is indented.
            return ToString(0);
        }

        /// <summary>
        /// Builds one line per setting, each prefixed by indentSize spaces and ended with CRLF. For
        /// indentSize 2 the first line is two spaces followed by "Configuration:". A negative
        /// indentSize makes PadLeft throw ArgumentOutOfRangeException.
        /// </summary>
        public string ToString(int indentSize)
        {
            string indent = string.Empty.PadLeft(indentSize);
            System.Text.StringBuilder s = new StringBuilder();

            s.AppendFormat("{0}Configuration:\r\n", indent);
            s.AppendFormat("{0}ServiceLocator={1}\r\n", indent, ServiceLocator);
            s.AppendFormat("{0}EndpointUri={1}\r\n", indent, EndpointUri);
            s.AppendFormat("{0}EndpointName={1}\r\n", indent, EndpointName);
            s.AppendFormat("{0}EndpointConfiguration={1}\r\n", indent, this.EndpointConfiguration);
            s.AppendFormat("{0}QueueLocator={1}\r\n", indent, QueueLocator);
            s.AppendFormat("{0}WriteInformationToEventLogOnFailure={1}\r\n", indent, WriteInformationToEventLogOnFailure);
            s.AppendFormat("{0}WriteWarningToEventLogOnFailure={1}\r\n", indent, WriteWarningToEventLogOnFailure);
            s.AppendFormat("{0}WriteActivityTracingToEventLogOnFailure={1}\r\n", indent, WriteActivityTracingToEventLogOnFailure);
            s.AppendFormat("{0}WriteToFileInsteadOfEventLogOnFailure={1}\r\n", indent, WriteToFileInsteadOfEventLogOnFailure);
            s.AppendFormat("{0}FallbackFileLogFolder={1}\r\n", indent, FallbackFileLogFolder);
            s.AppendFormat("{0}UseDefaultWebProxy={1}\r\n", indent, UseDefaultWebProxy);
            s.AppendFormat("{0}MultiThreadingAllowed={1}\r\n", indent, MultiThreadingAllowed);
            // A set token is masked as ten asterisks. A null or empty one prints as nothing,
            // because a null format argument becomes empty text. The extra line break leaves a
            // blank line before the endpoint section.
            s.AppendFormat("{0}LoggingToken={1}\r\n\r\n", indent, !string.IsNullOrEmpty(LoggingToken) ? "**********" : null);
            // The endpoint block is formatted with two more spaces of indent than the other lines,
            // so it nests under its header line.
            s.AppendFormat("{0}Actual LoggingEndpoint:\r\n{1}", indent, LoggingEndpoint.SafeToString(indentSize + 2));

            return s.ToString();
        }

        #endregion
    }
}
