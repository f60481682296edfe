using System;
using System.Collections.Generic;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7SymbolUsageCollector
    /// </summary>
    public interface IVPS7SymbolUsageCollector : IDisposable
    {
        /// <summary>
        /// Gets the usages <see cref="IVPBlockUsage"/>.
        /// </summary>
        /// <value>
        /// The usages.
        /// </value>
        IEnumerable<IVPBlockUsage> Usages { get; }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Collects the usages.
        /// <see cref="IVPCodeUnitMonitoringExtension"/>.
        /// </summary>
        /// <param name="blocks">The blocks.</param>
        /// <param name="isInitializing">if set to <c>true</c> [is initializing].</param>
        void CollectUsages(IList<IVPCodeUnitMonitoringExtension> blocks, bool isInitializing);

        /// <summary>
        /// Collects the usages.
        /// <see cref="IVPConsistencyMemberBlock"/>.
        /// </summary>
        /// <param name="consistencyMemberBlock">The consistency member block.</param>
        void CollectUsageByBlock(IVPConsistencyMemberBlock consistencyMemberBlock);

        /// <summary>
        /// Gets the usages by <paramref name="symbol" />.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <returns></returns>
        IEnumerable<IVPBlockUsage> GetUsagesByVariable(IVPConsistencyMemberSymbol symbol);

        /// <summary>
        /// Collects the usages.
        /// <see cref="IVPBlockUsage"/>.
        /// </summary>
        /// <param name="blockUsage">The block usage.</param>
        /// <param name="blockCodeNetwork">The block code network</param>
        void CollectUsageByBlockNetwork(IVPBlockUsage blockUsage, IVPS7CodeNetwork blockCodeNetwork);

        /// <summary>
        /// Gets a value indicating whether is initially collecting usages.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initially collecting usages; otherwise, <c>false</c>.
        /// </value>
        bool IsInitiallyCollectingUsages { get; }
    }
}
