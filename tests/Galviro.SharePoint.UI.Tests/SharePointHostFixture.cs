/*
 * Starts the host executable under mono from the test output folder, after reading the two web
 * application URLs from farm.xml there. It then waits until the administration one answers. Get
 * and Post append the layouts path and the page name directly to a web application URL, so each
 * url in farm.xml needs its trailing slash. Post fetches the form first so its hidden fields can
 * go back with the caller's fields.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace Galviro.SharePoint.UI.Tests
{
    /// <summary>
    /// Starts the SharePoint host stand-in and talks to its pages over HTTP.
    /// </summary>
    public class SharePointHostFixture : IDisposable
    {
        private const string Pages = "_layouts/Galviro/SharePoint/UI/";
        private readonly Process _host;

        public SharePointHostFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var webApplications = XDocument.Load(Path.Combine(folder, "farm.xml")).Root.Elements("webApplication").ToList();
            // Single throws unless exactly one element is marked as administration, and First
            // takes the first other one. Every element needs the administration attribute, since
            // the explicit bool conversion of a missing attribute throws.
            AdminUrl = (string)webApplications.Single(w => (bool)w.Attribute("administration")).Attribute("url");
            ContentUrl = (string)webApplications.First(w => !(bool)w.Attribute("administration")).Attribute("url");

            _host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "SharePointHost.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Tries up to 121 times. The first 120 WebExceptions each wait 500 ms, about a minute
            // in all, and the filter lets the next one escape and fail the fixture.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Get(AdminUrl, "Config.aspx");
                    break;
                }
                catch (WebException) when (attempt < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string AdminUrl { get; private set; }
        public string ContentUrl { get; private set; }

        public string Get(string webApplicationUrl, string page)
        {
            using (var client = new WebClient())
                return client.DownloadString(webApplicationUrl + Pages + page);
        }

        /// <summary>
        /// Posts the page's form back as a browser does when the named button is pressed, the page's
        /// hidden fields included, and gives the page that the answer leads to.
        /// </summary>
        public string Post(string webApplicationUrl, string page, string button, NameValueCollection fields)
        {
            string form = Get(webApplicationUrl, page);
            // The pressed button is sent with its own name as its value, alongside a copy of the
            // caller's fields.
            var values = new NameValueCollection(fields) { { button, button } };
            // The pattern needs type, name, id and value in that order. Each matched value is
            // decoded from markup and replaces any caller field of the same name.
            foreach (Match hidden in Regex.Matches(form, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                values[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);

            using (var client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(webApplicationUrl + Pages + page, values));
        }

        public void Dispose()
        {
            _host.Kill();
            _host.Dispose();
        }
    }
}
