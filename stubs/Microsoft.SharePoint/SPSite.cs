// Stand-in for SharePoint's site, web and request context: a site is the root site collection
// of a web application of the stand-in farm, and its root web keeps its property bag in memory.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        /// <summary>
        /// Throws where no web application of the farm answers on the URL's scheme, host and port.
        /// </summary>
        public SPSite(string requestUrl)
        {
            string authority = new Uri(requestUrl).GetLeftPart(UriPartial.Authority);
            WebApplication = SPFarm.Local.WebApplications.FirstOrDefault(
                webApplication => webApplication.AlternateUrls[0].Uri.GetLeftPart(UriPartial.Authority) == authority);
            if (WebApplication == null)
                throw new FileNotFoundException(string.Format("The Web application at {0} could not be found.", requestUrl));
            RootWeb = new SPWeb(this);
        }

        public SPWebApplication WebApplication { get; private set; }

        public SPWeb RootWeb { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SPWeb
    {
        internal SPWeb(SPSite site)
        {
            Site = site;
        }

        public SPSite Site { get; private set; }

        public bool AllowUnsafeUpdates { get; set; }

        public Hashtable Properties
        {
            get { return Site.WebApplication.RootWebProperties; }
        }
    }

    /// <summary>
    /// The root site of the web application whose URL the current HTTP request came in on;
    /// null outside a request.
    /// </summary>
    public class SPContext
    {
        private SPContext(SPSite site)
        {
            Site = site;
        }

        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context == null ? null : new SPContext(new SPSite(context.Request.Url.ToString()));
            }
        }

        public SPSite Site { get; private set; }

        public SPWeb Web
        {
            get { return Site.RootWeb; }
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }

        public SPFeatureDefinition Definition { get; set; }
    }

    public class SPFeature
    {
        public Guid DefinitionId { get; set; }

        /// <summary>
        /// The SPWebApplication, SPSite or SPWeb that the feature is activated on.
        /// </summary>
        public object Parent { get; set; }
    }

    public class SPFeatureDefinition
    {
        public string RootDirectory { get; set; }
    }
}
