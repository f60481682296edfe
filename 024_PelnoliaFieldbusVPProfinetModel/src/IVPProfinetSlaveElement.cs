/*
 * Joins the Profinet device model with the external device, fieldbus slave and Ethernet IP device
 * contracts. It adds supported reduction ratios and cycle times, a minimum cycle time factor,
 * hardware and software release strings, the IO cycle mode and a device type string, plus an
 * Initialize call.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
	/// <summary> Interface: Profinet Slave which is listed in the hardware configurator </summary>
	public interface IVPProfinetSlaveElement : IVPPnDevice, IVPExternalDevice, IVPFieldbusSlaveElement, IVPEthernetIpDeviceInterface
	{
		#region Property

		List<uint> ReductionRatios { get; set; }

		List<uint> SupportedCycleTimes { get; set; }

		uint MinCycleTimeFactor { get; set; }

		string HardwareRelease { get; set; }

		string SoftwareRelease { get; set; }

		EVPPnDeviceIoCycleModi IoCycleModus { get; set; }

        string DeviceType { get; set; }

		#endregion

		#region Functions

		void Initialize();

		#endregion
	}
}
