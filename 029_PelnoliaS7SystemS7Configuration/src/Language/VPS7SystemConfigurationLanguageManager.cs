/*
 * Provides one shared language manager for the S7 configuration layer, created lazily on first
 * access, and names the S7 system language manager as its parent through the Parent override of
 * its base class.
 */
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.S7Configuration.Language
{
    public class VPS7SystemConfigurationLanguageManager : VPNotificateLanguageManager
    {
        /// <summary>
        /// volatile makes the instance written inside the lock visible to threads that read it
        /// without taking the lock.
        /// </summary>
        private static volatile VPS7SystemConfigurationLanguageManager _instance;
        private static readonly object objectlock = new object();

        public static VPS7SystemConfigurationLanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPS7SystemConfigurationLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        protected override IVPLanguageManager Parent
        {
            get { return VPS7SystemLanguageManager.Instance; }
        }
    }
}
