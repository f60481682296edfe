namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Registers a block of the project with a build environment service.
    /// </summary>
    public class VPRegisterBlockRequest
    {
        public VPBlockInformation Block { get; set; }
    }
}
