using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Manages all IL (textual) programming language settings
    /// </summary>
    public static class VPSettingsManagerProgrammingIl
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether the additional informations should be shown inside the IL editor, e.g. the datasource an IL operand points to
        /// </summary>
        public static bool IsOperandInfoVisible { get; set; }

        /// <summary>
        /// Gets the DefaultIsOperandInfoVisible
        /// </summary>
        public static bool DefaultIsOperandInfoVisible { get; } = true;

        #endregion

        #region Methods

        /// <summary>
        /// Static constructor
        /// </summary>
        static VPSettingsManagerProgrammingIl()
        {
            // Missing or unparsable stored values fall back to the default of true.
            bool isOperandInfoVisible;
            if (bool.TryParse((string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsOperandInfoVisible], out isOperandInfoVisible))
            {
                IsOperandInfoVisible = isOperandInfoVisible;
            }
            else
            {
                IsOperandInfoVisible = DefaultIsOperandInfoVisible;
            }
        }

        /// <summary>
        /// Saves changed members to the settings file
        /// </summary>
        public static void SaveChanges()
        {
            // Values are stored as bool.ToString(), "True" or "False", so the comparison matches
            // what TryParse reads back.
            bool hasChanged = false;

            if (!IsOperandInfoVisible.ToString().Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsOperandInfoVisible]))
            {
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsOperandInfoVisible] = IsOperandInfoVisible.ToString();
                hasChanged = true;
            }

            if (hasChanged)
            {
                VPBindingManager.Instance.SettingsManager.Save();
            }
        }

        #endregion
    }
}
