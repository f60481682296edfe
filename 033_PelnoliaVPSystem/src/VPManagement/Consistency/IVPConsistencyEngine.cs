/*
 * A disposable consistency engine with an id and a name. It can be started, stopped or suspended,
 * and it accepts members to check through QueueConsistencyCheck. It also exposes a
 * CancellationToken.
 */
using System;
using System.Threading;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public interface IVPConsistencyEngine : IDisposable
	{
        #region Properties

        Guid Id { get; }
        bool IsRunning { get; }
        string Name { get; }

        #endregion Properties

        #region Public Methods

        void StartEngine();
        void StopEngine();
        CancellationToken CancellationToken { get; }
        void QueueConsistencyCheck(IVPConsistencyMember consistencyMember);
        void SuspendEngine();

        #endregion Public Methods

    }
}
