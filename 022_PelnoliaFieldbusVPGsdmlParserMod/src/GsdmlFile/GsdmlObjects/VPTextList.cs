/*
 * Builds one language's lookup table from a language element of a text list. It records whether
 * the element is the primary language or which language tag it carries, then maps each child's
 * TextId to its Value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Text list of one language, parsed from a language node under the TextList node.
    /// </summary>
    internal class VPTextList
    {
        public XElement RootObject { get; set; }
        public Dictionary<string, string> Entries { get; set; }
        public VPTextListLanguageIdentity LanguageIdentity { get; set; }

        //<TextList>
		//     <PrimaryLanguage>
		//		<Text TextId="TI_Text_appl_field1; Label" Value="Field1;Bezeichnung:" />
        internal void Parse(XElement xNode)
        {
            RootObject = xNode;
            LanguageIdentity = new VPTextListLanguageIdentity()
            {
                IsPrimaryLanguage = false
            };
            if (RootObject.Name.LocalName == "PrimaryLanguage")
            {
                LanguageIdentity.IsPrimaryLanguage = true;
            }
            else if (RootObject.Name.LocalName == "Language" && RootObject.HasAttributes)
            {
                // The tag comes from the first attribute, whatever that attribute's name. A
                // Language element without attributes leaves LanguageTag null.
                XAttribute xAttribute = RootObject.FirstAttribute;
                LanguageIdentity.LanguageTag = xAttribute.Value;
            }
            Entries = new Dictionary<string, string>();
            // Every child element is read, whatever its name.
            foreach (XElement xText in xNode.Nodes().OfType<XElement>())
            {
                string textId = VPGsdmlObject.GetAttribute(xText, "TextId");
                string value = VPGsdmlObject.GetAttribute(xText, "Value");
                // For a duplicate ID the first value is kept, and later ones are ignored without
                // error.
                if (!Entries.ContainsKey(textId))
                {
                    Entries.Add(textId, value);
                }
            }
        }
    }
}
