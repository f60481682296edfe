/*
 * Represents one module category read from a GSDML cache entry, holding its id plus
 * language-specific Name and InfoText entries. Parse fills all three from an XML element, and the
 * two text getters then pick the entry that matches the active language of VPLanguageManager. If
 * no entry matches, they fall back to the primary-language entry and then to the first entry.
 * Until Parse has run, or when the element had no matching children, both getters return the
 * "@category" placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    public class VPGsdmlCacheModuleCategory
    {
        public string CategoryId { get; set; }

        /// <summary>
        /// The entry is chosen in this order: active language key, then primary language, then
        /// index 0. For example, with entries [de, en(primary)] and active key "fr", this returns
        /// the "en" text. The index-0 fallback is reached only when no language manager instance
        /// exists, because the primary-language step otherwise already covers lists with a primary
        /// entry.
        /// </summary>
        public string Name 
        { 
            get
            {
                if (this.NameList == null || this.NameList.Count == 0)
                {
                    return "@category"; 
                }

                if (VPLanguageManager.Instance != null)
                {
                    var textEntry = this.NameList.FirstOrDefault(item => item.LanguageIdentity.LanguageKey == VPLanguageManager.Instance.ActiveLanguageKey.Key);
                    
                    if(textEntry == null)
                    {
                        textEntry = this.NameList.FirstOrDefault(item => item.LanguageIdentity.IsPrimaryLanguage);
                    }

                    if(textEntry != null)
                    {
                        return textEntry.Text;
                    }
                }

                return this.NameList[0].Text;
            } 
        }

        public string InfoText
        {
            get
            {
                if (this.InfoTextList == null || this.InfoTextList.Count == 0)
                {
                    return "@category";
                }

                if (VPLanguageManager.Instance != null)
                {
                    var textEntry = this.InfoTextList.FirstOrDefault(item => item.LanguageIdentity.LanguageKey == VPLanguageManager.Instance.ActiveLanguageKey.Key);

                    if (textEntry == null)
                    {
                        textEntry = this.InfoTextList.FirstOrDefault(item => item.LanguageIdentity.IsPrimaryLanguage);
                    }

                    if (textEntry != null)
                    {
                        return textEntry.Text;
                    }
                }

                return this.InfoTextList[0].Text;
            }
        }

        private List<VPGsdmlCacheTextEntry> NameList { get; set; }

        private List<VPGsdmlCacheTextEntry> InfoTextList { get; set; }

        /// <summary>
        /// The lists are recreated on every call, so parsing again replaces earlier texts instead
        /// of appending to them. Name and InfoText children are read as direct children of xEntry
        /// through relative XPath.
        /// </summary>
        internal void Parse(XElement xEntry)
        {
            this.CategoryId = VPXmlFunctions.GetAttribute(xEntry, "id");

            this.NameList = new List<VPGsdmlCacheTextEntry>();
            VPGsdmlCacheEntry.ParseTextEntries(xEntry.XPathSelectElements("Name"), this.NameList);

            this.InfoTextList = new List<VPGsdmlCacheTextEntry>();
            VPGsdmlCacheEntry.ParseTextEntries(xEntry.XPathSelectElements("InfoText"), this.InfoTextList);
        }
    }
}
