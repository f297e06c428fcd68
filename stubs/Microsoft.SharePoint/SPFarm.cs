// Stand-in for SharePoint's farm administration objects. The farm's web applications are read
// once from farm.xml beside this assembly; everything else is held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        private static SPFarm local;
        private static readonly object localLock = new object();

        private SPFarm()
        {
            // CodeBase and not Location: a shadow-copied assembly still finds the file it was built beside.
            string folder = Path.GetDirectoryName(new Uri(typeof(SPFarm).Assembly.CodeBase).LocalPath);
            WebApplications = XDocument.Load(Path.Combine(folder, "farm.xml")).Root.Elements("webApplication")
                .Select(element => new SPWebApplication(this, new Uri((string)element.Attribute("url")), (bool)element.Attribute("administration")))
                .ToList();
            Services = new SPServiceCollection(new SPWebService(this));
            Properties = Hashtable.Synchronized(new Hashtable());
        }

        public static SPFarm Local
        {
            get
            {
                lock (localLock)
                {
                    // SharePoint's SPFarm.Local gives null on a machine joined to no farm; this
                    // stub always builds one from farm.xml on first use.
                    return local ?? (local = new SPFarm());
                }
            }
        }

        internal List<SPWebApplication> WebApplications { get; private set; }

        public SPServiceCollection Services { get; private set; }

        public Hashtable Properties { get; private set; }
    }

    public class SPServiceCollection
    {
        private readonly object[] services;

        internal SPServiceCollection(params object[] services)
        {
            this.services = services;
        }

        public T GetValue<T>()
        {
            return services.OfType<T>().FirstOrDefault();
        }
    }

    public class SPWebService
    {
        private readonly SPFarm farm;

        internal SPWebService(SPFarm farm)
        {
            this.farm = farm;
            RemoteAdministratorAccessDenied = true;
        }

        public static SPWebService ContentService
        {
            get { return SPFarm.Local.Services.GetValue<SPWebService>(); }
        }

        /// <summary>
        /// The content web applications: the administration web application is not among them.
        /// </summary>
        public IEnumerable<SPWebApplication> WebApplications
        {
            get { return farm.WebApplications.Where(webApplication => !webApplication.IsAdministrationWebApplication); }
        }

        public bool RemoteAdministratorAccessDenied { get; set; }

        /// <summary>
        /// Empty in this stub; SharePoint's Update saves the service's changed settings to the
        /// configuration database.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// The stand-in's web applications have no web.config files on disk: their modifications
        /// stay in WebConfigModifications, where they are listed and removed.
        /// </summary>
        public void ApplyWebConfigModifications()
        {
        }
    }

    public class SPWebApplication
    {
        internal SPWebApplication(SPFarm farm, Uri url, bool isAdministrationWebApplication)
        {
            Farm = farm;
            AlternateUrls = new List<SPAlternateUrl> { new SPAlternateUrl(url) };
            IsAdministrationWebApplication = isAdministrationWebApplication;
            WebConfigModifications = new Collection<SPWebConfigModification>();
            Properties = Hashtable.Synchronized(new Hashtable());
            RootWebProperties = Hashtable.Synchronized(new Hashtable());
        }

        public SPFarm Farm { get; private set; }

        public IList<SPAlternateUrl> AlternateUrls { get; private set; }

        public bool IsAdministrationWebApplication { get; private set; }

        public Collection<SPWebConfigModification> WebConfigModifications { get; private set; }

        public Hashtable Properties { get; private set; }

        internal Hashtable RootWebProperties { get; private set; }

        /// <summary>
        /// Empty in this stub; SharePoint's Update saves the web application's changes, its
        /// property bag and web.config modifications among them, to the configuration database.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPAlternateUrl
    {
        internal SPAlternateUrl(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class SPWebConfigModification
    {
        public enum SPWebConfigModificationType
        {
            EnsureChildNode,
            EnsureAttribute,
            EnsureSection
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Value { get; set; }
        public string Owner { get; set; }
        public uint Sequence { get; set; }
        public SPWebConfigModificationType Type { get; set; }

        /// <summary>
        /// Two modifications are equal when all their values are; Sequence only orders them.
        /// </summary>
        public override bool Equals(object obj)
        {
            SPWebConfigModification other = obj as SPWebConfigModification;
            return other != null && Name == other.Name && Path == other.Path && Value == other.Value
                && Owner == other.Owner && Type == other.Type;
        }

        public override int GetHashCode()
        {
            return (Name + "|" + Path + "|" + Value + "|" + Owner).GetHashCode() ^ (int)Type;
        }
    }
}
