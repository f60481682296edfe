using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    /// <summary>
    /// Switches a CPU's Profinet interface between controller and i-device mode.
    /// </summary>
    public interface IVPSwitchProfinetIdeviceOperationModeElement : IVPSwitchCpModeElement
    {
    }
}
