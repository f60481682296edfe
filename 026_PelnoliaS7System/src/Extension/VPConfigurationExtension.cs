/*
 * Finds configuration nodes whose "basetype" attribute equals a given value, searching each
 * content node and all its descendants depth-first. Both methods are lazy iterators, and a null
 * configuration or node yields an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.S7System.Extension
{
    public static class VPConfigurationExtension
    {
        public static IEnumerable<IVPConfigurationNode> GetCompilerControllersByBaseType(this IVPConfiguration configuration, string criteria)
        {
            if (configuration == null) yield break;

            foreach (IVPConfigurationNode item in configuration.Content.SelectMany(configurationNode => configurationNode.GetCompilerControllersByBaseType(criteria)))
            {
                yield return item;
            }
        }
        public static IEnumerable<IVPConfigurationNode> GetCompilerControllersByBaseType(this IVPConfigurationNode configurationNode, string criteria)
        {
            if (configurationNode == null) yield break;


            // Values are compared with object.Equals, and Any stops at the first match, so a node
            // is yielded at most once.
            if (configurationNode.Attributes.Any(attrib =>( attrib.Key == "basetype") && Equals(attrib.Value, criteria)))
            {
                yield return configurationNode;
            }

            foreach (IVPConfigurationNode node in configurationNode.Nodes)
            {
                if (node.Attributes.Any(attrib => (attrib.Key == "basetype") && Equals(attrib.Value, criteria)))
                {
                    yield return node;
                }

                // Each child is tested inline above and its children go back through this method,
                // so every descendant is tested once and parents come before their children.
                foreach (IVPConfigurationNode subNode in node.Nodes.SelectMany(subNode => subNode.GetCompilerControllersByBaseType(criteria)))
                {
                    yield return subNode;
                }
            }
        }
    }
}
