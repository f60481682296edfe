using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    /// <summary>
    /// Implements the consistency engine list IVPConsistencyEngine collection.
    /// </summary>
    public class VPConsistencyEngineList : VPWeakList<IVPConsistencyEngine>, IVPConsistencyEngineList
    {
        /// <summary>
        /// Initializes a new instance of the VPConsistencyEngineList class.
        /// </summary>
        public VPConsistencyEngineList()
            : base()
        {
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the weak list's own purge, exposing
        /// it through the interface.
        /// </summary>
        void IVPConsistencyEngineList.PurgeList()
        {
            PurgeList();
        }
    }
}
