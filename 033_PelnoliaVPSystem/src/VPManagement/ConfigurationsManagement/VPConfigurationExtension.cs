using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    /// <summary>
    /// Lookup helpers that walk XML trees and configuration hierarchies by node name.
    /// </summary>
    public static class VPConfigurationExtension
    {
        /// <summary>
        /// Depth-first search in document order over all descendants of root, excluding root
        /// itself. The comparison uses the local name, so namespaces are ignored.
        /// </summary>
        public static IEnumerable<XElement> GetNodesByName(this XElement root, string nodeName)
        {
            if (root == null) yield break;

            foreach (var node in root.Elements())
            {
                if (node.Name.LocalName.Equals(nodeName))
                    yield return node;

                foreach (var subitem in node.GetNodesByName(nodeName))
                    yield return subitem;
            }
        }

        /// <summary>
        /// Returns an empty string when the attribute is absent. The name is matched as an XName,
        /// so it must include the namespace if the attribute has one.
        /// </summary>
        public static string GetAttributByName(this XElement node, string attribut)
        {
            var attr = node.Attributes(attribut).FirstOrDefault();
            return attr == null ? string.Empty : attr.Value;
        }

        /// <summary>
        /// Get all node (from pelnolia configuration) by name.
        /// </summary>
        /// <param name="configuration">Searchign configuration hierarchy</param>
        /// <param name="nodeName">Node to find as parameter.</param>
        /// <returns>List of configuration nodes.</returns>
        public static IEnumerable<IVPConfigurationNode> GetNodesByName(this IVPConfiguration configuration, string nodeName)
        {
            if (configuration == null) yield break;

            foreach (var configurationNode in configuration.Content.SelectMany(configurationNode => configurationNode.GetNodesByName(nodeName)))
                yield return configurationNode;
        }

        /// <summary>
        /// Get all node (from pelnolia configuration) by name.
        /// </summary>
        /// <param name="configurationNode">Searchign configuration hierarchy node.</param>
        /// <param name="nodeName">Node to find as parameter.</param>
        /// <returns>List of configuration nodes.</returns>
        public static IEnumerable<IVPConfigurationNode> GetNodesByName(this IVPConfigurationNode configurationNode, string nodeName)
        {
            // The node itself is checked before its children. Each direct child is matched here
            // and its children are searched recursively.
            if (configurationNode == null) yield break;
            if (configurationNode.Name == nodeName)
                yield return configurationNode;

            foreach (var subNode in configurationNode.Nodes)
            {
                if (subNode.Name == nodeName)
                    yield return subNode;

                foreach (var foundNode in subNode.Nodes.SelectMany(subsubNode => subsubNode.GetNodesByName(nodeName)))
                    yield return foundNode;
            }
        }

        /// <summary>
        /// Get all node_s from configuration node (from pelnolia configuration) by name and execeptional ignore nodename.
        /// </summary>
        /// <param name="configurationNode">Searchign configuration hierarchy node.</param>
        /// <param name="nodeName">Node to find as parameter.</param>
        /// <param name="exceptNode">Nodes to ifnore from search as paramater.</param>
        /// <returns></returns>
        public static IEnumerable<IVPConfigurationNode> GetNodesByName(this IVPConfigurationNode configurationNode, string nodeName, string exceptNode)
        {
            // A node whose name equals exceptNode is skipped together with its whole subtree.
            if (configurationNode == null) yield break;
            if (configurationNode.Name == exceptNode) yield break;
            if (configurationNode.Name == nodeName)
                yield return configurationNode;

            foreach (var subNode in configurationNode.Nodes.Where(subNode => subNode.Name != exceptNode))
            {
                if (subNode.Name == nodeName)
                    yield return subNode;

                foreach (var foundNode in subNode.Nodes.SelectMany(subsubNode => subsubNode.GetNodesByName(nodeName, exceptNode)))
                    yield return foundNode;
            }
        }

        /// <summary>
        /// Get attribut by name from PELNOLIA node.
        /// </summary>
        /// <param name="configurationNode">PELNOLIA Configuration node identified with node.</param>
        /// <param name="attribut">Qualified attribute name.</param>
        /// <returns>Value of parameter</returns>
        public static string GetAttributByName(this IVPConfigurationNode configurationNode, string attribut)
        {
            // Returns an empty string for a null node or a missing key; an existing value is
            // returned via ToString.
            if ((configurationNode == null) || (!configurationNode.Attributes.ContainsKey(attribut))) return string.Empty;
            return configurationNode.Attributes[attribut].ToString();
        }

        public static string GetAttributByName(this IVPConfigurationManager configurationManager, string nodeElement, string attribut)
        {
            if (configurationManager != null)
            {
                // Only the first match is used, and an empty string is returned when nothing
                // matches.
                foreach (var configurationNode in configurationManager.FrameworkConfiguration.GetNodesByName(nodeElement))
                    return configurationNode.GetAttributByName(attribut);
            }
            return string.Empty;
        }

        public static string GetApplicationIcon(this IVPConfigurationManager configurationManager, string attribut)
        {
            if (configurationManager != null)
            {
                // The search goes through the global binding manager, not through the manager
                // passed in; that argument is only checked for null.
                foreach (var configurationNode in VPBindingManager.Instance.ConfigurationManager.FrameworkConfiguration.GetNodesByName("Icon"))
                    return configurationNode.GetAttributByName(attribut);
            }
            // This fallback resource path is returned when the manager is null or no Icon node
            // exists.
            return @"/Pelnolia.VPSystem.VPGui;component/Images/PelnoliaSuiteLogo16";
        }
    }
}
