/*
 * Wraps one BitDataItem element. Parse reads BitOffset as a decimal byte, with absent or invalid
 * text giving 0, and reads TextId, which Name resolves through the owner file's text table on each
 * read.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPIoBitDataItem : VPGsdmlObject
    {
        public byte BitOffset { get; set; }

        public string TextId { get; set; }

        public string Name
        {
            get
            {
                return OwnerGsdmlFile.GetText(TextId);
            }
        }

        public VPIoBitDataItem(VPGsdmlFile owner) : base(owner)
        {
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (RootObject == null)
            {
                return false;
            }

            BitOffset = GetAttributeAsUint8(RootObject, "BitOffset");
            TextId = GetAttribute(RootObject, "TextId");

            return true;
        }
    }
}
