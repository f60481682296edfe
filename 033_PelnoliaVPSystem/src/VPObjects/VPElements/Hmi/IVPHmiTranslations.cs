/*
 * Holds the main language name, an observable list of languages and an observable list of
 * translation entries. AddLanguage returns a uint that RemoveLanguage takes back. This is the same
 * type as IVPHmiTranslationLanguage.EntryId and as the keys of the Translations dictionary in
 * IVPHmiTranslationsEntry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiTranslations
    {
        string MainLanguageName { get; set; }
        ObservableCollection<IVPHmiTranslationLanguage> Languages { get; }
        ObservableCollection<IVPHmiTranslationsEntry> Entries { get; }

        uint AddLanguage(string name);

        void RemoveLanguage(uint entryId);

        IVPHmiTranslationsEntry AddMainTranslation(string mainTranslation);

        /// <summary>
        /// Find main content by searching through the Dictionary-Entries to find a value
        /// </summary>
        IVPHmiTranslationsEntry FindMainTranslation(string mainTranslation);

        string GetIoKeysPrefix();

        /// <summary>
        /// The caller passes in the set of language codes already in use.
        /// </summary>
        string GenerateLanguageCodeFromName(string name, HashSet<string> languageCodes);
    }
}
