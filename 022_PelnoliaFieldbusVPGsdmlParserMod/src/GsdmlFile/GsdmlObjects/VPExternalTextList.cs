/*
 * Collects the language text lists found under ProfileBody/ApplicationProcess/ExternalTextList. It
 * picks the one matching the parser language manager's active language as ActualTextList and falls
 * back to the first list. Parse also subscribes to the manager's PropertyChanged event, whose
 * handler repeats the same selection, so ActualTextList follows the active language after parsing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.Fieldbus.VPGsdmlParser.Languages;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPExternalTextList: VPGsdmlObject
    {
        public VPExternalTextList(VPGsdmlFile owner): base(owner)
        { 
        }
        public override bool Parse()
        {
            if (!base.Parse())
                return false;

            // Set before the lookup, so TextLists is a non-null empty list even when the element
            // is not found.
            TextLists = new List<VPTextList>();

            this.RootObject = this.OwnerGsdmlFile.GsdmlDocument.Root.XPathSelectElement("//*[local-name()='ProfileBody']//*[local-name()='ApplicationProcess']//*[local-name()='ExternalTextList']");
            if (this.RootObject == null)
                return false;

            // Only direct child elements named PrimaryLanguage or Language are taken, matched by
            // local name and kept in document order. The first of them becomes the fallback.
            foreach (var textList in this.RootObject.Nodes().OfType<XElement>())
            {
                if (textList.Name.LocalName == "PrimaryLanguage" || textList.Name.LocalName == "Language")
                {
                    var parsedList = new VPTextList();
                    parsedList.Parse(textList);
                    TextLists.Add(parsedList);
                }
            }

            if (TextLists.Any())
            {
                var langManager = VPFieldbusGsdmlParserLanguageManager.Instance;
                if (langManager != null && langManager.ActiveLanguageKey != null)
                {
                    // The handler is attached only when at least one list exists and an active key
                    // is set. Each call to Parse that reaches this point attaches it again.
                    langManager.PropertyChanged += OnLanguageChange;
                    ActualTextList = TextLists.FirstOrDefault(txtList =>
                        (long) txtList.LanguageIdentity.LanguageKey == langManager.ActiveLanguageKey.Key);
                }

                // Covers both no active language and no list for it.
                if (ActualTextList == null)
                    ActualTextList = TextLists[0];
            }
            return true;
        }

        private void OnLanguageChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var langManager = VPFieldbusGsdmlParserLanguageManager.Instance;
            if (langManager != null && langManager.ActiveLanguageKey != null)
            {
                this.ActualTextList = TextLists.FirstOrDefault(txtList => (long) txtList.LanguageIdentity.LanguageKey == langManager.ActiveLanguageKey.Key);
            }
            // The handler reacts to any property name. TextLists[0] exists here because the
            // handler is only attached after Parse found at least one list.
            if (ActualTextList == null)
                ActualTextList = TextLists[0];
        }

        public List<VPTextList> TextLists { get; set; }
        public VPTextList ActualTextList { get; set; }
    }
}
