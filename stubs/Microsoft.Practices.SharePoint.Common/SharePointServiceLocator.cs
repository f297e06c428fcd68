// Stand-in for the patterns & practices SharePoint service locator: it serves the configuration
// manager, for a site or for the farm, through CommonServiceLocator's IServiceLocator.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Practices.SharePoint.Common.Configuration;
using Microsoft.SharePoint;

namespace Microsoft.Practices.SharePoint.Common.ServiceLocation
{
    public static class SharePointServiceLocator
    {
        public static IServiceLocator GetCurrent(SPSite site)
        {
            return new SiteServiceLocator(site);
        }

        public static IServiceLocator GetCurrentFarm()
        {
            return new SiteServiceLocator(null);
        }

        private class SiteServiceLocator : ServiceLocatorImplBase
        {
            private readonly SPSite site;

            public SiteServiceLocator(SPSite site)
            {
                this.site = site;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // Only IConfigManager is served here; the library's locator also serves its other
                // registered services, such as ILogger, which throw ActivationException in this
                // stub.
                if (serviceType == typeof(IConfigManager))
                    return new HierarchicalConfigManager(site);
                throw new ActivationException("No type is registered for " + serviceType.FullName);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                yield return DoGetInstance(serviceType, null);
            }
        }
    }
}
