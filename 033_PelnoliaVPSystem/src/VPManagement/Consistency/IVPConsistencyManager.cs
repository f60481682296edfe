/*
 * Holds consistency engines. Register and Unregister report success as a bool, and the Guid
 * indexer looks an engine up. Three bulk calls start, stop or suspend the engines.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyManager
    {
        #region Properties

        IVPConsistencyEngine this[Guid id] { get; }

        #endregion Properties

        #region Public Methods

        bool Register(IVPConsistencyEngine engine);
        bool Unregister(IVPConsistencyEngine engine);
        void StartEngines();
        void StopEngines();
        void SuspendEngines();

        #endregion Public Methods
    }
}
