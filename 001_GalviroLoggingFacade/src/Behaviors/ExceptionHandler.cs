/*
 * Logs each fault raised by a WCF service operation as an Error entry, tagged with the contract
 * name and the incoming message's action, and leaves the fault sent to the caller unchanged. The
 * constructor stores the contract name and endpoint URI. ProvideFault builds the log entry and
 * writes it, and HandleError tells WCF the error has been handled.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Galviro.Logging.Facade.Constants;

namespace Galviro.Logging.Facade.Behaviors
{
    public class ExceptionHandler : IErrorHandler
    {
        private const string CATEGORY = "ExceptionLogging";
        private const string SOURCE = SourceConstants.GalviroLogging;

        private string _contractName;
        private string _endpointUri;

        public ExceptionHandler(string contractName, string endpointUri)
        {
            _contractName = contractName;
            _endpointUri = endpointUri;
        }

        /// <summary>
        /// Returning true tells WCF the error was handled, so WCF does not abort the session or
        /// instance context.
        /// </summary>
        public bool HandleError(System.Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, System.ServiceModel.Channels.MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {
            string message = string.Format("{0}", Galviro.Logging.Contracts.Helpers.ExceptionHelper.GetMessage(error));

            LogEntryData logEntryData = new LogEntryData(TraceEventType.Error, _contractName, CATEGORY, message, GetAction());
            logEntryData.Exception = error;

            // The fault reference is never assigned here, so WCF sends whatever fault it had
            // already prepared.
            Galviro.Logging.Facade.Client.Logger.Write(SOURCE, logEntryData);
        }

        private string GetAction()
        {
            // Without an OperationContext the action stays empty. If reading the headers throws,
            // the action becomes a text that describes the exception.
            string action = "";
            try
            {
                if (OperationContext.Current != null)
                {
                    action = OperationContext.Current.IncomingMessageHeaders.Action;
                }
            }
            catch (System.Exception ex)
            {
                action = string.Format("ExceptionHandler.GetAction(): {0}", ex.Message);
            }
            return action;
        }
    }
}
