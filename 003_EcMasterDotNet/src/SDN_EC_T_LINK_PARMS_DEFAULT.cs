using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    /// <summary>
    /// Parameter block of the default link layer inside SDN_EC_T_LINK_PARMS. No managed code sets
    /// or reads a field of it, so it goes over empty.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct SDN_EC_T_LINK_PARMS_DEFAULT
    {
    }
}
