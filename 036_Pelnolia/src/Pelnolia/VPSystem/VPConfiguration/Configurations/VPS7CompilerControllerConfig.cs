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
    /// Configuration read from the encrypted compiler controller file.
    /// Its content is the tree of nodes and attributes found in that file.
    /// </summary>
    public sealed class VPS7CompilerControllerConfig : VPConfigurationBase<XNode>
    {
        private const string VPS7CompilerControllerConfigFileName = "CompilerController.vpc";

        /// <summary>
        /// The source on which this configuration bases.
        /// </summary>
        private XNode _source;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7CompilerControllerConfig"/> class.
        /// </summary>
        public VPS7CompilerControllerConfig()
            : base(StringTable.GetString(1621))
        {
            // Loads the file during construction, so Content is already filled when the
            // constructor returns, or stays empty if the file does not exist.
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
                // Assigning the same instance again does nothing, so its nodes are never added to
                // Content a second time.
                if (!ReferenceEquals(_source, value))
                {
                    _source = value;
                    // Adds the top-level nodes of the new source to Content. Setting the source to
                    // null adds nothing.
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
            get { return StringTable.GetString(1463); }
        }
        
        /// <summary>
        /// Builds one node tree for each element that the StringTable 1532 path selects in the
        /// source.
        /// </summary>
        private void XMLFilterElementsRecursively()
        {

            // A null source leaves Content unchanged.
            if (Source == null)
            {
                return;
            }

            foreach (var node in Source.XPathSelectElements(StringTable.GetString(1532)))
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
        private VPConfigurationNodeBase PrepareVPConfigMainBranchNodesXmlRecursively(XElement element)
        {
            // The element's local name is the default node name. Namespace prefixes are dropped,
            // and XData keeps a link back to the source element.
            var node = new VPConfigurationNodeBase { Name = element.Name.LocalName, XData = element };

            foreach (var attribute in element.Attributes())
            {
                // Every attribute is copied under its local name, including the one that renames
                // the node.
                node.Attributes.Add(attribute.Name.LocalName, attribute.Value);

                // The match ignores case. If this attribute is present, its value replaces the
                // element name as the node name.
                if (attribute.Name.LocalName.ToUpper() == StringTable.GetString(602).ToUpper())
                {
                    node.Name = attribute.Value;
                }
            }

            // Child nodes are chosen by the StringTable 1555 path relative to this element, so
            // elements that do not match are left out of the tree.
            foreach (var child in element.XPathSelectElements(StringTable.GetString(1555)))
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
            // The file is read only while no source is set. Later calls return the cached source.
            if (Source == null)
            {
                if (!string.IsNullOrEmpty(VPS7CompilerControllerConfigFileName))
                {
                    var configFilePath = System.IO.Path.Combine(ConfigPath, VPS7CompilerControllerConfigFileName);

                    // A missing file is not an error: Source stays null and the method returns
                    // null.
                    if (ValidateConfigFileSource(configFilePath))
                    {
                        // Setting Source here runs the setter, which fills Content from the
                        // decrypted document.
                        Source = EncryptedConfigLoader.VPDecryptLoadXDocument(this, configFilePath, VPCryptoProvider.SystemScrumbleKey);
                    }
                }
            }

            return Source;
        }
    }
}
