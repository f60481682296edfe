/*
 * Describes one reference to an operand: its type, operand and symbol, the block, network and line
 * where it occurs, its read/write kind and code.
 */
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPAssignmentReference
    {
        EVPS7VariableOperandType OperandType { get; set; }

        string Operand { get; set; }

        string Symbol { get; set; }

        string Block { get; set; }

        int Network { get; set; }

        int Line { get; set; }

        EVPAssignmentType ReadWrite { get; set; }

        string Code { get; set; }
    }
}
