/*
 * Declares an adapter that supplies a connection's device, CP slot and start address, address and
 * default active flag. It also has a GetDefault method for each setting, including id, name,
 * resource id, Tsap and port.
 */
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPConnections
{
    public interface IVPConnectionDataAdapter
    {
        IVPDevice Device { get; }

        int CpSlotNumber { get; set; }

        int CpStartAddress { get; set; }

        string Address { get; set; }

        bool IsActiveDefault { get; set; }

        string Caption { get; }

        byte GetDefaultId();

        string GetDefaultName();

        bool GetDefaultIsActive();

        byte GetDefaultResourceId();

        string GetDefaultTsap();

        ushort GetDefaultPort();

        int GetDefaultCpSlotNumber();

        int GetDefaultCpStartAddress();

        string GetDefaultAddress();
    }
}
