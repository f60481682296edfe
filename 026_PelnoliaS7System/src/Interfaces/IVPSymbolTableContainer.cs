using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPFolders;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface for a container which contains general and project specific variable tables.
    /// </summary>
    public interface IVPSymbolTableContainer : IVPVarTableContainer
    {
        #region Properties

        /// <summary>
        /// All alias symbol tables of the container, general and project specific together.
        /// </summary>
        IEnumerable<IVPS7AliasVariableTable> UnionOfSymbolTables { get; }

        /// <summary>
        /// Collector instance for symbol usages, accessible through the consistency service's <see cref="IVPS7ProjectConsistencyService.SymbolUsages"/>.
        /// </summary>
        IVPS7SymbolUsageCollector SymbolUsages { get; }

        #endregion

        #region Functions

        /// <summary>
        /// Function to create a <see cref="IVPS7AliasVariableTable"/> in case of a new project.
        /// </summary>
        /// <returns>New default project owned variable table.</returns>
        IVPS7AliasVariableTable CreateDefaultProjectVariableTable();

        #endregion
    }
}
