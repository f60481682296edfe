namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// PC communication interface that talks to a simulated PLC instead of a real device.
    /// </summary>
    public interface IVPPcSimulationInterface : IVPPcCommunicationInterface
    {
    }
}
