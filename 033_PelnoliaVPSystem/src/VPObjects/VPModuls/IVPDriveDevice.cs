namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a drive device.
    /// </summary>
    public interface IVPDriveDevice : IVPDevice
    {
    }
}
