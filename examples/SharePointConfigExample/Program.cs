using System;
using System.IO;
using System.Linq;
using System.Web;
using Galviro.SharePoint.Core;
using Galviro.SharePoint.Core.Configuration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SharePointConfigExample
{
    /// <summary>
    /// Does what a feature receiver does with Galviro.SharePoint.Core, on the SharePoint stand-in:
    /// ensures the feature's configuration values, then applies and removes its web.config changes.
    /// </summary>
    public static class Program
    {
        private static readonly Guid FeatureId = new Guid("5c7f3a52-9e7b-4c0e-8f1e-2d6b1f0a9c11");

        public static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // ContentService leaves out the administration web application, so this is the first
            // non-administration entry in farm.xml.
            SPWebApplication webApplication = SPWebService.ContentService.WebApplications.First();
            string url = webApplication.AlternateUrls.First().Uri.ToString();

            // The feature is activated from a page of the web application's root site, and runs
            // inside that page's request.
            HttpContext.Current = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(TextWriter.Null));
            ExecutingEnvironment.Current.Reporting += (sender, e) => Console.WriteLine("{0}: {1}", e.Value.Level, e.Value.Message);

            ConfigManager.EnsureConfiguration(Path.Combine(folder, "Configuration.xml"));
            foreach (ConfigItem item in ConfigManager.GetValues("Farm").Concat(ConfigManager.GetValues(url)))
                Console.WriteLine("{0} | {1} = {2}", item.Category, item.Key, item.Value);

            var properties = new SPFeatureReceiverProperties
            {
                Feature = new SPFeature { DefinitionId = FeatureId, Parent = webApplication },
                Definition = new SPFeatureDefinition { RootDirectory = Path.Combine(folder, "Feature") }
            };
            using (var manager = new WebConfigManager(properties))
            {
                manager.Reporting += (sender, e) => Console.WriteLine("--- Reporting log ---" + Environment.NewLine + e.Value);

                manager.ApplyChanges();
                manager.Commit();
                Console.WriteLine("--- Modifications ---" + Environment.NewLine + manager.FindAllModications());
                manager.RemoveModifications();
                manager.Commit();
                Console.WriteLine("--- Left after RemoveModifications ---" + Environment.NewLine + manager.FindAllModications());
            }
        }
    }
}
