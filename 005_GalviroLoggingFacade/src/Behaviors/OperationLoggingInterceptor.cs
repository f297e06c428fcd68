/*
 * Logs a wrapped WCF operation's activity, failures and data through Logger.Write under Source.
 * Three switches held by OperationInterceptorBase decide which entries appear. Activity logging
 * writes a Start entry on entry and a Stop entry with the duration on success. Exception logging
 * writes an Error entry that carries the exception. Message logging writes Verbose entries in
 * MessageLoggingCategory, with inputs, outputs and the return value rendered as key=[value] lines.
 * Each writer catches its own failure and reports it through EventLogHelper instead of rethrowing
 * it into the operation's hook.
 */
using Galviro.Logging.Contracts.Helpers;
using System;
using System.Linq;
using System.Text;
using System.ServiceModel.Dispatcher;
using System.Diagnostics;

namespace Galviro.Logging.Facade.Behaviors
{
	public class OperationLoggingInterceptor : OperationInterceptorBase
	{
		public OperationLoggingInterceptor(IOperationInvoker mainInvoker, string contractName, string operationName,
			bool exceptionLoggingEnabled, bool activityLoggingEnabled, bool messageLoggingEnabled)
			: base(mainInvoker, contractName, operationName, exceptionLoggingEnabled, activityLoggingEnabled, messageLoggingEnabled)
		{ }

		const string FirstLineDelimeter =	"=======================================";
		const string LineDelimeter =		"---------------------------------------";
		const string LastLineDelimeter =	"=======================================";

		#region Base methods

		/// <summary>
		/// Activity and message logging are independent, so with both enabled a Start entry is
		/// written before the Verbose inputs entry.
		/// </summary>
		protected override void OnEntry(object instance, object[] inputs)
		{
			if (ActivityLoggingEnabled)
				this.LogOnEntry(instance, inputs);
			if (MessageLoggingEnabled)
				this.LogDataOnEntry(instance, inputs);
		}

		/// <summary>
		/// Activity logging adds nothing here, so a failed call gets no Stop entry. Only the Error
		/// entry from exception logging and the Verbose outputs entry from message logging can
		/// appear.
		/// </summary>
		protected override void OnException(object instance, object returnValue, object[] outputs, Exception exception, double durationTotalMilliseconds)
		{
			if (ExceptionLoggingEnabled)
				this.LogOnException(instance, returnValue, outputs, exception, durationTotalMilliseconds);
			if (MessageLoggingEnabled)
				this.LogDataOnException(instance, outputs);
		}

		protected override void OnSuccess(object instance, object returnValue, object[] outputs, double durationTotalMilliseconds)
		{
			if (ActivityLoggingEnabled)
				this.LogOnSuccess(instance, returnValue, outputs, durationTotalMilliseconds);
			if (MessageLoggingEnabled)
				this.LogDataOnSuccess(instance, returnValue, outputs);
		}

		#endregion

		#region Logger methods

		/// <summary>
		/// The instance and inputs are ignored here; the Start entry carries only the qualified
		/// operation name and uses Category rather than MessageLoggingCategory.
		/// </summary>
		void LogOnEntry(object instance, object[] inputs)
		{
			try
			{
				string message = string.Format(
				"Start:  {0}", QualifiedOperationName);

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Start, ContractName, Category, message, QualifiedOperationName);
				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogOnEntry failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		void LogOnSuccess(object instance, object returnValue, object[] outputs, double durationTotalMilliseconds)
		{
			try
			{
				// The text rounds the duration to whole milliseconds, e.g. 12.6 becomes "13ms",
				// while DurationMilliseconds keeps the unrounded value.
				string message =
					string.Format(
						"Stop:  {0} {1}ms",
						QualifiedOperationName, durationTotalMilliseconds.ToString("0"));

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Stop, ContractName, Category, message, QualifiedOperationName);
				logEntry.DurationMilliseconds = durationTotalMilliseconds;

				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogOnSuccess failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		void LogOnException(object instance, object returnValue, object[] outputs, Exception exception, double durationTotalMilliseconds)
		{
			try
			{
				// The text comes from ExceptionHelper.GetMessage, and the full exception object is
				// also attached to the entry so listeners can read it.
				string message =
					string.Format(
						"Exception: {0}",
						ExceptionHelper.GetMessage(exception));

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Error, ContractName, Category, message, QualifiedOperationName);
				logEntry.DurationMilliseconds = durationTotalMilliseconds;
				logEntry.Exception = exception;
				
				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogOnException failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		void LogDataOnEntry(object instance, object[] inputs)
		{
			try
			{
				// Each element of inputs becomes one "input=[value]" item; a null or empty inputs
				// array leaves only the header line.
				string message = string.Format("Inputs of {0}:\r\n{1}",
					QualifiedOperationName, ObjectToString("input", inputs));

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Verbose, ContractName, MessageLoggingCategory, message, QualifiedOperationName);
				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogDataOnEntry failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		void LogDataOnException(object instance, object[] outputs)
		{
			try
			{
				// Only the out and ref values are rendered, because the return value is not passed
				// into this method.
				string message = string.Format("Outputs on Error in {0}:\r\n{1}",
					QualifiedOperationName, ObjectToString("output", outputs));

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Verbose, ContractName, MessageLoggingCategory, message, QualifiedOperationName);
				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogDataOnException failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		void LogDataOnSuccess(object instance, object returnValue, object[] outputs)
		{
			try
			{
				// The return value goes through the single-object overload even when it is an
				// array, so an array return shows as its ToString() result, e.g.
				// "returnValue=[System.Object[]]".
				string message = string.Format("Outputs of {0}:\r\n{1}\r\n{2}\r\n",
					QualifiedOperationName, ObjectToString("returnValue", returnValue), ObjectToString("output", outputs));

				LogEntryData logEntry = new LogEntryData(System.Diagnostics.TraceEventType.Verbose, ContractName, MessageLoggingCategory, message, QualifiedOperationName);
				Galviro.Logging.Facade.Client.Logger.Write(Source, logEntry);
			}
			catch (Exception ex)
			{
				EventLogHelper.LogException(
					string.Format("OperationLoggingInterceptor.LogDataOnSuccess failed ({0}.{1})", ContractName, OperationName), ex);
			}
		}

		/// <summary>
		/// A non-null value yields "key=[ToString()]" followed by a line break, e.g. key "input"
		/// and value 5 give "input=[5]\r\n". A null value yields "input=[_NULL_]" with no line
		/// break.
		/// </summary>
		private string ObjectToString(string key, object obj)
		{
			string paraStr = string.Format("{0}=[_NULL_]", key);
			if (obj != null)
				paraStr = string.Format("{0}=[{1}]\r\n", key, obj.ToString());
			return paraStr;
		}

		/// <summary>
		/// Appends the single-object form of each element in order; a null or empty array returns
		/// an empty string.
		/// </summary>
		private string ObjectToString(string key, object[] objArray)
		{
			StringBuilder sb = new StringBuilder();
			if (objArray != null && objArray.Length > 0)
			{
				foreach (object obj in objArray)
					sb.Append(ObjectToString(key, obj));
			}
			return sb.ToString();
		}

		#endregion
	}
}
