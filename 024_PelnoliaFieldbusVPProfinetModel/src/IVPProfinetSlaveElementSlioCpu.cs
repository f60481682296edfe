using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    /// <summary>
    /// Profinet slave element of a SLIO or micro CPU; the SDB manager builds the CPU's virtual
    /// Profinet configuration from it.
    /// </summary>
    public interface IVPProfinetSlaveElementSlioCpu : IVPProfinetSlaveElement, IVPVirtualPnDeviceElement
    {
    }
}
