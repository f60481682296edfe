using System.Text;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// MRP blocks of a SDB 2002 (id 0x1A), belonging to the controller's SLIO CPU device.
    /// </summary>
    internal class VPSdb2002MrpBlocks : VPSdb2002BaseBlock
    {
        /// <summary> Device whose MRP settings the blocks hold; null without a SLIO CPU. </summary>
        public IVPPnDevice PnDevice { get; set; }

        public override string ToExtendedString()
        {
            var builder = new StringBuilder(base.ToExtendedString());
            builder.AppendLine(string.Format("MRP device: {0}", PnDevice?.DnsDeviceName ?? "-"));
            return builder.ToString();
        }
    }
}
