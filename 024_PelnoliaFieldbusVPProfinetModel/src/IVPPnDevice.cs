/*
 * Describes one Profinet IO device: its GSDML file and access point, modules and submodules,
 * ports, identity values, addresses, SDB 2003 IO data CR settings and module records, watchdog
 * factor, reduction ratio, frame phase, MRP properties and slot number. Because it extends
 * IVPPnConfigDataItem, it also carries parameter offsets. Submodules, ports, the device name, the
 * input and output byte counts and the start addresses have only getters, so implementers compute
 * or own them. Every other member can be set.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
    public interface IVPPnDevice : IVPPnConfigDataItem
    {
		#region Property

		VPGsdmlFile GsdmlFile { get; set; }

		VPDeviceAccessPointItem AccessPointItem { get; set; }
		
		List<IVPPnDeviceSubmodule> SubModules { get; }

		List<IVPPnDeviceModule> Modules { get; set; }

		IEnumerable<IVPElementPort> Ports { get; }

		string DeviceName { get; }

		string DnsDeviceName { get; set; }

		ushort VendorId { get; set; }

		ushort DeviceId { get; set; }

		ushort DeviceNumber { get; set; }

		byte[] DeviceGuid { get; set; }

		string OrderNumber { get; set; }

		ushort DiagnosticAddress { get; set; }

		string DeviceIpAddress { get; set; }

		List<IVPSdb2003IoDataCrSetting> IoDataCrSettings { get; set; }

		List<IVPSdb2003ModuleInformation> ModuleInformations { get; set; }

		ushort WatchdogFactor { get; set; }

		ushort ReductionRatio { get; set; }

		int CountOfOutputBytes { get; }

		int CountOfInputBytes { get; }

		int InputStartAddress { get;}

		int OutputStartAddress { get; }

		ushort CalculatedFramePhase { get; set; }

		VPMrpPropertiesCollection MrpPropertiesCollection { get; set; }

		byte SlotNumber { get; set; }

		#endregion
	}
}
