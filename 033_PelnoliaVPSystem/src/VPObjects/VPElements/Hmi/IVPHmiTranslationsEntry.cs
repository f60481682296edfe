/*
 * One translation entry: a main text plus a dictionary from language entry id to translated text,
 * with a DataChanged event, per-language add and remove, and disposal.
 */
using System;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiTranslationsEntry : IDisposable
    {
        string MainTranslation { get; set; }
        IVPHmiObservableDictionary<uint, string> Translations { get; }
        event EventHandler DataChanged;

        void AddTranslationLanguage(uint entryId);
        void RemoveTranslationLanguage(uint entryId);
    }
}
