/*
 * A serializable log entry that holds the message, its context values and the process details as
 * strings and nullable numbers, so it can cross the wire. ToString renders it as text, which
 * EventLogHelper appends to entries it could not deliver.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Galviro.Logging.Contracts.DataContracts
{
    /// <summary>
    /// One log entry as it is sent to the logging service or a queue.
    /// </summary>
    [DataContract]
    public class LogEntryDTO
    {
        [DataMember] public string Source { get; set; }
        [DataMember] public string Area { get; set; }
        [DataMember] public string EventType { get; set; }
        [DataMember] public int EventId { get; set; }
        [DataMember] public string Category { get; set; }
        [DataMember] public DateTime Timestamp { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string Data { get; set; }
        [DataMember] public string OriginalCaller { get; set; }
        [DataMember] public string ClientIdentity { get; set; }
        [DataMember] public string ClientVersion { get; set; }
        [DataMember] public string ClientInfo { get; set; }
        [DataMember] public string ExecutingIdentity { get; set; }
        [DataMember] public string TraceSessionId { get; set; }
        [DataMember] public string ExtRefId { get; set; }
        [DataMember] public string ContinuationToken { get; set; }
        [DataMember] public string FollowingToken { get; set; }
        [DataMember] public string ActivityId { get; set; }
        [DataMember] public string RelatedActivityId { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public string AppDomainName { get; set; }
        [DataMember] public string MethodName { get; set; }
        /// <summary>
        /// Null where the value is not known; ToString then writes the name with an empty value,
        /// since a null format argument prints as nothing.
        /// </summary>
        [DataMember] public int? ProcessId { get; set; }
        [DataMember] public string ProcessName { get; set; }
        [DataMember] public int? ThreadId { get; set; }
        [DataMember] public double? DurationMilliseconds { get; set; }
        [DataMember] public ExtendedPropertyDTO[] ExtendedProperties { get; set; }

        /// <summary>
        /// One "Name=Value" line per member, extended properties last.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Properties are found by reflection, so any public property of this class appears in
            // the text without a change here, though reflection does not guarantee their order.
            foreach (PropertyInfo property in typeof(LogEntryDTO).GetProperties())
            {
                // The array is left out here because formatting it would print only its type name;
                // its items are written one by one below.
                if (property.Name != "ExtendedProperties")
                    sb.AppendFormat("{0}={1}\r\n", property.Name, property.GetValue(this, null));
            }
            if (ExtendedProperties != null)
            {
                // For example, Name "Tenant" and Value "42" give the line "ExtendedProperty
                // Tenant=42".
                foreach (ExtendedPropertyDTO extendedProperty in ExtendedProperties)
                    sb.AppendFormat("ExtendedProperty {0}={1}\r\n", extendedProperty.Name, extendedProperty.Value);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// A name and value pair attached to a log entry beyond its fixed members; both are strings, so
    /// any other value travels as text.
    /// </summary>
    [DataContract]
    public class ExtendedPropertyDTO
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
    }
}
