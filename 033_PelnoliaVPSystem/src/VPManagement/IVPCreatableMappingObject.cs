namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks a data object that maps a table row of a data source; an accessor reads it from there.
    /// </summary>
    public interface IVPCreatableMappingObject : IVPReadableObject
    {
    }
}
