using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
	/// <summary>Profinet controller element which is placed in a hardware configurator to configure a iDevice</summary>
	public interface IVPProfinetControllerSlaveElement : IVPProfinetSlaveElement
    {
		/// <summary> Load the needed actions for mode change to the component </summary>
		bool SetupElementForIDeviceMode();
        
		/// <summary> Get the associated IDevice Pn controller </summary>
		IVPPnController IDevicePnController { get; }

        /// <summary> Adds an additional transferregion in the slave element </summary>
        int AddTransferRegion(VPTransferRegionsData transferRegion, int slotNumber);

        /// <summary> Initializes the current sdb2004 informations to the element </summary>
        void InitISlaveConfiguration();

        /// <summary> Change the slave and connect it to the new ioController </summary>
        void ChangeIoSystem(IVPCpuDevice previousController, IVPCpuDevice newController);

        /// <summary> Removed the transfer region from the slave element and disconnect the transfer region from the controller slave element </summary>
        void RemoveTransferRegion(IVPProfinetIdeviceComponent transferRegionComponent);
    }
}
