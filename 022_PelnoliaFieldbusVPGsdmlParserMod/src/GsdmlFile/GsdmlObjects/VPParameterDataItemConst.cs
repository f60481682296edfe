/*
 * Reads a constant parameter block: ByteOffset plus a comma-separated Data list of hex bytes. The
 * list is converted to DataByteStream, and Length is set to its byte count.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPParameterDataItemConst : VPParameterDataItem
    {
        public string Data { get; set; }

        public byte[] DataByteStream { get; set; }

        public VPParameterDataItemConst(VPGsdmlFile owner) : base(owner)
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

            ByteOffset = GetAttributeAsUint32(RootObject, "ByteOffset");
            Data = GetAttribute(RootObject, "Data");

            // Each piece loses "0x" and is parsed as hex, so "0x01,0x0A" gives bytes 1 and 10 and
            // a Length of 2. A piece that byte.Parse rejects throws out of Parse; an absent Data
            // attribute produces one such empty piece.
            string[] strBytes = Data.Split(',');
            DataByteStream = new byte[strBytes.Length];

            for (int i = 0; i < strBytes.Length; i++)
            {
                DataByteStream[i] = byte.Parse(strBytes[i].Replace("0x", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            Length = (ushort)DataByteStream.Length;

            return true;
        }
    }
}
