/*
 * Adds, edits or deletes a single configuration value at farm or web application level. The target
 * list holds one first alternate URL per web application in Central Administration, or only the
 * current web application elsewhere. For an edit, the query string preselects the target and key
 * and loads the stored value. Save and Delete choose the level from the selected target, set or
 * reset ExecutingEnvironment.Current to match, call ConfigManager, and return to Config.aspx.
 * OnUnload destroys that environment again.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Galviro.SharePoint.Core;
using Galviro.SharePoint.Core.Configuration;

namespace Galviro.SharePoint.UI.Layouts.Galviro.SharePoint.UI
{
    public class Edit : LayoutsPageBase
    {
        protected Label lblInfo;
        protected DropDownList ddlTarget;
        protected TextBox tbKey;
        protected TextBox tbSetValue;
        protected Button btnSave;
        protected Button btnDelete;
        protected Button btnCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Handlers are attached on every load, postbacks included, because click events
                // are raised after Page_Load. Attaching them only on the first load would leave
                // Save, Delete and Cancel doing nothing.
                btnCancel.Click += new EventHandler(btnCancel_Click);
                btnSave.Click += new EventHandler(btnSave_Click);
                btnDelete.Click += new EventHandler(btnDelete_Click);

                if(!IsPostBack)
                {
                    //Adding possible values
                    if(SPContext.Current.Site.WebApplication.IsAdministrationWebApplication)
                    {
                        SPWebService.ContentService.WebApplications.ToList().ForEach(webapp =>
                            {
                                ddlTarget.Items.Add(webapp.AlternateUrls.First().Uri.ToString());
                            });
                    }
                    else
                    {
                        // Leaves exactly one target, the current web application, so the page
                        // cannot write to another web application.
                        ddlTarget.Items.Clear();
                        ddlTarget.Items.Add(SPContext.Current.Site.WebApplication.AlternateUrls.First().Uri.ToString());
                    }

                    //If this is an edit request
                    if(base.Request["Category"] != null)
                    {
                        // Category and Key arrive URL-encoded in the query string, and the decoded
                        // Category becomes the selected target.
                        ddlTarget.SelectedValue = SPEncode.UrlDecodeAsUrl(Request["Category"]);
                        tbKey.Text = SPEncode.UrlDecodeAsUrl(Request["Key"]);
                        if(ddlTarget.SelectedValue.StartsWith("http"))
                        {
                            ExecutingEnvironment.Current.SetCurrentUrl(ddlTarget.SelectedValue);
                            tbSetValue.Text = ConfigManager.GetValue(tbKey.Text, Level.WebApp);
                        }
                        else
                        {
                            ExecutingEnvironment.Current.Destroy();
                            tbSetValue.Text = ConfigManager.GetValue(tbKey.Text, Level.Farm);
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                lblInfo.Text = exc.ToString();
                lblInfo.Style.Add("color", "red");
            }
        }

        void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // This applies the same target rule as Page_Load. The default is Farm, and it
                // switches to WebApp only when the selected target starts with http.
                Level lvl = Level.Farm;
                if(ddlTarget.SelectedValue.StartsWith("http"))
                {
                    ExecutingEnvironment.Current.SetCurrentUrl(ddlTarget.SelectedValue);
                    lvl = Level.WebApp;
                }
                else
                    ExecutingEnvironment.Current.Destroy();

                // Deletes the key from the level just chosen. For WebApp, that relies on the
                // preceding SetCurrentUrl call.
                ConfigManager.DeleteItem(tbKey.Text, lvl);

                // Returns to the list only after a successful delete. On failure, the catch keeps
                // the user on this page with the error shown.
                SPUtility.Redirect("Config.aspx", SPRedirectFlags.Default, this.Context);
            }
            catch(Exception exc)
            {
                lblInfo.Text = exc.ToString();
                lblInfo.Style.Add("color", "red");
            }
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                Level lvl = Level.Farm;
                if(ddlTarget.SelectedValue.StartsWith("http"))
                {
                    ExecutingEnvironment.Current.SetCurrentUrl(ddlTarget.SelectedValue);
                    lvl = Level.WebApp;
                }
                else
                    ExecutingEnvironment.Current.Destroy();

                // Stores the text box contents under the key at the chosen level. Nothing here
                // checks the key or value for emptiness.
                ConfigManager.SetValue(tbKey.Text, tbSetValue.Text, lvl);

                SPUtility.Redirect("Config.aspx", SPRedirectFlags.Default, this.Context);
            }
            catch(Exception exc)
            {
                lblInfo.Text = exc.ToString();
                lblInfo.Style.Add("color", "red");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves without touching the stored configuration.
            SPUtility.Redirect("Config.aspx", SPRedirectFlags.Default, this.Context);
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            // Resets the shared environment so the URL set by a handler does not outlast the
            // request.
            ExecutingEnvironment.Current.Destroy();
        }
    }
}
