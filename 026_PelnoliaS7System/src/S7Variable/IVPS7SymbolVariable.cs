using System;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// Interface for a VPS7SymbolVariable.
    /// </summary>
    public interface IVPS7SymbolVariable : IVPS7ProjectVariable
    {
        /// <summary>
        /// Scope of the symbol variable, for a default variable it's at project level.
        /// </summary>
        Guid ScopeId { get; }

        /// <summary>
        /// Scope of variables thats is used in views.
        /// </summary>
        string ScopeText { get; }

        /// <summary>
        ///     Access of the referenced HW symbolic variable.
        /// </summary>
        IVPS7ProjectVariable HwVariableReference { get; set; }

        /// <summary>
        /// Gets or sets the id of the target <see cref="EVPS7VariableGroupType.S7DeviceVariable"/> variable table.
        /// </summary>
        Guid TargetTableId { get; set; }

        /// <summary>
        ///     Gets or sets the id of the referenced symbolic variable.
        /// </summary>
        Guid HwVariableReferenceId { get; set; }

        /// <summary>
        /// Source of the symbol variable as text.
        /// </summary>
        string Source { get; set; }
    }
}
