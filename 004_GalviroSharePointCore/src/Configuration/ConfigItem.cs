/*
 * Holds one stored setting as category, key and value, and builds a relative Edit.aspx link
 * carrying the URL-encoded category and key, presumably for a listing page.
 */
using Microsoft.SharePoint.Utilities;

namespace Galviro.SharePoint.Core.Configuration
{
    public class ConfigItem
    {
        public string Category { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }

        public string EditUrl
        {
            get
            {
                return "Edit.aspx?Category=" + SPEncode.UrlEncode(Category) + "&Key=" + SPEncode.UrlEncode(Key);
            }
        }

        public string EditName
        {
            get
            {
                return "Edit";
            }
        }
    }
}
