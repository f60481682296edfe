/*
 * Typed engine context: the engine queues every ConsistencyMembers entry on initialization and
 * calls ReportConsistenceMessage after each uncancelled check.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.S7Configuration.Interfaces
{
    public interface IVPS7HardwareProjectConsistencyEngineContext : IVPConsistencyEngineContext
    {
        IEnumerable<IVPConsistencyMember> ConsistencyMembers { get; }

        IVPS7HardwareProjectConsistencyEngine ConsistencyEngineEnvironment { get; }

        void ReportConsistenceMessage(IVPConsistencyMember source);
    }
}
