using System.Collections.Generic;
using System.Linq;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// A sync unit below its cyclic task in the cyclic task tree of the master. SyncUnit is the
    /// configured sync unit; it is null for the sync units that only the process image knows.
    /// </summary>
    public class CfgMasterSyncUnitViewModel : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        public CfgMasterCyclicTaskViewModel Parent { get; set; }

        public EcDeviceCfgCyclicTasks.MasterSyncUnit SyncUnit { get; set; }

        public string TaskId { get; set; }

        public ushort SyncUnitId { get; set; }

        public string Name { get; set; }

        public bool UseFixedOffsets { get; set; }

        public uint InputOffset { get; set; }

        public uint OutputOffset { get; set; }

        public uint InputSize { get; set; }

        public uint OutputSize { get; set; }

        public uint CmdOffset { get; set; }

        public bool CanEditSyncUnit
        {
            get { return Parent.CanEditSyncUnit; }
        }

        public void EditSyncUnit()
        {
            Parent.EditSyncUnit();
        }

        public string ToListSelectionItem()
        {
            // Task and sync unit id identify the item across rebuilds of the tree.
            return TaskId + "/" + SyncUnitId;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this);
            OnPropertyChanged("");
        }

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            return Enumerable.Empty<TreeSelectionHelper.IItem>();
        }
    }
}
