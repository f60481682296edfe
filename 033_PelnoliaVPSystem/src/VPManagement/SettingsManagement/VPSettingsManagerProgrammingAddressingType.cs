/*
 * Keeps the addressing type, symbolic prefix, symbolic format and dialog-support flag as static
 * in-memory values. The static constructor reads each one once from the settings manager's
 * entries, the first time any member of the class is touched, and falls back to the matching
 * default when the text is missing, unparsable or not an accepted value. Setters change only
 * memory; SaveChanges writes back each value whose text differs from the stored entry and then
 * saves the settings file once.
 */
using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Manages all addressing type settings
    /// </summary>
    public static class VPSettingsManagerProgrammingAddressingType
    {
        #region Fields

        /// <summary>
        /// private field for ActiveAddressingType
        /// </summary>
        private static EVPAddressingType _activeAddressingType;

        /// <summary>
        /// private field for ActiveSymbolicAddressingPrefix
        /// </summary>
        private static string _activeSymbolicAddressingPrefix;

        /// <summary>
        /// private field for ActiveSymbolicFormat
        /// </summary>
        private static EVPSymbolicFormat _activeSymbolicFormat;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ActiveAddressingType
        /// </summary>
        public static EVPAddressingType ActiveAddressingType
        {
            get
            {
                return _activeAddressingType;
            }
            set
            {
                // The equality check only skips a redundant assignment; nothing is persisted here,
                // so a change reaches the settings file only through SaveChanges.
                if (Equals(_activeAddressingType, value))
                {
                    return;
                }

                _activeAddressingType = value;
            }
        }

        /// <summary>
        /// Gets or sets the ActiveSymbolicAddressingPrefix
        /// </summary>
        public static string ActiveSymbolicAddressingPrefix
        {
            get
            {
                return _activeSymbolicAddressingPrefix;
            }
            set
            {
                if (Equals(_activeSymbolicAddressingPrefix, value))
                {
                    return;
                }

                _activeSymbolicAddressingPrefix = value;
            }
        }

        /// <summary>
        /// Gets or sets the ActiveSymbolicAddressingFormat
        /// </summary>
        public static EVPSymbolicFormat ActiveSymbolicFormat
        {
            get
            {
                return _activeSymbolicFormat;
            }
            set
            {
                if (Equals(_activeSymbolicFormat, value))
                {
                    return;
                }

                _activeSymbolicFormat = value;
            }
        }

        /// <summary>
        /// Gets the DefaultAddressingType
        /// </summary>
        public static EVPAddressingType DefaultAddressingType { get; } = EVPAddressingType.Symbolic;

        /// <summary>
        /// Gets the DefaultActiveSymbolicFormat
        /// </summary>
        public static EVPSymbolicFormat DefaultActiveSymbolicFormat { get; } = EVPSymbolicFormat.CustomPrefix;

        /// <summary>
        /// Gets the DefaultSymbolicAddressingPrefix
        /// </summary>
        public static string DefaultSymbolicAddressingPrefix { get; } = "s";

        /// <summary>
        /// Gets or sets whether the addressing dialog is used or not
        /// </summary>
        public static bool IsDialogSupportActive { get; set; }

        /// <summary>
        /// Gets the DefaulIsDialogSupportActive
        /// </summary>
        public static bool DefaulIsDialogSupportActive { get; } = true;

        #endregion

        #region Methods

        /// <summary>
        /// Static constructor
        /// </summary>
        static VPSettingsManagerProgrammingAddressingType()
        {
            EVPAddressingType addressingTypeFromSettings;
            // Enum.TryParse is case-sensitive here and also accepts numeric text; a null or
            // unmatched entry leaves the enum's zero value, which the validator then judges like
            // any parsed value, and text such as "99" parses and is rejected only if 99 is neither
            // Absolute nor Symbolic.
            System.Enum.TryParse((string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.AddressingType], out addressingTypeFromSettings);
            ActiveAddressingType = IsAddressingTypeValid(addressingTypeFromSettings) ? addressingTypeFromSettings : DefaultAddressingType;

            // The ?? replaces only a null entry with "s"; a stored empty string is kept as the
            // prefix.
            ActiveSymbolicAddressingPrefix = (string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.SymbolicAddressingPrefix] ?? DefaultSymbolicAddressingPrefix;

            bool isDialogSupportActiveFromSettings;
            // bool.TryParse accepts "True" or "false" in any case, with surrounding whitespace;
            // null or any other text leaves the flag at DefaulIsDialogSupportActive, which is
            // true.
            if (bool.TryParse((string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsDialogSupportActive], out isDialogSupportActiveFromSettings))
            {
                IsDialogSupportActive = isDialogSupportActiveFromSettings;
            }
            else
            {
                IsDialogSupportActive = DefaulIsDialogSupportActive;
            }

            EVPSymbolicFormat symbolicFormatFromSettings;
            // Parsed the same way as the addressing type; only RegularPrefix or CustomPrefix
            // survive IsSymbolicFormatValid, and anything else becomes CustomPrefix.
            System.Enum.TryParse((string)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.ActiveSymbolicFormat], out symbolicFormatFromSettings);
            ActiveSymbolicFormat = IsSymbolicFormatValid(symbolicFormatFromSettings) ? symbolicFormatFromSettings : DefaultActiveSymbolicFormat;
        }

        /// <summary>
        /// Returns true if the addressingType is valid
        /// </summary>
        private static bool IsAddressingTypeValid(EVPAddressingType addressingType)
        {
            // Acts as a whitelist over the enum: only Absolute and Symbolic are accepted, so a
            // parsed number or any other value falls back to Symbolic in the static constructor.
            switch (addressingType)
            {
                case EVPAddressingType.Absolute:
                    return true;
                case EVPAddressingType.Symbolic:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true if the symbolicFormat is valid
        /// </summary>
        private static bool IsSymbolicFormatValid(EVPSymbolicFormat symbolicFormat)
        {
            switch (symbolicFormat)
            {
                case EVPSymbolicFormat.RegularPrefix:
                    return true;
                case EVPSymbolicFormat.CustomPrefix:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Saves changed members to the settings file
        /// </summary>
        public static void SaveChanges()
        {
            // Tracks whether any entry was written so the whole settings file is serialized and
            // saved at most once per call.
            bool hasChanged = false;

            // The enum's name, e.g. "Symbolic", is compared with the stored entry;
            // string.Equals(object) is true only for a string with identical, case-sensitive text,
            // so a stored "symbolic" or a null entry is rewritten as "Symbolic".
            if (!ActiveAddressingType.ToString().Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.AddressingType]))
            {
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.AddressingType] = ActiveAddressingType.ToString();
                hasChanged = true;
            }

            if (!ActiveSymbolicAddressingPrefix.Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.SymbolicAddressingPrefix]))
            {
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.SymbolicAddressingPrefix] = ActiveSymbolicAddressingPrefix;
                hasChanged = true;
            }

            if (!IsDialogSupportActive.ToString().Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsDialogSupportActive]))
            {
                // bool.ToString gives "True" or "False", which the static constructor's
                // bool.TryParse reads back.
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.IsDialogSupportActive] = IsDialogSupportActive.ToString();
                hasChanged = true;
            }

            if (!ActiveSymbolicFormat.ToString().Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.ActiveSymbolicFormat]))
            {
                VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.ActiveSymbolicFormat] = ActiveSymbolicFormat.ToString();
                hasChanged = true;
            }

            // Example: stored "Absolute" and ActiveAddressingType set to Symbolic; the first
            // comparison fails, "Symbolic" is written, hasChanged becomes true and the file is
            // saved once here, whereas with no differences nothing is written.
            if (hasChanged)
            {
                VPBindingManager.Instance.SettingsManager.Save();
            }
        }

        #endregion
    }
}
