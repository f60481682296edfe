/*
 * Provides one lazily created language manager for the logging module's texts, whose parent
 * manager is the system-wide language manager instance.
 */
using Pelnolia.VPSystem.VPManagement.Language;
using System;

namespace Pelnolia.VPSystem.VPLogging.Language
{
    public class VPSystemLoggingLanguageManager : VPNotificateLanguageManager
    {

        #region Singleton

        private static readonly Object Objectlock = new Object();
        private static volatile VPSystemLoggingLanguageManager _instance;

        public static VPSystemLoggingLanguageManager Instance
        {
            get
            {
                // The check is repeated inside the lock so that two threads passing the first
                // check at once still create only one instance; volatile makes the published
                // instance visible to other threads.
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPSystemLoggingLanguageManager();
                        }
                    }
                }

                return _instance;
            }
        }
        protected override IVPLanguageManager Parent => VPSystemLanguageManager.Instance;

        #endregion
    }
}
