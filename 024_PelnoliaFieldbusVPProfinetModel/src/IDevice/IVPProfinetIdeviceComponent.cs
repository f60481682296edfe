using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
	/// <summary> Profinet transfer region module on a device submodule </summary>
	public interface IVPProfinetIdeviceComponent : ICmpIo, IVPBusComponent
    {
		/// <summary> Slot in which the transferregion is connected in the controller slave element </summary>
		int SlotNumberController { get; set; }

        /// <summary> Slot in which the syncmodul for the transferregion in the iSlave is connected(0 or 1) </summary>
        int TransferRegionSlotNumber { get; set; }

        /// <summary> Contains information of submodules and iocr and alarm cr settings</summary>
        VPGsdmlParser.Model.GsdmlFile.GsdmlObjects.VPModuleItem ModuleItem { get; }

        /// <summary> Returns the main module if existing </summary>
        IVPElementIo MainSubModule { get; }

        /// <summary> Is a iDevice component </summary>
        bool IsIDeviceComponent { get; }

        /// <summary> Is a component from a SlaveElement which is owner controller slave element </summary>
        bool IsControllerDeviceComponent { get; }
    }
}
