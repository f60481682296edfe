namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    /// <summary>
    /// Marks a drive option module, a component plugged into a drive device.
    /// </summary>
    public interface IVPComponentDriveOptionModule : IVPComponent
    {
    }
}
