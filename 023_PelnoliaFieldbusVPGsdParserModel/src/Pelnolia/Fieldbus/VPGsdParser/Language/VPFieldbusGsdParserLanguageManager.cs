using Pelnolia.VPSystem.VPManagement.Language;

/// <summary>
/// This namespace handles the language for the fieldbus-gsd-parser.
/// </summary>
namespace Pelnolia.Fieldbus.VPGsdParser.Language
{
    /// <summary>
    /// This class is a singleton and only handles the language-managing of the project
    /// Pelnolia.Fieldbus.VPGsdParser.
    /// </summary>
    public class VPFieldbusGsdParserLanguageManager : VPNotificateLanguageManager
    {
        #region singleton model
        private static readonly object objectlock = new object();

        private static volatile VPFieldbusGsdParserLanguageManager _instance;

        public static VPFieldbusGsdParserLanguageManager Instance
        {
            get
            {
                // Double-checked lock: the volatile field makes the second null check see an
                // instance created on another thread.
                if(_instance == null)
                {
                    lock(objectlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new VPFieldbusGsdParserLanguageManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Overwrite the parent property for correct initialize this manager.
        /// </summary>
        protected override IVPLanguageManager Parent 
        { 
            get 
            { 
                // Texts this manager cannot resolve are looked up in the system language manager.
                return VPSystemLanguageManager.Instance;
            } 
        }
    }
}
