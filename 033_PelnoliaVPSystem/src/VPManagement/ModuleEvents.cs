namespace Pelnolia.VPSystem.VPManagement {
    /// <summary>
    /// Handler keys of the events that modules raise and handle through VPDynamicEventManager.
    /// </summary>
    public static class ModuleEvents {
        /// <summary>
        /// Raised with the new VPLanguageItem when the active language changes.
        /// </summary>
        public const string ChangeLanguage = "ChangeLanguage";

        /// <summary>
        /// Raised after the language change has been handled.
        /// </summary>
        public const string OnLanguageChanged = "OnLanguageChanged";

        /// <summary>
        /// Carries a log message written before the LogManager exists.
        /// </summary>
        public const string WriteStaticDebugMessage = "WriteStaticDebugMessage";
    }
}
