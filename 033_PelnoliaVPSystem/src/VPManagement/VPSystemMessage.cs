namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Verwendete Nachrichten der VisualPlant-Core-API
    /// </summary>
    public class VPSystemMessage
    {
        /// <summary>
        /// Message for changing language(appenvirement LanguageManager inits this)
        /// </summary>
        public const uint ChangeLanguage = 0x00000001;
        
        /// <summary>
        /// Message about beeing in the beforeSave_as-method(before saving under an other path)
        /// </summary>
        public const uint BeforeSaveAs = 0x00000002;

        /// <summary>
        /// Message for beeing in the after-loading-process from a project
        /// </summary>
        public const uint ProjectLoaded = 0x00000003;

        /// <summary>
        /// Message about export a given project e.g. into a lower csb-version
        /// </summary>
        public const uint BeforeExportProject = 0x00000004;

        /// <summary>
        /// Message about the save-progres(a messagebox with progressbar, wich opens while saving the project)
        /// </summary>
        public const uint SaveCompleted = 0x00000005;

        /// <summary>
        /// Message about an added device 
        /// </summary>
        public const uint DeviceAdded = 0x00000006;

        /// <summary>
        /// Message about an deleted device 
        /// </summary>
        public const uint DeleteDevice = 0x00000007;

        
    }
}
