/*
 * Read-only network settings of block 3100: CP, mask and router addresses as IPAddress, project
 * and subnet names, the subnet id split into high and low words, and protocol, router, clock sync
 * and CBA flags.
 */
using System.Net;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    public interface IVPS7SystemDataBlock3100
    {
        bool IsClockSync { get; }

        IPAddress IpAddressCp { get; }

        IPAddress SubNetMaskCp { get; }

        IPAddress IpAddressRouter { get; }

        string ProjectName { get; }

        ushort SubNetHiWord { get; }

        ushort SubNetLoWord { get; }

        string SubNetName { get; }

        bool UseIpProtocoll { get; }

        bool UseRouter { get; }

        bool UseCbaCommunication { get; }
    }
}
