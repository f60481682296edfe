/*
 * Converts an XDocument into a tree of configuration nodes, each holding an element's local name,
 * its attributes as a name-to-value dictionary and its child nodes. ExtractNode handles the root,
 * copying its attributes onto this instance, then hands off to ExtractSubNode, which walks child
 * elements recursively and creates one node per element. Subclasses override ExtractSubNode to
 * change which node type is created or how attribute values are transformed. Each node also keeps
 * a reference to its source XML in XData.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPConfiguration.Implementation;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPConfiguration.Node
{
    public class VPConfigurationNodeBase : IVPConfigurationNode
    {
        private XNode _xdata;
        private string _name;
        private IVPConfigurationNodeCollection _nodes;

        private IDictionary<string, object> _attributes;
        /// <summary>
        /// The collections are created here because their setters are private, and ExtractNode and
        /// ExtractSubNode add to them without null checks.
        /// </summary>
        public VPConfigurationNodeBase()
        {
            Nodes = new VPConfigurationNodeCollection();
            Attributes = new Dictionary<string, object>();
        }

        public XNode XData
        {
            get => _xdata;
            set => _xdata = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public virtual IVPConfigurationNodeCollection Nodes
        {
            get => _nodes;
            private set => _nodes = value;
        }

        public virtual IDictionary<string, object> Attributes
        {
            get => _attributes;
            private set => _attributes = value;
        }

        /// <summary>
        /// Always returns true; for a null document or one without a root, only XData is set and
        /// the name, attributes and children stay empty.
        /// </summary>
        public virtual bool ExtractNode(XDocument xdata)
        {
            XData = xdata;

            if (xdata == null) return true;

            if (xdata.Root == null) return true;
            Name = xdata.Root.Name.LocalName;
            var rootAttributes = xdata.Root.Attributes();

            //extract root attributes
            foreach (var attribute in rootAttributes)
            {
                Attributes.Add(attribute.Name.LocalName, attribute.Value);
            }
            ExtractSubNode(this, xdata.Root);
            return true;
        }

        /// <summary>
        /// Attribute keys are namespace-free local names, and values are stored as strings even
        /// though the dictionary type allows any object.
        /// </summary>
        protected virtual void ExtractSubNode(IVPConfigurationNode source, XContainer node)
        {
            var elements = node.Elements();

            //extract sub nodes
            foreach (var element in elements)
            {
                var innerNode = new VPConfigurationNodeBase { Name = element.Name.LocalName, XData = element };
                //attributes
                var attributes = element.Attributes();

                foreach (var attribute in attributes)
                {
                    innerNode.Attributes.Add(attribute.Name.LocalName, attribute.Value);
                }

                ExtractSubNode(innerNode, element);
                source.Nodes.Add(innerNode);
            }

        }
    }
}
