namespace Pelnolia.VPSystem.VPObjects.VPModuls.VP200
{
    /// <summary>
    /// Marks a 200V bus coupler device.
    /// </summary>
    public interface IVPCoupler200Device : IVPDevice
    {
    }
}
