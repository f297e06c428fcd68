/*
 * Checks how WebConfigManager turns a feature's web.config fragment into SPWebConfigModification
 * entries on the first content web application. Each test uses a fresh GUID as owner and counts
 * only the entries with that owner. The fragment has a cleared appSettings with one key,
 * customErrors with an attribute and a child, and a runtime section holding an element in a
 * default namespace. RemoveNamespace, an XElement extension, is checked on its own.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galviro.SharePoint.Core.Configuration;
using Galviro.SharePoint.Core.Extensions;
using Microsoft.SharePoint.Administration;
using Xunit;
using ModificationType = Microsoft.SharePoint.Administration.SPWebConfigModification.SPWebConfigModificationType;

namespace Galviro.SharePoint.Core.Tests
{
    public class WebConfigManagerTests
    {
        private const string FeatureWebConfig =
            "<configuration>" +
            "<appSettings><clear /><add key='A' value='1' /></appSettings>" +
            "<system.web><customErrors mode='Off'><error statusCode='404' redirect='/404.aspx' /></customErrors></system.web>" +
            "<runtime><gcServer enabled='true' />" +
            "<assemblyBinding xmlns='urn:binding'><dependentAssembly><assemblyIdentity name='X' /></dependentAssembly></assemblyBinding>" +
            "</runtime>" +
            "</configuration>";

        private readonly SPWebApplication _application = SPWebService.ContentService.WebApplications.First();
        private readonly string _owner = Guid.NewGuid().ToString();

        private SPWebConfigModification[] Modifications()
        {
            return _application.WebConfigModifications.Where(m => m.Owner == _owner).ToArray();
        }

        /// <summary>
        /// Each Apply builds a new manager over the same fragment and disposes it right after
        /// ApplyChanges.
        /// </summary>
        private void Apply()
        {
            using (var manager = new WebConfigManager(XDocument.Parse(FeatureWebConfig), _application, _owner))
                manager.ApplyChanges();
        }

        [Fact]
        public void ApplyChangesAddsSectionsChildNodesAttributesAndNamespacedElementsOnce()
        {
            Apply();
            var modifications = Modifications();

            // Elements give EnsureSection entries named by the element under the parent's path,
            // and attributes give EnsureAttribute entries on the element's own path.
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureSection && m.Name == "appSettings" && m.Path == "configuration");
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureSection && m.Name == "customErrors" && m.Path == "configuration/system.web");
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureAttribute && m.Name == "mode" && m.Value == "Off" && m.Path == "configuration/system.web/customErrors");
            // A child with a key attribute is named by an XPath predicate on it, add[@key='A'],
            // with the serialized element as value; clear, which has no attributes, is named by
            // its bare name.
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureChildNode && m.Name == "add[@key='A']" && m.Path == "configuration/appSettings"
                && m.Value == "<add key=\"A\" value=\"1\" />");
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureChildNode && m.Name == "clear" && m.Path == "configuration/appSettings");
            // The namespaced element is addressed in the path by namespace-uri() and local-name()
            // and gets no entry under its own name. Its children form one child node whose value
            // no longer carries urn:binding.
            Assert.Contains(modifications, m => m.Type == ModificationType.EnsureChildNode
                && m.Path == "configuration/runtime/*[namespace-uri()='urn:binding' and local-name()='assemblyBinding']"
                && m.Value == "<dependentAssembly><assemblyIdentity name=\"X\" /></dependentAssembly>");
            Assert.DoesNotContain(modifications, m => m.Name == "assemblyBinding");

            Apply();
            // Applying the same fragment again must add nothing.
            Assert.Equal(modifications.Length, Modifications().Length);
        }

        [Fact]
        public void RemoveModificationsKeepsSections()
        {
            Apply();
            using (var manager = new WebConfigManager(XDocument.Parse(FeatureWebConfig), _application, _owner))
            {
                // Removal takes away this owner's child nodes and attributes but keeps the
                // sections; FindAllModications still names customErrors.
                manager.RemoveModifications();
                Assert.Contains("customErrors", manager.FindAllModications());
            }

            Assert.NotEmpty(Modifications());
            Assert.All(Modifications(), m => Assert.Equal(ModificationType.EnsureSection, m.Type));
        }

        [Fact]
        public void RemoveNamespaceStripsOnlyThatPrefixesNamespace()
        {
            var element = XElement.Parse("<a xmlns='urn:d' xmlns:p='urn:p' p:x='1'><b p:y='2' /><p:c /></a>");

            // Removing "xmlns" drops the default declaration, taking a and b out of urn:d, and
            // leaves prefix p untouched.
            var withoutDefault = element.RemoveNamespace("xmlns");
            Assert.Equal("<a xmlns:p=\"urn:p\" p:x=\"1\"><b p:y=\"2\" /><p:c /></a>", withoutDefault.ToString(SaveOptions.DisableFormatting));

            // Removing "p" strips it from the declaration, the attributes and c. c, now in no
            // namespace under a parent in urn:d, serializes with xmlns="".
            var withoutPrefix = element.RemoveNamespace("p");
            Assert.Equal("<a xmlns=\"urn:d\" x=\"1\"><b y=\"2\" /><c xmlns=\"\" /></a>", withoutPrefix.ToString(SaveOptions.DisableFormatting));

            // Both calls leave the source element's namespace as it was.
            Assert.Equal("urn:d", element.Name.NamespaceName);
        }
    }
}
