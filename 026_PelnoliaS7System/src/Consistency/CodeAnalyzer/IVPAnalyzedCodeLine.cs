/*
 * Mutable record of one analyzed code line: text, operand, operator, line number, assignment
 * access flags, and indirection and periphery flags.
 */
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    public interface IVPAnalyzedCodeLine
    {
        string CodeLine { get; set; }

        string Operand { get; set; }

        string Operator { get; set; }

        int LineNumber { get; set; }

        EVPAssignmentType ValueAccessType { get; set; }

        bool HasIndirection { get; set; }

        bool IsPeriphery { get; set; }
    }
}
