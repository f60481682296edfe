using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Root settings class used for serialization and deserialization of nested setting objects.
    /// </summary>
    [XmlRoot("Settings")]
    public class VPSettings : VPSettingsBase
    {
        // needed to store the collection as Settings in the xml file
        /// <summary>
        /// Provides a list of subsequent settings objects, each holding an atomic numeric setting id as well as e.g. a value and a type as essential informations.
        /// </summary>
        [XmlElement("Setting", typeof(VPSetting))]
        [XmlElement("ViewSettings", typeof(VPApplicationViewPropertiesSettings))]
        public override List<VPSettingNodeBase> Settings { get; set; } = new List<VPSettingNodeBase>();
    }
}
