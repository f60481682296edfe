/*
 * Reads the MaxInputLength, MaxOutputLength and MaxDataLength attributes of its element as decimal
 * 16-bit values. An absent or non-numeric attribute leaves the property at 0, and Parse returns
 * false when no element has been assigned.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPIoConfigData : VPGsdmlObject
    {
        public ushort MaxInputLength { get; set; }

        public ushort MaxOutputLength { get; set; }

        public ushort MaxDataLength { get; set; }

        public VPIoConfigData(VPGsdmlFile owner) : base(owner)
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

            MaxInputLength = GetAttributeAsUint16(RootObject, "MaxInputLength");
            MaxOutputLength = GetAttributeAsUint16(RootObject, "MaxOutputLength");
            MaxDataLength = GetAttributeAsUint16(RootObject, "MaxDataLength");

            return true;
        }
    }
}
