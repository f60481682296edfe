/*
 * Represents one sync unit of a slave in the cyclic task view: its index, display name, total
 * input and output sizes and the variable rows under it. The parent CfgSlaveCyclicTasks creates
 * it, fills SubItems and sets MasterSyncUnit. A choice made through SelectedMasterSyncUnit goes
 * back to the parent, which changes the device's pairing of this sync unit with a master sync
 * unit.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EcCore;
using EcViewModel.TreeVM;
using EcResources;
using EcViewPlugin;

namespace EcViewModel.ItemVM
{
    public class CfgSlaveCyclicTaskViewModel : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        /// <summary>
        /// Backing field shared by MasterSyncUnit and SelectedMasterSyncUnit, so both getters
        /// return the same value.
        /// </summary>
        CfgSlaveCyclicTasks.MasterSyncUnit _masterSyncUnit;
        bool _masterSyncUnitEnabled;

        public CfgSlaveCyclicTaskViewModel()
        {
            // SubItems starts empty so the parent can add rows right after construction.
            SubItems = new ObservableCollection<CfgSlaveCyclicTaskEntryViewModel>();
        }

        /// <summary>
        /// Eltern Viewmodel (ConfigTasksVM)
        /// </summary>
        public CfgSlaveCyclicTasks Parent
        {
            get;
            set;
        }


        /// <summary>
        /// Zugehörige Sync Unit
        /// </summary>
        public int Su
        {
            // Position of the sync unit in the slave's PDO sync unit list; it is passed to the
            // parent when the master sync unit changes.
            get;
            set;
        }


        /// <summary>
        /// Name der Sync Unit (Name:Task ID)
        /// </summary>
        public string Name
        {
            get;
            set;
        }




        /// <summary>
        /// Gesamt Input Size
        /// </summary>
        public string InputSize
        {
            get;
            set;
        }



        /// <summary>
        /// Gesamt Output Size
        /// </summary>
        public string OutputSize
        {
            get;
            set;
        }


        /// <summary>
        /// Liste der Entries
        /// </summary>
        public ObservableCollection<CfgSlaveCyclicTaskEntryViewModel> SubItems
        {
            get;
            set;
        }



        /// <summary>
        /// Auszgewählter Master Sync Unit
        /// </summary>
        public CfgSlaveCyclicTasks.MasterSyncUnit MasterSyncUnit
        {
            get
            {
                return _masterSyncUnit;
            }
            set
            {
                // Assigning the same instance raises no notification. Null is accepted and stands
                // for no matching master sync unit.
                if (_masterSyncUnit == value)
                {
                    return;
                }

                _masterSyncUnit = value;
                OnPropertyChanged("MasterSyncUnit");
            }
        }



        /// <summary>
        /// Ausgesuchte Master Sync Unit
        /// </summary>
        public CfgSlaveCyclicTasks.MasterSyncUnit SelectedMasterSyncUnit
        {
            get
            {
                return _masterSyncUnit;
            }
            set
            {
                // A null selection is ignored and never reaches the parent.
                if (value == null)
                {
                    return;
                }

                if (_masterSyncUnit == value)
                {
                    return;
                }

                // The field is not written here. The parent changes the device pairing by sync
                // unit index and master id. The stored value changes only when MasterSyncUnit is
                // assigned, which CreateSyncUnitsList does for each new view model. Both property
                // names are notified so that bindings on either one re-read.
                Parent.ChangeMasterSyncUnit(Su, value.Id);
                OnPropertyChanged("MasterSyncUnit");
                OnPropertyChanged("SelectedMasterSyncUnit");
            }
        }



        /// <summary>
        /// Ob eine Master Sync Unit gewählt werden kann
        /// </summary>
        public bool MasterSyncUnitEnabled
        {
            get
            {
                return _masterSyncUnitEnabled;
            }
            set
            {
                if (_masterSyncUnitEnabled == value)
                {
                    return;
                }

                _masterSyncUnitEnabled = value;
                OnPropertyChanged("MasterSyncUnitEnabled");
            }
        }
        #region IListSelectionItem, ISelectionTreeItem

        public string ToListSelectionItem()
        {
            return Name;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            ListSelectionHelper.CopyItemProperties(item, this, null);
        }

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            // Exposes the variable rows as the tree children of this sync unit.
            return SubItems;
        }

        #endregion
    }
}
