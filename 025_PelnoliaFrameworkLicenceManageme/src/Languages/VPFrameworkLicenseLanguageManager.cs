using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Framework.LicenceManagement.Languages
{
    /// <summary>
    /// Texts of the licence management, read from Pelnolia.Framework.LicenceManagement.xml of the
    /// active language; ids outside its range go to the system language manager.
    /// </summary>
    public class VPFrameworkLicenseLanguageManager : VPNotificateLanguageManager
    {
        private static readonly object Objectlock = new object();
        private static volatile VPFrameworkLicenseLanguageManager _instance;

        public static VPFrameworkLicenseLanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        if (_instance == null)
                            _instance = new VPFrameworkLicenseLanguageManager();
                    }
                }
                return _instance;
            }
        }

        protected override IVPLanguageManager Parent
        {
            get { return VPSystemLanguageManager.Instance; }
        }

        /// <summary>
        /// Gets the text of a message code, which the callers pass as unsigned id.
        /// </summary>
        public string GetText(uint id)
        {
            return GetText((int)id);
        }
    }
}
