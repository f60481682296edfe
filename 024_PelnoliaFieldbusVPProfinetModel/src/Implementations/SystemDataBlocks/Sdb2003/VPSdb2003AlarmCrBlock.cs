using System;
using System.Text;
using Pelnolia.VPSystem;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 AlarmCrBlock
    /// </summary>
    internal class VPSdb2003AlarmCrBlock : VPSdb2003BaseSubBlock
    {
        /// <summary>
        /// Gets or sets the alarm cr block cr type.
        /// </summary>
        /// <value>
        /// The alarm cr block cr type.
        /// </value>
        public ushort AlarmCrType { get; set; }
        /// <summary>
        /// Gets or sets the lt.
        /// </summary>
        /// <value>
        /// The lt.
        /// </value>
        public ushort Lt { get; set; }
        /// <summary>
        /// Gets or sets the alarm cr properties.
        /// </summary>
        /// <value>
        /// The alarm cr properties.
        /// </value>
        public uint AlarmCrProperties { get; set; }
        /// <summary>
        /// Gets or sets the RTA timeout factor.
        /// </summary>
        /// <value>
        /// The RTA timeout factor.
        /// </value>
        public ushort RtaTimeoutFactor { get; set; }
        /// <summary>
        /// Gets or sets the RTA retries.
        /// </summary>
        /// <value>
        /// The RTA retries.
        /// </value>
        public ushort RtaRetries { get; set; }
        /// <summary>
        /// Gets or sets the alarm cr tag header high.
        /// </summary>
        /// <value>
        /// The alarm cr tag header high.
        /// </value>
        public ushort AlarmCrTagHeaderHigh { get; set; }
        /// <summary>
        /// Gets or sets the alarm cr tag header low.
        /// </summary>
        /// <value>
        /// The alarm cr tag header low.
        /// </value>
        public ushort AlarmCrTagHeaderLow { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPSdb2003AlarmCrBlock"/> class.
        /// </summary>
        public VPSdb2003AlarmCrBlock()
        {
            // The block is always padded to 64 bytes, and the length prefix is inserted in front
            // of that.
            DefaultSize = 64;

            BlockVersionMajor = 1;
            BlockVersionMinor = 0;
            // These defaults are what CreateBinary writes until the values are replaced by
            // ExtractBinaryStream or set by the caller.
            AlarmCrType = 0x0001;
            Lt = 0x8892;
            AlarmCrProperties = 0x00000000;
            RtaTimeoutFactor = 0x0000;
            // The value is written with AppendTwoBytes, so its byte order on the wire depends on
            // that helper.
            RtaRetries = 0x0100;
            AlarmCrTagHeaderHigh = 0x03C0;
            AlarmCrTagHeaderLow = 0x00A0;
        }

        /// <summary>
        /// Creates the binary.
        /// </summary>
        /// <returns>Byte array</returns>
        public override byte[] CreateBinary()
        {
            base.CreateBinaryDefault();

            Binary.AppendTwoBytes(0x0000); //Reserved 0000 2           
            Binary.AppendByte(BlockVersionMajor); //Block version high x
            Binary.AppendByte(BlockVersionMinor); //Block version low x
            // This reserved word is written as 01 00, not as zero. The reader skips it, so a
            // different value here is not seen on read-back.
            Binary.AppendBytes(new byte[] { 0x01, 0x00 }); //Reserved 2
            Binary.AppendTwoBytes(AlarmCrType); //Alarm type, HI-W
            Binary.AppendTwoBytes(Lt); //LT_OS, HI - w as RT_CLASS
            // A single reserved byte comes before the properties, and the reader skips exactly one
            // byte here to stay aligned.
            Binary.AppendByte(0x00); //Reserved
            // Only the properties are written with the reversed four-byte helper, and the reader
            // uses the matching MakeUInt32Rev.
            Binary.AppendFourBytesRev((int)AlarmCrProperties);
            Binary.AppendTwoBytes(RtaTimeoutFactor); //Reserved for Use with RTA
            Binary.AppendTwoBytes(RtaRetries); //Reserved for Use with RTA
            Binary.AppendTwoBytes(AlarmCrTagHeaderHigh); //Priority for high prio alarm with vlan active
            Binary.AppendTwoBytes(AlarmCrTagHeaderLow); //Priority for low prio alarm with vlan active
            
            // If the fields ever grow beyond DefaultSize, this count goes negative, so the fixed
            // layout has to stay within 64 bytes.
            Binary.AppendZeroBytes(DefaultSize - Binary.Length);

            Binary.InsertTwoBytes(0, Binary.Length);

            return Bytes;
        }

        /// <summary>
        /// Extract the byte steam.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="pos">The position.</param>
        /// <returns>Position of next element or -1</returns>
        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            int nextPos = base.ExtractBinaryStream(stream, pos);

            int bPos = pos;
            bPos += 2; //Reserved 0000
            BlockVersionMajor = stream[bPos++]; //Block version high
            BlockVersionMinor = stream[bPos++]; //Block version low
            bPos += 2; //Reserved 0000 

            AlarmCrType = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);
            Lt = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);
            bPos++; //Reserved
            // The read order must mirror CreateBinary exactly, because the positions are implied
            // only by the sequence of increments.
            AlarmCrProperties = ByteHelper.Instance.MakeUInt32Rev(stream[bPos++], stream[bPos++], stream[bPos++], stream[bPos++]);
            RtaTimeoutFactor = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);
            RtaRetries = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);
            AlarmCrTagHeaderHigh = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);
            AlarmCrTagHeaderLow = ByteHelper.Instance.MakeUShortRev(stream[bPos++], stream[bPos++]);

            return nextPos;
        }

        /// <summary>
        /// Extended string of instance (translation for debugging)
        /// </summary>
        /// <returns>Set string</returns>
        public override string ToExtendedString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.GetType().ToString());
            sb.AppendLine("*********************************************************************************");
            sb.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
            sb.AppendLine();
            sb.AppendFormat("Startposition in SDB: {0} - 0x{0:X4}", StartPositionInSdb);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(String.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));

            sb.AppendLine(String.Format("AlarmCrBlockCrType: {0}", AlarmCrType));
            sb.AppendLine(String.Format("Lt: {0}", Lt));
            sb.AppendLine(String.Format("AlarmCrProperties: {0}", AlarmCrProperties));
            sb.AppendLine(String.Format("RtaTimeoutFactor: {0}", RtaTimeoutFactor));
            sb.AppendLine(String.Format("RtaRetries: {0}", RtaRetries));
            sb.AppendLine(String.Format("AlarmCrTagHeaderHigh: {0}", AlarmCrTagHeaderHigh));
            sb.AppendLine(String.Format("AlarmCrTagHeaderLow: {0}", AlarmCrTagHeaderLow));           

            return sb.ToString();
        }
    }
}
