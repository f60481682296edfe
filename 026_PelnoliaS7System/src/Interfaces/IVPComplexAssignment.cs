/*
 * Describes the assignments at one address: bit assignments, one byte assignment, word and double
 * word arrays, the symbols mapped there with one selectable, flags for overlaps and present
 * widths, and the references to it. A second interface holds one symbol with its comment, operand
 * and a command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPComplexAssignment
    {
        string Address { get; set; }

        int AddressNumber { get; set; }

        EVPS7VariableOperandType OperandType { get; set; }

        /// <summary>
        /// Unlike the other assignment members, BitAssignments has no setter.
        /// </summary>
        IVPAssignmentInfo[] BitAssignments { get; }

        IVPAssignmentInfo ByteAssignment { get; set; }

        IVPAssignmentInfo[] WordAssignment { get; set; }

        IVPAssignmentInfo[] DWordAssignment { get; set; }

        ObservableCollection<IVPComplexAssignmentSymbol> Symbols { get; set; }

        bool HasMultipleSymbols { get; }

        IVPComplexAssignmentSymbol SelectedSymbol { get; set; }

        string Symbol { get; }

        string Operand { get; }

        string Comment { get; }

        bool HasOverlappings { get; }

        bool HasByteAssignment { get; }

        bool HasWordAssignment { get; }

        bool HasDWordAssignment { get; }

        IEnumerable<IVPAssignmentReference> References { get; }
    }

    public interface IVPComplexAssignmentSymbol
    {
        string Symbol { get; set; }

        string Comment { get; set; }

        string Operand { get; set; }

        VPCommand OpenSymbolTableCommand { get; }
    }
}
