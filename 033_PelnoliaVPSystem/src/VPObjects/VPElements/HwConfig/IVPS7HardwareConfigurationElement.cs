/*
 * A hardware configuration element that adds the slot of its owner item, as an int, to the element
 * contract.
 */
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPElements.HwConfig
{
    public interface IVPS7HardwareConfigurationElement : IVPElement
    {
        int OwnerItemSlot { get; }
    }
}
