/*
 * Setting node carrying a Default string, serialized as an XML attribute.
 */
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    public class VPSetting : VPSettingNodeBase
    {
        [XmlAttribute]
        public string Default { get; set; }
    }
}
