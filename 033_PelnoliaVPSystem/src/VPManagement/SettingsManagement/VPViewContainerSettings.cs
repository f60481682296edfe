/*
 * A container node identified by ViewContainerIdentifier. Its children are serialised as
 * ViewContainerSetting elements, and only VPViewContainerSetting children can be found by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Class model for view property settings.
    /// </summary>
    public class VPViewContainerSettings : VPSettingsBase
    {
        [XmlAttribute]
        public Guid ViewContainerIdentifier
        {
            get;
            set;
        }

        [XmlElement("ViewContainerSetting", Type = typeof(VPViewContainerSetting))]
        public override List<VPSettingNodeBase> Settings
        {
            get;
            set;
        } = new List<VPSettingNodeBase>();

        public VPViewContainerSetting Get(String settingName)
        {
            // The name match is exact and case-sensitive, unlike the ignore-case lookup in
            // VPApplicationViewPropertiesSettings. The first match wins, and null means there is
            // none.
            return Settings.OfType<VPViewContainerSetting>().FirstOrDefault(set => set.Name == settingName);
        }
    }
}
