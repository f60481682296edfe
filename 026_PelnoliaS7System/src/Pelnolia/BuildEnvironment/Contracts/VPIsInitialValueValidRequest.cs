namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// Checks an initial value against a type definition.
    /// </summary>
    public class VPIsInitialValueValidRequest
    {
        public string TypeDefinition { get; set; }
        public string InitialValue { get; set; }
    }
}
