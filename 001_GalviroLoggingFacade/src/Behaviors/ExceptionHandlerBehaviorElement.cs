/*
 * Lets ExceptionHandlerBehavior be declared in WCF configuration. The runtime reads BehaviorType
 * and calls CreateBehavior, which returns a new instance on each call.
 */
using System;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace Galviro.Logging.Facade.Behaviors
{
  public class ExceptionHandlerBehaviorElement : BehaviorExtensionElement
  {
    public override Type BehaviorType
    {
      get { return typeof(ExceptionHandlerBehavior); }
    }

    protected override object CreateBehavior()
    {
      return new ExceptionHandlerBehavior();
    }
  }
}
