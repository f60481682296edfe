/*
 * A disposable action attached to a consistency message that is also an action item, tooltip owner
 * and global event cache owner. It holds untyped Data and an ActionHandled flag. OnExecuteAction
 * runs it against an output entry and takes a triggerConsistencyCheck flag.
 */
using System;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyMessageAction : IVPActionItem, IVPTreeItemTooltipOwner, IVPGlobalEventCacheOwner, IDisposable
    {
        #region Properties

        object Data { get; set; }
        bool ActionHandled { get; set; }
        #endregion Properties

        #region Public Methods

        void OnExecuteAction(IVPConsistencyOutputEntry param, bool triggerConsistencyCheck);
        #endregion Public Methods
    }
}
