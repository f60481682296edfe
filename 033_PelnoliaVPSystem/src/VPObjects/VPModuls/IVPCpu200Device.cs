namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Marks a CPU device of the 200V family.
    /// </summary>
    public interface IVPCpu200Device : IVPCpuDevice
    {
    }
}
