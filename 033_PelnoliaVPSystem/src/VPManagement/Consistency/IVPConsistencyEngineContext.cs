/*
 * Links an engine to its members: ConsistencyEngine gives the engine, and GetConsistencyMembers<T>
 * yields the members of type T.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public interface IVPConsistencyEngineContext
	{
        #region Properties

        IVPConsistencyEngine ConsistencyEngine { get; }

        #endregion Properties

        #region Public Methods

        IEnumerable<T> GetConsistencyMembers<T>() where T : IVPConsistencyMember;

        #endregion Public Methods
    }
}
