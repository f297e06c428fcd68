/*
 * Holds the listener settings that an initializeData string names, and turns them back into such a
 * string. ToString writes a Key=Value; pair, in a fixed order, for each string that is not null or
 * empty and each nullable flag that has a value; it skips everything else. For example,
 * EndpointName "Main" and UseDefaultWebProxy false, with all else unset, give
 * "EndpointName=Main;UseDefaultWebProxy=False;".
 */
using System.Text;

namespace Galviro.Logging.Facade.Config
{
  public class InitData
  {
    public string ServiceLocator { get; set; }
    public string EndpointUri { get; set; }
    public string EndpointName { get; set; }
    public string EndpointConfiguration { get; set; }
    public string QueueLocator { get; set; }
    /// <summary>
    /// The flags are nullable so that an unset flag, which ToString leaves out, stays distinct from
    /// an explicit false.
    /// </summary>
    public bool? WriteInformationToEventLogOnFailure { get; set; }
    public bool? WriteWarningToEventLogOnFailure { get; set; }
    public bool? WriteActivityTracingToEventLogOnFailure { get; set; }
    public bool? WriteToFileInsteadOfEventLogOnFailure { get; set; }
    public string FallbackFileLogFolder { get; set; }
    public bool? UseDefaultWebProxy { get; set; }
    public bool? MultiThreadingAllowed { get; set; }
    public string LoggingToken { get; set; }

    /// <summary>
    /// The key names match the ones LoggingServiceTraceListener's parser recognises, and that
    /// parser lowercases keys before comparing, so this output can be fed back as initializeData.
    /// With nothing set, the result is an empty string.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();

      if (!string.IsNullOrEmpty(this.ServiceLocator)) sb.AppendFormat("ServiceLocator={0};", this.ServiceLocator);
      if (!string.IsNullOrEmpty(this.EndpointUri)) sb.AppendFormat("EndpointUri={0};", this.EndpointUri);
      if (!string.IsNullOrEmpty(this.EndpointName)) sb.AppendFormat("EndpointName={0};", this.EndpointName);
      if (!string.IsNullOrEmpty(this.EndpointConfiguration)) sb.AppendFormat("EndpointConfiguration={0};", this.EndpointConfiguration);
      if (!string.IsNullOrEmpty(this.QueueLocator)) sb.AppendFormat("QueueLocator={0};", this.QueueLocator);
      if (this.WriteInformationToEventLogOnFailure.HasValue) sb.AppendFormat("WriteInformationToEventLogOnFailure={0};", this.WriteInformationToEventLogOnFailure);
      if (this.WriteWarningToEventLogOnFailure.HasValue) sb.AppendFormat("WriteWarningToEventLogOnFailure={0};", this.WriteWarningToEventLogOnFailure);
      if (this.WriteActivityTracingToEventLogOnFailure.HasValue) sb.AppendFormat("WriteActivityTracingToEventLogOnFailure={0};", this.WriteActivityTracingToEventLogOnFailure);
      if (this.WriteToFileInsteadOfEventLogOnFailure.HasValue) sb.AppendFormat("WriteToFileInsteadOfEventLogOnFailure={0};", this.WriteToFileInsteadOfEventLogOnFailure);
      if (!string.IsNullOrEmpty(this.FallbackFileLogFolder)) sb.AppendFormat("FallbackFileLogFolder={0};", this.FallbackFileLogFolder);
      if (this.UseDefaultWebProxy.HasValue) sb.AppendFormat("UseDefaultWebProxy={0};", this.UseDefaultWebProxy);
      if (this.MultiThreadingAllowed.HasValue) sb.AppendFormat("MultiThreadingAllowed={0};", this.MultiThreadingAllowed);
      if (!string.IsNullOrEmpty(this.LoggingToken)) sb.AppendFormat("LoggingToken={0};", this.LoggingToken);

      return sb.ToString();
    }
  }
}
