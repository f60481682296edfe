using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using EmbeddedResources;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    /// <summary>
    /// Configuration read from the encrypted data connection file.
    /// Its content is the tree of connection nodes, with stored password values decoded.
    /// </summary>
    public sealed class VPDataConnectionConfig : VPConfigurationBase<XNode>
    {
        private const string VPS7DataConnectionConfigFileName = "DataConnection.vpc";

        /// <summary>
        /// The source on which this configuration bases.
        /// </summary>
        private XNode _source;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPDataConnectionConfig"/> class.
        /// </summary>
        public VPDataConnectionConfig()
            : base(StringTable.GetString(1))
        {
            // Reads the connection file while the instance is being constructed. If the file is
            // absent, Source stays null and Content stays empty.
            GetConfiguration();
        }

        /// <summary>
        /// Gets or sets the source on which this configuration bases.
        /// </summary>
        /// <value>
        /// The source on which this configuration bases.
        /// </value>
        public override XNode Source
        {
            get { return _source; }
            set
            {
                // Assigning the same document twice does not add its connection nodes to Content a
                // second time.
                if (!ReferenceEquals(_source, value))
                {
                    _source = value;
                    // Adds the nodes of the new source to Content. A null value only clears the
                    // field.
                    XMLFilterElementsRecursively();
                }
            }
        }
        
        /// <summary>
        /// Gets the name of the Configuration.
        /// </summary>
        /// <value>
        /// The name of the Configuration.
        /// </value>
        public override string Name
        {
            get { return StringTable.GetString(1757); }
        }

        private void XMLFilterElementsRecursively()
        {
            if (Source == null)
            {
                return;
            }

            // Only elements that match the StringTable 1798 path become top-level connection
            // nodes.
            foreach (var node in Source.XPathSelectElements(StringTable.GetString(1798)))
            {
                Content.Add(PrepareVPConfigMainBranchNodesXmlRecursively(node));
            }
        }

        /// <summary>
        /// Recursively prepares the configuration content by filtering the nodes and attributes from the incoming configuration of the instance.
        /// </summary>
        /// <param name="element">The XML element from which this method takes the node for filtering.</param>
        /// <returns>
        /// VPConfigurationNodeBase configuration node.
        /// </returns>
        private static VPConfigurationNodeBase PrepareVPConfigMainBranchNodesXmlRecursively(XElement element)
        {
            // Each node is a connection node, so callers can cast it. XData links the node back to
            // its XML element.
            var node = new VPConfigurationConnectionNode { Name = element.Name.LocalName, XData = element };

            foreach (var attribute in element.Attributes())
            {
                var attVal = attribute.Value;
                
                // The comparison is ordinal and case-sensitive, unlike the compiler controller
                // name lookup. Only an attribute whose name matches exactly is decoded.
                if (Equals(attribute.Name.LocalName, StringTable.GetString(316)))
                {
                    // Empty or missing values are stored unchanged, so the decoder is never called
                    // on an empty string.
                    if (!string.IsNullOrEmpty(attVal))
                    {
                        attVal = VPConfigurationConnectionNode.DecryptValue(attVal);
                    }

                }
                // Every attribute is stored, and the matching one holds the decoded value instead
                // of the file text.
                node.Attributes.Add(attribute.Name.LocalName, attVal);

            }

            // Child connection nodes are chosen by the StringTable 1823 path relative to the
            // current element.
            foreach (var child in element.XPathSelectElements(StringTable.GetString(1823)))
            {
                node.Nodes.Add(PrepareVPConfigMainBranchNodesXmlRecursively(child));
            }

            return node;
        }

        /// <summary>
        /// Gets the resource model representing the VPS configuration.
        /// This method is the API, where it will provide the XDocument to whoever need it.
        /// </summary>
        /// <returns>
        /// Content of VPS configuration.
        /// </returns>
        public override XNode GetConfiguration()
        {
            // The file is loaded once. After that the cached document is returned, even if the
            // file changes.
            if (Source == null)
            {
                if (!string.IsNullOrEmpty(VPS7DataConnectionConfigFileName))
                {
                    var configFilePath = System.IO.Path.Combine(ConfigPath, VPS7DataConnectionConfigFileName);
                    
                    if (ValidateConfigFileSource(configFilePath))
                    {
                        // Both encrypted configurations decode with the same system key. Assigning
                        // the result triggers Content filling through the setter.
                        Source = EncryptedConfigLoader.VPDecryptLoadXDocument(this, configFilePath, VPCryptoProvider.SystemScrumbleKey);
                    }
                }
            }

            return Source;
        }
    }
}
