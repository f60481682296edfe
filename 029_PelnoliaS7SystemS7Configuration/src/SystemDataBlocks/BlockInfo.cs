namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Type identifiers and type code of the fixed system data blocks; the identifier equals the
    /// block number that VPComparerFactory and VPParserFactory switch on.
    /// </summary>
    internal static class BlockInfo
    {
        public const int HardwareIdentification = 1;

        public const int HardwareIndirectTopology = 3;

        public const int HardwareIP = 4;

        public const int HardwareConfiguration = 7;

        /// <summary>
        /// Fixed blocks carry no extension header, so their type code stays zero.
        /// </summary>
        public const int PackSiemensFlags = 0;
    }
}
