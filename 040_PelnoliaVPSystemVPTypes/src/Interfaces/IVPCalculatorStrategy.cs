/*
 * Exposes the integer type codes that a calculator strategy supports.
 */
namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System.Collections.Generic;

    public interface IVPCalculatorStrategy
    {
        IEnumerable<int> SupportedTypes { get; }
    }
}
