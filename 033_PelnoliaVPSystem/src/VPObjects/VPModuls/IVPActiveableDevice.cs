namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a device that may become the active device of a project while another one is active.
    /// </summary>
    public interface IVPActiveableDevice
    {
    }
}
