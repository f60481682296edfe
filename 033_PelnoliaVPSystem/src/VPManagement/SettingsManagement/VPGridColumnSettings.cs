using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Class model for view property settings.
    /// </summary>
    public class VPGridColumnSettings : VPSettingsBase
    {
        /// <summary>
        /// Query to get the view property for the specified setting name.
        /// </summary>
        /// <param name="settingName">Name of the setting to query.</param>
        /// <returns>
        /// The setting node if the setting name has match. Otherwise <c>null</c>.
        /// </returns>
        public VPGridColumnSetting Get(String settingName)
        {
            // The name match is exact and case-sensitive. Returns null when nothing matches.
            return Settings.OfType<VPGridColumnSetting>().FirstOrDefault(set => set.Name == settingName);
        }

        /// <summary>
        /// Gets or sets the grid column setting nodes.
        /// </summary>
        [XmlElement("GridColumnSetting", Type = typeof(VPGridColumnSetting))]
        public override List<VPSettingNodeBase> Settings
        {
            get;
            set;
        } = new List<VPSettingNodeBase>();
        
    }
}
