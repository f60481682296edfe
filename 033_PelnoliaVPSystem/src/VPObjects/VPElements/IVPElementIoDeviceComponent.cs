namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// I/O element of a device's own access point (DAP main submodule). The CPU's address manager
    /// leaves it out of the images of non-CPU components.
    /// </summary>
    public interface IVPElementIoDeviceComponent : IVPElementIo
    {
    }
}
