/*
 * Pairs an operand address string with its S7 data type enum value.
 */
using Pelnolia.S7System.S7Datatype.Base;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPOperandInfo
    {
        string OperandAddress { get; set; }

        S7DataTypeBaseDefinition.EVPS7DataTypes OperandDataType { get; set; }
    }
}
