/*
 * Extends the consistency provider with a dependency-update flag and a query returning block
 * types, with an option to force dependency determination.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPS7ConsistencyProvider : IVPConsistencyProvider
    {
        bool DependencyUpdateRequired { get; }

        IEnumerable<IVPS7BlockType> GetBlockDependencies(bool forceDependencyDetermination);
    }
}
