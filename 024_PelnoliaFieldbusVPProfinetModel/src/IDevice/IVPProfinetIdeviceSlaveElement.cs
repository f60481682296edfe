using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
	/// <summary>
	///  Profinet intelligent device slave element which is placed in a hardware configurator to configure a iDevice
	/// </summary>
	public interface IVPProfinetIdeviceSlaveElement : IVPProfinetSlaveElement, IVPIntelligentSlaveElement
    {
		/// <summary>
		/// Define the syncmodules for the ioController. The syncmodules are used to adjust the cycletime, the framehandling spec and watchdog time to the correct values accordingly to the iDevice settings
		/// </summary>
		VPProfinetIdeviceConfiguration TransferRegionConfiguration { get; }

		/// <summary> PLC Controller elementwhich is handling this device </summary>
		IVPProfinetControllerSlaveElement ControllerPlcSlaveElement { get; }
    }
}
