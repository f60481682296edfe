/*
 * Loads the syntax feature file and exposes it both as configuration nodes and as a name-to-flag
 * dictionary. The constructor creates the empty dictionary, then GetConfiguration validates and
 * loads the file and assigns Source, whose setter runs ReadData to clear both stores and rebuild
 * Content from the VPSyntaxFeature elements. The dictionary is filled lazily: the
 * SyntaxConfiguration getter calls FillSyntaxConfiguration whenever it is empty, reading the Value
 * attribute of each feature's child nodes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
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
    public sealed class VPS7SyntaxConfig : VPConfigurationBase<XDocument>, IVPS7SyntaxConfiguration
    {
        #region - - - - - - Constants - - - - - -
        private const string Url = "Syntax.vpc";

        /// <summary>
        /// Attribute on each child of a VPSyntaxFeature that holds its on/off flag as text.
        /// </summary>
        private const string ValueAttributeName = "Value";

        #endregion


        #region - - - - - - Private Fields - - - - - -
        private XDocument _source;
        private Dictionary<String, Boolean> _syntaxConfiguration;
        #endregion

        #region - - - - - - Constructor(s) - - - - - -
        public VPS7SyntaxConfig()
            : base(SVPConfigurationConstants.S7CodeSyntaxConfigId)
        {
            // Must run before GetConfiguration: ReadData clears _syntaxConfiguration, which would
            // throw NullReferenceException while the field is still null.
            SyntaxConfiguration = new Dictionary<string, bool>();

            //Get configuration from source
            XDocument configuration = GetConfiguration();
        }
        #endregion

        #region - - - - - - Properties - - - - - -
        public override XDocument Source
        {
            get
            {
                return _source;
            }
            set
            {
                // Reference comparison: the same document, or null over null, leaves both Content
                // and the dictionary as they are.
                if (Equals(_source, value))
                    return;
                _source = value;

                ReadData();
            }
        }
        public override String Name
        {
            get
            {
                return SVPConfigurationConstants.S7CodeSyntaxConfigName;
            }
        }
        public Dictionary<String, Boolean> SyntaxConfiguration
        {
            get
            {
                // Emptiness is the only signal for a fill, so if no Value attribute parses, the
                // nodes are scanned again on every access.
                if (_syntaxConfiguration.Count == 0)
                    FillSyntaxConfiguration();

                return _syntaxConfiguration;
            }
            private set
            {
                _syntaxConfiguration = value;
            }
        }
        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void FillSyntaxConfiguration()
        {
            // Only the grandchildren of Content are read: each feature's direct children become
            // entries keyed by element name, and the feature's own attributes are ignored.
            foreach (IVPConfigurationNode feature in Content)
            {
                foreach (IVPConfigurationNode node in feature.Nodes)
                {
                    object value = node.Attributes[ValueAttributeName];
                    if (value == null)
                        continue;

                    bool enabled;
                    // bool.TryParse accepts true or false in any letter case and with surrounding
                    // whitespace, so Value="True" gives true while "1" or "yes" is skipped.
                    if (bool.TryParse(value.ToString(), out enabled))
                    {
                        // Dictionary.Add throws ArgumentException if two children, even under
                        // different features, share an element name.
                        _syntaxConfiguration.Add(node.Name, enabled);
                    }
                }
            }
        }

        private void ReadData()
        {
            // Clearing the dictionary here lets the next SyntaxConfiguration read rebuild it from
            // the new Content; Content is cleared so the new file replaces the old nodes.
            _syntaxConfiguration.Clear();
            Content.Clear();

            if (Source == null) return;

            // Only VPSyntaxFeature elements under VPSyntaxFeatures are read, and they replace
            // whatever Content held before.
            foreach (var element in Source.XPathSelectElements(@"VPConfiguration/VPSyntaxFeatures/VPSyntaxFeature"))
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
            // Every child element is followed in document order, so each setting under a feature
            // becomes one node in feature.Nodes.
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
            if (Source == null)
            {
                if (string.IsNullOrEmpty(Url))
                    return null;

                var url = System.IO.Path.Combine(ConfigPath, Url);

                // If validation fails Source stays null and the dictionary stays empty.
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
