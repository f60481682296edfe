/*
 * Webserver connection kinds; Invalid is 0, so an unset value reads as Invalid.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration.HMI.Webserver
{
    public enum EVPConnectionType
    {
        Invalid = 0,
        TCP,
        Serial,
    }
}
