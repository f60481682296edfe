using System;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Base interface for consistency engines held at the <see cref="S7ProjectManagement.VPS7ProjectConsistencyService"/>,
    /// created to track symbol definition and symbol usage in order to submit them in a combined query operation.
    /// </summary>
    public interface IVPSymbolConsistencyEngineBase : IVPConsistencyEngine, IDisposable
    {
        /// <summary>
        /// The instance that holds all tracked symbol usages by their sources. Gives an overview over which source has how many
        /// symbols used, but the source is not a direct reference to the source object. The source can then be retrieved from the
        /// investigators, using the ID of the source.
        /// </summary>
        IVPS7SymbolUsageCollector SymbolUsages { get; }
    }
}
