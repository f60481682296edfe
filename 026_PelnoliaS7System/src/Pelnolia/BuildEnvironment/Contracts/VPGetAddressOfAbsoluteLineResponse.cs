namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The code address of the line; 0 when none was found.
    /// </summary>
    public class VPGetAddressOfAbsoluteLineResponse
    {
        public int Address { get; set; }
    }
}
