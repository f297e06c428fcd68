/*
 * Turns logging calls into LogEntryData objects and emits them through the TraceSource that
 * ConfigurationHelper returns for the given source name. Every path hands TraceData a two-element
 * array: the entry, followed by the caller's params array. A listener therefore sees the extra
 * data nested as one object rather than as separate items. The Information, Warning and Error
 * helpers fix the event type, and the first two pass no exception. Overloads that take extRefId
 * route to the private Write that uses the six-argument LogEntryData constructor.
 */
using System;
using System.Diagnostics;
using Galviro.Logging.Contracts;
using Galviro.Logging.Contracts.Helpers;
using Galviro.Logging.Facade.Config;

namespace Galviro.Logging.Facade.Client
{
	public class Logger
	{
		/// <summary>
		/// The entry's own EventType and EventId decide the trace level and id. The caller builds
		/// the entry, as OperationLoggingInterceptor does.
		/// </summary>
		public static void Write(string sourceName, LogEntryData logEntry, params object[] data)
		{
			TraceSource traceSource = ConfigurationHelper.GetTraceSource(sourceName);
			traceSource.TraceData(logEntry.EventType, logEntry.EventId, new object[2] { logEntry, data });
		}

		/// <summary>
		/// Takes the same arguments with the event type first. The call below resolves to the
		/// private Write because its first argument is a string.
		/// </summary>
		public static void Write(TraceEventType eventType, string sourceName, string area, string category, string message, string methodName, 
														 Exception ex, params object[] data)
		{
			Write(sourceName, eventType, area, category, message, methodName, ex, data);
		}

		public static void Write(TraceEventType eventType, string sourceName, string area, string category, string message, string methodName,
														 string extRefId, Exception ex, params object[] data)
		{
			Write(sourceName, eventType, area, category, message, methodName, extRefId, ex, data);
		}

		public static void WriteInformation(string sourceName, string area, string category, string message, string methodName, 
																				params object[] data)
		{
			// The null fills the Exception parameter of the seven-argument private Write, so no
			// exception is attached.
			Write(sourceName, TraceEventType.Information, area, category, message, methodName, null, data);
		}

		public static void WriteInformation(string sourceName, string area, string category, string message, string methodName,
																				string extRefId, params object[] data)
		{
			Write(sourceName, TraceEventType.Information, area, category, message, methodName, extRefId, null, data);
		}

		public static void WriteWarning(string sourceName, string area, string category, string message, string methodName,
																		params object[] data)
		{
			Write(sourceName, TraceEventType.Warning, area, category, message, methodName, null, data);
		}

		public static void WriteWarning(string sourceName, string area, string category, string message, string methodName,
																		string extRefId, params object[] data)
		{
			Write(sourceName, TraceEventType.Warning, area, category, message, methodName, extRefId, null, data);
		}

		public static void WriteError(string sourceName, string area, string category, string message, string methodName,
																	Exception ex, params object[] data)
		{
			Write(sourceName, TraceEventType.Error, area, category, message, methodName, ex, data);
		}

		public static void WriteError(string sourceName, string area, string category, string message, string methodName, 
																	string extRefId, Exception ex, params object[] data)
		{
			Write(sourceName, TraceEventType.Error, area, category, message, methodName, extRefId, ex, data);
		}

		/// <summary>
		/// Unlike the other writers, this traces the entry from CreateContinuation at the Error
		/// level whatever its own EventType is. It therefore passes any source switch that lets
		/// errors through.
		/// </summary>
		public static void WriteContinuation(string sourceName, string area, string category, string message, string methodName, 
																				string token, params object[] data)
		{
			TraceSource traceSource = ConfigurationHelper.GetTraceSource(sourceName);

			LogEntryData logEntry = LogEntryData.CreateContinuation(area, category, message, methodName, token);
			traceSource.TraceData(TraceEventType.Error, logEntry.EventId, new object[2] { logEntry, data });
		}

		/// <summary>
		/// Traced at the Error level like WriteContinuation, with the entry built by CreateFollower
		/// from the given token.
		/// </summary>
		public static void WriteFollower(string sourceName, string area, string category, string message, string methodName, 
																		string token, params object[] data)
		{
			TraceSource traceSource = ConfigurationHelper.GetTraceSource(sourceName);

			LogEntryData logEntry = LogEntryData.CreateFollower(area, category, message, methodName, token);
			traceSource.TraceData(TraceEventType.Error, logEntry.EventId, new object[2] { logEntry, data });
		}
		
		private static void Write(string sourceName, TraceEventType eventType, string area, string category, string message, string methodName, 
														 Exception ex, params object[] data)
		{
			TraceSource traceSource = ConfigurationHelper.GetTraceSource(sourceName);

			LogEntryData logEntry = new LogEntryData(eventType, area, category, message, methodName);
			// Exception is assigned only when one is given, so a null leaves whatever value the
			// constructor set.
			if (ex != null)
				logEntry.Exception = ex;
			traceSource.TraceData(logEntry.EventType, logEntry.EventId, new object[2] { logEntry, data });
		}

		private static void Write(string sourceName, TraceEventType eventType, string area, string category, string message, string methodName, 
														 string extRefId, Exception ex, params object[] data)
		{
			TraceSource traceSource = ConfigurationHelper.GetTraceSource(sourceName);

			LogEntryData logEntry = new LogEntryData(eventType, area, category, message, methodName, extRefId);
			if (ex != null)
				logEntry.Exception = ex;
			traceSource.TraceData(logEntry.EventType, logEntry.EventId, new object[2] { logEntry, data });
		}
	}
}
