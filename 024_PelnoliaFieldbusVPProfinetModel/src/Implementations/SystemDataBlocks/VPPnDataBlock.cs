namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    using VPSystem.VPFunctions;

    /// <summary>
    /// Contains the properties for an ASLI/SDB block
    /// </summary>
    public class VPPnDataBlock
    {
        /// <summary>
        /// Index of the block
        /// </summary>
        public ushort Index { get; set; }
        /// <summary>
        /// Length in byte 
        /// </summary>
        public ushort Length { get; set; }
        /// <summary>
        /// Datastream as VPBinary
        /// </summary>
        public VPBinary DataStream { get; set; }
    }
}
