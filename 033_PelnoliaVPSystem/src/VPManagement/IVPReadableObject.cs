namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks a data object that an accessor can read from a data source.
    /// </summary>
    public interface IVPReadableObject
    {
    }
}
