namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Offsets for a MC7 Stream. See also EVPMccHeaderStreamOffsets.
    /// </summary>
    public struct EVPMc7StreamOffsets
    {
        /// <summary>
        /// Distances counted back from the stream end; CrcByte0 sits one byte before CrcByte1.
        /// </summary>
        public const int CrcByte0FromBehindTheEnd = 10;
        public const int CrcByte1FromBehindTheEnd = 9;
        public const int BlockOnlineVersionFromBehindTheEnd = 5;

        public const int BlockTypeAheadFromStart = 5;
        public const int MemoryUsageBehaviorAheadFromStart = 14;

    }
}
