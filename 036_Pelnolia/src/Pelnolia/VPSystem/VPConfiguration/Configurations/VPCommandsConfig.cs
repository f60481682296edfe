/*
 * Loads the command-interface configuration file from the configuration folder and turns it into a
 * tree of configuration nodes. The constructor calls GetConfiguration, which joins ConfigPath with
 * the file name, checks the path with ValidateConfigFileSource and assigns the loaded document to
 * Source. The Source setter then runs ReadData, which appends one node tree to the inherited
 * Content for each VPCommandInterface element under the VPConfiguration root.
 */
#region Using Directives

using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPTypes.Constants;

#endregion

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    public sealed class VPCommandsConfig : VPConfigurationBase<XDocument>
    {

        #region - - - - - - Constants - - - - - -
        /// <summary>
        /// File name joined to ConfigPath in GetConfiguration; as a non-empty constant it never
        /// makes the empty-name check return null.
        /// </summary>
        private const string Url = "Commands.vpc";

        #endregion


        #region - - - - - - Private Fields - - - - - -

        private XDocument _source = null;

        #endregion

        #region - - - - - - Constructor(s) - - - - - -
        public VPCommandsConfig()
            : base(SVPConfigurationConstants.CommandInterfacesId)
        {
            //Get configuration from source
            XDocument configuration = GetConfiguration();
        }
        #endregion

        #region - - - - - - Properties - - - - - -
        public override XDocument Source
        {
            get
            {
                return this._source;
            }
            set
            {
                // object.Equals compares XDocument instances by reference, so assigning the same
                // document again, or null while already null, does not re-read.
                if (Equals(this._source, value))
                    return;
                this._source = value;

                this.ReadData();
            }
        }
        public override string Name
        {
            get
            {
                return SVPConfigurationConstants.CommandInterfacesName;
            }
        }

        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void ReadData()
        {
            if (Source == null) return;

            // The path is relative to the document, so the root element must be VPConfiguration;
            // unprefixed names match only elements without a namespace.
            foreach (XElement feature in Source.XPathSelectElements(@"VPConfiguration/VPCommandInterface"))
            {
                this.Content.Add(RecursiveReading(feature));
            }
        }

        private VPConfigurationNodeBase RecursiveReading(XElement element)
        {
            VPConfigurationNodeBase current = new VPConfigurationNodeBase()
            {
                Name = element.Name.LocalName,
                XData = element
            };
            
            foreach (XAttribute attribute in element.Attributes())
            {
                current.Attributes.Add(attribute.Name.LocalName, attribute.Value);
            }

            // Children are gathered in two passes, so all VPCommand nodes come before all
            // VPCommandGroup nodes: children Group A, Command B, Group C give Nodes B, A, C. Child
            // elements with other names are not read.
            foreach (XElement node in element.XPathSelectElements("VPCommand"))
            {
                current.Nodes.Add(RecursiveReading(node));
            }
            
            foreach (XElement node in element.XPathSelectElements("VPCommandGroup"))
            {
                current.Nodes.Add(RecursiveReading(node));
            }
            return current;
        }

        #endregion

        #region - - - - - - Methods - - - - - -
        public override XDocument GetConfiguration()
        {
            if (Source == null)
            {
                if (string.IsNullOrEmpty(Url))
                    return null;

                var url = System.IO.Path.Combine(ConfigPath, Url);

                // Source is loaded only when validation passes; otherwise it stays null and null
                // is returned.
                if (this.ValidateConfigFileSource(url))
                {
                    //Get configuration from file
                    Source = base.LoadConfigurationFac(this, url, VPCryptoProvider.SystemScrumbleKey);
                }
            }

            return Source;
        }
        #endregion
    }
}
