/*
 * Gives an object a single settable Address, read and written as a string.
 */
namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    public interface IVPAddressValue
    {
        string Address { get; set; }
    }
}
