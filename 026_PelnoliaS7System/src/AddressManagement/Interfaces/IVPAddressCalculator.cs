/*
 * Contract for computing double-valued sizes and offsets of data types, address owners and
 * calculator sources, for assigning absolute addresses to enumerated items, and for returning an
 * int relative address inside a struct variable.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPAddressCalculator
    {
        double GetSize(IVPS7DataType source);

        double GetSize(IVPAddressOwner source);

        double GetSize(IVPAddressCalculatorSource source);

        double CalculateOffset(IVPAddressCalculatorItem  source, IVPS7VariableEnumeratorItem predeccessor);

        double CalculateOffset(IVPAddressOwner source, IVPAddressOwner predeccessor);

        void CalculateAbsoluteAddress(IEnumerable<IVPS7VariableEnumeratorItem> sources);

        int CalculateRelativeAddress(IVPS7VariableEnumeratorSource structVariable, IEnumerable<IVPS7VariableEnumeratorItem> sources);
    }
}
