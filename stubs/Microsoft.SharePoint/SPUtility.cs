// Stand-in for SharePoint's encoding and redirect helpers and its two page base classes.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        /// <summary>
        /// Escapes every character that is not allowed in a URL's data, '/' and ':' included.
        /// </summary>
        public static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value);
        }

        public static string UrlDecodeAsUrl(string value)
        {
            return Uri.UnescapeDataString(value);
        }
    }

    public enum SPRedirectFlags
    {
        Default
    }

    public static class SPUtility
    {
        /// <summary>
        /// Ends the request with a redirect, without aborting the thread of the page that asks for it.
        /// </summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            context.Response.Redirect(url, false);
            context.ApplicationInstance.CompleteRequest();
            return true;
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
    }

    public class SPGridView : GridView
    {
    }
}
