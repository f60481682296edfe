using System;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for use within validator.
    /// </summary>
    public interface IVPUsage
    {
        #region Properties

        /// <summary>
        /// Value access type is used to determine whether symbol is
        /// assigned or just used in an expression or general.
        /// </summary>
        Enumeration.EVPAssignmentType ValueAccessType { get; set; }

        /// <summary>
        /// Links the usage to the symbol the usage collector groups by.
        /// </summary>
        System.Guid SymbolId { get; set; }
        
        /// <summary>
        /// Symbol text as written at the place of use.
        /// </summary>
        string Symbol { get; set; }
        
        /// <summary>
        /// Absolute address the symbol resolved to.
        /// </summary>
        string AbsoluteAddress { get; set; }

        /// <summary>
        /// Block name where symbol is used.
        /// </summary>
        string BlockName { get; }

        /// <summary>
        /// Block in which the usage was found; BlockName comes from it.
        /// </summary>
        IVPCodeUnitMonitoringExtension Block { get; set; }
        
        /// <summary>
        /// Graphical network number.
        /// </summary>
        ushort Network { get; set; }

        /// <summary>
        /// Line number (statement position) of symbol.
        /// </summary>
        int Line { get; set; }

        /// <summary>
        /// Code of this line.
        /// </summary>
        string LineContent { get; set; }

        /// <summary>
        /// Access operand
        /// </summary>
        string Operand { get; set; }

        /// <summary>
        /// Kind of operand that was accessed.
        /// </summary>
        Enumeration.EVPS7VariableOperandType Operandtype { get; set; }


        #endregion

        #region Functions

        /// <summary>
        /// Declared here so usages can be released through the interface alone.
        /// </summary>
        void Dispose();

        #endregion
    }
}
