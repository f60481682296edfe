/*
 * Shows a device's cyclic tasks and their master sync units as a two-level tree, and turns the
 * New, Edit and Delete commands into changes to the device's settings data and cyclic-task data.
 * Update rebuilds the tree from two sources: the tasks and sync units stored on the device, and
 * the generated values read through the process image, such as cycle times, PDO sizes and
 * generated sync units. The commands only change the stored lists, write them back and record the
 * kind of change in TreeSelectionHelper.LastAction, so the tree changes only through Update. A
 * refresh runs on activation when one is pending, or on tree and cyclic-task-tab notifications
 * while the view is active. CfgMasterCyclicTaskViewModel is a task node that forwards its edit
 * members to the owning list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using EcCore;
using EcEniEngine;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// View model for the cyclic-task tree of one device; Tasks holds its root nodes and
    /// SelectedItem the current node.
    /// </summary>
    public class CfgMasterCyclicTasks : ViewModelBase
    {
        private readonly DeviceViewModel _deviceVm;
        private readonly EcDevice _device;
        /// <summary>
        /// Root task nodes; Update replaces the whole collection rather than editing it in place.
        /// </summary>
        private ObservableCollection<CfgMasterCyclicTaskViewModel> _tasks;
        /// <summary>
        /// Holds either a task node or a sync unit node; SelectedTask and SelectedSyncUnit cast it,
        /// so at most one of them is non-null.
        /// </summary>
        private TreeSelectionHelper.IItem _selectedItem;
        /// <summary>
        /// After a refresh that changes the tree, set to the same node as the selection.
        /// </summary>
        private TreeSelectionHelper.IItem _srolledItem;
        /// <summary>
        /// True from construction and whenever a relevant notification arrives while this view is
        /// inactive; OnActivation clears it and refreshes.
        /// </summary>
        private bool _isRefreshPending;
        public TreeSelectionHelper TreeSelectionHelper { get; private set; }

        public ObservableCollection<CfgMasterCyclicTaskViewModel> Tasks
        {
            get { return _tasks; }
            set
            {
                if (_tasks != value)
                {
                    _tasks = value;
                    OnPropertyChanged("Tasks");
                }
            }
        }

        public TreeSelectionHelper.IItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Every Can* property except CanNew is derived from the selection, so their change
                // notifications are raised here as well; bound controls reading them would
                // otherwise keep stale values.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                    OnPropertyChanged("CanEdit");
                    OnPropertyChanged("CanDelete");
                    OnPropertyChanged("CanNewSyncUnit");
                    OnPropertyChanged("CanEditSyncUnit");
                    OnPropertyChanged("CanDeleteSyncUnit");
                }
            }
        }

        public TreeSelectionHelper.IItem ScrolledItem
        {
            get { return _srolledItem; }
            set
            {
                if (_srolledItem != value)
                {
                    _srolledItem = value;
                    OnPropertyChanged("ScrolledItem");
                }
            }
        }

        public bool CanNew
        {
            // At most ten tasks; counts tree nodes, which mirror the stored task list as of the
            // last Update.
            get { return Tasks.Count < 10; }
        }

        public bool CanEdit
        {
            get { return SelectedTask != null; }
        }

        public bool CanDelete
        {
            get
            {
                // A task is deletable only if it is not task "0", is the last entry in the stored
                // list and no configured master sync unit refers to its TaskId. With tasks "0",
                // "1", "2", only "2" qualifies, and only while no configured unit has TaskId "2".
                if (SelectedTask != null)
                {
                    EcDeviceCfgSettings.CyclicTask task = SelectedTask.Task;
                    if (task == null || task.TaskId == null) return false;
                    if (task.TaskId.Equals("0")) return false;  // task 0 cannot be deleted
                    if (_device.SettingsData.Settings.CyclicTasks.IndexOf(task) !=
                        _device.SettingsData.Settings.CyclicTasks.Count - 1)
                        return false; // only the last cyclic task index can be removed
                    if (_device.CyclicTasksData.MasterSyncUnits.Any(m => m.TaskId.Equals(task.TaskId)))
                        return false; // cannot delete a cyclic task with assigned sync units
                    return true;
                }

                return false;
            }
        }

        public bool CanNewSyncUnit
        {
            get
            {
                // Allowed with either kind of node selected, because NewSyncUnit resolves the task
                // from a selected sync unit's parent; limited to 100 configured master sync units.
                return (SelectedTask != null || SelectedSyncUnit != null) && _device.CyclicTasksData.MasterSyncUnits.Count < 100;
            }
        }

        public bool CanEditSyncUnit
        {
            // Units whose name starts with "Default" cannot be edited, whether configured or
            // generated.
            get { return SelectedSyncUnit != null && !SelectedSyncUnit.Name.StartsWith("Default"); }
        }

        public bool CanDeleteSyncUnit
        {
            get
            {
                if (SelectedSyncUnit != null)
                {
                    // Generated units are built in Update with SyncUnit left null, so this
                    // separates them from configured ones.
                    if (SelectedSyncUnit.SyncUnit == null) return false;   // only explictly created sync units can be deleted
                    return true;
                }

                return false;
            }
        }

        public CfgMasterCyclicTaskViewModel SelectedTask
        {
            get { return SelectedItem as CfgMasterCyclicTaskViewModel; }
        }

        public CfgMasterSyncUnitViewModel SelectedSyncUnit
        {
            get { return SelectedItem as CfgMasterSyncUnitViewModel; }
        }

        /// <summary>
        /// The tree stays empty until the first activation runs Update.
        /// </summary>
        public CfgMasterCyclicTasks(DeviceViewModel deviceVm)
        {
            TreeSelectionHelper = new TreeSelectionHelper();
            _deviceVm = deviceVm;
            _device = deviceVm.Device.Device;
            Tasks = new ObservableCollection<CfgMasterCyclicTaskViewModel>();
            // The refresh waits for OnActivation, which runs Update only while this flag is set.
            _isRefreshPending = true;   // update on next activation
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Each task node is disposed before the collection is cleared and dropped.
            foreach (CfgMasterCyclicTaskViewModel item in Tasks) item.Dispose();
            Tasks.Clear();
            Tasks = null;
        }

        private RelayCommand _newCommand;
        public System.Windows.Input.ICommand NewCommand
        {
            // Each command is created once on first access; its CanExecute reads the matching Can*
            // property and the action re-checks it.
            get { return _newCommand ?? (_newCommand = new RelayCommand(param => New(), param => CanNew)); }
        }

        private RelayCommand _editCommand;
        public System.Windows.Input.ICommand EditCommand
        {
            get { return _editCommand ?? (_editCommand = new RelayCommand(param => Edit(), param => CanEdit)); }
        }

        private RelayCommand _deleteCommand;
        public System.Windows.Input.ICommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => Delete(), param => CanDelete)); }
        }

        private RelayCommand _newSyncUnitCommand;
        public System.Windows.Input.ICommand NewSyncUnitCommand
        {
            get { return _newSyncUnitCommand ?? (_newSyncUnitCommand = new RelayCommand(param => NewSyncUnit(), param => CanNewSyncUnit)); }
        }

        private RelayCommand _editSyncUnitCommand;
        public System.Windows.Input.ICommand EditSyncUnitCommand
        {
            get { return _editSyncUnitCommand ?? (_editSyncUnitCommand = new RelayCommand(param => EditSyncUnit(), param => CanEditSyncUnit)); }
        }

        private RelayCommand _deleteSyncUnitCommand;
        public System.Windows.Input.ICommand DeleteSyncUnitCommand
        {
            get { return _deleteSyncUnitCommand ?? (_deleteSyncUnitCommand = new RelayCommand(param => DeleteSyncUnit(), param => CanDeleteSyncUnit)); }
        }

        /// <summary>
        /// Builds a complete new tree and hands it to TreeSelectionHelper. Tasks come from the
        /// stored settings in their list order. Each task node gets its generated sync units first,
        /// then its configured ones.
        /// </summary>
        public void Update()
        {
            var newTasks = new ObservableCollection<CfgMasterCyclicTaskViewModel>();
            foreach (var task in _device.SettingsData.Settings.CyclicTasks)
            {
                // The generated task is matched by TaskId string; without a match the node shows
                // cycle time "0" and sizes of 0. A match with CycleTime 1000 shows "1000".
                var generatedTask = _device.ProcessImage.GetDevice().SettingsData.CyclicTasks.FirstOrDefault(c => c.TaskId == task.TaskId);
                var newTask = new CfgMasterCyclicTaskViewModel
                {
                    Parent = this,
                    Task = task,
                    TaskId = task.TaskId,
                    CycleTime = (generatedTask != null ? generatedTask.CycleTime : 0u).ToString(),
                    Comment = task.Comment,
                    InputPdoSize = generatedTask != null ? generatedTask.InputPdoSize : 0,
                    OutputPdoSize = generatedTask != null ? generatedTask.OutputPdoSize : 0,
                    EthernetSize = generatedTask != null ? generatedTask.EthernetSize : 0
                };
                // The generated list is read again for every task and filtered to this task; nodes
                // built from it have no SyncUnit, which marks them as generated in
                // CanDeleteSyncUnit and EditSyncUnit.
                var generatedMsuList = _device.ProcessImage.GetDevice().CyclicTasksData.ReadGeneratedMasterSyncUnits(true);
                if (generatedMsuList != null)
                    foreach (EcEniDeviceCyclicTasks.MasterSyncUnit su in generatedMsuList.Where(su => su.TaskId.Equals(newTask.TaskId)).ToList())
                    {
                        var newSyncUnit = new CfgMasterSyncUnitViewModel
                        {
                            Parent = newTask,
                            TaskId = su.TaskId,
                            SyncUnitId = su.SyncUnitId,
                            Name = su.Name,
                            UseFixedOffsets = su.UseFixedOffsets,
                            InputOffset = su.InputOffset,
                            OutputOffset = su.OutputOffset,
                            InputSize = su.InputSize,
                            OutputSize = su.OutputSize,
                            CmdOffset = su.CmdOffset
                        };

                        newTask.SyncUnits.Add(newSyncUnit);
                    }

                // Configured units take name, task and offsets from the stored configuration.
                // Sizes and the command offset come from the process-image entry with the same
                // SyncUnitId, or 0 when there is none.
                if (_device.CyclicTasksData.MasterSyncUnits != null)
                    foreach (var masterSyncUnit in _device.CyclicTasksData.MasterSyncUnits.Where(su => su.TaskId.Equals(newTask.TaskId)).ToList())
                    {
                        var syncUnitInfo = _device.ProcessImage.GetDevice().CyclicTasksData.MasterSyncUnits.FirstOrDefault(s => s.SyncUnitId.Equals(masterSyncUnit.SyncUnitId));
                        var newSyncUnit = new CfgMasterSyncUnitViewModel
                        {
                            Parent = newTask,
                            SyncUnit = masterSyncUnit,
                            TaskId = masterSyncUnit.TaskId,
                            SyncUnitId = masterSyncUnit.SyncUnitId,
                            Name = masterSyncUnit.Name,
                            UseFixedOffsets = masterSyncUnit.UseFixedOffsets,
                            InputOffset = masterSyncUnit.InputOffset,
                            OutputOffset = masterSyncUnit.OutputOffset,
                            InputSize = syncUnitInfo?.InputSize ?? 0,
                            OutputSize = syncUnitInfo?.OutputSize ?? 0,
                            CmdOffset = syncUnitInfo?.CmdOffset ?? 0
                        };

                        newTask.SyncUnits.Add(newSyncUnit);
                    }

                newTasks.Add(newTask);
            }

            // The new tree replaces the old one only when the helper's Update returns true; the
            // selection and scroll target are then taken from the helper.
            if (TreeSelectionHelper.Update(Tasks, newTasks, SelectedItem))
            {
                Tasks = newTasks;
                SelectedItem = TreeSelectionHelper.SelectedItem as TreeSelectionHelper.IItem;
                ScrolledItem = SelectedItem;
            }
        }

        public EcSlave GetSlave()
        {
            return null;
        }

        public void New()
        {
            // Re-checks the limit because New is public and can be called without the command.
            if (!CanNew) return;

            // The kind of change is recorded before the write, so the next Update can use it when
            // it picks the selection.
            TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EAddedItem;
            // The id and comment come from the current task count: with three stored tasks the new
            // one is "3", with comment "Task 3". Because CanDelete allows removing only the last
            // task, ids that run 0..n-1 stay contiguous.
            string id = $"{_device.SettingsData.Settings.CyclicTasks.Count}";
            string name = $"Task {_device.SettingsData.Settings.CyclicTasks.Count}";
            // A new task starts with the device-wide cycle time, which editing task "0" updates.
            var task = new EcDeviceCfgSettings.CyclicTask { TaskId = id, Comment = name, CycleTime = _device.SettingsData.Settings.CycleTimeUs };
            _device.SettingsData.Settings.CyclicTasks.Add(task);
            _device.SettingsData.Write(_device.SettingsData.Settings);
        }

        public void Edit()
        {
            if (!CanEdit) return;

            var task = SelectedTask;
            // The dialog is seeded with the node's display strings; the choice of cycle times is
            // the master group's "CycleTimeList" value split on ';'.
            var dialogVm = new CyclicTaskEditDialogViewModel
            {
                Comment = task.Comment,
                CycleTime = task.CycleTime,
                CycleTimeList = _device.Emi.MasterGrp["CycleTimeList"].Value.Split(';')

            };
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dialogVm);
            // A cancelled dialog changes nothing.
            if (dialogVm.DialogResult != DialogResult.EOk) return;
            TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            task.Task.Comment = dialogVm.Comment;
            // "0" stores no cycle time (null); any other value is parsed as an unsigned integer,
            // for example "2000" becomes 2000. The node's own CycleTime string is not changed
            // here; it is rebuilt by the next Update.
            task.Task.CycleTime = dialogVm.CycleTime.Equals("0") ? (uint?)null : uint.Parse(dialogVm.CycleTime);
            // For task "0" a non-null cycle time is copied into the device-wide CycleTimeUs, so
            // later tasks created by New start with it.
            if (task.TaskId == "0")
            {
                if (task.Task.CycleTime != null)
                    _device.SettingsData.Settings.CycleTimeUs = task.Task.CycleTime.Value;
            }
            _device.SettingsData.Write(_device.SettingsData.Settings);
        }

        /// <summary>
        /// Asks for confirmation, then refuses the deletion if any configured or generated master
        /// sync unit of the task is paired with a slave. In that case a message with the slave's
        /// address is shown and nothing is removed.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete) return;

            var dialogService = ServiceLocator.Resolve<IDialogService>();
            if (dialogService.ShowMessageBox(_deviceVm.MainDialogVm, LangMan[1424].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                EcDeviceCfgSettings.CyclicTask task = SelectedTask.Task;
                // Sync units are matched against the task's position in the stored list, converted
                // to a string.
                var index = _device.SettingsData.Settings.CyclicTasks.IndexOf(task);
                // Configured units of the task are checked first; the first one that has a pair
                // stops the deletion.
                foreach (EcDeviceCfgCyclicTasks.MasterSyncUnit syncUnit in _device.CyclicTasksData.MasterSyncUnits.Where(m => m.TaskId.Equals(index.ToString())))
                {
                    EcDeviceCfgCyclicTasks.SyncUnitPair slave = _device.CyclicTasksData.SyncUnitPairs.FirstOrDefault(s => s.SyncUnit == syncUnit.SyncUnitId);
                    if (slave != null)
                    {
                        dialogService.ShowMessageBox(_deviceVm.MainDialogVm, string.Format(LangMan[1445].Text, slave.SlaveAddress), EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                // Generated units of the task are checked the same way, against the same pair
                // list.
                foreach (var syncUnit in _device.ProcessImage.GetDevice().CyclicTasksData.ReadGeneratedMasterSyncUnits(true).Where(m => m.TaskId.Equals(index.ToString())))
                {
                    var slave = _device.CyclicTasksData.SyncUnitPairs.FirstOrDefault(s => s.SyncUnit == syncUnit.SyncUnitId);
                    if (slave != null)
                    {
                        dialogService.ShowMessageBox(_deviceVm.MainDialogVm, string.Format(LangMan[1445].Text, slave.SlaveAddress), EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EDeletedItem;
                // The task object is removed from the stored list and the settings are written
                // back; the tree changes on the next Update.
                _device.SettingsData.Settings.CyclicTasks.Remove(task);
                _device.SettingsData.Write(_device.SettingsData.Settings);
            }
        }

        public void NewSyncUnit()
        {
            if (!CanNewSyncUnit) return;
            string taskId = "";
            // A selected task gives its own id; a selected sync unit gives its parent task's id.
            if (SelectedTask != null)
            {
                taskId = SelectedTask.TaskId;
            }
            else if (SelectedSyncUnit != null)
            {
                taskId = SelectedSyncUnit.Parent.TaskId;
            }
            TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EAddedItem;
            // The new id is one above the highest configured id, or 1000 when none exist. With ids
            // 1000 and 1004 the new unit gets 1005 and the name "MasterSyncUnit 1005".
            int id = _device.CyclicTasksData.MasterSyncUnits.Count > 0 ? _device.CyclicTasksData.MasterSyncUnits.Max(s => s.SyncUnitId) + 1 : 1000;
            string name = $"MasterSyncUnit {id}";
            var syncUnit = new EcDeviceCfgCyclicTasks.MasterSyncUnit { SyncUnitId = (ushort)id, TaskId = taskId, Name = name };
            _device.CyclicTasksData.MasterSyncUnits.Add(syncUnit);
            // Both the master sync units and the sync-unit pairs are written together.
            _device.CyclicTasksData.Write(_device.CyclicTasksData.MasterSyncUnits, _device.CyclicTasksData.SyncUnitPairs);
        }

        public void EditSyncUnit()
        {
            if (!CanEditSyncUnit) return;

            // Read once here and used only to decide whether fixed offsets are offered in the
            // dialog.
            bool withoutFixedOffsets = _device.IsProcessImageLayoutFeatureSet(EcEniEngine.EcEniDevice.SettingsProcessImageLayout.WithoutFixedOffsets);
            var syncUnit = SelectedSyncUnit;
            // IdList holds every other configured id and TaskList every stored task id for the
            // dialog to choose from. Fixed offsets are offered only for a configured unit in task
            // "0" when the layout flag is not set. Only configured units have an editable name.
            var dialogVm = new MasterSyncUnitEditDialogViewModel
            {
                Name = syncUnit.Name,
                Id = syncUnit.SyncUnitId,
                IdList = _device.CyclicTasksData.MasterSyncUnits.Where(m => m.SyncUnitId != syncUnit.SyncUnitId).Select(s => s.SyncUnitId).ToArray(),
                TaskId = syncUnit.TaskId,
                TaskList = _device.SettingsData.Settings.CyclicTasks.Select(s => s.TaskId).ToArray(),
                TaskIdEnabled = true,
                UseFixedOffsets = syncUnit.UseFixedOffsets,
                IsFixedOffsetsAvailable = syncUnit.SyncUnit != null && syncUnit.TaskId.Equals("0") && !withoutFixedOffsets,
                IsNameEditable = syncUnit.SyncUnit != null,
                InputOffset = syncUnit.InputOffset,
                OutputOffset = syncUnit.OutputOffset,
            };
            ServiceLocator.Resolve<IDialogService>().ShowDialog(_deviceVm.MainDialogVm, dialogVm);
            if (dialogVm.DialogResult != DialogResult.EOk) return;
            // For a generated unit only the task change is applied, through
            // ChangeTaskOfGeneratedMsu with the dialog's id and task; no other field and no
            // LastAction are set.
            if (syncUnit.SyncUnit == null)
            {
                _device.CyclicTasksData.ChangeTaskOfGeneratedMsu(dialogVm.Id, dialogVm.TaskId);
                return;
            }
            TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EUpdatedItem;
            syncUnit.SyncUnit.Name = dialogVm.Name;
            syncUnit.SyncUnit.UseFixedOffsets = dialogVm.UseFixedOffsets;
            syncUnit.SyncUnit.InputOffset = dialogVm.InputOffset;
            syncUnit.SyncUnit.OutputOffset = dialogVm.OutputOffset;
            syncUnit.SyncUnit.TaskId = dialogVm.TaskId;
            // The id is changed only while no pair refers to the current one, so existing pairings
            // keep a valid id. If unit 1005 is paired, a new id entered in the dialog is ignored,
            // while the other fields are still saved.
            if (!_device.CyclicTasksData.SyncUnitPairs.Any(s => s.SyncUnit == syncUnit.SyncUnitId))
                syncUnit.SyncUnit.SyncUnitId = dialogVm.Id;
            _device.CyclicTasksData.Write(_device.CyclicTasksData.MasterSyncUnits, _device.CyclicTasksData.SyncUnitPairs);
        }

        /// <summary>
        /// Asks for confirmation, then deletes the configured unit only if no sync-unit pair refers
        /// to its id; otherwise it shows the paired slave's address and returns.
        /// </summary>
        public void DeleteSyncUnit()
        {
            if (!CanDeleteSyncUnit) return;
            var dialogService = ServiceLocator.Resolve<IDialogService>();
            if (dialogService.ShowMessageBox(_deviceVm.MainDialogVm, LangMan[1444].Text, EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                EcDeviceCfgCyclicTasks.MasterSyncUnit syncUnit = SelectedSyncUnit.SyncUnit;
                EcDeviceCfgCyclicTasks.SyncUnitPair slave = _device.CyclicTasksData.SyncUnitPairs.FirstOrDefault(s => s.SyncUnit == syncUnit.SyncUnitId);
                if (slave != null)
                {
                    dialogService.ShowMessageBox(_deviceVm.MainDialogVm, string.Format(LangMan[1445].Text, slave.SlaveAddress), EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                TreeSelectionHelper.LastAction = ListSelectionHelper.ELastAction.EDeletedItem;
                // The configured object is removed from the stored list, then units and pairs are
                // written back together.
                _device.CyclicTasksData.MasterSyncUnits.Remove(syncUnit);
                _device.CyclicTasksData.Write(_device.CyclicTasksData.MasterSyncUnits, _device.CyclicTasksData.SyncUnitPairs);
            }
        }

        /// <summary>
        /// Runs a deferred refresh at most once per pending flag.
        /// </summary>
        public override void OnActivation()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            // Notifications are ignored while there is no main dialog.
            if (_deviceVm.MainDialogVm == null) return;
            // Not strictly necessary but refresh whenever something could have changed.
            if (code == NotificationCode.EOnUpdateTree ||
                code == NotificationCode.EOnCyclicTasksTabChanged)
            {
                // Only the active view refreshes at once; an inactive one defers the refresh to
                // its next activation.
                if (_deviceVm.MainDialogVm.IsActiveView(this)) Update();
                else _isRefreshPending = true;
            }
        }
    }

    /// <summary>
    /// Tree node for one cyclic task, carrying display values copied in by Update and its sync unit
    /// children.
    /// </summary>
    public class CfgMasterCyclicTaskViewModel : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        /// <summary>
        /// The owning list, which does the real edit work for this node's commands.
        /// </summary>
        public CfgMasterCyclicTasks Parent { get; set; }
        /// <summary>
        /// The stored task object itself; edits and deletion act on it, not on the display strings
        /// below.
        /// </summary>
        public EcDeviceCfgSettings.CyclicTask Task { get; set; }

        public string TaskId { get; set; }
        public string CycleTime { get; set; }
        public string Comment { get; set; }

        public uint InputPdoSize { get; set; }

        public uint OutputPdoSize { get; set; }

        public uint EthernetSize { get; set; }

        /// <summary>
        /// Children shown under the task; Update adds generated units first, then configured ones.
        /// </summary>
        public ObservableCollection<CfgMasterSyncUnitViewModel> SyncUnits { get; set; }

        public CfgMasterCyclicTaskViewModel()
        {
            SyncUnits = new ObservableCollection<CfgMasterSyncUnitViewModel>();
        }

        private System.Windows.Input.ICommand _editCommand;

        public System.Windows.Input.ICommand EditCommand
        {
            // Created once and bound to the parent's Edit and CanEdit, which act on the parent's
            // current selection rather than on this node.
            get { return _editCommand ?? (_editCommand = new RelayCommand(param => Edit(), param => CanEdit)); }
        }

        public void Edit()
        {
            Parent.Edit();
        }

        public bool CanEdit
        {
            get { return Parent.CanEdit; }
        }

        public void EditSyncUnit()
        {
            Parent.EditSyncUnit();
        }

        public bool CanEditSyncUnit
        {
            get { return Parent.CanEditSyncUnit; }
        }

        #region IListSelectionHelper.IItem Members

        public string ToListSelectionItem()
        {
            // The stored TaskId is the key used to match this node with its counterpart in another
            // tree.
            return Task.TaskId;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            // Copies the other item's properties into this node, then raises change notifications
            // for SyncUnits and, with an empty name, for every property.
            ListSelectionHelper.CopyItemProperties(item, this);
            OnPropertyChanged("SyncUnits");
            OnPropertyChanged("");
        }

        #endregion

        #region TreeSelectionHelper.IItem members

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            // Gives the selection helper the sync unit nodes as this task's children.
            return SyncUnits;
        }

        #endregion

    }
}
