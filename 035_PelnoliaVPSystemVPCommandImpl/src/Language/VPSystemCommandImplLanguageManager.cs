/*
 * Provides a process-wide language manager for this assembly, created lazily on first access to
 * Instance. Parent links it to the system-wide language manager.
 */
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.VPSystem.VPCommandImpl.Language
{
    public class VPSystemCommandImplLanguageManager : VPNotificateLanguageManager
    {
        #region Fields (static)

        private static readonly object Objectlock = new object();
        /// <summary>
        /// Marked volatile so that the unlocked first null check in Instance sees a fully published
        /// reference.
        /// </summary>
        private static volatile VPSystemCommandImplLanguageManager _instance;

        public static VPSystemCommandImplLanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        // Checked again inside the lock, so two threads that both saw null still
                        // create only one instance.
                        if (_instance == null)
                        {
                            _instance = new VPSystemCommandImplLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion Fields (static)

        #region Properties

        protected override IVPLanguageManager Parent
        {
            get { return VPSystemLanguageManager.Instance; }
        }

        #endregion Properties

        /// <summary>
        /// Being public, this constructor allows instances besides Instance.
        /// </summary>
        public VPSystemCommandImplLanguageManager()
        {

        }
    }
}
