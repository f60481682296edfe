using System.Linq;
using System.Net;
using System.Text;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 device information: vendor and device id, IP address and name of station of the
    /// owning block's device.
    /// </summary>
    internal class VPSdb2003DeviceInfoBlock : VPSdb2003BaseSubBlock
    {
        public ushort VendorId { get; set; }

        public ushort DeviceId { get; set; }

        public byte[] IpAddress { get; set; } = new byte[4];

        public string NameOfStation { get; set; } = string.Empty;

        public VPSdb2003DeviceInfoBlock()
        {
            BlockVersionMajor = 1;
            BlockVersionMinor = 0;
        }

        /// <summary>
        /// Takes the values from the owner's device when there is one, then writes length,
        /// version, ids, IP address and the station name, padded to four bytes.
        /// </summary>
        public override byte[] CreateBinary()
        {
            var device = (Owner as VPS7SystemDataBlock2003)?.PnDevice;
            // Without a device, the current values are kept, for example those read by
            // ExtractBinaryStream.
            if (device != null)
            {
                VendorId = device.VendorId;
                DeviceId = device.DeviceId;
                NameOfStation = device.DnsDeviceName ?? string.Empty;
                IPAddress address;
                // A missing or unparsable address gives four zero bytes. Only an IPv4 address
                // yields the four bytes this layout holds.
                IpAddress = IPAddress.TryParse(device.DeviceIpAddress ?? string.Empty, out address) ? address.GetAddressBytes() : new byte[4];
            }

            CreateBinaryDefault();
            Binary.AppendTwoBytes(0x0000);
            Binary.AppendByte(BlockVersionMajor);
            Binary.AppendByte(BlockVersionMinor);
            Binary.AppendZeroBytes(2);
            Binary.AppendTwoBytes(VendorId);
            Binary.AppendTwoBytes(DeviceId);
            Binary.AppendBytes(IpAddress);
            // ASCII encoding turns every non-ASCII character into '?'.
            var name = Encoding.ASCII.GetBytes(NameOfStation);
            Binary.AppendTwoBytes((ushort)name.Length);
            Binary.AppendBytes(name);
            // Pads to a multiple of four: a length of 22 adds 2 zero bytes, and a length of 24
            // adds none because of the outer % 4.
            Binary.AppendZeroBytes((4 - Binary.Length % 4) % 4);
            // The inserted value is the length before these two bytes go in, padding included.
            Binary.InsertTwoBytes(0, Binary.Length);
            return Bytes;
        }

        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            var next = base.ExtractBinaryStream(stream, pos);
            // A block shorter than 16 bytes leaves every field at its current value.
            if (next - pos < 16)
                return next;

            BlockVersionMajor = stream[pos + 2];
            BlockVersionMinor = stream[pos + 3];
            VendorId = ByteHelper.Instance.MakeUShortRev(stream[pos + 6], stream[pos + 7]);
            DeviceId = ByteHelper.Instance.MakeUShortRev(stream[pos + 8], stream[pos + 9]);
            IpAddress = ByteHelper.GetBytes(stream, pos + 10, 4);
            int nameLength = ByteHelper.Instance.MakeUShortRev(stream[pos + 14], stream[pos + 15]);
            // The declared name length is capped at the bytes left in the block, so an oversized
            // length never reads past it.
            NameOfStation = Encoding.ASCII.GetString(stream, pos + 16, System.Math.Min(nameLength, next - pos - 16));
            return next;
        }

        public override string ToExtendedString()
        {
            var builder = new StringBuilder(base.ToExtendedString());
            builder.AppendLine(string.Format("Block Version: {0}.{1}", BlockVersionMajor, BlockVersionMinor));
            builder.AppendLine(string.Format("VendorId: 0x{0:X4}, DeviceId: 0x{1:X4}, IP: {2}, NameOfStation: {3}",
                VendorId, DeviceId, string.Join(".", IpAddress.Select(b => b.ToString())), NameOfStation));
            return builder.ToString();
        }
    }
}
