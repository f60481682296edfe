using System;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Header at the start of the parameter data of a network or fieldbus block: which CP the
    /// block belongs to and which content type it has. Layout (20 bytes, high byte first): own
    /// length, header identifier, CP type, rack, slot, sub slot, K-bus address, state byte,
    /// remote TSAP id, raw type (4 bytes), type identifier, two zero bytes.
    /// </summary>
    public class VPS7SdbExtensionComponentHeader
    {
        public const int HEADERLENGHT = 20;

        /// <summary>
        /// Offset of the type identifier inside the header.
        /// </summary>
        public const int TYPEIDENTIFIEROFFSET = 16;

        public int HeaderIdentifier { get; set; }

        public int CpTypeIdentifier { get; set; }

        public int RackNumberCp { get; set; }

        public int SlotNumberCp { get; set; }

        public int SubSlotNumberCp { get; set; }

        public byte KBusAddress { get; set; }

        public byte StateByte { get; set; }

        public byte RemoteTsapId1 { get; set; }

        public int SdbRawTypeIdentifier { get; set; }

        public int SdbTypeIdentifier { get; set; }

        /// <summary>
        /// True once a header was read from a stream.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// A given component supplies rack and slot of the CP.
        /// </summary>
        public byte[] CreateBinary(IVPComponent component)
        {
            if (component != null)
            {
                RackNumberCp = component.RackNumber;
                SlotNumberCp = component.SlotNumber;
            }
            var binary = new VPBinary();
            binary.AppendTwoBytes(HEADERLENGHT);
            binary.AppendTwoBytes((ushort)HeaderIdentifier);
            binary.AppendTwoBytes((ushort)CpTypeIdentifier);
            binary.AppendByte((byte)RackNumberCp);
            binary.AppendByte((byte)SlotNumberCp);
            binary.AppendByte((byte)SubSlotNumberCp);
            binary.AppendByte(KBusAddress);
            binary.AppendByte(StateByte);
            binary.AppendByte(RemoteTsapId1);
            binary.AppendFourBytes(SdbRawTypeIdentifier);
            binary.AppendTwoBytes((ushort)SdbTypeIdentifier);
            binary.AppendZeroBytes(2);
            return binary.Bytes;
        }

        /// <summary>
        /// Reads the header at offset and moves offset behind it. Returns false, leaving offset,
        /// when the stream holds no header there.
        /// </summary>
        public bool ExtractBinaryStream(byte[] stream, ref int offset)
        {
            var helper = ByteHelper.Instance;
            if (stream == null || offset < 0 || stream.Length < offset + HEADERLENGHT
                || helper.MakeUShortRev(stream[offset], stream[offset + 1]) != HEADERLENGHT)
            {
                return false;
            }
            var i = offset + 2;
            HeaderIdentifier = helper.MakeUShortRev(stream[i], stream[i + 1]);
            CpTypeIdentifier = helper.MakeUShortRev(stream[i + 2], stream[i + 3]);
            RackNumberCp = stream[i + 4];
            SlotNumberCp = stream[i + 5];
            SubSlotNumberCp = stream[i + 6];
            KBusAddress = stream[i + 7];
            StateByte = stream[i + 8];
            RemoteTsapId1 = stream[i + 9];
            SdbRawTypeIdentifier = helper.MakeInt32Rev(stream[i + 10], stream[i + 11], stream[i + 12], stream[i + 13]);
            SdbTypeIdentifier = helper.MakeUShortRev(stream[i + 14], stream[i + 15]);
            offset += HEADERLENGHT;
            IsValid = true;
            return true;
        }

        public string ToExtendedString()
        {
            return string.Format("Extension header: CP type 0x{0:X4}, rack {1}, slot {2}, sub slot {3}, K-bus {4}, state 0x{5:X2}, raw type 0x{6:X8}, type {7}{8}",
                CpTypeIdentifier, RackNumberCp, SlotNumberCp, SubSlotNumberCp, KBusAddress, StateByte, SdbRawTypeIdentifier, SdbTypeIdentifier, Environment.NewLine);
        }
    }
}
