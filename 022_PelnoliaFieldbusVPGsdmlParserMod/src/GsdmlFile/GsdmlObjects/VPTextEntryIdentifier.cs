/*
 * Plain holder pairing a text and its ID with its language identity.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPTextEntryIdentifier
    {

        public string Text { get; set; }
        public string TextId { get; set; }
        public VPTextListLanguageIdentity TextListLanguageIdentity { get; set; }
    }
}
