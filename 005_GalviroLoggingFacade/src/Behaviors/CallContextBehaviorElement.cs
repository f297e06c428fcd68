/*
 * Lets WCF configuration name CallContextBehavior as a behavior extension, and CreateBehavior
 * returns a new CallContextBehavior instance on every call.
 */
using System;
using System.ServiceModel.Configuration;

namespace Galviro.Logging.Facade.Behaviors
{
	public class CallContextBehaviorElement : System.ServiceModel.Configuration.BehaviorExtensionElement
	{
		#region BehaviorExtensionElement Overrides

		public override Type BehaviorType
		{
			get { return typeof(CallContextBehavior); }
		}

		protected override object CreateBehavior()
		{
			return new CallContextBehavior();
		}

		#endregion
	}
}
