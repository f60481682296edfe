/*
 * Merges the address-owner, variable and vector-item contracts into one item for address
 * calculation, adding its enumerated variable, its parent, its predecessor item and the
 * structure's address info.
 */
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPAddressCalculatorItem : IVPAddressOwner, IVPS7VariableProperties, IVPVariable, IVPObject, IVPGlobalEventCacheOwner, IVPAddressVectorItem
    {
        IVPS7VariableEnumeratorSource Variable { get; }

        IVPS7VariableEnumeratorItem Parent { get; }

        IVPS7VariableEnumeratorItem GetPredeccessorItem { get; }
        
        IVPS7AddressInfo StructureAddressInfo { get; }
    }
}
