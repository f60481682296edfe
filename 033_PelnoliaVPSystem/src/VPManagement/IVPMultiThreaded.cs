namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Marks an object that runs work on the threads of the process-wide thread provider (see VPMultiThreadedExtensions).
    /// </summary>
    public interface IVPMultiThreaded
    {
    }
}
