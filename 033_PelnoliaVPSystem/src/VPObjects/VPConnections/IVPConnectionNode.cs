/*
 * Declares one end of a connection. A node has a serialization GUID and is linked to a remote node
 * whose GUID is also exposed on its own. It carries device, type, id, name, CP slot, address and
 * access point, and publishes booleans to observers. A node can serialize, store and remove
 * itself, confirm removal and switch its remote node.
 */
using System;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPTypes.Enumeration.Connections;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPConnectionNode: IObservable<bool>
    {
        Guid SerializationGuid { get; }

        Guid RemoteNodeSerializationGuid { get; }

        IVPDevice Device { get; set; }

        EVPConnectionType Type { get; }

        string Caption { get; }

        byte Id { get; }

        string Name { get; }

        int CpSlotNumber { get; }

        int CpStartAddress { get; }

        bool IsActive { get; set; }

        string InterfaceCaption { get; }

        IVPDeviceEthernetInterface SelectedInterface { get; }

        string Address { get; }

        byte[] AccessPoint { get; }
        
        IVPConnectionNode RemoteNode { get; set; }

        string Serialize();
        void Store();
        void Remove();
        bool ConfirmRemoveConnection();

        void SwitchRemoteNode();
    }
}
