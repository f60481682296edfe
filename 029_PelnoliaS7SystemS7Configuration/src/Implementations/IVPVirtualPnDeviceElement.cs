using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Element of a CPU that runs as a PROFINET device of its own (a virtual device); the
    /// PROFINET block manager builds the device's system data blocks from it.
    /// </summary>
    public interface IVPVirtualPnDeviceElement : IVPElement
    {
    }
}
