namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks the result object that a stored operation of a data source returns.
    /// </summary>
    public interface IVPCreatableResultObject
    {
    }
}
