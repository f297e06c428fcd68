using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Galviro.SharePoint.Core;
using Galviro.SharePoint.Core.Configuration;
using Microsoft.SharePoint.Administration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galviro.SharePoint.Core.Tests
{
    public class ConfigManagerTests : IDisposable
    {
        private readonly string _url = Url(SPWebService.ContentService.WebApplications.First());
        /// <summary>
        /// Single throws unless exactly one webApplication in farm.xml has administration set to
        /// true; its url attribute is used as is.
        /// </summary>
        private readonly string _adminUrl = (string)XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml"))
            .Root.Elements("webApplication").Single(w => (bool)w.Attribute("administration")).Attribute("url");
        private readonly string _key = "Test." + Guid.NewGuid().ToString("N");

        public ConfigManagerTests()
        {
            // Inside a request on the content web application's root site, as its pages run.
            HttpContext.Current = new HttpContext(new HttpRequest("", _url, ""), new HttpResponse(TextWriter.Null));
            ExecutingEnvironment.Current.Destroy();
        }

        public void Dispose()
        {
            ExecutingEnvironment.Current.Destroy();
            HttpContext.Current = null;
        }

        internal static string Url(SPWebApplication webApplication)
        {
            // Serves both as the request URL and as the category under which GetValues lists this
            // web application's values.
            return webApplication.AlternateUrls.First().Uri.ToString();
        }

        [Fact]
        public void ValuesAreSetReadListedAndDeletedAtFarmAndWebApplicationLevel()
        {
            ConfigManager.SetValue(_key, "farm value", Level.Farm);
            ConfigManager.SetValue(_key, "web application value", Level.WebApp);

            Assert.Equal("farm value", ConfigManager.GetValue(_key, Level.Farm));
            Assert.Equal("web application value", ConfigManager.GetValue(_key, Level.WebApp));
            // GetValues takes "Farm" for farm values and a web application URL for that
            // application's; each item's Category repeats the argument.
            Assert.Single(ConfigManager.GetValues("Farm"), item => item.Key == _key && item.Value == "farm value" && item.Category == "Farm");
            Assert.Single(ConfigManager.GetValues(_url), item => item.Key == _key && item.Value == "web application value" && item.Category == _url);
            // Keys starting with _galviro are kept out of the listing.
            Assert.DoesNotContain(ConfigManager.GetValues(_url), item => item.Key.StartsWith("_galviro"));

            ConfigManager.DeleteItem(_key, Level.WebApp);
            Assert.DoesNotContain(ConfigManager.GetValues(_url), item => item.Key == _key);
            Assert.Null(ConfigManager.GetValue(_key, Level.WebApp));
            // Deleting at web application level leaves the farm value of the same key in place.
            Assert.Contains(ConfigManager.GetValues("Farm"), item => item.Key == _key);

            ConfigManager.DeleteItem(_key, Level.Farm);
            Assert.DoesNotContain(ConfigManager.GetValues("Farm"), item => item.Key == _key);
        }

        [Fact]
        public void ALaterRequestSeesItsOwnWebApplicationAndTheSameFarmValues()
        {
            ConfigManager.SetValue(_key, "farm value", Level.Farm);
            ConfigManager.SetValue(_key, "web application value", Level.WebApp);

            // The next request comes in on the administration web application.
            HttpContext.Current = new HttpContext(new HttpRequest("", _adminUrl, ""), new HttpResponse(TextWriter.Null));

            // No Destroy before this: the web application level follows the new HttpContext by
            // itself. The value set on the content web application is not seen, while the farm
            // value is.
            Assert.Null(ConfigManager.GetValue(_key, Level.WebApp));
            Assert.Equal("farm value", ConfigManager.GetValue(_key, Level.Farm));
        }

        [Fact]
        public void EnsureConfigurationOverwritesOnlyWhereAlwaysUpdateIsSet()
        {
            ConfigManager.SetValue(_key + ".Always", "old", Level.Farm);
            ConfigManager.SetValue(_key + ".Once", "old", Level.Farm);
            string file = Path.GetTempFileName();
            // Three cases: AlwaysUpdate true overwrites an existing value, false keeps it, and a
            // ScopeTo holding a URL writes to that web application. The CDATA content is stored as
            // its inner text.
            File.WriteAllText(file,
                "<Configuration>" +
                "<Config Key='" + _key + ".Always' AlwaysUpdate='true' ScopeTo='Farm'>new</Config>" +
                "<Config Key='" + _key + ".Once' AlwaysUpdate='false' ScopeTo='Farm'>new</Config>" +
                "<Config Key='" + _key + ".App' AlwaysUpdate='false' ScopeTo='" + _adminUrl + "'><![CDATA[<b>x</b>]]></Config>" +
                "</Configuration>");
            try
            {
                ConfigManager.EnsureConfiguration(file);
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal("new", ConfigManager.GetValue(_key + ".Always", Level.Farm));
            Assert.Equal("old", ConfigManager.GetValue(_key + ".Once", Level.Farm));
            // Loading the file also leaves RemoteAdministratorAccessDenied true on the content
            // service.
            Assert.True(SPWebService.ContentService.RemoteAdministratorAccessDenied);
            Assert.Null(ConfigManager.GetValue(_key + ".App", Level.Farm));

            // The value is written to the web application that ScopeTo names, not the request's.
            ExecutingEnvironment.Current.Destroy();
            // After Destroy the environment is back on the request's content web application,
            // where the key is absent; SetCurrentUrl moves it to the administration one.
            Assert.Null(ConfigManager.GetValue(_key + ".App", Level.WebApp));
            ExecutingEnvironment.Current.SetCurrentUrl(_adminUrl);
            Assert.Equal("<b>x</b>", ConfigManager.GetValue(_key + ".App", Level.WebApp));
        }
    }
}
