/*
 * Base contract for objects that hold an address: their variable owner, data type and a settable
 * AddressOffset; IVPAddressCalculatorItem extends it, and the calculator's size and offset
 * overloads accept it.
 */
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPAddressOwner : IVPS7VariableProperties, IVPVariable, IVPObject, IVPGlobalEventCacheOwner
    {
        IVPS7VariableOwner Owner { get; }
        
        IVPS7DataType DataType { get; }

        /// <summary>
        /// Offset of the address within the owner.
        /// </summary>
        double AddressOffset { get; set; }
    }
}
