namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a SLIO bus coupler device.
    /// </summary>
    public interface IVPCouplerSlioDevice : IVPDevice
    {
    }
}
