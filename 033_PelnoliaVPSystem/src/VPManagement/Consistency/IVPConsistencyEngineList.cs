/*
 * An IList of consistency engines that adds PurgeList to the standard list members.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyEngineList : IList<IVPConsistencyEngine>
    {
        #region Concrete Methods

        void PurgeList();
        #endregion Concrete Methods
    }
}
