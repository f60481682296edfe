/*
 * Physical port kinds, partly numbered implicitly and partly set explicitly.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of physically ports
    /// </summary>
    public enum EVPPortTypes
    {
        Unknown,
        Com,
        Ethernet,
        NetLink,
        NetLinkPro = 7,
        SimatecNet = 4,
        /// <summary>
        /// Counts on from SimatecNet, so Emulator is 5 and no member takes 6.
        /// </summary>
        Emulator,

        /// <summary>
        /// Second name for Ethernet, value 2.
        /// </summary>
        ETHERNET = Ethernet
    }
}
