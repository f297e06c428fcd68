using System.Linq;
using System.Xml.Linq;

namespace Galviro.SharePoint.Core.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// A copy of the element whose element and attribute names no longer carry the namespace
        /// that the prefix declares, without that declaration. The prefix "xmlns" stands for the
        /// default namespace, as it is the local name of a default namespace declaration.
        /// </summary>
        public static XElement RemoveNamespace(this XElement element, string prefix)
        {
            XNamespace ns = prefix == "xmlns" ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(prefix);
            XElement copy = new XElement(element);

            foreach (XElement node in copy.DescendantsAndSelf())
            {
                if (node.Name.Namespace == ns)
                    node.Name = node.Name.LocalName;

                node.ReplaceAttributes(node.Attributes()
                    .Where(attribute => !(attribute.IsNamespaceDeclaration && attribute.Name.LocalName == prefix))
                    .Select(attribute => attribute.Name.Namespace == ns ? new XAttribute(attribute.Name.LocalName, attribute.Value) : attribute)
                    .ToList());
            }

            return copy;
        }
    }
}
