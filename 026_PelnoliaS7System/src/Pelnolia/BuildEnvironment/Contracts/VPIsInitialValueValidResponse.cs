namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Whether the initial value fits its type, else the error number.
    /// </summary>
    public class VPIsInitialValueValidResponse
    {
        public bool IsValid { get; set; }
        public int ErrorNumber { get; set; }
    }
}
