using Pelnolia.VPSystem.VPManagement.Language;


namespace Pelnolia.S7System.Languages
{
    /// <summary>
    /// Language manager for S7 texts; lookups it cannot resolve are delegated to the global
    /// VPLanguageManager through Parent.
    /// </summary>
    public class VPS7SystemLanguageManager : VPNotificateLanguageManager
    {
        /// <summary>
        /// The static instance member of the VPS7SystemLanguageManager-Class
        /// to implement the singleton-pattern
        /// </summary>
        private static volatile VPS7SystemLanguageManager _instance;


        /// <summary>
        /// Implements the instances property of the VPS7SystemLanguageManager-Class
        /// as singleton.
        /// accessable by VPS7SystemLanguageManager.Instance
        /// </summary>
        public static VPS7SystemLanguageManager Instance
        {
            get
            {
                // Double-checked locking; the volatile field keeps other threads from seeing a
                // partly built instance.
                if (_instance == null)
                {
                    lock (Objectlock)
                        if (_instance == null)
                            _instance = new VPS7SystemLanguageManager();
                }

                return _instance;

            }
        }

        ///  <summary>
        ///  Defines the parent language manager element of this
        ///  language manager instance
        /// </summary>
        protected override IVPLanguageManager Parent
        {
            get 
            {
                return VPLanguageManager.Instance;
            }
        }

        /// <summary>
        /// Declared after its use, but static field initialisers run before Instance is first read.
        /// </summary>
        private static readonly object Objectlock = new object();
    }
}
