/*
 * Holds the caller identity, original caller, trace session id and activity ids for one operation,
 * as an extension of the current WCF OperationContext. Current returns the attached instance,
 * creating and attaching one on first access. A value set earlier in an operation is therefore
 * seen by later readers in that operation. With no OperationContext, Current returns null. The
 * static getters read through Current and return null when there is no operation or when reading
 * throws.
 */
using System;
using System.ServiceModel;

namespace Galviro.Logging.Facade.Context
{
	public class WcfOperationContext : IExtension<OperationContext>
	{
		#region Properties
		
		private string clientIdentity;
		private string originalCaller;
		private string traceSessionId;
		private string activityId;
		private string relatedActivityId;

		public string ClientIdentity
		{
			get { return clientIdentity; }
			set { clientIdentity = value; }
		}

		public string OriginalCaller
		{
			get { return originalCaller; }
			set { originalCaller = value; }
		}

		public string TraceSessionId
		{
			get { return traceSessionId; }
			set { traceSessionId = value; }
		}

		public string ActivityId
		{
			get { return activityId; }
			set { activityId = value; }
		}

		public string RelatedActivityId
		{
			get { return relatedActivityId; }
			set { relatedActivityId = value; }
		}

		#endregion

		public static WcfOperationContext Current
		{
			get
			{
				WcfOperationContext context = null;
				OperationContext current = OperationContext.Current;
				if (current != null)
				{
					context = current.Extensions.Find<WcfOperationContext>();
					// First access in an operation attaches a new empty instance, so all its
					// properties start as null.
					if (context == null)
					{
						context = new WcfOperationContext();
						current.Extensions.Add(context);
					}
				}
				return context;
			}
		}

		public static bool TraceSessionIdExists()
		{
			return (!string.IsNullOrEmpty(GetTraceSessionId()));
		}

		public static string GetClientIdentity()
		{
			string clientIdentity = null;
			try
			{
				// Current is read twice here. The second read finds the extension the first read
				// attached, so both return the same instance.
				if (Current != null)
				{
					clientIdentity = Current.ClientIdentity;
				}
			}
			catch (Exception ex)
			{ }
			return clientIdentity;
		}

		public static string GetOriginalCaller()
		{
			string originalCaller = null;
			try
			{
				if (Current != null)
				{
					originalCaller = Current.OriginalCaller;
				}
			}
			catch (Exception ex)
			{ }
			return originalCaller;
		}

		public static string GetTraceSessionId()
		{
			string traceSessionId = null;
			try
			{
				if (Current != null)
				{
					traceSessionId = Current.TraceSessionId;
				}
			}
			catch (Exception ex)
			{ }
			return traceSessionId;
		}

		public static string GetActivityId()
		{
			string activityId = null;
			try
			{
				if (Current != null)
				{
					activityId = Current.ActivityId;
				}
			}
			catch (Exception ex)
			{ }
			return activityId;
		}

		public static string GetRelatedActivityId()
		{
			string relatedActivityId = null;
			try
			{
				if (Current != null)
				{
					relatedActivityId = Current.RelatedActivityId;
				}
			}
			catch (Exception ex)
			{ }
			return relatedActivityId;
		}

		#region IExtension<OperationContext> Members

		/// <summary>
		/// No state is set up or released when the OperationContext adds or removes this extension.
		/// </summary>
		public void Attach(OperationContext owner)
		{
		}

		public void Detach(OperationContext owner)
		{
		}

		#endregion
	}
}
