using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement.Logging;
using System.Collections.ObjectModel;
using System.IO;
using System;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// Represents all data and handling for language settings
    /// </summary>
    public sealed class VPLanguageManager : VPAbstractLanguageManager
    {
        #region Singleton

        private static volatile VPLanguageManager _instance;
        private static readonly object SyncRoot = new Object();
        private static bool _initializing;

        /// <summary>
        /// Gets the Singleton instance of VPLanguageManager
        /// </summary>
        public static VPLanguageManager Instance{
            get{
                if (_instance == null){
                    lock (SyncRoot){
                        if (_instance == null){
                            // The flag tells ActiveLanguageKey that it is being set from inside
                            // the constructor, where the base getter must not be read.
                            _initializing = true;
                            _instance = new VPLanguageManager();
                            _initializing = false;
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
      
        #region Protected Properties

        protected override IVPLanguageManager Parent {
            get { return null; }
        }

        #endregion

        #region IntVar für Defaultwerte

        /// <summary>
        /// LANGID für Deutsch
        /// </summary>
        public const int LangIdGerman = 1031;

        /// <summary>
        /// LANGID für Englisch
        /// </summary>
        public const int LangIdEnglish = 1033;

        #endregion

        #region Constructor
        private VPLanguageManager(){
            DocumentName = "Main.xml"; // Alle language folder haben den gleichen main file
            LoadLanguages();
        }
        #endregion

        #region ISupportsLanguageHandling Members
        
        /// <summary>
        /// Gets or sets the active language key
        /// </summary>
        public override VPLanguageItem ActiveLanguageKey
        {
            get { return base.ActiveLanguageKey; }
            set
            {
                // During construction there is no old value, so the first assignment always
                // proceeds and broadcasts.
                var old = _initializing ? null : base.ActiveLanguageKey;
                if (old != null && old.Key == value.Key)
                    return;

                //we only save value if the current value in db differs from the set value
                if ((int)VPBindingManager.Instance.SettingsManager[(uint)SVPSettingsIds.ESettingsSelections.eSettingsLanguageKey] == value.Key){ }
                else{
                    //save current value
                    VPBindingManager.Instance.SettingsManager[(uint) SVPSettingsIds.ESettingsSelections.eSettingsLanguageKey] = value.Key;
                    // The settings store is written only when the stored key differs, avoiding a
                    // save on every startup.
                    VPBindingManager.Instance.SettingsManager.Save();
                }
                
                // The base setter reloads the dictionary before the events below fire, so
                // listeners read texts in the new language.
                base.ActiveLanguageKey = value;

                //inform any others that have explicit registered themselves as language handling
                VPDynamicEventManager.Instance.InvokeHandler(this, ModuleEvents.ChangeLanguage, value);
                // ModelOwner is notified for the LanguageManager property so bindings that go
                // through it re-evaluate.
                if (VPBindingManager.Instance.ModelViewManager != null && VPBindingManager.Instance.ModelViewManager.ModelOwner != null){

                    //inform everyone with a modeviewmanager and a bound language manager property
                    VPBindingManager.Instance.ModelViewManager.ModelOwner.OnPropertyChanged("LanguageManager");
                }
                // OnLanguageChanged is raised last, after the change event and the property
                // notification.
                VPDynamicEventManager.Instance.InvokeHandler(this, ModuleEvents.OnLanguageChanged);
            }
        }
        #endregion
       
        #region Interne Methoden
        /// <summary>
        /// Loads all language settings from a central file
        /// 
        /// </summary>
        void LoadLanguages(){
            // Laden der Manifest-Datei
            Languages = new Collection<VPLanguageItem>();

            var path = Path.Combine(VPFileManager.Instance.BasePathToLanguageFiles, "Languages.xml");
            var doc = VPFileManager.Instance.LoadXDocument(path);
            if (doc == null){
                VPLoggingFunctions.Error(this, "Could not find Languages.xml. Could not load any Language.");
            }else{
            
                // Alle vollständigen Einträge der Datei sind eine gültige Sprache
                var items = doc.Descendants("languages").Descendants("language");
                foreach (var item in items){
                    // Language entries missing key, name or captionId are skipped rather than
                    // failing the whole manifest.
                    if (item == null) continue;
                    var key = item.Attribute("key")?.Value;
                    var name = item.Attribute("name")?.Value;
                    var captionId = item.Attribute("captionId")?.Value;
                    if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(captionId)){
                        continue;
                    }
                    // int.Parse throws on a non-numeric key or captionId, which aborts loading the
                    // remaining languages.
                    Languages.Add(new VPLanguageItem{Key = int.Parse(key), Name = name, CaptionId = int.Parse(captionId)});
                }

                //get active lang id from settings
                var activeLanguageId = (int) VPBindingManager.Instance.SettingsManager[(uint)SVPSettingsIds.ESettingsSelections.eSettingsLanguageKey];
                
                //now find active language
                VPLanguageItem item1 = Languages.FirstOrDefault(item => item.Key == activeLanguageId) ??
                                                Languages.FirstOrDefault(item => item.Key == VPFileManager.Instance.DefaultLanguageId);
                //set checked language to active
                if (item1 != null)
                {
                    // The stored language wins; if it is not listed the file manager's default
                    // language is used.
                    ActiveLanguageKey = item1;
                    return;
                }
            }
            // Reached when the manifest is missing or neither lookup matched; falls back to the
            // first listed language, or to a built-in English entry when the list is empty.
            ActiveLanguageKey = Languages.Count > 0 ? Languages[0] : new VPLanguageItem { CaptionId = LangIdEnglish, Key = LangIdEnglish, Name = "English" };
        }
        #endregion

    }
}
