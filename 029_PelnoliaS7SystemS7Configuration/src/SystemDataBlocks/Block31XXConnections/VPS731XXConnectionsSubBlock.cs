using System.Linq;
using System.Net;
using System.Text;
using Pelnolia.S7System.S7Connections.Model;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPConnections;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block31XXConnections
{
    /// <summary>
    /// One connection of an SDB 31XX. Layout: total length, id, active flag, local access point
    /// (length and bytes), remote IPv4 address (4 bytes), remote access point (length and bytes),
    /// name (length and ASCII text).
    /// </summary>
    internal class VPS731XXConnectionsSubBlock
    {
        private readonly IVPConnectionNode _connection;

        public VPS731XXConnectionsSubBlock()
        {
        }

        public VPS731XXConnectionsSubBlock(IVPConnectionNode connection)
        {
            _connection = connection;
        }

        public byte[] CreateBinary()
        {
            var remote = _connection.RemoteNode;
            var localAccessPoint = _connection.AccessPoint ?? new byte[0];
            var remoteAccessPoint = remote?.AccessPoint ?? new byte[0];
            var name = Encoding.ASCII.GetBytes(_connection.Name ?? string.Empty).Take(byte.MaxValue).ToArray();
            var address = IPAddress.TryParse(remote?.Address ?? string.Empty, out var ip) && ip.GetAddressBytes().Length == 4 ? ip.GetAddressBytes() : new byte[4];

            var bin = new VPBinary();
            bin.AppendByte((byte)(7 + localAccessPoint.Length + remoteAccessPoint.Length + 4 + name.Length));
            bin.AppendByte(_connection.Id);
            bin.AppendByte((byte)(_connection.IsActive ? 1 : 0));
            bin.AppendByte((byte)localAccessPoint.Length);
            bin.AppendBytes(localAccessPoint);
            bin.AppendBytes(address);
            bin.AppendByte((byte)remoteAccessPoint.Length);
            bin.AppendBytes(remoteAccessPoint);
            bin.AppendByte((byte)name.Length);
            bin.AppendBytes(name);
            return bin.Bytes;
        }

        /// <summary>
        /// Reads from pos on and leaves pos on the last byte of the sub-block. Both ends come
        /// back as S7 connection nodes; their access points are taken as resource id and slot.
        /// </summary>
        public IVPConnectionNode ExtractBinaryStream(byte[] stream, ref int pos)
        {
            var start = pos;
            var length = stream[pos++];
            var node = new VPS7ConnectionNode { Id = stream[pos++], IsActive = stream[pos++] != 0 };
            SetAccessPoint(node, stream, ref pos);
            var remote = new VPS7ConnectionNode { Address = new IPAddress(ByteHelper.GetBytes(stream, pos, 4)).ToString() };
            pos += 4;
            SetAccessPoint(remote, stream, ref pos);
            node.Name = Encoding.ASCII.GetString(stream, pos + 1, stream[pos]);
            node.RemoteNode = remote;
            pos = start + length - 1;
            return node;
        }

        private static void SetAccessPoint(VPS7ConnectionNode node, byte[] stream, ref int pos)
        {
            var length = stream[pos];
            if (length > 0) node.ResourceId = stream[pos + 1];
            if (length > 1) node.CpSlotNumber = stream[pos + 2];
            pos += 1 + length;
        }
    }
}
