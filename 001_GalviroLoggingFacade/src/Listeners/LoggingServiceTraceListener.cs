/*
 * A TraceListener that sends System.Diagnostics trace output to the logging service through
 * LoggingServiceHelper. The constructor parses the initializeData string from configuration and
 * can ask a locator type, loaded by name, for the endpoint URI or for a queue. It then creates the
 * helper and a LoggingSettings snapshot. Every TraceData, TraceEvent, Write and WriteLine override
 * ends in one call to the helper's WriteLogEntry. A constructor failure is written to the event
 * log and rethrown, so it surfaces to whoever creates the listener.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;
using System.Collections;
using System.Text;
using System.ServiceModel;
using System.Diagnostics.Eventing;
using Galviro.Logging.Facade.Client;
using Galviro.Logging.Facade.Behaviors;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Galviro.Logging.Contracts.ServiceContracts;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using Galviro.Logging.Contracts.Helpers;
using Galviro.Logging.Contracts.Queues;

namespace Galviro.Logging.Facade.Listeners
{
  public class LoggingServiceTraceListener : TraceListener
  {
    private const string DIVIDER = "-----------------------------------------------------";
    /// <summary>
    /// Created once in the constructor and used by every trace override, which all assume it is
    /// set.
    /// </summary>
    private LoggingServiceHelper _serviceHelper;
    private Config.LoggingSettings _settings;
    /// <summary>
    /// Becomes true whenever a queue locator is given, even if resolving the queue then fails; the
    /// constructor rejects that case.
    /// </summary>
    private bool _logToQueue = false;

    #region .Ctor's
    public LoggingServiceTraceListener(string initializeData)
    {
      try
      {
        if (string.IsNullOrEmpty(initializeData)) throw new ApplicationException("initalizeData is null or empty");

        string endpointUri;
        string endpointName;
        string endpointConfiguration;
        bool writeInformationToEventLogOnFailure;
        bool writeWarningToEventLogOnFailure;
        bool writeActivityTracingToEventLogOnFailure;
        bool writeToFileInsteadOfEventLogOnFailure;
        string fallbackFileLogFolder;
        string serviceLocator;
        bool useDefaultWebProxy;
        bool multiThreadingAllowed;
        string loggingToken;
        string queueLocator;

        ILoggingQueue queue = null;

        ParseInitializeData(initializeData, out endpointUri, out endpointName, out endpointConfiguration, out writeInformationToEventLogOnFailure, out writeWarningToEventLogOnFailure, out writeActivityTracingToEventLogOnFailure, out writeToFileInsteadOfEventLogOnFailure, out fallbackFileLogFolder, out serviceLocator, out queueLocator, out useDefaultWebProxy, out multiThreadingAllowed, out loggingToken);

        // A locator's URI replaces any EndpointUri from initializeData, but only when the locator
        // yields a non-empty value. If loading or calling the locator fails, the configured URI
        // stays.
        if (!string.IsNullOrEmpty(serviceLocator))
        {
          string resolvedEndpointUri = this.ResolveEndpointUri(serviceLocator);
          if (!string.IsNullOrEmpty(resolvedEndpointUri)) endpointUri = resolvedEndpointUri;
        }

        if (!string.IsNullOrEmpty(queueLocator))
        { 
          this._logToQueue = true;
          queue = this.ResolveQueue(queueLocator);        
        }

        // Without a queue locator, at least one of EndpointUri and EndpointName must be set. With
        // a queue locator, both may be empty.
        if (string.IsNullOrEmpty(endpointUri) && string.IsNullOrEmpty(endpointName) && !this._logToQueue) throw new ApplicationException("EndpointUri and EndpointName is null or empty");
        if (queue == null && this._logToQueue) throw new ApplicationException("Queue null");

        // The helper is built before the settings because the settings copy its LoggingEndpoint.
        _serviceHelper = new LoggingServiceHelper(endpointUri, endpointName, endpointConfiguration, writeInformationToEventLogOnFailure, writeWarningToEventLogOnFailure, writeActivityTracingToEventLogOnFailure, writeToFileInsteadOfEventLogOnFailure, fallbackFileLogFolder, useDefaultWebProxy, multiThreadingAllowed, loggingToken, this._logToQueue, queue);

        _settings = new Config.LoggingSettings()
        {
          EndpointUri = endpointUri,
          EndpointName = endpointName,
          EndpointConfiguration = endpointConfiguration,
          WriteInformationToEventLogOnFailure = writeInformationToEventLogOnFailure,
          WriteWarningToEventLogOnFailure = writeWarningToEventLogOnFailure,
          WriteActivityTracingToEventLogOnFailure = writeActivityTracingToEventLogOnFailure,
          WriteToFileInsteadOfEventLogOnFailure = writeToFileInsteadOfEventLogOnFailure,
          FallbackFileLogFolder = fallbackFileLogFolder,
          ServiceLocator = serviceLocator,
          UseDefaultWebProxy = useDefaultWebProxy,
          MultiThreadingAllowed = multiThreadingAllowed,
          LoggingToken = loggingToken,
          LoggingEndpoint = this._serviceHelper.LoggingEndpoint,
          QueueLocator = queueLocator
        };

        EventLogHelper.LogInformation(string.Format("LoggingServiceTraceListener successfully created.\r\n\r\n{0}", this._settings.ToString()));
      }
      catch (Exception ex)
      {
        // The initializeData text is included so that a bad configuration can be seen in the event
        // log; an empty value is shown as NullOrEmpty.
        Contracts.Helpers.EventLogHelper.LogException(string.Format("Galviro.Logging.Facade.Listeners.LoggingServiceTraceListener.Ctor failed. (initializeData={0})", string.IsNullOrEmpty(initializeData) ? "NullOrEmpty" : initializeData), ex);
        throw;
      }
    }
    #endregion .Ctor's

    #region properties
    public Galviro.Logging.Facade.Config.LoggingSettings Settings
    {
      get
      { 
        return this._settings; 
      }
    }
    #endregion properties

    /// <summary>
    /// Only the getter is overridden, so it returns this fixed text whatever name the listener is
    /// assigned.
    /// </summary>
    public override string Name
    {
      get
      {
        return "Galviro LoggingServiceTraceListener";
      }
    }

    #region private methods
    /// <summary>
    /// Expects "TypeName,AssemblyName" and splits at the first comma, so the assembly part may
    /// itself contain commas. For example, "Ns.Locator,LocatorLib,Culture=neutral" gives type
    /// "Ns.Locator" and assembly "LocatorLib,Culture=neutral". A leading comma, no comma, or
    /// nothing after the comma leaves both parts null and returns null.
    /// </summary>
    private string ResolveEndpointUri(string serviceLocator)
    {
      string result = null;

      string locatorTypeName = null;
      string locatorAssembly = null;

      int delimPos = serviceLocator.IndexOf(",");
      int locatorAssemblyPos = delimPos + 1;
      int length = serviceLocator.Length;
      if (delimPos > 0 && locatorAssemblyPos < length)
      {
        locatorTypeName = serviceLocator.Substring(0, delimPos);
        locatorAssembly = serviceLocator.Substring(locatorAssemblyPos);
      }

      if (!string.IsNullOrEmpty(locatorTypeName) && !string.IsNullOrEmpty(locatorAssembly))
      {
        ObjectHandle handle = null;
        try
        {         
          // Activator.CreateInstance loads the assembly by name and runs the type's parameterless
          // constructor. Any failure here, or a type that is not an ILoggingServiceLocator, gives
          // null rather than an exception.
          handle = Activator.CreateInstance(locatorAssembly, locatorTypeName);
          if (handle != null)
          {
            ILoggingServiceLocator resolver = handle.Unwrap() as ILoggingServiceLocator;
            if (resolver != null)
            {
              result = resolver.EndpointUri;
            }
          }
          
        }
        catch (Exception)
        {
        }
      }
      

      return result;
    }

    /// <summary>
    /// Uses the same "TypeName,AssemblyName" format and null-on-failure rule as ResolveEndpointUri,
    /// but the loaded type must be an ILoggingQueueLocator, and its Queue is returned.
    /// </summary>
    private Contracts.Queues.ILoggingQueue ResolveQueue(string queueLocator)
    {
      Contracts.Queues.ILoggingQueue result = null;

      string locatorTypeName = null;
      string locatorAssembly = null;

      int delimPos = queueLocator.IndexOf(",");
      int locatorAssemblyPos = delimPos + 1;
      int length = queueLocator.Length;
      if (delimPos > 0 && locatorAssemblyPos < length)
      {
        locatorTypeName = queueLocator.Substring(0, delimPos);
        locatorAssembly = queueLocator.Substring(locatorAssemblyPos);
      }

      if (!string.IsNullOrEmpty(locatorTypeName) && !string.IsNullOrEmpty(locatorAssembly))
      {
        ObjectHandle handle = null;
        try
        {         
          handle = Activator.CreateInstance(locatorAssembly, locatorTypeName);
          if (handle != null)
          {
            Galviro.Logging.Contracts.Queues.ILoggingQueueLocator resolver = handle.Unwrap() as Galviro.Logging.Contracts.Queues.ILoggingQueueLocator;
            if (resolver != null)
            {
              result = resolver.Queue;
            }
          }
          
        }
        catch (Exception)
        {
        }
      }
      

      return result;
    }

    private void ParseInitializeData(string initializeData, 
                                          out string endpointUri, 
                                          out string endpointName, 
                                          out string endpointConfiguration, 
                                          out bool writeInformationToEventLogOnFailure, 
                                          out bool writeWarningToEventLogOnFailure,
                                          out bool writeActivityTracingToEventLogOnFailure,
                                          out bool writeToFileInsteadOfEventLogOnFailure,
                                          out string fallbackFileLogFolder,
                                          out string serviceLocator,
                                          out string queueLocator,
                                          out bool useDefaultWebProxy,
                                          out bool multiThreadingAllowed,
                                          out string loggingToken)
    {
      // All whitespace is removed first, including whitespace inside values, so "Endpoint Name =
      // Main ;" is read as EndpointName=Main.
      initializeData = Regex.Replace(initializeData, @"\s", "");
      endpointUri = null;
      endpointName = null;
      endpointConfiguration = null;
      // Defaults apply when a key is absent: the three event log flags, the web proxy flag and
      // multithreading are true, the file fallback is false, and every string is null.
      writeInformationToEventLogOnFailure = true;
      writeWarningToEventLogOnFailure = true;
      writeActivityTracingToEventLogOnFailure = true;
      writeToFileInsteadOfEventLogOnFailure = false;
      fallbackFileLogFolder = null;
      useDefaultWebProxy = true;
      multiThreadingAllowed = true;
      serviceLocator = null;
      queueLocator = null;
      loggingToken = null;

      // A string with neither '=' nor ';' is taken as the endpoint URI itself.
      if (!initializeData.Contains("=") && !initializeData.Contains(";")) 
      {
        endpointUri = initializeData;
      }
      else
      {
        string[] attributes = initializeData.Split(new char[]{';'});
        
        foreach (string attribute in attributes)
        {
          string key = null;
          string val = null;
          int eqPos = attribute.IndexOf("=");
          int startOfVal = eqPos + 1;
          int length = attribute.Length;
          // A pair counts only if both key and value are non-empty. The value runs from the first
          // '=' to the end, so "LoggingToken=ab=cd" gives "ab=cd", while "EndpointName=" is
          // ignored and the default stays. Empty segments, such as after a trailing ';', are
          // skipped the same way.
          if (eqPos > 0 && startOfVal < length)
          {
            // Keys are lowercased, so matching is case-insensitive, while values keep their case.
            // A repeated key overwrites the earlier value, and unknown keys are ignored.
            key = attribute.Substring(0, eqPos).ToLower();
            val = attribute.Substring(startOfVal);
          }

          if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
          {
            switch (key)
            {
              case "endpointuri": endpointUri = val; break;
              case "endpointname": endpointName = val; break;
              case "endpointconfiguration": endpointConfiguration = val; break;
              // bool.TryParse accepts only true or false, in any case; any other text makes it
              // write false. So "WriteInformationToEventLogOnFailure=yes" turns a flag that
              // defaults to true off.
              case "writeinformationtoeventlogonfailure": bool.TryParse(val, out writeInformationToEventLogOnFailure); break;
              case "writewarningtoeventlogonfailure": bool.TryParse(val, out writeWarningToEventLogOnFailure); break;
              case "servicelocator": serviceLocator = val; break;
              case "queuelocator": queueLocator = val; break;
              case "writeactivitytracingtoeventlogonfailure": bool.TryParse(val, out writeActivityTracingToEventLogOnFailure); break;
              case "writetofileinsteadofeventlogonfailure": bool.TryParse(val, out writeToFileInsteadOfEventLogOnFailure); break;
              case "fallbackfilelogfolder": fallbackFileLogFolder = val; break;
              case "usedefaultwebproxy": bool.TryParse(val, out useDefaultWebProxy); break;
              case "multithreadingallowed": bool.TryParse(val, out multiThreadingAllowed); break;
              case "loggingtoken": loggingToken = val; break;
            }
          }
        }
      }
    }
    #endregion private methods

    #region LoggingService-specific
    /// <summary>
    /// A LogEntryData object is handed over as structured data with no message. Anything else is
    /// sent as its ToString text, and null data sends neither.
    /// </summary>
    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
    {
      string message = null;
      LogEntryData logEntryData = null;

      if (data != null)
      {
        if (data is LogEntryData)
        {
          logEntryData = data as LogEntryData;
        }
        else
        {
          message = data.ToString();
        }
      }

      _serviceHelper.WriteLogEntry(source, eventType, id, null, eventCache, message, string.Empty, logEntryData);
    }

    /// <summary>
    /// Each LogEntryData replaces the previous one, so only the last is sent. Every other item is
    /// appended to one message, with a nested object[] going through ObjectArrayToString. For data
    /// {"a", 5} the message is "a", DIVIDER, two newlines, "5", DIVIDER, two newlines. If every
    /// item is LogEntryData, the message is empty rather than null.
    /// </summary>
    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
    {
      string message = null;
      LogEntryData logEntryData = null;

      if (data != null)
      {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
          if (data[i] is LogEntryData)
          {
            logEntryData = data[i] as LogEntryData;
          }
          else
          {
            if(data[i] is object[])
            {
              sb.Append(ObjectArrayToString(data[i] as object[]));
            }
            else
            {
              // The divider follows the item's text on the same line, unlike ObjectArrayToString,
              // which ends the item's line first.
              sb.Append(data[i] == null ? "<NULL>" : data[i].ToString());
              sb.AppendFormat("{0}{1}{1}", DIVIDER, Environment.NewLine);
            }
          }
        }

        message = sb.ToString();
      }

      _serviceHelper.WriteLogEntry(source, eventType, id, null, eventCache, message, string.Empty, logEntryData);
    }

    /// <summary>
    /// Writes each element on its own line, with null written as &lt;NULL&gt;. Each element is
    /// followed by a line holding DIVIDER and then one blank line.
    /// </summary>
    private string ObjectArrayToString(object[] data)
    {
      StringBuilder sb = new StringBuilder();

      for(int i=0; i<data.Length; i++)
      {
        if(data[i] == null)
        {
          sb.AppendLine("<NULL>");
        }
        else
        {
          sb.AppendLine(data[i].ToString());  
        }

        sb.AppendFormat("{0}{1}{1}", DIVIDER, Environment.NewLine);
      }

      return sb.ToString();
    }

    /// <summary>
    /// The TraceEvent overloads put their text in WriteLogEntry's fourth argument, where TraceData
    /// passes null. They pass null where TraceData passes its text and LogEntryData.
    /// </summary>
    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
    {
      _serviceHelper.WriteLogEntry(source, eventType, id, string.Empty, eventCache, null, string.Empty, null);
    }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
    {
      _serviceHelper.WriteLogEntry(source, eventType, id, message, eventCache, null, string.Empty, null);
    }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
    {
      string message = format;
      // With null args the format is sent verbatim, braces included. Otherwise it is formatted:
      // "{0} of {1}" with {3, 5} gives "3 of 5". A format that does not match its args throws
      // FormatException to the caller.
      if (args != null) message = string.Format(format, args);

      _serviceHelper.WriteLogEntry(source, eventType, id, message, eventCache, null, string.Empty, null);
    }

    /// <summary>
    /// Every Write and WriteLine overload ends in WriteLine(string, string), so Write does not
    /// buffer a partial line: each call becomes its own log entry. A null object becomes a null
    /// message.
    /// </summary>
    public override void Write(object o)
    {
      string message = null;
      if (o != null) message = o.ToString();
      this.Write(message);
    }

    public override void WriteLine(object o)
    {
      string message = null;
      if (o != null) message = o.ToString();
      this.WriteLine(message);
    }

    public override void Write(string message)
    {
      this.WriteLine(message);
    }

    public override void Write(object o, string category)
    {
      string message = null;
      if (o != null) message = o.ToString();
      this.Write(message, category);
    }

    public override void Write(string message, string category)
    {
      this.WriteLine(message, category);
    }

    public override void WriteLine(string message)
    {
      this.WriteLine(message, string.Empty);
    }

    public override void WriteLine(object o, string category)
    {
      string message = null;
      if (o != null) message = o.ToString();
      this.WriteLine(message, category);
    }

    public override void WriteLine(string message, string category)
    {
      // Sent with an empty source, no event type, id 0 and no event cache, so plain writes carry
      // only their message text.
      _serviceHelper.WriteLogEntry(string.Empty, null, 0, message, null, null, string.Empty, null);
    }
    #endregion LoggingService-specific
  }
}
