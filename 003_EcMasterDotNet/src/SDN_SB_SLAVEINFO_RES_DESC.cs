using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    /// <summary>
    /// Native answer of ecGetSlaveInfoEx: dwInfoLength valid bytes of the entry in abyInfo, which
    /// holds up to 80 bytes, the length of a device name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct SDN_SB_SLAVEINFO_RES_DESC
    {
        public INFOENTRY eInfoEntry;
        public uint dwInfoLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public byte[] abyInfo;
    }
}
