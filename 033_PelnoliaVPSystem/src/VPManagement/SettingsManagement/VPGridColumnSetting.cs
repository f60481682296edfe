using System;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Class model for single grid column setting.
    /// </summary>
    public class VPGridColumnSetting : VPSetting
    {
        #region Public Fields

        /// <summary>
        /// Gets or sets a value indicating whether the view property shows by the user or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the view property is visible; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute("Visible")]
        public bool IsVisible
        {
            // Stored as the XML attribute "Visible". Renaming the attribute makes existing files
            // lose this value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the view property cannot be edit by the user.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the view property is readonly; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        public bool IsFixed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the sort index of the column
        /// </summary>
        /// <value>
        /// The sort is an unsigned value.
        /// </value>
        [XmlAttribute("SortIndex")]
        public uint Index
        {
            // Stored as the XML attribute "SortIndex".
            get;
            set;
        }


        /// <summary>
        /// Gets or sets a value indicating the sort direction of the column
        /// </summary>
        /// <value>
        /// The sort is an unsigned value.
        /// </value>
        [XmlAttribute("SortMode")]
        public uint SortDirection
        {
            // Stored as the XML attribute "SortMode".
            get;
            set;
        }
        #endregion

    }
}
