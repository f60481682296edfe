namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2002
{
    /// <summary>
    /// Sub-block of the SDB 2002 header block: id, data length and data.
    /// </summary>
    internal class VPConfigurationSubBlock
    {
        public int SubBlockId { get; set; }

        public int SubBlockLength { get; set; }

        public byte[] SubBlockData { get; set; }
    }
}
