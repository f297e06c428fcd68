/*
 * Turns a web.config-shaped XML document into SharePoint web.config modifications on one web
 * application, all stamped with a single owner key, and can also remove or list such
 * modifications. The document comes either from the caller or from the web.config file in a
 * feature's root folder. A caller builds the manager, calls ApplyChanges to queue modifications,
 * calls Commit to save the web application and push the changes out, and then disposes it so the
 * accumulated log is raised through Reporting. ApplyChanges handles namespace-declaring elements
 * first and removes them from the in-memory document, then walks the remaining descendants. A
 * shared sequence counter and the attributemode flag carry state between calls and shape the
 * Sequence numbers and XPath paths of later modifications.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Galviro.SharePoint.Core.Extensions;

namespace Galviro.SharePoint.Core.Configuration
{
    /// <summary>
    /// Messages are only buffered while the manager is used; they reach subscribers only when
    /// Dispose runs, so wrapping the manager in a using block delivers the log.
    /// </summary>
    public class WebConfigManager : IDisposable
    {
        /// <summary>
        /// Collects every progress and error message; removal and commit failures are written here
        /// instead of being thrown.
        /// </summary>
        private StringWriter log;
        private XDocument webconfig;
        private SPWebApplication application;
        private string owner;
        /// <summary>
        /// Incremented once for each modification built, including ones later skipped as
        /// duplicates, and never reset, so repeated ApplyChanges calls keep numbering upward from
        /// where the last call stopped.
        /// </summary>
        private uint sequence = 0;
        /// <summary>
        /// Once ApplyChanges(true) sets it, it stays true for the rest of the instance's life, so
        /// BuildXPathFrom then keeps each element's own name in its paths.
        /// </summary>
        private bool attributemode = false;
        /// <summary>
        /// Starts with an empty delegate so Dispose can raise it with no null check; the argument
        /// is the whole log text.
        /// </summary>
        public event EventHandler<EventArgs<string>> Reporting = delegate { };

        /// <summary>
        /// Each constructor chains here, so the log writer exists before any other step can write
        /// to it.
        /// </summary>
        private WebConfigManager()
        {
            log = new StringWriter();
        }


        private WebConfigManager(XDocument webconfig, SPWebApplication application) : this()
        {
            this.webconfig = webconfig;
            this.application = application;
        }

        /// <summary>
        /// The caller supplies both the document and the application, so no file is read and the
        /// owner is taken exactly as given.
        /// </summary>
        public WebConfigManager(XDocument webconfig, SPWebApplication application, string owner) : this(webconfig, application)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The owner is the feature definition id as text, so RemoveModifications and
        /// FindAllModications later select exactly the modifications queued under that feature.
        /// </summary>
        public WebConfigManager(XDocument webconfig, SPWebApplication application, SPFeatureReceiverProperties properties) : this(webconfig, application)
        {
            owner = properties.Feature.DefinitionId.ToString();
        }

        /// <summary>
        /// A web-application-scoped feature supplies the application directly; otherwise the site
        /// or web parent is used, and a FileNotFoundException escapes if neither matches.
        /// </summary>
        public WebConfigManager(SPFeatureReceiverProperties properties) : this()
        {
            owner = properties.Feature.DefinitionId.ToString();

            application = (properties.Feature.Parent as SPWebApplication);
            if (application == null)
            {
                log.WriteLine("Trying to extract the webapplication from SPFeatureReceiverProperties");
                ExtractWebApplicationFrom(properties);
            }


            // Runs after the application is resolved, so a scope failure throws before any file is
            // read.
            ReadWebConfigFromFeatureDirectory(properties);
        }



        /// <summary>
        /// Unlike Remove, this takes every modification of any owner and type, EnsureSection
        /// included; the snapshot array lets the loop change the live collection safely, and
        /// nothing takes effect until Commit.
        /// </summary>
        public void RemoveAllModifications()
        {
            log.WriteLine("Removing all modifications");

            SPWebConfigModification[] modifications = application.WebConfigModifications.ToArray();
            
            for (int i = 0; i < modifications.Length; i++)
            {
                SPWebConfigModification Config = modifications[i];

                // Each removal has its own try, so one failure is logged and the remaining
                // modifications are still removed.
                try
                {
                    log.WriteLine("Removing modification named '{0}'", Config.Name);
                    application.WebConfigModifications.Remove(Config);
                }
                catch (Exception e)
                {
                    log.WriteLine("# An error occured when removing modification '{0}' {2}# {1}", Config.Name, e, Environment.NewLine);
                }
            }
        }

        public void RemoveModifications()
        {
            log.WriteLine("Removing all modifications made by owner '{0}'", owner);
            // Removes the entries whose Owner equals this manager's owner, subject to the section
            // rule in Remove.
            Remove(Modification => Modification.Owner == owner);
        }

        /// <summary>
        /// EnsureSection entries are filtered out before match is applied, so sections always
        /// survive; for example, an owner filter over one section and one child node removes only
        /// the child node.
        /// </summary>
        public void Remove(Func<SPWebConfigModification, bool> match)
        {
            SPWebConfigModification[] modifications = application.WebConfigModifications
                                                        .Where(Config => Config.Type != SPWebConfigModification.SPWebConfigModificationType.EnsureSection)
                                                        .Where(match)
                                                        .ToArray();

            for (int i = 0; i < modifications.Length; i++)
            {
                SPWebConfigModification Config = modifications[i];

                try
                {
                    log.WriteLine("Removing modification named '{0}'", Config.Name);
                    application.WebConfigModifications.Remove(Config);
                }
                catch (Exception e)
                {
                    log.WriteLine("# An error occured when removing modification '{0}' {2}# {1}", Config.Name, e, Environment.NewLine);
                }
            }
        }

        public void ApplyChanges()
        {
            ApplyChanges(false);
        }


        /// <summary>
        /// Queues modifications without saving them. In the default mode, elements with child
        /// elements become EnsureSection plus one EnsureAttribute per attribute, and leaf elements
        /// become EnsureChildNode; in attribute mode, each element with attributes gives a single
        /// EnsureAttribute.
        /// </summary>
        public void ApplyChanges(bool attributesOnly)
        {
            log.WriteLine("Applying all changes found in feature web.config file");

            // Must come first because it removes the namespaced elements from the document, and
            // the later FindConfigurationNodes queries re-read the tree and no longer see them.
            HandleElementsWithNamespaces();

            if (attributesOnly)
            {
                // Set before the paths are built, so each attribute path ends at its own element
                // instead of at the parent.
                attributemode = true;
                AddModifications(FindConfigurationNodes().Where(node => node.HasAttributes), SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute);
            }
            else
            {
                AddModifications(FindConfigurationNodes().Where(node => node.HasElements), SPWebConfigModification.SPWebConfigModificationType.EnsureSection);
                AddModifications(FindConfigurationNodes().Where(node => !node.HasElements), SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode);
            }
        }

        public string FindAllModications()
        {
            log.WriteLine("Trying to find all modifications made by owner '{0}'", owner);
            // Returns an empty string when this owner has no modifications.
            return FindAllModications(Modification => Modification.Owner == owner);
        }

        public string FindAllModications(Func<SPWebConfigModification, bool> match)
        {
            SPWebConfigModification[] modifications = application.WebConfigModifications
                                                        .Where(match)
                                                        .ToArray();

            StringBuilder sb = new StringBuilder(modifications.Length);

            foreach (SPWebConfigModification modification in modifications)
            {
                // Each entry takes five lines followed by one blank line.
                sb.AppendFormat("Name: {0}{5}XPath: {1} {5}Value: {2}{5}Type:{3}{5}Owner:{4}{5}{5}", 
                    modification.Name, modification.Path, modification.Value, modification.Type, modification.Owner, Environment.NewLine);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Update persists the modification collection first, so ApplyWebConfigModifications on the
        /// farm's web service sees it when it writes the files; failures are only logged, so a
        /// caller learns of them through Reporting.
        /// </summary>
        public void Commit()
        {
            try
            {
                application.Update();
                application.Farm.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
                log.WriteLine("All updates committed successfully");
            }
            catch (Exception e)
            {
                log.WriteLine("# An error occured when commiting modifications {1}# {0}", e, Environment.NewLine);
            }
        }


        /// <summary>
        /// Flushes and raises the log before closing the writer; any logging method called after
        /// this writes to a closed StringWriter and throws.
        /// </summary>
        public void Dispose()
        {
            log.Flush();

            Reporting(this, new EventArgs<string>(log.ToString()));

            log.Close();
        }

        private void HandleElementsWithNamespaces()
        {
            List<XElement> remove = new List<XElement>();

            // This query is lazy over the same tree, so elements are collected in remove and
            // detached only after the loop finishes.
            var elements =  FindConfigurationNodes()
                            .Attributes()
                            .Where(attribute => attribute.IsNamespaceDeclaration)
                            .Select(attribute => new { node = attribute.Parent, attribute })
                            .Select(f => new{ OrginalNode = f.node, NamespaceUri = f.attribute.Value, WithoutNamespace = f.node.RemoveNamespace(f.attribute.Name.LocalName)});

            foreach (var element in elements)
            {
                log.WriteLine("Found element '{0}' which has namespace '{1}'. This needs special handling.", element.OrginalNode.Name.LocalName, element.NamespaceUri);

                var xpath = string.Format("{0}/*[namespace-uri()='{1}' and local-name()='{2}']", BuildXPathFrom(element.OrginalNode), element.NamespaceUri, element.WithoutNamespace.Name.LocalName);

                log.WriteLine("Rewrote path as '{0}'.", xpath);

                // Only children without their own attributes become modifications, and each one is
                // keyed by the first attribute of its first child element.
                var childelements = element.WithoutNamespace.Elements()
                                            .Where(child => !child.HasAttributes);

                log.WriteLine("Number of childnodes to add: {0}", childelements.Count());

                foreach (var node in childelements)
                {
                    log.WriteLine("Handling childnode '{0}'", node.Name.LocalName);

                    var child = node.Elements().FirstOrDefault();

                    if (child == null)
                    {
                        log.WriteLine("Section '{0}' has no elements.", node.Name.LocalName);
                        continue;
                    }

                    var keyvaluepair = child.FirstAttribute;

                    if (keyvaluepair == null)
                    {
                        log.WriteLine("Section '{0}' has no attributes.", node.Name.LocalName);
                        continue;
                    }

                    // For dependentAssembly holding assemblyIdentity name="Foo", the Name ends in
                    // [@name='Foo']/parent::*, which selects the dependentAssembly that owns that
                    // identity; Value is the whole child written without formatting.
                    var modification = new SPWebConfigModification
                    {
                        Path = xpath,
                        Sequence = sequence++,
                        Owner = owner,
                        Name = string.Format("*[namespace-uri()='{0}' and local-name()='{1}']/*[namespace-uri()='{0}' and local-name()='{2}'][@{3}='{4}']/parent::*",
                                    element.NamespaceUri, node.Name.LocalName, child.Name.LocalName, keyvaluepair.Name.LocalName, keyvaluepair.Value),
                        Value = node.ToString(SaveOptions.DisableFormatting)
                    };

                    // Skips any entry the collection already holds as equal, so activating the
                    // feature again adds no copy.
                    if (application.WebConfigModifications.Any(Config => Config.Equals(modification)))
                    {
                        log.WriteLine("The modification '{0}' has already been added to the collection of modifications", modification.Name);
                        continue;
                    }

                    log.WriteLine("Adding modication('{1}') '{0}' to the collection of modifications", modification.Name, modification.Type.ToString());
                    application.WebConfigModifications.Add(modification);
                }

                // The namespaced element is removed even when none of its children were added, so
                // the later passes never build modifications for it or its descendants.
                remove.Add(element.OrginalNode);
            }

            remove.ForEach(node => 
            {
                log.WriteLine("Removing node '{0}' from the in-memory representation of the config file. ", node.Name.LocalName);
                node.Remove();
            });
        }

        /// <summary>
        /// elements is a lazy query that Count and the loop each enumerate, and both see the same
        /// tree because nothing is removed here.
        /// </summary>
        private void AddModifications(IEnumerable<XElement> elements, SPWebConfigModification.SPWebConfigModificationType modificationType)
        {
            log.WriteLine("Adding modifications of type '{0}'", modificationType.ToString());
            log.WriteLine("Found '{0}' results in feature web.config file", elements.Count());

            foreach (XElement element in elements)
            {
                // The Sequence is taken before any attribute sub-modifications, so a section
                // always numbers lower than its own attributes.
                SPWebConfigModification modification = new SPWebConfigModification
                {
                    Path = BuildXPathFrom(element),
                    Sequence = sequence++,
                    Owner = owner
                };

                List<SPWebConfigModification> mods = new List<SPWebConfigModification>();

                switch (modificationType)
                {
                    case SPWebConfigModification.SPWebConfigModificationType.EnsureSection:
                        modification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureSection;
                        modification.Value = element.Name.LocalName;
                        modification.Name = element.Name.LocalName;

                        // attributemode is flipped around each BuildXPathFrom call so the
                        // attribute path keeps the element's name; for a pages element under
                        // system.web, the section path is configuration/system.web and the
                        // attribute path is configuration/system.web/pages.
                        foreach (XAttribute attribute in element.Attributes())
                        {
                            attributemode = !attributemode;

                            SPWebConfigModification subModification = new SPWebConfigModification
                            {
                                Path = BuildXPathFrom(element),
                                Sequence = sequence++,
                                Owner = owner
                            };

                            subModification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute;
                            subModification.Value = attribute.Value;
                            subModification.Name = attribute.Name.LocalName;

                            mods.Add(subModification);

                            attributemode = !attributemode;
                        }
                        break;

                    case SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode:
                        modification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;
                        modification.Value = element.ToString(SaveOptions.DisableFormatting);
                        // A leaf element is named by its first attribute; for example, add with
                        // name="X" is named add[@name='X']. One without attributes is named by itself.
                        modification.Name = element.FirstAttribute == null ? element.Name.LocalName
                            : string.Format("{0}[@{1}='{2}']", element.Name.LocalName, element.FirstAttribute.Name.LocalName, element.FirstAttribute.Value);
                        break;
                    // Only the first attribute is used; any further attributes on the element
                    // produce nothing.
                    case SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute:
                        modification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute;
                        modification.Value = element.FirstAttribute.Value;
                        modification.Name = element.FirstAttribute.Name.LocalName;
                        break;
                }



                // The section or node is checked on its own, and the attribute sub-modifications
                // are checked one by one below, so missing attributes are still added when the
                // section already exists.
                if (application.WebConfigModifications.Any(Config => Config.Equals(modification)))
                {
                    log.WriteLine("The modification '{0}' has already been added to the collection of modifications", modification.Name);
                }
                else
                {
                    log.WriteLine("Adding modication('{1}') '{0}' to the collection of modifications", modification.Name, modification.Type.ToString());
                    application.WebConfigModifications.Add(modification);
                }

                foreach (SPWebConfigModification mod in mods)
                {
                    if (!application.WebConfigModifications.Any(Config => Config.Equals(mod)))
                    {
                        log.WriteLine("Adding modication('{1}') '{0}' to the collection of modifications", modification.Name, modification.Type.ToString());
                        application.WebConfigModifications.Add(mod);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up to the root collecting local names, so namespace prefixes are lost, then
        /// reverses them to root-first order. For an add element under appSettings, this gives
        /// configuration/appSettings: the parent in which the child is ensured.
        /// </summary>
        private string BuildXPathFrom(XElement node)
        {
            string name = node.Name.LocalName;

            List<string> elements = new List<string>();

            while (node != null)
            {
                if (node.HasAttributes && !attributemode)
                    elements.Add(node.Name.LocalName);
                else
                    elements.Add(node.Name.LocalName);
                
                node = node.Parent;
            }

            elements.Reverse();

            // A lone root name is kept even outside attribute mode, so the path is never empty.
            if (!attributemode && elements.Count > 1)
                elements.RemoveAt(elements.Count - 1);

            string xpath = string.Join("/", elements.ToArray());

            log.WriteLine("Building XPath from node '{0}' as '{1}'", name, xpath);

            // This is a case-sensitive substring test, so any name containing "remove" gets a
            // leading slash, which makes the path absolute; for example,
            // /configuration/system.web/httpModules.
            if (name.Contains("remove"))
            {
                xpath = "/" + xpath;
            }

            return xpath;
        }

        /// <summary>
        /// Site-collection scope is tried before web scope; for a web, the application is reached
        /// through its containing site.
        /// </summary>
        private void ExtractWebApplicationFrom(SPFeatureReceiverProperties properties)
        {
            SPSite site = properties.Feature.Parent as SPSite;
            if (site == null)
            {
                SPWeb web = properties.Feature.Parent as SPWeb;

                if (web == null)
                {
                    log.WriteLine("# Failed to find webapplication from SPFeatureReceiverProperties. The feature will fail.");
                    throw new FileNotFoundException("Failed to find webapplication from SPFeatureReceiverProperties. The feature will fail.");
                }

                log.WriteLine("Found webapplication from site. Feature scoped as web.");
                application = web.Site.WebApplication;
                return;
            }

            log.WriteLine("Found webapplication from sitecollection. Feature scoped as sitecollection.");
            application = site.WebApplication;
        }

        /// <summary>
        /// XDocument.Load throws when the file is missing or is not well-formed XML, and that
        /// exception leaves the constructor.
        /// </summary>
        private void ReadWebConfigFromFeatureDirectory(SPFeatureReceiverProperties properties)
        {
            string webconfigpath = Path.Combine(properties.Definition.RootDirectory, "web.config");

            log.WriteLine("Looking for web.config file at '{0}'", webconfigpath);

            webconfig = XDocument.Load(webconfigpath);

            if (webconfig == null)
            {
                log.WriteLine("web.config file was not found.");
                throw new FileNotFoundException("web.config file was not found");
            }

            log.WriteLine("web.config file found");
        }

        /// <summary>
        /// Descendants excludes the root element, so the root never becomes a modification itself
        /// and only appears inside built paths; each call re-reads the current tree.
        /// </summary>
        private IEnumerable<XElement> FindConfigurationNodes()
        {
            return webconfig.Root.Descendants();
        }
    }
}
