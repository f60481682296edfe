using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Class model for view property settings.
    /// </summary>
    public class VPApplicationViewPropertiesSettings : VPSettingsBase
    {

        #region Public Fields

        /// <summary>
        /// Gets or sets the unique identifier of the view.
        /// </summary>
        /// <value>
        /// Returns unique identifier of the view.
        /// </value>
        [XmlAttribute]
        public Guid ViewIdentifier { get; set; }

        /// <summary>
        /// Returns or sets a value indicating whether the view property represents user defined setting.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is user defined; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool UserDefined { get; set; }

        /// <summary>
        /// The XML element name picks the concrete node type on deserialization; for example, a
        /// &lt;GridSettings&gt; element becomes VPGridColumnSettings. Renaming an element breaks
        /// reading of existing files.
        /// </summary>
        [XmlElement("ViewProperties", Type = typeof(VPSettings))]
        [XmlElement("ViewProperty", Type = typeof(VPSetting))]
        [XmlElement("GridSettings", Type = typeof(VPGridColumnSettings))]
        [XmlElement("ViewContainerSettings", Type = typeof(VPViewContainerSettings))]
        public override List<VPSettingNodeBase> Settings
        {
            get;
            set;
        } = new List<VPSettingNodeBase>();

        #endregion

        /// <summary>
        /// Query to get the setting node for the specified setting name.
        /// </summary>
        /// <typeparam name="TV">Type of the sub node.</typeparam>
        /// <param name="settingName">Name of the setting to query.</param>
        /// <returns>
        /// The setting node if the setting name has match. Otherwise <c>null</c>.
        /// </returns>
        public TV Get<TV>(String settingName) where TV : VPSettingNodeBase
        {
            // The name match ignores case and culture. When several nodes of type TV share a name,
            // the first one is returned.
            return Settings.OfType<TV>().FirstOrDefault(set => set.Name.Equals(settingName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Query to get the setting node by specified container identifier.
        /// </summary>
        /// <typeparam name="TV">Type of the sub node.</typeparam>
        /// <param name="containerId">Identifier of the container foreach <see cref="VPViewContainerSettings"/>.</param>
        /// <returns>
        /// The setting node if the setting name has match. Otherwise <c>null</c>.
        /// </returns>
        public TV Get<TV>(Guid containerId) where TV : VPViewContainerSettings
        {
            // Returns the first container whose identifier matches, or null.
            return Settings.OfType<TV>().FirstOrDefault(set => set.ViewContainerIdentifier.Equals(containerId));
        }

        /// <summary>
        /// Update or sets the specified setting node.
        /// </summary>
        /// <param name="setting">Identifier of the setting to add.</param>
        public void SetByIdentifier(VPViewContainerSettings setting)
        {
            var storageIndex = Settings.FindIndex(set => set is VPViewContainerSettings container && container.ViewContainerIdentifier.Equals(setting.ViewContainerIdentifier));
            if (storageIndex != -1)
            {
                Settings[storageIndex] = setting;
            }
            else
            {
                // Appended only when no stored container has the same ViewContainerIdentifier.
                Settings.Add(setting);
            }
        }

    }
}
