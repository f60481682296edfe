namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks a data object that an accessor creates from a data source.
    /// </summary>
    public interface IVPCreatableDataSourceObject
    {
    }
}
