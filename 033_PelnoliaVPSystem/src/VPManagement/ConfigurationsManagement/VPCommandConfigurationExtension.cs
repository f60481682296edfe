/*
 * Finds command interface definitions in configuration trees. Item nodes declare which item class,
 * type, category and group they apply to, and Interface nodes beneath them name a command.
 * GetApplicationInterfaceByItem ties these together. It loads the command-interfaces configuration
 * from the binding manager and collects every item node. It keeps the item nodes whose attributes
 * match the given item and yields the Interface nodes under each, optionally filtered by command.
 * The traversal helpers walk the node, its children and, through recursion, every deeper level in
 * pre-order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    public static class VPCommandConfigurationExtension
    {

        /// <summary>
        /// "class" must be present and equal to the item class. "type", "category" and "group"
        /// narrow the match only when they are present and non-empty.
        /// </summary>
        private static bool IsEqualItemCommandAttribute(IVPItem source, IVPConfigurationNode cmdConfig)
        {
            //////////////////////////////////////////////////////////////////////
            // Attribut Class is required for item access definition.
            // All other attributes - if every single null - are definitely
            // used as default marks. 
            //////////////////////////////////////////////////////////////////////
            if (!cmdConfig.Attributes.ContainsKey("class")) return false;
            // Class is compared as a case-sensitive string against the attribute's ToString value.
            if (source.ItemData.ItemClass.Value != cmdConfig.Attributes["class"].ToString()) return false;

            // Example: a config with class "X" and an empty type matches any item of class X,
            // while type "Y" also requires ItemType Y.
            if (cmdConfig.Attributes.ContainsKey("type") && !string.IsNullOrEmpty(cmdConfig.Attributes["type"].ToString()) && source.ItemData.ItemType.Value != cmdConfig.Attributes["type"].ToString())
                return false;

            if(cmdConfig.Attributes.ContainsKey("category") && !string.IsNullOrEmpty(cmdConfig.Attributes["category"].ToString()) && source.ItemData.ItemCategory.Value != cmdConfig.Attributes["category"].ToString())
                return false;

            if(cmdConfig.Attributes.ContainsKey("group") && !string.IsNullOrEmpty(cmdConfig.Attributes["group"].ToString()) && source.ItemData.ItemGroup.Value != cmdConfig.Attributes["group"].ToString())
                return false;

            return true;
        }

        /// <summary>
        /// True for any Interface node when cmd is null or empty, and for an Interface node without
        /// a "cmd" attribute whatever cmd is given.
        /// </summary>
        private static bool IsInterfaceNode(IVPConfigurationNode cmdConfig, string cmd)
        {
            if (cmdConfig.Name == "Interface")
            {
                if (!string.IsNullOrEmpty(cmd) && (cmdConfig.Attributes.ContainsKey("cmd") && cmdConfig.Attributes["cmd"].ToString() != cmd))
                    return false;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Runs the node search on each top-level content node of the configuration; a null
        /// configuration yields nothing.
        /// </summary>
        public static IEnumerable<IVPConfigurationNode> GetApplicationInterfaces(this IVPConfiguration configuration)
        {
            if (configuration == null) yield break;

            foreach (var configurationNode in configuration.Content.SelectMany(configurationNode => configurationNode.GetApplicationInterfaces()))
                yield return configurationNode;
        }

        public static IEnumerable<IVPConfigurationNode> GetApplicationInterfaces(this IVPConfigurationNode configurationNode)
        {
            if (configurationNode == null) yield break;
            if (configurationNode.Name == "Interface")
                yield return configurationNode;

            foreach (var node in configurationNode.Nodes)
            {
                if (node.Name == "Interface")
                    yield return node;

                // Recursing from the grandchildren rather than the children keeps each child from
                // being tested twice, since it was checked just above.
                foreach (var foundNode in node.Nodes.SelectMany(subNode => subNode.GetApplicationInterfaces()))
                    yield return foundNode;
            }
        }

        public static IEnumerable<IVPConfigurationNode> GetApplicationInterfaces(this IVPConfigurationNode configurationNode, string cmd)
        {
            if (configurationNode == null) yield break;
            if (IsInterfaceNode(configurationNode, cmd))
                yield return configurationNode;

            foreach (var node in configurationNode.Nodes)
            {
                if (IsInterfaceNode(node, cmd))
                    yield return node;

                // Same pattern as above, passing cmd down so every level applies the same filter.
                foreach (var foundNode in node.Nodes.SelectMany(subsubNode => subsubNode.GetApplicationInterfaces(cmd)))
                    yield return foundNode;
            }
        }

        /// <summary>
        /// As an iterator, this body, including the configuration lookup, runs only when the result
        /// is enumerated.
        /// </summary>
        public static IEnumerable<IVPConfigurationNode> GetApplicationInterfaceByItem(this IVPItem item, string cmd = null)
        {
            //////////////////////////////////////////////////////////////////////
            // Fetch command config for interface from application data component.
            //////////////////////////////////////////////////////////////////////
            var cmds = VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.CommandInterfacesId];

            if (item == null) yield break;
            if (cmds == null) yield break;

            foreach (var configurationNode in cmds.Content.SelectMany(configurationNode => configurationNode.GetApplicationInterfaceByItem(item)))
            {
                // Each matching item node contributes all Interface nodes in its own subtree,
                // filtered by cmd.
                if (IsEqualItemCommandAttribute(item, configurationNode))
                    foreach(var cmd_i in GetApplicationInterfaces(configurationNode, cmd))
                    yield return cmd_i;
            }
        }

        /// <summary>
        /// Yields every node named "item" in the subtree, matching or not; the caller filters them
        /// with IsEqualItemCommandAttribute.
        /// </summary>
        public static IEnumerable<IVPConfigurationNode> GetApplicationInterfaceByItem(this IVPConfigurationNode configurationNode, IVPItem item)
        {
            if (configurationNode == null) yield break;
            if (configurationNode.Name == "item")
                yield return configurationNode;

            foreach (var node in configurationNode.Nodes)
            {
                if (node.Name == "item")
                    yield return node;

                foreach (var foundNode in node.Nodes.SelectMany(subNode => subNode.GetApplicationInterfaceByItem(item)))
                    yield return foundNode;
            }
        }

        /// <summary>
        /// Like the item search, but only yields item nodes that carry a "class" attribute.
        /// </summary>
        public static IEnumerable<IVPConfigurationNode> GetCommandGroups(this IVPConfigurationNode configurationNode)
        {
            if (configurationNode == null) yield break;
            if (configurationNode.Name == "item" && configurationNode.Attributes.ContainsKey("class"))
                yield return configurationNode;

            foreach (var node in configurationNode.Nodes)
            {
                if (node.Name == "item" && node.Attributes.ContainsKey("class"))
                    yield return node;

                foreach (var foundNode in node.Nodes.SelectMany(subNode => subNode.GetCommandGroups()))
                    yield return foundNode;
            }
        }
    }
}
