/*
 * Strategy contract for sizes, matching the data type and address owner overloads of
 * IVPAddressCalculator.GetSize.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPCalculatorAddressSizeStrategy : IVPCalculatorStrategy
    {
        double GetSize(IVPS7DataType dataType);

        double GetSize(IVPAddressOwner source);
    }
}
