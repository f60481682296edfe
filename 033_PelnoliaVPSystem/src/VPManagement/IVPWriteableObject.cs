namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks a data object that an accessor can write to or delete from a data source.
    /// </summary>
    public interface IVPWriteableObject
    {
    }
}
