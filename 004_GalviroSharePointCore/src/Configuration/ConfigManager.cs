/*
 * Reads and writes string settings in SharePoint property bags at farm or web-application level,
 * through the IConfigManager that the service locator provides. SetValue and DeleteItem also keep
 * a '¤'-separated list of known keys, stored under its own key in the same bag. GetValues reads
 * that list to enumerate entries as ConfigItem objects. EnsureConfiguration seeds values from an
 * XML file. Web-application calls use ExecutingEnvironment.Current, so it must first be pointed at
 * a URL through SetCurrentUrl, as EnsureConfiguration and GetValues do.
 */
using System;
using System.Linq;
using Microsoft.Practices.SharePoint.Common.Configuration;
using Microsoft.Practices.SharePoint.Common.ServiceLocation;
using System.IO;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;

namespace Galviro.SharePoint.Core.Configuration
{
    public class ConfigManager
    {
        /// <summary>
        /// Key of the known-key list; because the list is written through SetValue, it ends up
        /// naming itself, and GetValues filters that entry out.
        /// </summary>
        private static string existingKeys = "_galviro_existing_keys";

        /// <summary>
        /// Each child of the root needs Key, AlwaysUpdate and ScopeTo attributes. A missing one
        /// throws NullReferenceException, and an AlwaysUpdate other than true or false makes
        /// bool.Parse throw; either ends the loop, while the finally block still restores the
        /// access setting.
        /// </summary>
        public static void EnsureConfiguration(string pathToConfigFile)
        {
            // Remote administration is allowed only while the values are written, then denied again.
            bool remoteAdministratorAccessDenied = SPWebService.ContentService.RemoteAdministratorAccessDenied;
            if (remoteAdministratorAccessDenied)
            {
                SPWebService.ContentService.RemoteAdministratorAccessDenied = false;
                SPWebService.ContentService.Update();
            }

            try
            {
                XDocument xDocument = XDocument.Parse(File.ReadAllText(pathToConfigFile, System.Text.Encoding.UTF8));
                var element = xDocument.Root;

                foreach (var configtag in element.Elements())
                {
                    var key = configtag.Attribute("Key").Value;
                    var alwaysUpdate = bool.Parse(configtag.Attribute("AlwaysUpdate").Value);
                    // Surrounding whitespace is dropped, so a value written on its own lines in
                    // the file is stored without it.
                    var value = configtag.Value.Trim();

                    if (value.Contains("<![CDATA["))
                    {
                        // Only the marker strings are removed; the text between them is kept as
                        // the value.
                        value = value.Replace("<![CDATA[", "").Replace("]]>", "");
                    }

                    var scope = configtag.Attribute("ScopeTo").Value;
                    var defValue = string.Empty;

                    // A URL in ScopeTo names the web application written; anything else means the farm.
                    if (scope.StartsWith("http")) 
                    {
                        ExecutingEnvironment.Current.SetCurrentUrl(scope);
                        // Null means the key is absent or could not be read, since GetValue
                        // returns null on errors; the file value is then written, otherwise only
                        // when AlwaysUpdate is true.
                        defValue = ConfigManager.GetValue(key, Level.WebApp);
                        if (defValue == null || alwaysUpdate)
                        {
                            ConfigManager.SetValue(key, value, Level.WebApp);
                        }
                    }
                    else 
                    {
                        defValue = ConfigManager.GetValue(key, Level.Farm);
                        if (defValue == null || alwaysUpdate)
                        {
                            ConfigManager.SetValue(key, value, Level.Farm);
                        }
                    }
                }
            }
            finally
            {
                if (remoteAdministratorAccessDenied)
                {
                    SPWebService.ContentService.RemoteAdministratorAccessDenied = true;
                    SPWebService.ContentService.Update();
                }
            }
        }

        /// <summary>
        /// Returns null when the key is absent and also on any exception, such as a web-application
        /// read with no current web, where Web.Site throws; the failure is only logged as a
        /// warning.
        /// </summary>
        public static string GetValue(string key, Level level)
        {
            string result = null;

            try {
                var serviceLocator = level == Level.WebApp ? SharePointServiceLocator.GetCurrent(ExecutingEnvironment.Current.Web.Site) : SharePointServiceLocator.GetCurrentFarm();
                var configManager = serviceLocator.GetInstance<IConfigManager>();

                // Farm reads with no current web skip SetWeb, whereas SetValue and DeleteItem call
                // it unconditionally.
                if (ExecutingEnvironment.Current.Web != null)
                    configManager.SetWeb(ExecutingEnvironment.Current.Web);

                result = configManager.GetFromPropertyBag<string>(key, configManager.GetPropertyBag(level == Level.WebApp ? ConfigLevel.CurrentSPWebApplication : ConfigLevel.CurrentSPFarm));
            } catch (Exception e) {
                ExecutingEnvironment.Current.Log(new LogEntry { Level = System.Diagnostics.TraceLevel.Warning, Message = "Could not load config value (" + key + "). Exception: " + e.ToString()});
            }

            return result;
        }

        public static void SetValue(string key, string val, Level level)
        {
            var serviceLocator = level == Level.WebApp ? SharePointServiceLocator.GetCurrent(ExecutingEnvironment.Current.Web.Site) : SharePointServiceLocator.GetCurrentFarm();
            var configManager = serviceLocator.GetInstance<IConfigManager>();

            configManager.SetWeb(ExecutingEnvironment.Current.Web);

            var propertyBag = configManager.GetPropertyBag(level == Level.WebApp ? ConfigLevel.CurrentSPWebApplication : ConfigLevel.CurrentSPFarm);
            configManager.SetInPropertyBag(key, val, propertyBag);

            // Example: the first key A on an empty list gives "¤A"; the recursive call then
            // appends the list's own name, giving "¤A¤_galviro_existing_keys"; the next call finds
            // it and stops.
            var existingKeysValue = GetValue(existingKeys, level);
            if (existingKeysValue == null) existingKeysValue = string.Empty;

            // Splitting an empty string yields one empty entry, which stays in the list; that is
            // why stored lists start with '¤'.
            var allKeys = existingKeysValue.Split('¤').ToList();
            // A key already listed is not added again, so rewriting an existing key leaves the
            // list untouched.
            if (!allKeys.Any(k => k == key))
            {
                allKeys.Add(key);
                SetValue(existingKeys, string.Join("¤", allKeys.ToArray()), level);
            }
        }

        /// <summary>
        /// Any url not starting with "http" is read at farm level. Every item gets Category set to
        /// the url as passed, and each Value comes from its own GetValue call, so a failed read
        /// yields a null Value rather than an exception.
        /// </summary>
        public static List<ConfigItem> GetValues(string url)
        {
            List<ConfigItem> list = new List<ConfigItem>();

            if (url.StartsWith("http"))
            {
                ExecutingEnvironment.Current.SetCurrentUrl(url);
                var keys = GetValue(existingKeys, Level.WebApp);

                if (!string.IsNullOrEmpty(keys))
                {
                    // Skips the empty leading entry and the list's own name, leaving only stored
                    // setting keys.
                    foreach (var k in keys.Split('¤').Where(s => !string.IsNullOrEmpty(s) && s != ConfigManager.existingKeys))
                    {
                        string key = k;
                        list.Add(new ConfigItem { Category = url, Key = key, Value = ConfigManager.GetValue(key, Level.WebApp) });
                    }
                }
            }
            else
            {
                // The farm branch calls Destroy on the current environment instead of setting a
                // URL before reading.
                ExecutingEnvironment.Current.Destroy();
                var keys = GetValue(existingKeys, Level.Farm);

                 if (!string.IsNullOrEmpty(keys))
                 {
                     foreach (var k in keys.Split('¤').Where(s => !string.IsNullOrEmpty(s) && s != ConfigManager.existingKeys))
                     {
                         string key = k;
                         list.Add(new ConfigItem { Category = url, Key = key, Value = ConfigManager.GetValue(key, Level.Farm) });
                     }
                 }

            }

            return list;
        }

        /// <summary>
        /// Removes the key from the property bag first, then from the known-key list; a key not in
        /// the list leaves the list as it is.
        /// </summary>
        public static void DeleteItem(string key, Level level)
        {
            var serviceLocator = level == Level.WebApp ? SharePointServiceLocator.GetCurrent(ExecutingEnvironment.Current.Web.Site) : SharePointServiceLocator.GetCurrentFarm();
            var configManager = serviceLocator.GetInstance<IConfigManager>();
            configManager.SetWeb(ExecutingEnvironment.Current.Web);

            var propertyBag = configManager.GetPropertyBag(level == Level.WebApp ? ConfigLevel.CurrentSPWebApplication : ConfigLevel.CurrentSPFarm);
            configManager.RemoveKeyFromPropertyBag(key, propertyBag);

            var existingKeysValue = GetValue(existingKeys, level);
            if (existingKeysValue == null) existingKeysValue = string.Empty;

            var allKeys = existingKeysValue.Split('¤').ToList();
            if (allKeys.Any(k => k == key))
            {
                // Remove drops only the first match, which is enough because SetValue never lists
                // a key twice.
                allKeys.Remove(key);
                // Goes through SetValue, whose own check finds the list name already listed, so it
                // does not recurse further.
                SetValue(existingKeys, string.Join("¤", allKeys.ToArray()), level);
            }
        }
    }
}
