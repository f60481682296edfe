namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// A block as the import service delivers it.
    /// </summary>
    public class VPImportedBlock
    {
    }
}
