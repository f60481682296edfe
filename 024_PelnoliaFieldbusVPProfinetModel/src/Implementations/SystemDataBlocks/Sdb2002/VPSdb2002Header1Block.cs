/*
 * Writes and reads the block with id 11, which holds the controller's IP address, subnet mask,
 * router address, DHCP settings and IO cycle as a chain of id/length/data sub-blocks. CreateBinary
 * writes the block header, the address and DHCP sub-blocks, fixed configuration sub-blocks and a
 * partitioning sub-block carrying IoCycle. It then pads with zeros to a size that depends on
 * version and DHCP, and writes the length last. ExtractBinaryStream walks the same layout, keeps
 * every sub-block and copies the address and IO cycle values into the properties. While a property
 * holds no explicit value, it falls back to the owner's PnController, so parsed values take
 * precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.VPSystem.VPFunctions;
using ByteHelper = Pelnolia.VPSystem.VPFunctions.ByteHelper;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Binary, Bytes, Length, BlockId and Owner are inherited; this class fills in only the content
    /// of block 11.
    /// </summary>
    internal class VPSdb2002Header1Block : VPSdb2002BaseBlock
    {
        #region Propertis - und Explizit-Felder

        /// <summary>
        /// Stays null until ExtractBinaryStream parses a block with id 11; CreateBinary does not
        /// read it.
        /// </summary>
        public List<VPConfigurationSubBlock> ConfigurationSubBlocks { get; set; }

        private byte[] _ipAddressStream;
        /// <summary>
        /// A null backing field means "derive from the controller". The derived bytes are not
        /// cached, so each read parses the controller's current address again. Without an owner or
        /// controller it returns six zero bytes.
        /// </summary>
        public byte[] IpAddressStream
        {
            get
            {
                if (_ipAddressStream == null)
                {
                    var owner = Owner as VPS7SystemDataBlock2002;
                    if (owner == null || owner.PnController == null)
                        return new byte[6];
                    var stringArray = ((IVPEthernetIpInterface)owner.PnController).IpAddress.ToString().Split('.');
                    return new[] { byte.Parse(stringArray[0]), byte.Parse(stringArray[1]), byte.Parse(stringArray[2]), byte.Parse(stringArray[3]) };
                }

                return _ipAddressStream;
            }
            set { _ipAddressStream = value; }
        }


        private byte[] _subNetMaskStream;
        /// <summary>
        /// Same fallback rules as IpAddressStream, taken from the controller's SubnetMask.
        /// </summary>
        public byte[] SubNetMaskStream
        {
            get
            {
                if (_subNetMaskStream == null)
                {
                    var owner = Owner as VPS7SystemDataBlock2002;
                    if (owner == null || owner.PnController == null)
                        return new byte[6];
                    var stringArray = ((IVPEthernetIpControllerInterface)owner.PnController).SubnetMask.ToString().Split('.');
                    return new[] { byte.Parse(stringArray[0]), byte.Parse(stringArray[1]), byte.Parse(stringArray[2]), byte.Parse(stringArray[3]) };
                }

                return _subNetMaskStream;
                
            }
            set { _subNetMaskStream = value; }
        }

        private byte[] _routerAddressStream;
        public byte[] RouterAddressStream
        {
            get
            {
                if (_routerAddressStream == null)
                {
                    var owner = Owner as VPS7SystemDataBlock2002;
                    if (owner == null || owner.PnController == null)
                        return new byte[6];
                    var stringArray = ((IVPEthernetIpControllerInterface)owner.PnController).RouterAddress.ToString().Split('.');
                    return new[] { byte.Parse(stringArray[0]), byte.Parse(stringArray[1]), byte.Parse(stringArray[2]), byte.Parse(stringArray[3]) };
                }

                return _routerAddressStream;
            }
            set { _routerAddressStream = value; }
        }

        private ushort _ioCycle;
        /// <summary>
        /// Zero marks "unset": the getter then returns the controller's IoCycle, or 2000 without a
        /// controller. Assigning 0 restores that fallback.
        /// </summary>
        public ushort IoCycle
        {
            get
            {
                if (_ioCycle == 0)
                {
                    var owner = Owner as VPS7SystemDataBlock2002;
                    if (owner == null || owner.PnController == null)
                        return 2000;
                    else
                        return owner.PnController.IoCycle;
                }

                return _ioCycle;
            }
            set { _ioCycle = value; }
        }

        /// <summary>
        /// Target size that CreateBinary pads the block to. CreateBinary and AppendDhcpSettings
        /// change it depending on version and DHCP.
        /// </summary>
        private ushort _defaultSize = 100;

        #endregion

        #region Methods
        public override byte[] CreateBinary()
        {
            CreateBinaryDefault();
            // Block id 11, the only id that ExtractBinaryStream parses.
            Binary.AppendTwoBytesRev((ushort)11);
            // The block length is not known yet; it is written at byte position 2 once padding is
            // done.
            Binary.AppendTwoBytes(0);
            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.IpAddrId, IpAddressStream));
            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.SubnetAddrId, SubNetMaskStream));
            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.RouterAddrId, RouterAddressStream));
            // The DHCP sub-blocks are only written when the owner is a VPS7SystemDataBlock2002.
            if (Owner is VPS7SystemDataBlock2002 blockWithIpData)
                AppendDhcpSettings(blockWithIpData.EthernetInterface);
            Binary.AppendBytes(CreateSubBlock((ushort)0x3009, 0, 0));

            // TcpKeepAlive only from Version 2
            if (Owner.Version > 1)
                Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.TcpKeepAliveId, 30, 0));
            else
                _defaultSize = 94;


            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.PhysicalStateId, 0x00, 0x00, 0x00, 0x08, 0x01, 0x00));
            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.ConstDataId, 0x0a, 0x00, 0x0a, 0x00, 0x03, 0x00, 0x0a, 0x00));
            // Written by hand instead of through CreateSubBlock. The length of 28 is the 2 IoCycle
            // bytes plus the 26 constant bytes that follow.
            Binary.AppendTwoBytesRev((ushort)EVPSubBlockIdentifiers.SourcePartitioningId);
            Binary.AppendTwoBytesRev((ushort)28);
            Binary.AppendTwoBytesRev(IoCycle);
            Binary.AppendBytes(0x02, 0x00, 0x02, 0x00, 0x08, 0x00, 0x01, 0x00, 0x02, 0x00, 0x03, 0x00, 0x04, 0x00,
                                    0x05, 0x00, 0x06, 0x00, 0x07, 0x00, 0x08, 0x00, 0x01, 0x00, 0x00, 0x00);

            // With a 2-byte-data sub-block being 6 bytes (4 header plus 2 data), dropping
            // TcpKeepAlive gives 100 - 6 = 94. DHCP adds 2 extra activation bytes plus a 30-byte
            // client id sub-block, giving 100 + 32 = 132. AppendDhcpSettings runs before the
            // version check, so on version 1 the value is 94 regardless of DHCP.
            Binary.AppendZeroBytes(_defaultSize - Binary.Length);

            // Written after padding, so the stored length counts the padded size.
            Binary.InsertTwoBytesRev(2, Binary.Length);
            return Bytes;
        }

        /// <summary>
        /// Writes a 2-byte "off" activation sub-block when there is no interface or DHCP is off.
        /// Otherwise it writes a 4-byte activation sub-block followed by a client id sub-block.
        /// </summary>
        private void AppendDhcpSettings(IVPDeviceEthernetInterface ethernetInterface)
        {
            if (ethernetInterface == null ||
                !ethernetInterface.IsDhcpActivated)
            {
                Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.DhcpActivation, 0, 0));
                return;
            }
            Binary.AppendBytes(
                CreateSubBlock((ushort)EVPSubBlockIdentifiers.DhcpActivation, ethernetInterface.IsDhcpActivated ? new byte[] {0x01, 0x00, 0x01, 0x00} : new byte[] { 0x01, 0x00, 0x00, 0x00 }));
            var bytes = GetBytesOfDhcpClientId(ethernetInterface);
            var bytesLength = GetLengthOfDhcpClientId(ethernetInterface);
            
            // Layout is length byte, zero byte, then the 24 padded id bytes, 26 bytes in total.
            // For the id "abc" that is 0x03, 0x00, 'a', 'b', 'c' and 21 zeros.
            var array = new byte[ bytes.Length + 2];
            Array.Copy(new byte[] { bytesLength, 0x00 }, array, 2);
            Array.Copy(bytes, 0, array, 2, bytes.Length);
            Binary.AppendBytes(CreateSubBlock((ushort)EVPSubBlockIdentifiers.DhcpClientId, array));
            _defaultSize = 132;
        }

        private byte GetLengthOfDhcpClientId(IVPDeviceEthernetInterface ethernetInterface)
        {
            // Counts the whole ASCII encoding, even when GetBytesOfDhcpClientId keeps only the
            // first 24 bytes. Convert.ToByte throws OverflowException above 255.
            return Convert.ToByte(Encoding.ASCII.GetBytes(ethernetInterface.DhcpClientId).Length);
        }

        private const int DhcpClientIdMaxLength = 24;
        /// <summary>
        /// Copies at most 24 ASCII bytes and stops at the end of the id; the remaining positions
        /// stay zero.
        /// </summary>
        private byte[] GetBytesOfDhcpClientId(IVPDeviceEthernetInterface ethernetInterface)
        {
            var bytes = new byte[DhcpClientIdMaxLength];
            var tempbytes = Encoding.ASCII.GetBytes(ethernetInterface.DhcpClientId);
            for (var i = 0; i < DhcpClientIdMaxLength; i++)
            {
                if (tempbytes.Length >= i + 1)
                {
                    bytes[i] = tempbytes[i];
                }
                else
                    break;
            }
            
            return bytes;
        }

        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            // The base result is returned unchanged on every path; this override only adds parsing
            // of the content.
            var temp = base.ExtractBinaryStream(stream, pos);
            if (Bytes == null)
                return temp;

            // Only block id 11 has the sub-block layout read below.
            if (BlockId != 11)
                return temp;

            ConfigurationSubBlocks = new List<VPConfigurationSubBlock>();
            // Skips the block's own id and length, the first 4 bytes.
            var offset = 4;

            while (offset < Length)
            {
                // Ids and lengths are read low byte first. For example, bytes 0x01 0x30 give
                // 0x3001, the IpAddrId.
                var id = (int)Bytes[offset] + ((int)Bytes[offset + 1] << 8);
                var length = (int)Bytes[offset + 2] + ((int)Bytes[offset + 3] << 8);
                // A zero-length sub-block still advances by its 4 header bytes, so the loop keeps
                // moving forward.
                offset += 4;
                var subBlock = new VPConfigurationSubBlock()
                               {
                                    SubBlockId = id,
                                    SubBlockLength = length
                               };

                if (length != 0)
                {
                    subBlock.SubBlockData = ByteHelper.GetBytes(Bytes, offset, length);

                    // IoCycle is the first two data bytes, matching the order CreateBinary writes
                    // it in. Data of 4 bytes or fewer leaves IoCycle untouched.
                    if (subBlock.SubBlockId == (ushort)EVPSubBlockIdentifiers.SourcePartitioningId)
                    {
                        if(subBlock.SubBlockData.Length > 4)
                            IoCycle = (ushort)(subBlock.SubBlockData[0] + (subBlock.SubBlockData[1] << 8));
                    }
                }

                ConfigurationSubBlocks.Add(subBlock);
                offset += length;
            }

            // Only the first sub-block with each id is used. Assigning the parsed bytes makes the
            // getters return them instead of the controller values.
            var foundBlock = ConfigurationSubBlocks.FirstOrDefault(b => b.SubBlockId == (int)EVPSubBlockIdentifiers.IpAddrId);
            if (foundBlock != null)
                IpAddressStream = foundBlock.SubBlockData;
            foundBlock = ConfigurationSubBlocks.FirstOrDefault(b => b.SubBlockId == (int)EVPSubBlockIdentifiers.SubnetAddrId);
            if(foundBlock != null)
                SubNetMaskStream = foundBlock.SubBlockData;
            foundBlock = ConfigurationSubBlocks.FirstOrDefault(b => b.SubBlockId == (int)EVPSubBlockIdentifiers.RouterAddrId);
            if(foundBlock != null)
                RouterAddressStream = foundBlock.SubBlockData;


            return temp;
        }

        /// <summary>
        /// Builds a readable dump that shows each number in decimal and hex.
        /// </summary>
        public override string ToExtendedString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(GetType().ToString());
            builder.AppendLine("*********************************************************************************");
            builder.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
            builder.AppendLine();
            builder.AppendFormat("Controller IoCycle: {0} - 0x{0:X4} µs", IoCycle);
            builder.AppendLine();
            // Indexes positions 0 to 3, so each address stream needs at least four bytes.
            builder.AppendLine(string.Format("IpAddressStream: {0} ({1}.{2}.{3}.{4})", S7System.S7Configuration.SystemDataBlocks.BlockInformations.VPBaseInformationSdb.CreateStreamString(IpAddressStream, true), IpAddressStream[0], IpAddressStream[1], IpAddressStream[2], IpAddressStream[3]));
            builder.AppendLine(string.Format("SubNetMaskStream: {0} ({1}.{2}.{3}.{4})", S7System.S7Configuration.SystemDataBlocks.BlockInformations.VPBaseInformationSdb.CreateStreamString(SubNetMaskStream, true), SubNetMaskStream[0], SubNetMaskStream[1], SubNetMaskStream[2], SubNetMaskStream[3]));
            builder.AppendLine(string.Format("RouterAddressStream: {0} ({1}.{2}.{3}.{4})", S7System.S7Configuration.SystemDataBlocks.BlockInformations.VPBaseInformationSdb.CreateStreamString(RouterAddressStream, true), RouterAddressStream[0], RouterAddressStream[1], RouterAddressStream[2], RouterAddressStream[3]));

            // Sub-blocks are listed only after ExtractBinaryStream has parsed a block with id 11.
            if (ConfigurationSubBlocks != null)
            {
                builder.AppendLine("Sub Blocks:");
                foreach (var sub in ConfigurationSubBlocks)
                {
                    builder.AppendLine(string.Format("SubBlockId: 0x{0:X4}, Length: {1}", sub.SubBlockId, sub.SubBlockLength));
                    builder.AppendLine(string.Format("SubBlockData: {0}", S7System.S7Configuration.SystemDataBlocks.BlockInformations.VPBaseInformationSdb.CreateStreamString(sub.SubBlockData, false)));
                }
            }

            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Sub-block ids, used both by CreateBinary and when ExtractBinaryStream picks out known
        /// sub-blocks.
        /// </summary>
        enum EVPSubBlockIdentifiers
        {
            IpAddrId = 0x3001,
            SubnetAddrId = 0x3002,
            RouterAddrId = 0x3003,
            DhcpActivation = 0x3006,
            DhcpClientId = 0x3007,
            PhysicalStateId = 0x1040,
            ConstDataId = 0x1041,
            SourcePartitioningId = 0x1042,
            TcpKeepAliveId = 0x4037

        }

    }
}
