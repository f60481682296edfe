/*
 * Shared base for parameter data items, holding a byte offset and a length; it adds no parsing of
 * its own.
 */
using System;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPParameterDataItem : VPGsdmlObject
    {
        public UInt32 ByteOffset { get; set; }

        public ushort Length { get; set; }

        public VPParameterDataItem(VPGsdmlFile owner) : base(owner)
        {
        }
    }
}
