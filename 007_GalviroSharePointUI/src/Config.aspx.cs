/*
 * Gathers configuration entries and binds them to a grid, but only on the first load of the page.
 * In Central Administration it collects the farm-level entries, then the entries of each web
 * application whose first alternate URL can be opened as a site. In any other web application it
 * shows only that web application's entries. Any exception is written in red to the info label.
 * The shared ExecutingEnvironment is destroyed when the page unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using Galviro.SharePoint.Core;
using Galviro.SharePoint.Core.Configuration;

namespace Galviro.SharePoint.UI
{
    public class Config : LayoutsPageBase
    {
        protected SPGridView gvItems;
        protected Label lblInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if(!IsPostBack)
                {
                    List<ConfigItem> items = new List<ConfigItem>();

                    // Central Administration can see every web application in the farm, while a
                    // content web application sees only itself.
                    if(SPContext.Current.Site.WebApplication.IsAdministrationWebApplication)
                    {
                        items.AddRange(ConfigManager.GetValues("Farm"));

                        SPWebService.ContentService.WebApplications.ToList().ForEach(webapp =>
                        {
                            // The first alternate URL serves as the category key for the web
                            // application, the same string that Edit.aspx offers as a target.
                            string url = webapp.AlternateUrls.First().Uri.ToString();

                            if(HasSiteCollection(url))
                            {
                                items.AddRange(ConfigManager.GetValues(url));
                            }
                        });
                    }
                    else
                    {
                        string url = SPContext.Current.Site.WebApplication.AlternateUrls.First().Uri.ToString();

                        if(HasSiteCollection(url))
                        {
                            items.AddRange(ConfigManager.GetValues(url));
                        }
                    }

                    gvItems.DataSource = items;
                    gvItems.DataBind();
                }
            }
            catch(Exception exc)
            {
                lblInfo.Text = exc.ToString();
                lblInfo.Style.Add("color", "red");
            }
        }

        /// <summary>
        /// Returns true only when an SPSite can be constructed at the URL. The site is disposed at
        /// once, and any exception, such as no site collection at that address, gives false.
        /// </summary>
        private bool HasSiteCollection(string url)
        {
            bool result= false;

            try
            {
                using(SPSite site = new SPSite(url))
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            // Tears down the shared environment after every request, because page handlers may
            // have pointed it at a web application URL.
            ExecutingEnvironment.Current.Destroy();
        }
    }
}
