using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Provides the mnemonic settings.
    /// </summary>
    public static class VPMnemonicManager
    {
        /// <summary>
        /// Active mnemonic language id.
        /// </summary>
        public static int ActiveMnemonicId
        {
            // -1 marks "not yet read"; the stored value is read once on first access and invalid
            // ids fall back to the default.
            get { 
                if (-1 == _activeMnemonicId)
                {
                    // Direct cast to int: a missing setting returns null and makes this throw.
                    int mnemonicIdFromSettings = (int)VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.MnemonicLanguage];
                    _activeMnemonicId = IsValid(mnemonicIdFromSettings) ? mnemonicIdFromSettings : DefaultMnemonicId;
                }
                return _activeMnemonicId; 
            }
            set
            {
                if (Equals(_activeMnemonicId, value))
                {
                    return;
                }
                _activeMnemonicId = value;
                // Saves only when the stored value differs, and writes the file straight away.
                if (!value.Equals(VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.MnemonicLanguage]))
                {
                    VPBindingManager.Instance.SettingsManager[(uint)EVPSettingId.MnemonicLanguage] = value;
                    VPBindingManager.Instance.SettingsManager.Save();
                }
            }
        }
        private static int _activeMnemonicId = -1;

        public const int MnemonicIdGerman = 1031;
        public const int MnemonicIdInternational = 1033;

        /// <summary>
        /// German when the application default language is German, otherwise international.
        /// </summary>
        public static int DefaultMnemonicId { get; } = VPFileManager.Instance.DefaultLanguageId == VPMnemonicManager.MnemonicIdGerman ? VPMnemonicManager.MnemonicIdGerman : VPMnemonicManager.MnemonicIdInternational;

        /// <summary>
        /// File that in older versions determined the mnemonic setting.
        /// </summary>
        private const string MnemonicSettingsFile = "MnemonicSettings.txt";

        /// <summary>
        /// Text found in mnemonic settings file for Deutsch.
        /// </summary>
        private const string MnemonicGerman = "MnemonicGerman";

        private static bool IsValid(int mnemonicId)
        {
            if (mnemonicId == MnemonicIdGerman || mnemonicId == MnemonicIdInternational)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the mnemonic settings file, if it exists, and returns its result.
        /// 
        /// Example the mnemonic settings file can have these contents: 
        /// MnemonicInternational
        /// or
        /// MnemonicGerman
        /// No other terms are recoginzed in the settings file.
        /// </summary>
        /// <param name="mnemonicId">The German mnemonic id if the file contains MnemonicGerman, otherwise the international mnemonic id.</param>
        /// <returns>True if the settings file exists.</returns>
        public static bool ReadMnemonicSettingsFile(out int mnemonicId)
        {
            // The out value is the default whenever the file is missing.
            mnemonicId = DefaultMnemonicId;
            string filePath = Path.Combine(VPFileManager.Instance.BasePathToPublicFiles, MnemonicSettingsFile);

            if (!File.Exists(filePath))
            {
                return false;
            }

            string contents = File.ReadAllText(filePath).Trim();
            // Any text other than the exact German marker, after trimming, counts as
            // international.
            mnemonicId = contents.Equals(MnemonicGerman) ? MnemonicIdGerman : MnemonicIdInternational;
            return true;
        }

        /// <summary>
        /// Deletes the old language settings file if it exists.
        /// </summary>
        public static void DeleteMnemonicSettingsFile()
        {
            string filePath = Path.Combine(VPFileManager.Instance.BasePathToPublicFiles, MnemonicSettingsFile);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}
