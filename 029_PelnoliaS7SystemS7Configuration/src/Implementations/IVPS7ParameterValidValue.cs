/*
 * One allowed parameter value: a fixed string, string and int forms, language keys for caption and
 * info, and captions with and without info.
 */
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public interface IVPS7ParameterValidValue
    {
        string FixString { get; set; }
        string ValueAsString { get; set; }
        int ValueAsInt { get; }
        string ValueCaption { get; }
        int LangKey { get; set; }
        int InfoLangKey { get; set; }
        string ValueCaptionWithInfo { get; }
        /// <summary>
        /// Redeclares ToString, which every object already has, so that it appears on the
        /// interface.
        /// </summary>
        string ToString();
    }
}
