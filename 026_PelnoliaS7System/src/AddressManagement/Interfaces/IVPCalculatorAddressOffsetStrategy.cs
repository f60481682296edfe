/*
 * Strategy contract for offsets, with overloads matching IVPAddressCalculator.CalculateOffset plus
 * a single-owner form that takes no predecessor.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPCalculatorAddressOffsetStrategy : IVPCalculatorStrategy
    {
        double GetOffset(IVPAddressOwner source);

        double GetOffset(IVPAddressCalculatorItem source, IVPS7VariableEnumeratorItem predeccessor);

        double GetOffset(IVPAddressOwner source, IVPAddressOwner predeccessor);
    }
}
