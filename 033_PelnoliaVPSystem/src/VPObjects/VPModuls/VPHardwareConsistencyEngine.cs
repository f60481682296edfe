/*
 * Runs hardware consistency checks through the shared engine base, set up with six threads and a
 * two-second time span. Each member is checked by its own consistency provider, unless
 * cancellation was already requested.
 */
using System;
using System.Threading;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    public class VPHardwareConsistencyEngine : VPConsistencyEngineBase
    {
        public override string Name => VPGlobalLanguageManager.Instance.GetText(22008000, "@Konsistenzprüfung - Hardwareumgebung");

        private const int MaxThreads = 6;

        public VPHardwareConsistencyEngine(Guid id, IVPConsistencyEngineContext context) : base(id, context, MaxThreads, TimeSpan.FromSeconds(2))
        {
        }

        protected override void OnInitialize()
        {
        }

        protected override void OnCheckConsistency(IVPConsistencyMember consistencyMember, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return;
            consistencyMember.ConsistencyProvider.CheckConsistency();
            // Flushing follows the check so the messages it produced reach the output; when no
            // message output is set, the flush is skipped.
            consistencyMember.ConsistencyProvider.MessageOutputEntryInternal?.Flush();
        }
    }
}
