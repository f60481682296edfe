/*
 * Supplies one lazily created language manager for online management, whose Parent is the
 * system-wide language manager instance.
 */
namespace Pelnolia.VPSystem.VPOnlineManagement.Language
{
    public class VPSystemOnlineManagementLanguageManager : VPManagement.Language.VPNotificateLanguageManager
    {
        static object objectlock = new object();

        private static volatile VPSystemOnlineManagementLanguageManager _instance;

        public static VPSystemOnlineManagementLanguageManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field and the second null check inside the
                // lock make sure only one instance is created when threads race.
                if (_instance == null)
                {
                    lock (objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPSystemOnlineManagementLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        protected override VPManagement.Language.IVPLanguageManager Parent
        {
            get
            {
                return VPManagement.Language.VPSystemLanguageManager.Instance;
            }
        }
    }
}
