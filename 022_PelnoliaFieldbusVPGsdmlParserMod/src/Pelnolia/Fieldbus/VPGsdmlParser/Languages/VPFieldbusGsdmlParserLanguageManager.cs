/*
 * Language manager for the GSDML parser, served as one lazily created shared instance; the
 * validator calls its GetText with a text id and a default text.
 */
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Languages
{
    #region Using directives

    #endregion

    internal class VPFieldbusGsdmlParserLanguageManager : VPNotificateLanguageManager
    {
        #region Instance

        private static readonly object objectlock = new object();

        private static volatile VPFieldbusGsdmlParserLanguageManager _instance;

        public static VPFieldbusGsdmlParserLanguageManager Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists, and
                // volatile on _instance makes the finished object visible to other threads.
                if (_instance == null)
                {
                    lock (objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPFieldbusGsdmlParserLanguageManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region constructor

        #endregion

        protected override IVPLanguageManager Parent => VPSystemLanguageManager.Instance;
    }
}
