/*
 * Extends the engine context with the untyped sequence of all consistency members and with
 * ReportConsistenceMessage, which takes the member that is the source of the message.
 */
using System.Collections.Generic;
namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyEngineContextDefault : IVPConsistencyEngineContext
    {
        #region Properties

        IEnumerable<IVPConsistencyMember> ConsistencyMembers { get; }

        #endregion Properties

        #region Public Methods

        void ReportConsistenceMessage(IVPConsistencyMember source);

        #endregion Public Methods
    }

}
