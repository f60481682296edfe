/*
 * Gives this assembly's types one shared language manager, which VPParam.DataError uses to look up
 * its error texts by number. Its parent is the platform-wide VPLanguageManager.Instance.
 */
using Pelnolia.VPSystem.VPManagement.Language;


namespace Pelnolia.Communication.Types.Language
{
    public class VPCommunicationTypesLanguageManager : VPNotificateLanguageManager
    {
        #region Singleton

        private static readonly object objectlock = new object();
        private static volatile VPCommunicationTypesLanguageManager _instance = null;

        /// <summary>
        /// Instanz des Singletons
        /// </summary>
        public static VPCommunicationTypesLanguageManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPCommunicationTypesLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion

        protected override IVPLanguageManager Parent => VPLanguageManager.Instance;
    }
}
