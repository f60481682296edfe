using System.Collections.Generic;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// This interface should be used if some specific feature of a (device) object is needed.
    /// All other Pelnolia.VPSystem.VPObjects.VPModuls.IVPDevice_XX interfaces inhirit 
    /// from this interface. 
    /// </summary>
    public interface IVPCpuDevice : IVPDevice, IVPCommunicationManagerOwner
    {
        /// <summary>
        /// Gets a collection of Plcs of this device.
        /// </summary>
        /// <value>
        /// A collection of Plcs.
        /// </value>
        IEnumerable<IVPICmpDynamicCpu> Plcs { get; }

        /// <summary>
        /// The main PLC among Plcs, typed as the concrete component.
        /// </summary>
        VPComponentCpu MainPlc { get; }

        /// <summary>
        /// Re-reads the communication settings after the device has changed.
        /// </summary>
        void RefreshCommunicationSettings();

        /// <summary>
        /// The first PgOp element of the first dynamic plc of the device will be returned.
        /// </summary>
        IVPElementCpEthernet GetFirstEthernetPgOpElementFromCpuDevice();



        /// <summary>
        /// Xml Data of vp logic analyzer signal items
        /// </summary>
        XElement LogicAnalyzerSignalItemCollectionXml { get; set; }

        /// <summary>
        /// Can a device also be constructed as an Idevice
        /// </summary>
        bool CanBeIdevice { get; set; }
        /// <summary>
        /// Is the device numerically constructed as an Idevice
        /// </summary>
        bool IsIdevice { get; }
    }
}
