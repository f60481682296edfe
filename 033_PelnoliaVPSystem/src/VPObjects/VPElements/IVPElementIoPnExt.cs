namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// I/O element of a PROFINET module extension (main submodule). It keeps its own addresses,
    /// so the CPU's address manager leaves it out of the images of non-CPU components.
    /// </summary>
    public interface IVPElementIoPnExt : IVPElementIo
    {
    }
}
