using System;
using System.Security.Principal;
using Microsoft.SharePoint;
using Galviro.SharePoint.Core.Configuration;
namespace Galviro.SharePoint.Core
{
    /// <summary>
    /// Holds one shared web and a log event for the whole process. Destroy clears the instance so
    /// the next Current builds a new one.
    /// </summary>
    public class ExecutingEnvironment
    {
        private static ExecutingEnvironment instance;

        private SPWeb web;

        public event EventHandler<EventArgs<LogEntry>> Reporting = delegate { };

        private ExecutingEnvironment()
        {
            // A web is only set when running inside a request context.
            if (SPContext.Current != null)
                this.Web = SPContext.Current.Web;
        }


        public static ExecutingEnvironment Current
        {
            get
            {
                if(instance == null)
                    instance = new ExecutingEnvironment();

                return instance;
            }
        }

        public void Log(LogEntry entry)
        {
            Reporting(this, new EventArgs<LogEntry>(entry));
        }

        public SPWeb Web
        {
            get { return web; }
            private set { web = value; }
        }

        /// <summary>
        /// The site opened here is disposed by Destroy through Web.Site.
        /// </summary>
        public void SetCurrentUrl(string url)
        {
            SPSite site = new SPSite(url);
            Web = site.RootWeb;
            Web.AllowUnsafeUpdates = true;
        }

        public void SetCurrent(SPSite site)
        {
            Web = site.RootWeb;
        }

        public void Destroy()
        {
            if(Web != null)
                Web.Site.Dispose();

            instance = null;
        }
    }
}
