namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Type and number of a block that a build environment request is about.
    /// </summary>
    public class VPBlockInformation
    {
        public EVPBlockType BlockType { get; set; }
        public ushort BlockNumber { get; set; }
    }
}
