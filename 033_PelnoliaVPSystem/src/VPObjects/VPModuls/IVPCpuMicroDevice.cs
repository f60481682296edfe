namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a CPU device of the Micro family.
    /// </summary>
    public interface IVPCpuMicroDevice : IVPCpuDevice
    {
    }
}
