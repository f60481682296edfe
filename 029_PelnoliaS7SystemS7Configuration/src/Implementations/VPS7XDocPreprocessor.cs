/*
 * Expands template elements inside a loaded XML document, changing it in place. Process collects
 * the root's template children and every include element, checks that each include names an
 * existing template, and copies that template's children into the include's parent. It then
 * applies the include's diff children in fixed passes by kind. Finally it deletes all template and
 * include elements.
 */
namespace Pelnolia.S7System.S7Configuration.Implementations {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    public class VPS7XDocPreprocessor {

        /// <summary>
        /// Snapshot of one template; Nodes is a lazy sequence that is read only when enumerated.
        /// </summary>
        public class Template {
            public string Id { get; set; }
            public XElement Self { get; set; }
            public IEnumerable<XElement> Nodes { get; set; }
        }
        /// <summary>
        /// Parent is the element that receives the template copies and serves as the XPath context
        /// for this include's diffs.
        /// </summary>
        public class Include {
            public string Id { get; set; }
            public XElement Self { get; set; }
            public XElement Parent { get; set; }
            public IEnumerable<XElement> DiffNodes { get; set; }
        }

        public static void Process(XDocument xDoc) {
            // The lists are materialized so that the records stay fixed while later steps change
            // the document.
            var templates = GetTemplates(xDoc).ToList();
            var includes = GetIncludes(xDoc).ToList();

            // False means there are neither templates nor includes, so the document is left
            // unchanged.
            if (!SanityCheck(templates, includes))
                return;

            IncludeTemplates(includes, templates);

            // Each pass covers all includes before the next kind starts, so removals always
            // precede additions, replacements and attribute edits, whatever order the diff nodes
            // have.
            DiffRemove(includes);
            DiffAdd(includes);
            DiffChange(includes);
            DiffAddAttribute(includes);
            DiffChangeAttribute(includes);

            // This runs last because the diff passes read their instructions from the include
            // elements.
            CleanDocument(templates, includes);
        }

        private static IEnumerable<Template> GetTemplates(XDocument xDoc) {
            return xDoc.Root == null
                ? new List<Template>()
                : xDoc.Root.XPathSelectElements("template").Select(elem => new Template() {
                    Id = elem.HasAttributes ? elem.Attribute("id").Value : "invalidTemplate",
                    Self = elem,
                    Nodes = elem.Elements()
                });
        }

        private static IEnumerable<Include> GetIncludes(XDocument xDoc) {
            return xDoc.Root == null 
                ? new List<Include>()
                : xDoc.Root.XPathSelectElements("//include").Select(elem => new Include() {
                    Id = elem.HasAttributes ? elem.Attribute("templateid").Value : "invalidInclude",
                    Self = elem,
                    Parent = elem.Ancestors().First(),
                    DiffNodes = elem.Elements()
                });
        }

        /// <summary>
        /// Throws when only one kind of element exists, or when any include names an id with no
        /// matching template.
        /// </summary>
        private static bool SanityCheck(IEnumerable<Template> templates, IEnumerable<Include> includes) {
            if (!templates.Any() && !includes.Any())
                return false;

            if (!templates.Any())
                throw new Exception("VPS7XDocPreprocessor.SanityCheck failed. No templates to include.");

            if (!includes.Any())
                throw new Exception("VPS7XDocPreprocessor.SanityCheck failed. No includes for templates.");

            foreach (var include in includes) {
                var tmpl = templates.FirstOrDefault(template => template.Id == include.Id);

                if (tmpl == null)
                    throw new Exception("VPS7XDocPreprocessor.SanityCheck failed. No matching template for include with templateid=" + include.Id);
            }

            return true;
        }

        private static void IncludeTemplates(IEnumerable<Include> includes, IEnumerable<Template> templates) {
            foreach (var include in includes) {
                var matchingTemplate = templates.First(template => template.Id == include.Id);
                
                // Adding elements that already have a parent copies them, so templates keep their
                // children and each include gets its own copies. For example, including a template
                // with children p and q inside block leaves block holding the include followed by
                // copies of p and q.
                var templateNodes = matchingTemplate.Nodes.ToArray();
                var parent = include.Parent;

                parent.Add(templateNodes);
            }
        }


        private static void DiffRemove(IEnumerable<Include> includes) {
            Diff(includes, "remove", (diffNode, selectedElement) => {
                selectedElement.Remove();
            });
        }
        private static void DiffAdd(IEnumerable<Include> includes) {
            Diff(includes, "add", (diffNode, selectedElement) => {
                selectedElement.Add(diffNode.Elements());
            });
        }
        private static void DiffChange(IEnumerable<Include> includes) {
            Diff(includes, "change", (diffNode, selectedElement) => {
                // The parent is captured before Remove detaches the element, and the replacement
                // is appended at the parent's end rather than in the removed element's position.
                var parent = selectedElement.Ancestors().First();
                selectedElement.Remove();
                parent.Add(diffNode.Elements());
            });
        }
        private static void DiffAddAttribute(IEnumerable<Include> includes) {
            Diff(includes, "addattribute", (diffNode, selectedElement) => {
                var key = diffNode.Attribute("attributename").Value;
                var value = diffNode.Attribute("value").Value;

                // Creates the attribute, or overwrites it if it already exists.
                selectedElement.SetAttributeValue(key, value);
            });
        }
        private static void DiffChangeAttribute(IEnumerable<Include> includes) {
            Diff(includes, "changeattribute", (diffNode, selectedElement) => {
                var attributeName = diffNode.Attribute("attributename").Value;
                var newValue = diffNode.Attribute("newvalue").Value;

                selectedElement.Attribute(attributeName).SetValue(newValue);
            });
        }

        private static void Diff(IEnumerable<Include> includes, string diffType, Action<XElement, XElement> diffAction) {
            foreach (var include in includes) {
                foreach (var diffNode in include.DiffNodes.Where(diffNode => diffNode.Name == diffType)) {
                    // The XPath is resolved against the include's parent, so it can reach copied
                    // template nodes, and only the first match is affected.
                    var selectedElement = include.Parent.XPathSelectElement(diffNode.Attribute("node").Value);
                    diffAction(diffNode, selectedElement);
                }
            }

        }

        private static void CleanDocument(IEnumerable<Template> templates, IEnumerable<Include> includes) {
            foreach (var template in templates)
                template.Self.Remove();
            foreach (var include in includes)
                include.Self.Remove();
        }
    }
}
