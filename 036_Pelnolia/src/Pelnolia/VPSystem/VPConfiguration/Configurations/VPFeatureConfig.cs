#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPConfiguration.Implementation;
using Pelnolia.VPSystem.VPConfiguration.Node;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.Security;

#endregion

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
    /// <summary>
    /// Feature toggles, loaded from the encrypted features file when the instance is created, and
    /// the toggle manager of the configuration manager that creates it. A feature is a VPFeature
    /// element with a Name; its children are toggles with a Name and a Value of true or false.
    /// </summary>
    public sealed class VPFeatureConfig : VPConfigurationBase<XDocument>, IVPFeatureToggleManager
    {
        #region - - - - - - Constants - - - - - -
        private const string Url = "Features.vpc";

        private const string NameAttributeName = "Name";

        private const string ValueAttributeName = "Value";

        #endregion

        #region - - - - - - Private Fields - - - - - -
        private XDocument _source;
        #endregion

        #region - - - - - - Constructor(s) - - - - - -
        /// <summary>
        /// The manager is still being built, so it is handed in rather than read from Instance.
        /// An empty id makes the manager give this configuration a fresh one.
        /// </summary>
        public VPFeatureConfig(VPConfigurationManager manager)
            : base(Guid.Empty)
        {
            GetConfiguration();
            manager.SetToggleManager(this);
        }
        #endregion

        #region - - - - - - Properties - - - - - -
        public override XDocument Source
        {
            get => _source;
            set
            {
                if (Equals(_source, value))
                    return;
                _source = value;
                ReadData();
            }
        }

        public override string Name => "FeatureToggles";

        #endregion

        #region - - - - - - Private Methods - - - - - -

        private void ReadData()
        {
            if (Source == null) return;

            foreach (var element in Source.XPathSelectElements(@"VPConfiguration/VPFeatures/VPFeature"))
            {
                Content.Add(RecursiveReading(element));
            }
        }

        private VPConfigurationNodeBase RecursiveReading(XElement element)
        {
            var current = new VPConfigurationNodeBase { Name = element.Name.LocalName, XData = element };
            foreach (var attribute in element.Attributes())
            {
                current.Attributes.Add(attribute.Name.LocalName, attribute.Value);
            }
            foreach (var node in element.Elements())
            {
                current.Nodes.Add(RecursiveReading(node));
            }
            return current;
        }

        private static IVPConfigurationNode FindByName(IEnumerable<IVPConfigurationNode> nodes, string name)
        {
            return nodes.FirstOrDefault(node => node.Attributes.TryGetValue(NameAttributeName, out var value) && Equals(value, name));
        }

        /// <summary>
        /// The toggle node of the feature, or of the alternative feature when the feature is not
        /// described; null when neither holds the toggle.
        /// </summary>
        private IVPConfigurationNode FindToggle(string featureName, string alternativeFeatureName, string toggleName)
        {
            var feature = FindByName(Content, featureName) ?? FindByName(Content, alternativeFeatureName);
            return feature == null ? null : FindByName(feature.Nodes, toggleName);
        }

        #endregion

        #region - - - - - - Methods - - - - - -
        public override XDocument GetConfiguration()
        {
            if (Source == null)
            {
                var url = System.IO.Path.Combine(ConfigPath, Url);

                if (ValidateConfigFileSource(url))
                {
                    Source = LoadConfigurationFac(this, url, VPCryptoProvider.SystemScrumbleKey);
                }
            }

            return Source;
        }

        /// <summary>
        /// Null when the toggle is not described or its Value is no boolean.
        /// </summary>
        public IVPFeatureToggle GetFeatureToggle(string featureName, string alternativeFeatureName, string toggleName)
        {
            var toggle = FindToggle(featureName, alternativeFeatureName, toggleName);
            if (toggle == null || !toggle.Attributes.TryGetValue(ValueAttributeName, out var value))
                return null;
            return bool.TryParse(Convert.ToString(value), out var isOn) ? new VPFeatureToggle(isOn) : null;
        }

        public IVPFeatureToggle GetFeatureToggle(string featureName, string toggleName)
        {
            return GetFeatureToggle(featureName, null, toggleName);
        }

        /// <summary>
        /// Reads the feature description again. The licence and trial state select no toggles.
        /// </summary>
        public void IntializeRepository(IVPLicenceManagerSpeed7Studio licenceManager, bool trial)
        {
            _source = null;
            Content.Clear();
            GetConfiguration();
        }

        /// <summary>
        /// Switches a described toggle on when an item is given and off when not.
        /// </summary>
        public void SetToggleStateByItem(string toggleType, string toggleName, IVPItemUI itemUi, string info)
        {
            var toggle = FindToggle(toggleType, null, toggleName);
            if (toggle != null)
                toggle.Attributes[ValueAttributeName] = (itemUi != null).ToString();
        }

        #endregion
    }
}
