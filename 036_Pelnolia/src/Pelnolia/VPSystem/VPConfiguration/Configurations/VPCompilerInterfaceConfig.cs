/*
 * Loads the compiler-command configuration file and turns it into nested configuration nodes,
 * keeping the loaded content as an XNode. The constructor calls GetConfiguration, which joins
 * ConfigPath with the file name, loads the file only if ValidateConfigFileSource accepts the path,
 * and assigns the result to Source. Setting a different Source runs ReadData, which appends one
 * node tree per VPCompilerCommand under VPS7ConverterCommunication to the inherited Content.
 */
using System.Linq;
using System.Xml.XPath;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    public sealed class VPCompilerInterfaceConfig : VPConfigurationBase<XNode>
    {

        #region - - - - - - Constants - - - - - -
        private const string Url = "Compiler.vpc";

        #endregion


        #region - - - - - - Private Fields - - - - - -

        private XNode _source = null;

        #endregion

        #region - - - - - - Constructor(s) - - - - - -
        public VPCompilerInterfaceConfig()
            : base(SVPConfigurationConstants.S7ConverterUtilitiesConfigId)
        {
            //Get configuration from source
            XNode configuration = this.GetConfiguration();
        }
        #endregion

        #region - - - - - - Properties - - - - - -
        public override XNode Source
        {
            get
            {
                return this._source;
            }
            set
            {
                // Reference comparison: the same node instance, or null over null, is ignored and
                // ReadData does not run.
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
                return SVPConfigurationConstants.S7ConverterUtilitiesConfigName;
            }
        }

        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void ReadData()
        {
            if (Source == null) return;

            // The XPath runs relative to whatever node Source is; for a loaded document the root
            // element must be VPS7ConverterCommunication.
            foreach (XElement feature in Source.XPathSelectElements(@"VPS7ConverterCommunication/VPCompilerCommand"))
            {
                this.Content.Add(RecursiveReading(feature));
            }
        }

        private VPConfigurationNodeBase RecursiveReading(XElement element)
        {
            VPConfigurationNodeBase current = new VPConfigurationNodeBase()
            {
                Name = element.Name.LocalName,
                XData = element,
            };
            foreach (var attribute in element.Attributes())
            {
                current.Attributes.Add(attribute.Name.LocalName, attribute.Value);
            }
            // Only nested VPCompilerCommand children recurse, in document order; other child
            // elements get no node and stay reachable only through the parent's XData.
            foreach (XElement node in element.XPathSelectElements("VPCompilerCommand"))
            {
                current.Nodes.Add(RecursiveReading(node));
            }
            return current;
        }

        #endregion

        #region - - - - - - Methods - - - - - -
        public override XNode GetConfiguration()
        {
            if (Source == null)
            {
                if (string.IsNullOrEmpty(Url))
                    return null;

                var url = System.IO.Path.Combine(ConfigPath, Url);

                // If validation fails Source stays null, so a later call tries the load again.
                if (this.ValidateConfigFileSource(url))
                {
                    //Get configuration from file
                    Source = this.LoadConfigurationFac(this, url, VPCryptoProvider.SystemScrumbleKey);
                }
            }

            return Source;
        }
        #endregion
    }
}
