/*
 * Loads the Step 7 keyword file and converts everything under VPConfiguration/VPS7KeyWords into
 * configuration node trees. The constructor calls GetConfiguration, which joins ConfigPath with
 * the file name and, if ValidateConfigFileSource accepts the path, assigns the loaded document to
 * Source. The Source setter runs ReadData inside a try block, so a malformed file does not
 * propagate an exception. Each child element of VPS7KeyWords becomes one top-level node in the
 * inherited Content, with its whole subtree below it.
 */
#region Using Directives

using System;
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
    public sealed class VPS7CodeKeyWords : VPConfigurationBase<XDocument>
    {
        #region - - - - - - Constants - - - - - -
        private const string Url = "Step7KeyWords.vpc";

        #endregion


        #region - - - - - - Private Fields - - - - - -
        private XDocument _source;
        #endregion

        #region - - - - - - Constructor(s) - - - - - -
        public VPS7CodeKeyWords()
            : base(SVPConfigurationConstants.S7CodeKeyWordsConfigId)
        {

            // The returned document is ignored; the call matters because assigning Source fills
            // Content.
            this.GetConfiguration();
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
                // Any exception from ReadData is swallowed. Because _source is assigned first, a
                // failure leaves the new document in place and Content holding whatever nodes were
                // added before the failure.
                try
                {
                    if (Equals(this._source, value))
                        return;

                    this._source = value;

                    this.ReadData();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        public override String Name
        {
            get
            {
                return SVPConfigurationConstants.S7CodeKeyWordsName;
            }
        }
        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void ReadData()
        {
            if (Source == null) return;

            // XPathSelectElement returns only the first matching element, so a second VPS7KeyWords
            // section is ignored; with none, Content is left untouched.
            XElement nameSpace = this.Source.XPathSelectElement(@"VPConfiguration/VPS7KeyWords");
            if (nameSpace == null) return;

            // * picks every child element regardless of name, in document order.
            foreach (var element in nameSpace.XPathSelectElements("*"))
            {
                this.Content.Add(RecursiveReading(element));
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
            // Same all-children rule as above, so keywords of any depth become nested nodes.
            foreach (XElement node in element.XPathSelectElements("*"))
            {
                current.Nodes.Add(RecursiveReading(node));
            }
            return current;
        }

        #endregion

        #region - - - - - - Methods - - - - - -
        public override XDocument GetConfiguration()
        {
            if (this.Source == null)
            {
                if (string.IsNullOrEmpty(VPS7CodeKeyWords.Url))
                    return null;

                var url = System.IO.Path.Combine(ConfigPath, Url);

                if (this.ValidateConfigFileSource(url))
                {
                    //Get configuration from file
                    this.Source = base.LoadConfigurationFac(this, url, VPCryptoProvider.SystemScrumbleKey);
                }
            }

            return this.Source;
        }
        #endregion
    }
}
