using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Manages all graphical programming language settings
    /// </summary>
    public static class VPSettingsManagerProgrammingGraphical
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether the type checking for operands are active
        /// </summary>
        public static bool IsTypeSafetyForOperandsActive { get; set; }

        /// <summary>
        /// Gets the DefaultIsTypeSafetyForOperandsActive
        /// </summary>
        public static bool DefaultIsTypeSafetyForOperandsActive { get; } = true;

        #endregion

        #region Methods

        /// <summary>
        /// Static constructor
        /// </summary>
        static VPSettingsManagerProgrammingGraphical()
        {
            // Missing or unparsable stored values fall back to the default of true.
            bool isTypeSafetyForOperandsActive;
            if (bool.TryParse((string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.TypeSafetyForOperandsProgrammingGraphical], out isTypeSafetyForOperandsActive))
            {
                IsTypeSafetyForOperandsActive = isTypeSafetyForOperandsActive;
            }
            else
            {
                IsTypeSafetyForOperandsActive = DefaultIsTypeSafetyForOperandsActive;
            }
        }

        /// <summary>
        /// Saves changed members to the settings file
        /// </summary>
        public static void SaveChanges()
        {
            // Writes the file only when the stored text differs from the current value.
            bool hasChanged = false;

            if (!IsTypeSafetyForOperandsActive.ToString().Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.TypeSafetyForOperandsProgrammingGraphical]))
            {
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.TypeSafetyForOperandsProgrammingGraphical] = IsTypeSafetyForOperandsActive.ToString();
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
