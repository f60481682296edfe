/*
 * Provides one process-wide language manager for the Profinet texts, created lazily under a lock
 * on first use and linked to the shared VPLanguageManager instance as its parent.
 */
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPProfinet.Languages
{
    /// <summary>
    /// Class supplying the language text.
    /// </summary>
    internal class VPProfinetLanguageManager : VPNotificateLanguageManager
    {
        private static readonly object Objectlock = new object();

        #region instance

        /// <summary>
        /// Volatile, so a thread that sees a non-null value also sees a fully built instance.
        /// </summary>
        private static volatile VPProfinetLanguageManager _instance;

        public static VPProfinetLanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        // The second check stops two threads that both passed the first check from
                        // each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new VPProfinetLanguageManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        protected override IVPLanguageManager Parent
		{
			get
			{
				return VPLanguageManager.Instance;
			}
		}
    }
}   
