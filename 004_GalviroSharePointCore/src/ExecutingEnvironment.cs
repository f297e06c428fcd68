using System;
using System.Security.Principal;
using System.Web;
using Microsoft.SharePoint;
using Galviro.SharePoint.Core.Configuration;
namespace Galviro.SharePoint.Core
{
    /// <summary>
    /// Holds one web and a log event for each request, or for the whole process outside a request.
    /// Destroy clears the instance so the next Current builds a new one.
    /// </summary>
    public class ExecutingEnvironment
    {
        private static ExecutingEnvironment instance;
        private static readonly object instanceLock = new object();

        private SPWeb web;
        private SPSite openedSite;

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
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    ExecutingEnvironment current = context.Items[typeof(ExecutingEnvironment)] as ExecutingEnvironment;
                    if (current == null)
                        context.Items[typeof(ExecutingEnvironment)] = current = new ExecutingEnvironment();
                    return current;
                }

                lock (instanceLock)
                {
                    if(instance == null)
                        instance = new ExecutingEnvironment();

                    return instance;
                }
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
        /// The site opened here is disposed when another site is set, or by Destroy.
        /// </summary>
        public void SetCurrentUrl(string url)
        {
            SPSite site = new SPSite(url);
            DisposeOpenedSite();
            openedSite = site;
            Web = site.RootWeb;
            Web.AllowUnsafeUpdates = true;
        }

        public void SetCurrent(SPSite site)
        {
            DisposeOpenedSite();
            Web = site.RootWeb;
        }

        /// <summary>
        /// The request's own site and a site handed to SetCurrent belong to their owners and stay open.
        /// </summary>
        public void Destroy()
        {
            DisposeOpenedSite();

            if (HttpContext.Current != null)
                HttpContext.Current.Items.Remove(typeof(ExecutingEnvironment));
            else
                lock (instanceLock)
                    instance = null;
        }

        private void DisposeOpenedSite()
        {
            if (openedSite != null)
                openedSite.Dispose();
            openedSite = null;
        }
    }
}
