/*
 * Serves compiler texts through a lazily created singleton that falls back to
 * VPS7SystemLanguageManager as Parent. Every lookup holds DictionaryLoadLock. Ids above 10000 go
 * to the base class, ids in MinId..MaxId come from the local TextDictionary, and all other ids go
 * to the parent. A missing text becomes the placeholder "Text [id]", which the two-argument
 * GetText detects so it can return the caller's default.
 */
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Compiler.Properties;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.S7Compiler.Languages
{
    public class VPS7SystemCompilerLanguageManager : VPNotificateLanguageManager
    {
        private static readonly object Objectlock = new object();
        /// <summary>
        /// The volatile field and the check inside the lock let only one instance be created when
        /// several threads read Instance for the first time.
        /// </summary>
        private static volatile VPS7SystemCompilerLanguageManager _instance;

        public static VPS7SystemCompilerLanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Objectlock)
                    {
                        if (_instance == null)
                            _instance = new VPS7SystemCompilerLanguageManager();
                    }
                }
                return _instance;
            }
        }

        protected override IVPLanguageManager Parent
        {
            get { return  VPS7SystemLanguageManager.Instance; }
        }

        public override VPLanguageTextItem this[int id]
        {
            get
            {
                lock (DictionaryLoadLock)
                {
                    if (id > 10000)
                    {
                        return base[id];
                    }
                    // An id inside the local range but missing from TextDictionary falls through
                    // to the placeholder and is not passed to the parent.
                    if (id >= MinId && id <= MaxId)
                    {
                        if (TextDictionary.ContainsKey(id))
                        {
                            return TextDictionary[id];
                        }
                    }
                    else if (Parent != null)
                    {
                        return Parent[id];
                    }
                    // For id 42 the placeholder is "Text [42]".
                    return new VPLanguageTextItem { Text = $@"Text [{id}]", Id = id };
                }
            }
        }

        public override string GetText(int id)
        {
            lock (DictionaryLoadLock)
            {
                // Only ids above 10000 without BIT30 use base.GetText; ids with BIT30 set and ids
                // up to 10000 use GetTextExplicit.
                if (id > 10000 && ((id & S7ConstNames.BIT30) <= 0))
                {
                    return base.GetText(id);
                }
                return base.GetTextExplicit(id);
            }
        }

        public override string GetText(int id, string defaultText)
        {
            lock (DictionaryLoadLock)
            {
                if (id > 10000)
                {
                    return base.GetText(id, defaultText);
                }
                var retValue = base.GetTextExplicit(id);
                // Detects the placeholder: a result of "Text [1053]" for id 1053 is swapped for
                // defaultText, and so would a stored text that exactly matches that pattern.
                return retValue == $@"Text [{id}]" ? defaultText : retValue;
            }
        }
    }
}
