using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPConfiguration.Implementation
{
    /// <summary>
    /// The child nodes of a configuration or of a node. The Exists lookups by name or attribute
    /// search the whole subtree, depth-first.
    /// </summary>
    public class VPConfigurationNodeCollection : Collection<IVPConfigurationNode>, IVPConfigurationNodeCollection
    {
        public bool Exists(IVPConfigurationNode nodeContent)
        {
            return Contains(nodeContent);
        }

        public bool Exists(string nodeName)
        {
            return this.Any(node => node.Name == nodeName || (node.Nodes != null && node.Nodes.Exists(nodeName)));
        }

        /// <summary>
        /// True when a node holds the attribute with exactly this value (case-sensitive).
        /// </summary>
        public bool Exists(string attribName, string value)
        {
            return this.Any(node => (node.Attributes != null && node.Attributes.TryGetValue(attribName, out var found) && Equals(found, value))
                                    || (node.Nodes != null && node.Nodes.Exists(attribName, value)));
        }
    }
}
