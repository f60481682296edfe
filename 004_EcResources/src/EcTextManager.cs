/*
 * Translates message codes, and texts known from a table, into the current language. The table is
 * the Others.EcText.xml resource embedded in the assembly. Load fills two lookups: code to
 * language id, and message text to code. TranslateMessage swaps a message for the language
 * manager's text when its code is known. TranslateArgument first finds the code from the text
 * itself. Unknown codes or texts leave the message unchanged.
 */
namespace EcResources
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    using EcResources.Language;

    public class EcTextManager
    {
        static EcTextManager _instance;
        public static EcTextManager Instance
        {
            get { return _instance ?? (_instance = new EcTextManager()); }
        }

        readonly Dictionary<uint, int> _entries;

        private bool _isLoaded;

        readonly Dictionary<string, uint> _textEntries;

        public bool IsLoaded
        {
            get { return _isLoaded; }
        }

        private EcTextManager()
        {
            _entries = new Dictionary<uint, int>();
            _textEntries = new Dictionary<string, uint>();
        }

        /// <summary>
        /// Leaves msg untouched when the code has no entry, so callers can pass a default text.
        /// </summary>
        public void TranslateMessage(uint code, ref string msg)
        {
            if (!_entries.ContainsKey(code))
                return;
            msg = EcLanguageManager.Instance[_entries[code]].Text;
        }

        public void TranslateArgument(ref string msg)
        {
            if (!_textEntries.ContainsKey(msg))
                return;
            TranslateMessage(_textEntries[msg], ref msg);
        }

        /// <summary>
        /// Returns false only when the resource is missing. A parse error is swallowed and keeps
        /// the entries read before it; IsLoaded then tells whether any entry was read.
        /// </summary>
        public bool Load()
        {
            _entries.Clear();
            _textEntries.Clear();
            var stream = EcResourcesHelper.GetEmbeddedResourceStream("Others", "EcText.xml");
            if (stream == null)
                return false;
            try
            {
                using (XmlReader xml = XmlReader.Create(stream))
                {
                    xml.MoveToContent();
                    while (xml.Read())
                    {
                        if (xml.NodeType != XmlNodeType.Element)
                            continue;

                        string entryId = xml.GetAttribute("Id");
                        string entryLanguageId = xml.GetAttribute("LangId");
                        string entryText = xml.GetAttribute("Text");
                        uint id;
                        int languageId;
                        if (string.IsNullOrEmpty(entryId) || string.IsNullOrEmpty(entryLanguageId) ||
                            string.IsNullOrEmpty(entryText))
                            continue;

                        // Ids are hex with an optional 0x prefix, so "0x1A" and "1A" both give 26.
                        // The first entry for an id is kept. A text repeated under another id maps
                        // to the later id.
                        if (
                            !uint.TryParse(
                                entryId.Replace("0x", ""), NumberStyles.AllowHexSpecifier, null, out id)
                            || !int.TryParse(entryLanguageId, out languageId) || _entries.ContainsKey(id))
                            continue;

                        _entries[id] = languageId;
                        _textEntries[entryText] = id;
                    }
                }
            }
            catch (Exception)
            {
            }
            _isLoaded = _entries.Count > 0;
            return true;
        }
    }
}
