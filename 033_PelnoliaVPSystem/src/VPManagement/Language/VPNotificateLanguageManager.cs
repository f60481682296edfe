using System.Reflection;
using System.Runtime.CompilerServices;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// A base class which provides a language manager implementation that loads a language resources file based on the current language setting
    /// <remarks>Use this implementation if you need change notification about changing language</remarks>
    /// </summary>
    public class VPNotificateLanguageManager : VPAbstractLanguageManager
    {
        #region Protected Properties

        /// <summary>
        /// Entry to the language manager management hierarchy
        /// </summary>
        protected override IVPLanguageManager Parent
        {
            get { return null; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Hide constructor as this class is only used as a base class
        /// </summary>
        protected VPNotificateLanguageManager()
        {
            // Calling the virtual OnLoad from the constructor runs overrides before derived
            // constructors have run.
            OnLoad();
        }
        #endregion

        #region Methods
        
        /// <summary>
        /// The Onload method. Invokes the languagemanager initialization and subscribes to language changed event.
        /// </summary>
        protected virtual void OnLoad()
        {
            // Each instance follows the global manager's language changes until OnDispose
            // unregisters it.
            VPDynamicEventManager.Instance.RegisterHandler<VPLanguageItem>(VPLanguageManager.Instance,
                   ModuleEvents.ChangeLanguage, OnLanguageChanged);
            // Each module reads its own file named after its assembly, e.g. an assembly "Foo"
            // reads "Foo.xml" in the language folder.
            DocumentName = Assembly.GetAssembly(GetType()).GetName().Name + ".xml";
            // Setting the key loads this module's dictionary for the current global language.
            ActiveLanguageKey = VPLanguageManager.Instance.ActiveLanguageKey;
        }
        /// <summary>
        /// Remove handler from language changed event.
        /// </summary>
        protected override void OnDispose() {
            VPDynamicEventManager.Instance.UnregisterHandler<VPLanguageItem>(VPLanguageManager.Instance,
                    ModuleEvents.ChangeLanguage, OnLanguageChanged);
        }
        #endregion
    }
}
