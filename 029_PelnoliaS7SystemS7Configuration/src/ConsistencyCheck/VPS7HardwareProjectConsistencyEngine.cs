/*
 * Runs consistency checks for a hardware project on top of the shared consistency engine base. On
 * initialization it queues every member listed by the typed context. For each member handed to
 * OnCheckConsistency, it runs that member's provider check and, unless cancelled, posts the member
 * to the context for reporting through the application dispatcher's background action. The typed
 * context lives in one field that is cleared on dispose, so reports posted after that are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Pelnolia.S7System.S7Configuration.Interfaces;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;

namespace Pelnolia.S7System.S7Configuration.ConsistencyCheck
{
    public class VPS7HardwareProjectConsistencyEngine : VPConsistencyEngineBase, IVPS7HardwareProjectConsistencyEngine
    {
        #region Fields

        private const int MaxThreads = 6;
        private IVPS7HardwareProjectConsistencyEngineContext _engineContext;
        #endregion

        #region Properties
        public override string Name => VPS7SystemConfigurationLanguageManager.Instance.GetText(22008000, "@Konsistenzprüfung - Hardwareumgebung");

        /// <summary>
        /// Explicit implementation, so the typed context is reachable only through the interface
        /// and not through a class reference.
        /// </summary>
        IVPS7HardwareProjectConsistencyEngineContext IVPS7HardwareProjectConsistencyEngine.Context => _engineContext;
        #endregion

        #region Ctors

        /// <summary>
        /// The base receives the constant 6 and a two-second span. The context must implement
        /// IVPS7HardwareProjectConsistencyEngineContext; otherwise the as-cast leaves
        /// _engineContext null and the initial queueing fails in its foreach.
        /// </summary>
        public VPS7HardwareProjectConsistencyEngine(Guid id, IVPConsistencyEngineContext context) : base(id, context, MaxThreads, TimeSpan.FromSeconds(2))
        {
            _engineContext = context as IVPS7HardwareProjectConsistencyEngineContext;
        }
        #endregion

        protected override void OnDispose()
        {
            try
            {
                _engineContext = null;
            }

            finally
            {
                // Base cleanup sits in finally, so it runs after the field is cleared whatever
                // happens in try.
                base.OnDispose();
            }
        }

        public override void QueueConsistencyCheck(IVPConsistencyMember consistencyMember)
        {
            var isRunning = IsRunning;// für debug
            base.QueueConsistencyCheck(consistencyMember);
        }

        protected override void OnInitialize()
        {
            QueueInitialConsistencyMembers();
        }

        /// <summary>
        /// Cancellation is tested before the provider check, so a cancelled item never starts. It
        /// is tested again afterwards, so a check that finishes after cancellation is not reported.
        /// </summary>
        protected override void OnCheckConsistency(IVPConsistencyMember consistencyMember, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return;

            consistencyMember.ConsistencyProvider.CheckConsistency();

            if (cancellationToken.IsCancellationRequested)
                return;

            ReportConsistencyMessage(consistencyMember);
        }

        private void ReportConsistencyMessage(IVPConsistencyMember consistencyMember)
        {
            // The member is passed on as IVPConsistencyMemberBlock, so a member that is not a
            // block arrives as null. The null-conditional call drops the report if the engine was
            // disposed in the meantime.
            VPApplicationDispatcherContainer.BackgroundAction(block => _engineContext?.ReportConsistenceMessage(block), consistencyMember as IVPConsistencyMemberBlock);
        }

        private void QueueInitialConsistencyMembers()
        {
            foreach (var c in _engineContext.ConsistencyMembers)
            {
                // Calls the base method directly, skipping this class's QueueConsistencyCheck
                // override.
                base.QueueConsistencyCheck(c);
            }
        }
    }
}
