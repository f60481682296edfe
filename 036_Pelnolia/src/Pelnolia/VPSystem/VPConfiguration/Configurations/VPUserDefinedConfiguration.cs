using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using EmbeddedResources;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    /// <summary>
    /// Class representing user defined configuration which later will be used for the vp modifications.
    /// </summary>
    public class VPUserDefinedConfiguration : VPConfigurationBase<XDocument>
    {
        /// <summary>
        /// The configuration file
        /// </summary>
        private string _configfile;

        /// <summary>
        /// The source
        /// </summary>
        private XDocument _source;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPUserDefinedConfiguration" /> class.
        /// </summary>
        public VPUserDefinedConfiguration()
            : base(StringTable.GetString(1918))
        {
            // An empty file name loads nothing. The setter still calls GetConfiguration, which
            // returns null at this point.
            ConfigFile = string.Empty;
        }

        /// <summary>
        /// Gets or sets the configuration file.
        /// </summary>
        /// <value>
        /// The configuration file.
        /// </value>
        public string ConfigFile
        {
            // Every assignment runs GetConfiguration. Once a source is loaded, assigning a
            // different file name does not reload it, because the load only happens while Source
            // is null.
            get => _configfile;
            set
            {
                // The name is stored before loading because GetConfiguration reads it through
                // ConfigFile.
                _configfile = value;
                GetConfiguration();
            }
        }

        /// <summary>
        /// Sets and gets the source provided to configuration.
        /// </summary>
        public override XDocument Source
        {
            get => _source;
            set
            {
                // Only a different instance updates Content. Passing the current document again
                // does nothing.
                if (!ReferenceEquals(_source, value))
                {
                    _source = value;
                    XMLFilterElementConfigElements();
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
            get { return StringTable.GetString(1875); }
        }
        /// <summary>
        /// It filters the given xml for valid root children.
        /// </summary>
        private void XMLFilterElementConfigElements()
        {
            // Having no document yet is normal before ConfigFile is set, and it leaves Content
            // empty.
            if (Source == null)
            {
                return;
            }
            // Every document has a root child element which we consider the content base child.
            // The root node is internally managed by the framework.
            foreach (var node in Source.Elements())
            {
                // A document has at most one root element, so this adds one tree to Content.
                Content.Add(PrepareVPConfigMainBranchNodesXml(node));
            }
        }

        /// <summary>
        /// Recursively prepares the configuration content by filtering the nodes and attributes from the incoming configuration of the instance.
        /// </summary>
        /// <param name="element">The XML element from which this method takes the node for filtering.</param>
        /// <returns>
        /// VPConfigurationNodeBase configuration node.
        /// </returns>
        private VPConfigurationNodeBase PrepareVPConfigMainBranchNodesXml(XElement element)
        {
            // Unlike the encrypted configurations, no XData is set here and no attribute renames
            // the node. The element's local name is always the node name.
            var node = new VPConfigurationNodeBase { Name = element.Name.LocalName };
            foreach (var attribute in element.Attributes())
            {
                node.Attributes.Add(attribute.Name.LocalName, attribute.Value);
            }
            // All child elements are included without any path filter. Text and comment nodes are
            // skipped because Elements returns only elements.
            foreach (var child in element.Elements())
            {
                node.Nodes.Add(PrepareVPConfigMainBranchNodesXml(child));
            }
            return node;
        }
        

        /// <summary>
        /// Gets the resource model representing the VPS configuration.
        /// This method is the API, where it will provide the XDocument to whoever need it.
        /// </summary>
        public override XDocument GetConfiguration()
        {
            if (Source == null)
            {
                // A null or empty file name skips loading, so Source remains null.
                if (!string.IsNullOrEmpty(ConfigFile))
                {
                    // A relative ConfigFile is resolved under the configuration folder. If
                    // ConfigFile is an absolute path, Path.Combine returns it unchanged.
                    var configFilePath = System.IO.Path.Combine(ConfigPath, ConfigFile);

                    if (ValidateConfigFileSource(configFilePath))
                    {
                        // The file is read as plain XML, without the decryption used by the other
                        // configurations.
                        Source = VPFileManager.Instance.LoadXDocument(configFilePath);
                    }
                }
            }

            return Source;
        }
    }
}
