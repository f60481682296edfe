using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Network data of an Ethernet CP: extension header, then the sub-blocks 0B00 (IP settings),
    /// 0400 (subnet), 1800 (project), 0E00 (clock sync) and FE00 (CBA). The manager sets the CP;
    /// a block read back takes its values from the parsed sub-blocks.
    /// </summary>
    public class VPS7SystemDataBlock3100 : VPS7SystemDataBlock, IVPS7SystemDataBlock3100
    {
        /// <summary>
        /// Without a number, the block uses 1000.
        /// </summary>
        public VPS7SystemDataBlock3100()
            : base(0x0B, 1000, 3100, 0)
        {
        }

        public VPS7SystemDataBlock3100(ushort blockNumber)
            : base(0x0B, blockNumber, 3100, 0)
        {
        }

        public VPComponentCp CpComponent { get; set; }

        public IVPElementCpEthernet CpElement { get; set; }

        public VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        public Collection<VPS7Sdb3100SubBlock> SubBlocks { get; set; } = new Collection<VPS7Sdb3100SubBlock>();

        /// <summary>
        /// Takes the first sub-block of that type. If there is none, the properties below give
        /// null, false or 0.
        /// </summary>
        private T SubBlock<T>() where T : VPS7Sdb3100SubBlock => SubBlocks?.OfType<T>().FirstOrDefault();

        public bool IsClockSync => SubBlock<VPS7Sdb3100SubBlock0E00>()?.IsClockSync ?? false;

        public IPAddress IpAddressCp => SubBlock<VPS7Sdb3100SubBlock0B00>()?.IpAddressCp;

        public IPAddress SubNetMaskCp => SubBlock<VPS7Sdb3100SubBlock0B00>()?.SubNetMaskCp;

        public IPAddress IpAddressRouter => SubBlock<VPS7Sdb3100SubBlock0B00>()?.IpAddressRouter;

        public string ProjectName => SubBlock<VPS7Sdb3100SubBlock1800>()?.ProjectName;

        public ushort SubNetHiWord => SubBlock<VPS7Sdb3100SubBlock0400>()?.SubNetHiWord ?? 0;

        public ushort SubNetLoWord => SubBlock<VPS7Sdb3100SubBlock0400>()?.SubNetLoWord ?? 0;

        public string SubNetName => SubBlock<VPS7Sdb3100SubBlock0400>()?.SubNetName;

        public bool UseIpProtocoll => SubBlock<VPS7Sdb3100SubBlock0B00>()?.UseIpProtocoll ?? false;

        public bool UseRouter => SubBlock<VPS7Sdb3100SubBlock0B00>()?.UseRouter ?? false;

        public bool UseCbaCommunication => SubBlock<VPS7Sdb3100SubBlockFE00>()?.UseCbaCommunication ?? false;

        /// <summary>
        /// Takes the sub-blocks from the CP element, when one is set, and writes header,
        /// parameter data (extension header and sub-blocks), component data and trail.
        /// </summary>
        public override byte[] CreateBinaryStream()
        {
            // Without a CP element, the sub-blocks read back or set before are written unchanged.
            if (CpElement != null)
            {
                // IsClockSync and UseCbaCommunication are read from the old SubBlocks before the
                // new collection replaces them, so both flags carry over; with no such sub-block
                // they become false.
                SubBlocks = new Collection<VPS7Sdb3100SubBlock>
                {
                    new VPS7Sdb3100SubBlock0B00 { IpAddressCp = CpElement.IpAddress, SubNetMaskCp = CpElement.SubnetMask, IpAddressRouter = CpElement.IpAddressRouter, UseIpProtocoll = CpElement.UseIpProtocoll, UseRouter = CpElement.UseRouter },
                    new VPS7Sdb3100SubBlock0400 { SubNetHiWord = (ushort)CpElement.S7SubnetIdHiWord, SubNetLoWord = (ushort)CpElement.S7SubnetIdLoWord, SubNetName = CpElement.NameOfBussystem },
                    new VPS7Sdb3100SubBlock1800 { ProjectName = CpElement.OwnerProject?.Name },
                    new VPS7Sdb3100SubBlock0E00 { IsClockSync = IsClockSync },
                    new VPS7Sdb3100SubBlockFE00 { UseCbaCommunication = UseCbaCommunication }
                };
            }
            // A header is built only when none exists, with both type identifiers taken from
            // TypeIdentifier.
            ExtensionHeader = ExtensionHeader ?? new VPS7SdbExtensionComponentHeader { SdbRawTypeIdentifier = TypeIdentifier, SdbTypeIdentifier = TypeIdentifier };
            // The extension header comes first, then the sub-blocks in collection order.
            var parameters = GeneralFunctions.AddByteArray(new[] { ExtensionHeader.CreateBinary(CpComponent) }.Concat(SubBlocks.Select(block => block.CreateBinary())).ToArray());
            // Missing component data is written as zero bytes, and its length as 0.
            var components = ComponentBlock.ComponentInfoStream ?? new byte[0];
            ParameterBlock.ParameterStream = parameters;
            // Both lengths must be set before the header bytes are created below, because the
            // header carries them.
            SystemBlockHeader.ByteLenghtParameterData = (ushort)parameters.Length;
            SystemBlockHeader.ByteLenghtComponentsData = (ushort)components.Length;
            TrailBlock.Version = Version;
            var binary = GeneralFunctions.AddByteArray(VPBaseCreatorSdb.CreateBinaryStream(this), parameters, components, TrailBlock.CreateBinaryStream());
            // The total length can be set only once the whole stream exists.
            return VPBaseCreatorSdb.SetTotalLength(this, binary);
        }
    }
}
