/*
 * Identifies a text list's language and maps its tag to a numeric key.
 */
using System;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPTextListLanguageIdentity
    {
        public bool IsPrimaryLanguage { get; set; }
        public string LanguageTag { get; set; }
        
        /// <summary>
        /// <see href="https://msdn.microsoft.com/de-de/library/ie/ms900860.aspx"/>
        /// </summary>
        public UInt32 LanguageKey
        {
            get
            {
                // Only the exact lowercase tags "de" and "en" map, to 1031 and 1033; any other
                // tag, including null, yields 0.
                switch (LanguageTag)
                {
                    case "de":
                        return 1031;
                    case "en":
                        return 1033;
                    default:
                        return 0;
                }
            }
        }
    }
}
