// Stand-in for the patterns & practices configuration manager: values live in the property bag
// of the current web, of its web application or of the farm.
using System;
using System.Collections;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Microsoft.Practices.SharePoint.Common.Configuration
{
    public enum ConfigLevel
    {
        CurrentSPWeb,
        CurrentSPWebApplication,
        CurrentSPFarm
    }

    public interface IConfigManager
    {
        void SetWeb(SPWeb web);
        IPropertyBag GetPropertyBag(ConfigLevel level);
        T GetFromPropertyBag<T>(string key, IPropertyBag bag);
        void SetInPropertyBag(string key, object value, IPropertyBag bag);
        void RemoveKeyFromPropertyBag(string key, IPropertyBag bag);
    }

    public interface IPropertyBag
    {
        Hashtable Values { get; }
    }

    internal class PropertyBag : IPropertyBag
    {
        public PropertyBag(Hashtable values)
        {
            Values = values;
        }

        public Hashtable Values { get; private set; }
    }

    internal class HierarchicalConfigManager : IConfigManager
    {
        private readonly SPSite site;
        private SPWeb web;

        public HierarchicalConfigManager(SPSite site)
        {
            this.site = site;
        }

        public void SetWeb(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>
        /// The web is the one set, else the one of the current request; the web application is the
        /// locator's site's, else the web's; the farm is the local farm.
        /// </summary>
        public IPropertyBag GetPropertyBag(ConfigLevel level)
        {
            if (level == ConfigLevel.CurrentSPFarm)
                return new PropertyBag(SPFarm.Local.Properties);

            SPContext context = web == null ? SPContext.Current : null;
            SPWeb currentWeb = web ?? (context == null ? null : context.Web);
            if (level == ConfigLevel.CurrentSPWeb)
            {
                if (currentWeb == null)
                    throw new InvalidOperationException("There is no current web: none was set and there is no SharePoint context.");
                return new PropertyBag(currentWeb.Properties);
            }

            SPSite currentSite = site ?? (currentWeb == null ? null : currentWeb.Site);
            if (currentSite == null)
                throw new InvalidOperationException("There is no current web application: no site was given and there is no current web.");
            return new PropertyBag(currentSite.WebApplication.Properties);
        }

        /// <summary>
        /// An absent key gives the type's default.
        /// </summary>
        public T GetFromPropertyBag<T>(string key, IPropertyBag bag)
        {
            object value = bag.Values[key];
            return value == null ? default(T) : (T)value;
        }

        public void SetInPropertyBag(string key, object value, IPropertyBag bag)
        {
            bag.Values[key] = value;
        }

        public void RemoveKeyFromPropertyBag(string key, IPropertyBag bag)
        {
            bag.Values.Remove(key);
        }
    }
}
