using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    /// <summary>
    /// Native request of ecGetSlaveInfoEx: one INFOENTRY of the slave at the auto increment
    /// address.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct SDN_SB_SLAVEINFO_REQ_DESC
    {
        public INFOENTRY eInfoEntry;
        public ushort wAutoIncAddress;
    }
}
