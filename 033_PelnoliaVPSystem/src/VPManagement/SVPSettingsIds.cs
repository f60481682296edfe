namespace Pelnolia.VPSystem.VPManagement
{
    using SettingsManagement;

    /// <summary>
    /// Setting ids that modules outside the settings management read.
    /// </summary>
    public static class SVPSettingsIds
    {
        public enum ESettingsSelections : uint
        {
            /// <summary>
            /// The key of the application language, the same setting as EVPSettingId.ApplicationLanguage.
            /// </summary>
            eSettingsLanguageKey = EVPSettingId.ApplicationLanguage
        }
    }
}
