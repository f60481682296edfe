using System.Linq;
using System.Net;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// IP settings of the CP: address, subnet mask and router (4 bytes each), then a flag byte
    /// (bit 0 IP protocol used, bit 1 router used).
    /// </summary>
    public class VPS7Sdb3100SubBlock0B00 : VPS7Sdb3100SubBlock
    {
        public VPS7Sdb3100SubBlock0B00()
        {
            Identifier = 0x0B00;
        }

        public IPAddress IpAddressCp { get; set; } = IPAddress.Any;

        public IPAddress SubNetMaskCp { get; set; } = IPAddress.Any;

        public IPAddress IpAddressRouter { get; set; } = IPAddress.Any;

        public bool UseIpProtocoll { get; set; }

        public bool UseRouter { get; set; }

        protected override void ExtractContent(byte[] content)
        {
            // Content shorter than 13 bytes is ignored and the current values stay.
            if (content.Length < 13) return;
            IpAddressCp = new IPAddress(content.Take(4).ToArray());
            SubNetMaskCp = new IPAddress(content.Skip(4).Take(4).ToArray());
            IpAddressRouter = new IPAddress(content.Skip(8).Take(4).ToArray());
            UseIpProtocoll = ByteHelper.GetBit(content[12], 0);
            UseRouter = ByteHelper.GetBit(content[12], 1);
        }

        protected override byte[] CreateContent()
        {
            // Bit 0 is the IP protocol and bit 1 the router, so both set give 3.
            var flags = (byte)((UseIpProtocoll ? 1 : 0) | (UseRouter ? 2 : 0));
            return Address(IpAddressCp).Concat(Address(SubNetMaskCp)).Concat(Address(IpAddressRouter)).Concat(new[] { flags }).ToArray();
        }

        private static byte[] Address(IPAddress address)
        {
            // A null or non-IPv4 address writes four zero bytes, so the record always stays 13
            // bytes long.
            var bytes = address?.GetAddressBytes();
            return bytes != null && bytes.Length == 4 ? bytes : new byte[4];
        }
    }
}
