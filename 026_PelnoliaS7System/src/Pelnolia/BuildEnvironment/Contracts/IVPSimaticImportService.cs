namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The service that reads stations and blocks of an imported project.
    /// </summary>
    public interface IVPSimaticImportService
    {
    }
}
