/*
 * Tools a device offers; None is 0, and OPCServerConfiguration is another name for 1.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPDeviceTools
    {
        None = 0,
        OpcUaConfiguration = 1,

        OPCServerConfiguration = OpcUaConfiguration
    }
}
