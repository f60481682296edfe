/*
 * Declares the common contract for HMI components, which are also tree items, have a visual size
 * and take part in consistency checks. Each exposes its HMI project, a bindable list of PLC
 * devices and a change event. It can attach a PLC from the database and refresh symbol table
 * references against a PLC.
 */
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base
{
    public interface IVPHmiComponent : IVPComponent, IVPTreeItemExtension, IVPHmiVisualisationComponent, IVPConsistencyMember
    {
        event VPComponent.VPChangeComponentDelegate ChangeComponent;

        IVPHmiProject HmiProject { get; }        
        ObservableCollection<IVPCpuDevice> PlcDevices { get; set; }

        void SetConnectedDeviceFromDataBase(IVPCpuDevice cpuDevice);

        void RefreshSymbolTableVariableReferences(IVPCpuDevice cpuDevice);
    }
}
