/*
 * Loads the framework information file and mirrors the elements below VPFrameWorkInfo as
 * configuration node trees. The constructor calls GetConfiguration, which joins ConfigPath with
 * the file name and, if ValidateConfigFileSource accepts the path, assigns the loaded document to
 * Source. The Source setter runs ReadData, which turns each child element of VPFrameWorkInfo into
 * a top-level node in the inherited Content and recurses through all of its descendants.
 */
#region Using Directives

using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPConfiguration.Configurations;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.Security;
using Pelnolia.VPSystem.VPTypes.Constants;

#endregion

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    public sealed class VPFrameworkConfig : VPConfigurationBase<XDocument>
    {
        #region - - - - - - Constants - - - - - -

        private const string Url = "FrameworkInfo.vpc";

        #endregion

        #region - - - - - - Private Fields - - - - - -
        private XDocument _source;
        #endregion

        #region - - - - - - Constructor(s) - - - - - -

        public VPFrameworkConfig()
            : base(SVPConfigurationConstants.FrameWorkProperties)
        {
            //Get configuration from source
            XDocument feature = GetConfiguration();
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
                // Reference comparison: re-assigning the same document, or null over null, skips
                // ReadData.
                if (Equals(this._source, value))
                    return;
                this._source = value;
                this.ReadData();
            }
        }
        public override String Name
        {
            get
            {
                return SVPConfigurationConstants.FrameWorkPropertiesConfigName;
            }
        }

        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void ReadData()
        {
            if (Source == null)
                return;

            // The trailing * selects each child element of VPFrameWorkInfo whatever its name, so
            // every child becomes a top-level node; VPFrameWorkInfo itself gets no node.
            foreach (XElement element in Source.XPathSelectElements(@"VPConfiguration/VPFrameWorkInfo/*"))
            {
                Content.Add(RecursiveReading(element));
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

            // Elements() follows every child element in document order, so the node tree mirrors
            // the whole XML subtree. Text content is not copied into the node but stays reachable
            // through XData.
            foreach (XElement node in element.Elements())
            {
                current.Nodes.Add(RecursiveReading(node));
            }

            return current;
        }

        #endregion

        #region - - - - - - Methods - - - - - -
        public override XDocument GetConfiguration()
        {
            // Once Source is set the file is not read again, and later calls return the stored
            // document.
            if (Source == null)
            {
                if (String.IsNullOrEmpty(Url))
                    return null;

                String url = System.IO.Path.Combine(ConfigPath, Url);

                if (ValidateConfigFileSource(url))
                {
                    //Get configuration from file
                    Source = LoadConfigurationFac(this, url, VPCryptoProvider.SystemScrumbleKey);
                }
            }

            return Source;
        }
        #endregion
    }
}
