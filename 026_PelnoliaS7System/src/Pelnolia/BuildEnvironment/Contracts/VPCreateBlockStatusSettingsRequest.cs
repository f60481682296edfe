namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Asks for the block status (monitoring) settings of a block.
    /// </summary>
    public class VPCreateBlockStatusSettingsRequest
    {
        public VPBlockInformation Block { get; set; }
        public bool ShowAccumulator2 { get; set; }
        public bool ShowAddressRegister1 { get; set; }
        public bool ShowAddressRegister2 { get; set; }
        public bool ShowDataBlockRegister1 { get; set; }
        public bool ShowDataBlockRegister2 { get; set; }
        public bool ShowStandardRegister { get; set; }
        /// <summary>
        /// StartLine and EndLine are plain ints; nothing here checks that they are positive or that
        /// StartLine is not after EndLine.
        /// </summary>
        public int StartLine { get; set; }
        public int EndLine { get; set; }
        public VPAdvancedBlockStatusSettings AdvancedSettings { get; set; }
    }
}
