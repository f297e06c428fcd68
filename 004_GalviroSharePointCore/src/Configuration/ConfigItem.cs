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
                // Category and Key go through different SPEncode methods, so they are escaped
                // differently.
                return "Edit.aspx?" + "Category=" + SPEncode.UrlEncode(Category) + "&Key=" + SPEncode.UrlEncodeAsUrl(Key);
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
