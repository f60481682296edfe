namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a CPU device of the SLIO family.
    /// </summary>
    public interface IVPCpuSlioDevice : IVPCpuDevice
    {
    }
}
