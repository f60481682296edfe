using System.Collections.Generic;
using System.Text;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// SDB 2003 device configuration: the IO data CR, alarm CR, expected submodule and module
    /// information parts of the owning block's device, one after the other.
    /// </summary>
    internal class VPSdb2003DeviceConfigBlock : VPSdb2003BaseSubBlock
    {
        public VPSdb2003IoDataCrBlock IoDataCrBlock { get; set; }

        public VPSdb2003AlarmCrBlock AlarmCrBlock { get; set; }

        public VPSdb2003ExpectedSubmodulesBlock ExpectedSubmodulesBlock { get; set; }

        public VP2003SdbModuleInfoBlock ModuleInfoBlock { get; set; }

        /// <summary> The parts in stream order; each takes this block's owner, which the parser sets after construction. </summary>
        private IEnumerable<VPSdb2003BaseSubBlock> Parts
        {
            get
            {
                var parts = new VPSdb2003BaseSubBlock[] { IoDataCrBlock, AlarmCrBlock, ExpectedSubmodulesBlock, ModuleInfoBlock };
                foreach (var part in parts)
                    part.Owner = Owner;
                return parts;
            }
        }

        public VPSdb2003DeviceConfigBlock()
        {
            IoDataCrBlock = new VPSdb2003IoDataCrBlock();
            AlarmCrBlock = new VPSdb2003AlarmCrBlock();
            ExpectedSubmodulesBlock = new VPSdb2003ExpectedSubmodulesBlock();
            ModuleInfoBlock = new VP2003SdbModuleInfoBlock();
        }

        public VPSdb2003DeviceConfigBlock(IVPS7SystemDataBlock owner)
            : this()
        {
            Owner = owner;
        }

        public override byte[] CreateBinary()
        {
            CreateBinaryDefault();
            foreach (var part in Parts)
                Binary.AppendBytes(part.CreateBinary());
            return Bytes;
        }

        /// <summary> Reads the parts in the order CreateBinary writes them. </summary>
        public override int ExtractBinaryStream(byte[] stream, int pos)
        {
            StartPositionInSdb = pos;
            var next = pos;
            foreach (var part in Parts)
                next = part.ExtractBinaryStream(stream, next);
            Binary = new VPBinary { Bytes = ByteHelper.GetBytes(stream, pos, next - pos) };
            return next;
        }

        internal override bool CompareTo(VPS7SystemDataSubBlock compareBlock)
        {
            var other = compareBlock as VPSdb2003DeviceConfigBlock;
            if (other == null)
                return false;

            // Every part is compared so that each one reports its own differences.
            bool equal = IoDataCrBlock.CompareTo(other.IoDataCrBlock);
            equal &= AlarmCrBlock.CompareTo(other.AlarmCrBlock);
            equal &= ExpectedSubmodulesBlock.CompareTo(other.ExpectedSubmodulesBlock);
            equal &= ModuleInfoBlock.CompareTo(other.ModuleInfoBlock);
            return equal;
        }

        public override string ToExtendedString()
        {
            var builder = new StringBuilder();
            foreach (var part in Parts)
                builder.AppendLine(part.ToExtendedString());
            return builder.ToString();
        }
    }
}
