/*
 * Presents the filter tree of a slave's XML configuration data as a four-level hierarchy of Filter
 * view items, and turns tree edits into writes on that data. Update copies
 * _slave.XmlSlaveData.FilterData into newly built Filter, Setting and SubSetting objects, then
 * restores the selection from four stored positions. Every add, remove, copy and rename command
 * first stores the positions it wants selected afterwards. It then changes values through
 * WriteItemValue, mostly counters such as "Number of Modules" or marker sub-entries set to 1.
 * Rebuilds run on activation, on refresh and on slave-change or tree-update notifications; while
 * the view is inactive they are deferred through _isRefreshPending.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcEniEngine;
using System.IO;
using EcViewModel.ItemVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Overrides the activation, refresh and notification hooks of ViewModelBase. The tree it
    /// exposes is always replaced as a whole by Update rather than patched in place.
    /// </summary>
    public class CfgXmlFilterViewModel : ViewModelBase
    {
        /// <summary>
        /// Owner view model; it is asked whether this view is the active one and serves as owner of
        /// the rename dialogs.
        /// </summary>
        private readonly MainDialogViewModel _mainVm;
        /// <summary>
        /// Slave whose XmlSlaveData is read by Update and written by WriteItemValue; each command
        /// reads XmlSlaveData again instead of caching it.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Root level of the tree; replaced as a whole by Update and set to null by OnRefresh.
        /// </summary>
        private ObservableCollection<Filter> _filterCollection;

        /// <summary>
        /// Marks that the tree must be rebuilt at the next activation; it starts true so that the
        /// first activation builds the tree.
        /// </summary>
        private bool _isRefreshPending;

        /// <summary>
        /// Settings shown for the current selection: the fourth-level selection wins, then the
        /// second-level one, otherwise null. First- and third-level selections are never consulted,
        /// so selecting only a module yields null; with second item X and fourth item Y both set,
        /// Y's settings are returned.
        /// </summary>
        public ObservableCollection<Setting> SettingsList
        {
            get
            {
                if (SelectedFourthItem != null)
                {
                    return SelectedFourthItem.FilterSettings;
                }
                else if (SelectedSecondItem != null)
                {
                    return SelectedSecondItem.FilterSettings;
                }
                else
                {
                    return null;
                }
            }
        }

        public ObservableCollection<Filter> FilterCollection
        {
            get { return _filterCollection; }

            // Also raises SettingsList, because a new tree invalidates whatever list was shown.
            // The comparison is by reference, so assigning the same collection raises nothing.
            set
            {
                if (_filterCollection != value)
                {
                    _filterCollection = value;
                    OnPropertyChanged("FilterCollection");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        private Filter _selectedFirstItem;

        /// <summary>
        /// Each level's setter raises SettingsList along with its own name, so bindings on
        /// SettingsList are re-read after any selection change, even at levels SettingsList
        /// ignores.
        /// </summary>
        public Filter SelectedFirstItem
        {
            get { return _selectedFirstItem; }

            set
            {
                if (_selectedFirstItem != value)
                {
                    _selectedFirstItem = value;
                    OnPropertyChanged("SelectedFirstItem");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        private Filter _selectedSecondItem;

        public Filter SelectedSecondItem
        {
            get { return _selectedSecondItem; }

            set
            {
                if (_selectedSecondItem != value)
                {
                    _selectedSecondItem = value;
                    OnPropertyChanged("SelectedSecondItem");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        private Filter _selectedThirdItem;

        public Filter SelectedThirdItem
        {
            get { return _selectedThirdItem; }

            set
            {
                if (_selectedThirdItem != value)
                {
                    _selectedThirdItem = value;
                    OnPropertyChanged("SelectedThirdItem");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        private Filter _selectedFourthItem;

        public Filter SelectedFourthItem
        {
            get { return _selectedFourthItem; }

            set
            {
                if (_selectedFourthItem != value)
                {
                    _selectedFourthItem = value;
                    OnPropertyChanged("SelectedFourthItem");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        private object _selectedSetting;

        /// <summary>
        /// Also raises SettingsList, so bindings on that list are re-evaluated when a setting row
        /// is chosen.
        /// </summary>
        public object SelectedSetting
        {
            get { return _selectedSetting; }
            set
            {
                if (_selectedSetting != value)
                {
                    _selectedSetting = value;
                    OnPropertyChanged("SelectedSetting");
                    OnPropertyChanged("SettingsList");
                }
            }
        }

        /// <summary>
        /// Adding a module is blocked when there is no tree or it is empty, when it already holds
        /// 127 or more root items, or when the first root item is named "EL6751-0010". Example: 126
        /// items under another name give true; the add that brings the count to 127 disables the
        /// command.
        /// </summary>
        public bool CanAddFilter1
        {
            get
            {
                if (FilterCollection == null || FilterCollection.Count == 0 || FilterCollection.Count >= 127 || FilterCollection[0].Name.Equals("EL6751-0010"))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Adding under a second-level item needs a selection that is not the "Settings" node, and
        /// is blocked when the first root item is named "EL6731".
        /// </summary>
        public bool CanAddFilter2
        {
            get
            {
                if (SelectedSecondItem == null || (SelectedSecondItem.Name.Equals("Settings")) ||
                    FilterCollection[0].Name.Equals("EL6731"))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Adding under a third-level item is blocked when the Index of its first child's first
        /// setting is above 16384; 16385 gives false while 16384 still allows it.
        /// </summary>
        public bool CanAddFilter3
        {
            get
            {
                if (SelectedThirdItem == null || SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index > 16384 || FilterCollection[0].Name.Equals("EL6731"))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Root items flagged ReadOnly cannot be removed.
        /// </summary>
        public bool CanRemoveFilter1
        {
            get
            {
                if (SelectedFirstItem == null || SelectedFirstItem.ReadOnly == true || FilterCollection == null)
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Same read-only rule for third-level items, and additionally blocked when the first root
        /// item is "EL6731".
        /// </summary>
        public bool CanRemoveFilter3
        {
            get
            {
                if (SelectedThirdItem == null || SelectedThirdItem.ReadOnly == true || FilterCollection == null || FilterCollection[0].Name.Equals("EL6731"))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Requires a fourth-level selection other than a "Settings" node.
        /// </summary>
        public bool CanRemoveFilter4
        {
            get
            {
                if (SelectedFourthItem == null || SelectedThirdItem.ReadOnly == true || SelectedFourthItem.Name.Equals("Settings") || FilterCollection == null)
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Copying needs a non-empty tree whose first root item is not "EL6731", and a selected
        /// root item not named "EL6751" or "EL6751-0010". The checks run in that order, so an empty
        /// tree returns false before the selection is examined.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                if (FilterCollection == null || FilterCollection.Count == 0 || FilterCollection[0].Name.Equals("EL6731"))
                    return false;
                else if (SelectedFirstItem == null || (SelectedFirstItem.Name.Equals("EL6751")) || (SelectedFirstItem.Name.Equals("EL6751-0010")))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Renaming a root item only needs a selection without the ReadOnly flag.
        /// </summary>
        public bool CanRenameFilter1
        {
            get
            {
                if (SelectedFirstItem == null || SelectedFirstItem.ReadOnly == true)
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Third-level items named "Filter" cannot be renamed, nor can anything when the first root
        /// item is "EL6731".
        /// </summary>
        public bool CanRenameFilter3
        {
            get
            {
                if (SelectedThirdItem == null || SelectedThirdItem.ReadOnly == true || FilterCollection[0].Name.Equals("EL6731") || SelectedThirdItem.Name.Equals("Filter"))
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Fourth-level "Settings" nodes are excluded from renaming, like read-only items.
        /// </summary>
        public bool CanRenameFilter4
        {
            get
            {
                if (SelectedFourthItem == null || SelectedFourthItem.ReadOnly == true || SelectedFourthItem.Name.Equals("Settings"))
                    return false;
                else return true;
            }
        }

        public bool CanAddVariable
        {
            get
            {
                return true;
            }
        }

        public bool CanRemoveVariable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Backing fields for the commands; each command is created on first access and then
        /// reused.
        /// </summary>
        private ICommand _addFilter1Command;
        private ICommand _addFilter2Command;
        private ICommand _addFilter3Command;
        private ICommand _removeFilter1Command;
        private ICommand _removeFilter3Command;
        private ICommand _removeFilter4Command;
        private ICommand _copyCommand;
        private ICommand _renameFilter1Command;
        private ICommand _renameFilter3Command;
        private ICommand _renameFilter4Command;

        /// <summary>
        /// The predicate lambda reads the matching Can property each time it is called, so
        /// enablement follows the current selection and tree rather than the state at creation.
        /// </summary>
        public ICommand AddFilter1Command
        {
            get
            {
                return _addFilter1Command ??
                    (_addFilter1Command = new RelayCommand(param => this.AddFilter1(),
                                                               param => this.CanAddFilter1));
            }
        }

        public ICommand AddFilter2Command
        {
            get
            {
                return _addFilter2Command ??
                    (_addFilter2Command = new RelayCommand(param => this.AddFilter2(),
                                                               param => this.CanAddFilter2));
            }
        }

        public ICommand AddFilter3Command
        {
            get
            {
                return _addFilter3Command ??
                    (_addFilter3Command = new RelayCommand(param => this.AddFilter3(),
                                                               param => this.CanAddFilter3));
            }
        }

        public ICommand RemoveFilter1Command
        {
            get
            {
                return _removeFilter1Command ??
                    (_removeFilter1Command = new RelayCommand(param => this.RemoveFilter1(),
                                                               param => this.CanRemoveFilter1));
            }
        }

        public ICommand RemoveFilter3Command
        {
            get
            {
                return _removeFilter3Command ??
                    (_removeFilter3Command = new RelayCommand(param => this.RemoveFilter3(),
                                                               param => this.CanRemoveFilter3));
            }
        }

        public ICommand RemoveFilter4Command
        {
            get
            {
                return _removeFilter4Command ??
                    (_removeFilter4Command = new RelayCommand(param => this.RemoveFilter4(),
                                                               param => this.CanRemoveFilter4));
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return _copyCommand ??
                    (_copyCommand = new RelayCommand(param => this.Copy(),
                                                               param => this.CanCopy));
            }
        }

        public ICommand RenameFilter1Command
        {
            get
            {
                return _renameFilter1Command ??
                    (_renameFilter1Command = new RelayCommand(param => this.RenameFilter1(),
                                                               param => this.CanRenameFilter1));
            }
        }

        public ICommand RenameFilter3Command
        {
            get
            {
                return _renameFilter3Command ??
                    (_renameFilter3Command = new RelayCommand(param => this.RenameFilter3(),
                                                               param => this.CanRenameFilter3));
            }
        }

        public ICommand RenameFilter4Command
        {
            get
            {
                return _renameFilter4Command ??
                    (_renameFilter4Command = new RelayCommand(param => this.RenameFilter4(),
                                                               param => this.CanRenameFilter4));
            }
        }

        /// <summary>
        /// Positions restored by the next Update. The root index always applies; a deeper index is
        /// used only when it is not null, not -1 and within its parent's child count.
        /// </summary>
        private int _indexOfFirstItem;

        /// <summary>
        /// Nullable so that a command can mark a level as not to be restored. A value of -1 comes
        /// from IndexOf when the stored selection is not in its parent.
        /// </summary>
        private int? _indexOfSecondItem;

        private int? _indexOfThirdItem;

        private int? _indexOfFourthItem;

        /// <summary>
        /// Starts with an empty collection and a pending rebuild, so the tree is filled on the
        /// first OnActivation and not in the constructor.
        /// </summary>
        public CfgXmlFilterViewModel(MainDialogViewModel mainVm, EcSlave slave)
        {
            _mainVm = mainVm;
            _slave = slave;
            _isRefreshPending = true;
            FilterCollection = new ObservableCollection<Filter>();
        }

        public override void OnActivation()
        {
            OnActivationInternal();
        }

        public override void OnRefresh()
        {
            // Drops the current tree before rebuilding. If XmlSlaveData is null, Update returns
            // early and FilterCollection stays null; several Can properties check for that.
            FilterCollection = null;
            _isRefreshPending = true;
            OnActivationInternal();
        }

        /// <summary>
        /// Rebuilds only when a rebuild is pending. The flag is cleared before Update, so a second
        /// activation with no new change does no work.
        /// </summary>
        private void OnActivationInternal()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        /// <summary>
        /// Both codes mark the tree as stale; all other codes are ignored.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            switch (code)
            {
                case NotificationCode.EOnXmlSlaveChanged:
                case NotificationCode.EOnUpdateTree:
                    // The active view rebuilds at once. An inactive one only sets the flag, and
                    // OnActivationInternal rebuilds when the view is shown again.
                    if (_mainVm != null && _mainVm.IsActiveView(this))
                        Update();
                    else
                        _isRefreshPending = true;

                    break;
            }
        }

        /// <summary>
        /// Rebuilds the tree from XmlSlaveData and reselects items by the stored positions; nothing
        /// happens when XmlSlaveData is null.
        /// </summary>
        public void Update()
        {
            EcSlaveCfgXml cfgxml = _slave.XmlSlaveData;
            if (cfgxml == null)
                return;

            // The new tree is built in a local collection and published with one assignment, so
            // bindings see a single FilterCollection change instead of every insert.
            var filterCollection = new ObservableCollection<Filter>();

            foreach (var filter1 in cfgxml.FilterData.FilterCollection)
            {
                // Root items carry only identity and the ReadOnly flag; their settings are not
                // copied, which matches SettingsList never reading the first level.
                Filter vmFirstFilter = new Filter { Id = filter1.Id, Name = filter1.Name, ParentId = filter1.ParentId, ReadOnly = filter1.ReadOnly };
                filterCollection.Add(vmFirstFilter);
                foreach (var child in filter1.FilterChildrenCollection)
                {
                    Filter vmSecondFilter = new Filter { Id = child.Id, Name = child.Name, ParentId = child.ParentId, ReadOnly = child.ReadOnly };
                    vmFirstFilter.FilterChildrenCollection.Add(vmSecondFilter);
                    foreach (var childSetting in child.FilterSettings)
                    {
                        // Only visible settings, and within them only visible sub-entries, are
                        // wrapped, and each SubSetting receives this view model. The same copy is
                        // repeated for the third and fourth levels.
                        if (childSetting.Visible)
                        {
                            var vmSettingforAdmin = new Setting { FilterSetting = childSetting };
                            foreach (var subEntry in childSetting.SubEntries)
                                if (subEntry.Visible)
                                    vmSettingforAdmin.SubSettings.Add(new SubSetting(this) { SubEntry = subEntry });
                            vmSecondFilter.FilterSettings.Add(vmSettingforAdmin);
                        }
                    }
                    foreach (var child3 in child.FilterChildrenCollection)
                    {
                        Filter vmThirdFilter = new Filter { Name = child3.Name, Id = child3.Id, ParentId = child3.ParentId, ReadOnly = child3.ReadOnly };
                        vmSecondFilter.FilterChildrenCollection.Add(vmThirdFilter);
                        foreach (var childSetting in child3.FilterSettings)
                        {
                            if (childSetting.Visible)
                            {
                                var vmSetting = new Setting { FilterSetting = childSetting };
                                foreach (var subEntry in childSetting.SubEntries)
                                    if (subEntry.Visible)
                                        vmSetting.SubSettings.Add(new SubSetting(this) { SubEntry = subEntry });
                                vmThirdFilter.FilterSettings.Add(vmSetting);
                            }
                        }
                        foreach (var child4 in child3.FilterChildrenCollection)
                        {
                            Filter vmFourthFilter = new Filter { Name = child4.Name, Id = child4.Id, ParentId = child4.ParentId, ReadOnly = child4.ReadOnly };
                            vmThirdFilter.FilterChildrenCollection.Add(vmFourthFilter);
                            foreach (var childSetting in child4.FilterSettings)
                            {
                                if (childSetting.Visible)
                                {
                                    var vmSetting = new Setting { FilterSetting = childSetting };
                                    foreach (var subEntry in childSetting.SubEntries)
                                        if (subEntry.Visible)
                                            vmSetting.SubSettings.Add(new SubSetting(this) { SubEntry = subEntry });
                                    vmFourthFilter.FilterSettings.Add(vmSetting);
                                }
                            }
                        }
                    }
                }
            }
            // This assignment raises FilterCollection and SettingsList before the selection below
            // is restored.
            FilterCollection = filterCollection;

            // For each parentless filter, the current _globalId is written into the first
            // sub-entry of its first setting. This runs on every Update, so the value a command
            // last left in _globalId is written again on each rebuild.
            foreach (var filter in cfgxml.FilterData.NoParentCollection)
            {
                var subEntry = filter.FilterSettings[0].SubEntries[0];
                WriteItemValue(subEntry, _globalId);
            }

            // _indexOfFirstItem is not range checked. After removing the first module it is 0,
            // and after adding it points one past the old selection, so the lookup relies on the
            // rebuilt collection having that position.
            SelectedFirstItem = FilterCollection[_indexOfFirstItem];
            // Deeper selections are reassigned only when their stored index is usable; otherwise
            // the property keeps its previous value. Example: index 2 with 2 children fails Count
            // > 2, so nothing below the root is reselected.
            if (_indexOfSecondItem != null && _indexOfSecondItem != -1 && SelectedFirstItem.FilterChildrenCollection.Count > _indexOfSecondItem)
            {
                SelectedSecondItem = SelectedFirstItem.FilterChildrenCollection[(int)_indexOfSecondItem];

                if (_indexOfThirdItem != null && _indexOfThirdItem != -1 && SelectedSecondItem.FilterChildrenCollection.Count > _indexOfThirdItem)
                {
                    SelectedThirdItem = SelectedSecondItem.FilterChildrenCollection[(int)_indexOfThirdItem];

                    if (_indexOfFourthItem != null && _indexOfFourthItem != -1 && SelectedThirdItem.FilterChildrenCollection.Count > _indexOfFourthItem)
                        SelectedFourthItem = SelectedThirdItem.FilterChildrenCollection[(int)_indexOfFourthItem];
                }
            }
        }

        /// <summary>
        /// Writes one value to the configuration data and returns Write's result. For a sub-entry
        /// named "GSD File", newValue is a file path, and _globalId first takes the selected root
        /// item's Id. The file's bytes are converted to a string and written into the parent's
        /// ninth sub-entry, then only the file name is written into the entry itself.
        /// </summary>
        public bool WriteItemValue(EcSlaveCfgXml.SubEntry subEntry, object newValue) 
        {
            if (subEntry.Name == "GSD File")
            {
                _globalId = SelectedFirstItem.Id;
                string filename = Path.GetFileName(newValue.ToString());
                string data = EcTypeConverter.ConvertByteArrayToString(File.ReadAllBytes(newValue.ToString()));
                _slave.XmlSlaveData.Write(subEntry.Parent.SubEntries[8], data, false);
                return _slave.XmlSlaveData.Write(subEntry, filename, false);
                
            }
            return _slave.XmlSlaveData.Write(subEntry, newValue, false);
        }

        /// <summary>
        /// Adds a module by raising "Number of Modules" by one; nothing changes if no sub-entry has
        /// that name. The counters used by all add commands live in the first setting of the first
        /// child of the data's first filter. No rebuild happens here; the stored positions take
        /// effect at the next Update.
        /// </summary>
        public void AddFilter1()
        {
            EcSlaveCfgXml cfgxml = _slave.XmlSlaveData;
            if (cfgxml == null)
                return;

            // Selects the item after the current one at the next rebuild. With no selection,
            // IndexOf gives -1, so position 0 is used; a selection at 3 stores 4.
            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem) + 1;
            _indexOfSecondItem = null;
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                            where s.Name.Equals("Number of Modules")
                            select s).FirstOrDefault();
            if (subEntry != null)
                WriteItemValue(subEntry, (uint) subEntry.Value + 1);
        }

        /// <summary>
        /// Copies the selected root module. It adds a module, raises the TxPDO, RxPDO and SDO
        /// counters by the source's counts, then copies values into the new module's children level
        /// by level. The tree is rebuilt between phases, because each target item only exists after
        /// the rebuild that follows its counter change.
        /// </summary>
        public void Copy()
        {
            EcSlaveCfgXml cfgxml = _slave.XmlSlaveData;
            if (cfgxml == null)
                return;
            // Keeps the source's position, so the Update below reselects the source and
            // filterIndex equals this index.
            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = null;
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                            where s.Name.Equals("Number of Modules")
                            select s).FirstOrDefault();
            if (subEntry != null)
                WriteItemValue(subEntry, (uint) subEntry.Value + 1);
            // Rebuilds so the added module is present; the code takes the last root item as the
            // copy target.
            Update();

            int lastIndex = FilterCollection.Count - 1;
            int filterIndex = FilterCollection.IndexOf(SelectedFirstItem);

             // The new module's Id becomes _globalId before the PDO and SDO counters change, so
             // the following rebuilds write this Id into the parentless filters.
             _globalId = FilterCollection[lastIndex].Id;

            var zero = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                        where s.Name.Equals("Number of TxPDOs")
                        select s).FirstOrDefault();
            // Source children are addressed by position: child 1 is counted for TxPDOs, child 2
            // for RxPDOs and child 3 for SDOs. Example: 3 TxPDOs in the source with the counter at
            // 5 write 8.
            if (zero != null)
                WriteItemValue(zero, (uint)zero.Value + FilterCollection[filterIndex].FilterChildrenCollection[1].FilterChildrenCollection.Count);

            var zero2 = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                         where s.Name.Equals("Number of RxPDOs")
                         select s).FirstOrDefault();
            if (zero2 != null)
                WriteItemValue(zero2, (uint)zero2.Value + FilterCollection[filterIndex].FilterChildrenCollection[2].FilterChildrenCollection.Count);

            // Example: 4 SDOs, one of them read-only, raise the counter by 3.
            var sdoCount = FilterCollection[filterIndex].FilterChildrenCollection[3].FilterChildrenCollection.Count(sdo => sdo.ReadOnly == false);       
            var zero3 = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                         where s.Name.Equals("Number of SDOs")
                         select s).FirstOrDefault();
            if (zero3 != null)
                WriteItemValue(zero3, (uint)zero3.Value + sdoCount);
            // From here on FilterCollection[lastIndex] refers to the rebuilt copy, which now has
            // its PDO and SDO children.
            Update();

            Update();

            // Copies sub-settings 1 to 5 of the module's first setting from source to copy;
            // sub-setting 0 is not copied.
            for (int offset = 1; offset <= 5; offset++)
            {
                var valueToWrite = FilterCollection[filterIndex].FilterChildrenCollection[0]
                            .FilterSettings[0]
                            .SubSettings[offset].ValueToWrite;

                var subEntry2 = FilterCollection[lastIndex].FilterChildrenCollection[0]
                          .FilterSettings[0].SubSettings[offset].SubEntry;

                WriteItemValue(subEntry2, valueToWrite);
            }

            int i = 0;
            // The foreach enumerates the source list from the tree that existed when the loop
            // started. Update builds new collections instead of changing that one, so the rebuilds
            // inside the loop do not disturb it, while FilterCollection[lastIndex] is read again
            // each time and reaches the rebuilt copy.
            foreach (Filter PDO in FilterCollection[filterIndex].FilterChildrenCollection[1].FilterChildrenCollection)
            {
                for (int offset = 0; offset <= 3; offset++)
                {
                    var valueToWrite = PDO.FilterChildrenCollection[0]
                         .FilterSettings[0]
                         .SubSettings[offset].ValueToWrite;

                    var subEntry2 = FilterCollection[lastIndex].FilterChildrenCollection[1].FilterChildrenCollection[i].FilterChildrenCollection[0]
                        .FilterSettings[0].SubSettings[offset].SubEntry;

                    WriteItemValue(subEntry2, valueToWrite);
                }

                // Each target PDO's Id becomes _globalId before its variables are added, so the
                // rebuild after each counter increase writes that Id into the parentless filters.
                _globalId = FilterCollection[lastIndex].FilterChildrenCollection[1].FilterChildrenCollection[i].Id;

                i++;

                // Adds one variable per source child after the first: a PDO with 3 children raises
                // "Number of Variables" twice and rebuilds after each step.
                for (int j = 1; j < PDO.FilterChildrenCollection.Count; j++)
                {
                    var subEntry3 = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                     where s.Name.Equals("Number of Variables")
                                     select s).FirstOrDefault();
                    if (subEntry3 != null)
                    {
                        WriteItemValue(subEntry3, (uint) subEntry3.Value + 1);
                        Update();
                    }
                }
            }

            // Same procedure for the RxPDO list at child position 2, with k as the target
            // position.
            int k = 0;
            foreach (Filter PDO in FilterCollection[filterIndex].FilterChildrenCollection[2].FilterChildrenCollection)
            {
                for (int offset = 0; offset <= 3; offset++)
                {
                    var valueToWrite = PDO.FilterChildrenCollection[0]
                         .FilterSettings[0]
                         .SubSettings[offset].ValueToWrite;

                    var subEntry2 = FilterCollection[lastIndex].FilterChildrenCollection[2].FilterChildrenCollection[k].FilterChildrenCollection[0]
                        .FilterSettings[0].SubSettings[offset].SubEntry;

                    WriteItemValue(subEntry2, valueToWrite);
                }

                _globalId = FilterCollection[lastIndex].FilterChildrenCollection[2].FilterChildrenCollection[k].Id;

                k++;

                for (int j = 1; j < PDO.FilterChildrenCollection.Count; j++)
                {
                    var subEntry3 = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                     where s.Name.Equals("Number of Variables")
                                     select s).FirstOrDefault();
                    if (subEntry3 != null)
                    {
                        WriteItemValue(subEntry3, (uint) subEntry3.Value + 1);
                        Update();
                    }
                }
            }

            // i moves on only for writable SDOs, because only those exist in the copy.
            i = 0;
            // Each writable SDO copies sub-settings 0 to 3, and the tree is rebuilt after every
            // single write.
            foreach (Filter SDO in FilterCollection[filterIndex].FilterChildrenCollection[3].FilterChildrenCollection)
            {
                if (SDO.ReadOnly == false)
                {
                    for (int offset = 0; offset <= 3; offset++)
                    {
                        var valueToWrite = SDO.FilterChildrenCollection[0]
                             .FilterSettings[0]
                             .SubSettings[offset].ValueToWrite;

                        var subEntry2 = FilterCollection[lastIndex].FilterChildrenCollection[3].FilterChildrenCollection[i].FilterChildrenCollection[0]
                            .FilterSettings[0].SubSettings[offset].SubEntry;

                        WriteItemValue(subEntry2, valueToWrite);

                        Update();
                    }

                    i = i + 1;
                }
            }

            Update();

            // Second pass over the TxPDOs, after the variables exist. Sub-setting 0 of each source
            // variable j ≥ 1 goes to the variable at the same j in the matching target PDO; a PDO
            // with children 0, 1 and 2 copies 1 and 2.
            i = 0;
            foreach (Filter PDO in FilterCollection[filterIndex].FilterChildrenCollection[1].FilterChildrenCollection)
            {
                for (int j = 1; j < PDO.FilterChildrenCollection.Count; j++)
                {
                    var valueToWrite = PDO.FilterChildrenCollection[j].FilterSettings[0].SubSettings[0].ValueToWrite;

                    var subEntry3 = FilterCollection[lastIndex].FilterChildrenCollection[1].FilterChildrenCollection[i].FilterChildrenCollection[j]
                        .FilterSettings[0].SubSettings[0].SubEntry;

                    WriteItemValue(subEntry3, valueToWrite);
                }

                i++;
            }

            // Same pass for the RxPDOs; the closing Update shows the finished copy.
            k = 0;
            foreach (Filter PDO in FilterCollection[filterIndex].FilterChildrenCollection[2].FilterChildrenCollection)
            {
                for (int j = 1; j < PDO.FilterChildrenCollection.Count; j++)
                {
                    var valueToWrite = PDO.FilterChildrenCollection[j].FilterSettings[0].SubSettings[0].ValueToWrite;

                    var subEntry3 = FilterCollection[lastIndex].FilterChildrenCollection[2].FilterChildrenCollection[k].FilterChildrenCollection[j]
                        .FilterSettings[0].SubSettings[0].SubEntry;

                    WriteItemValue(subEntry3, valueToWrite);
                }

                k++;
            }
            Update();
        }

        /// <summary>
        /// Adds one item under the selected second-level node by raising the counter that matches
        /// its name: "TxPDOs", "RxPDOs", "SDOs" or "Filter". Any other name writes nothing.
        /// _globalId is set to the root item's Id first, so the next rebuild writes it into the
        /// parentless filters.
        /// </summary>
        public void AddFilter2()
        {
            EcSlaveCfgXml cfgxml = _slave.XmlSlaveData;
            if (cfgxml == null)
                return;

            _globalId = SelectedFirstItem.Id;

            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            // Keeps the root and second-level positions so the next rebuild returns to the same
            // list.
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            if (SelectedSecondItem.Name.Equals("TxPDOs"))
            {
                var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                where s.Name.Equals("Number of TxPDOs")
                                select s).FirstOrDefault();
                if (subEntry != null)
                {
                    WriteItemValue(subEntry, (uint) subEntry.Value + 1);
                    return;
                }
            }
            else if (SelectedSecondItem.Name.Equals("RxPDOs"))
            {
                var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                where s.Name.Equals("Number of RxPDOs")
                                select s).FirstOrDefault();
                if (subEntry != null)
                {
                    WriteItemValue(subEntry, (uint) subEntry.Value + 1);
                    return;
                }
            }
            else if (SelectedSecondItem.Name.Equals("SDOs"))
            {
                var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                where s.Name.Equals("Number of SDOs")
                                select s).FirstOrDefault();
                if (subEntry != null)
                {
                    WriteItemValue(subEntry, (uint)subEntry.Value + 1);
                    return;
                }
            }
            else if (SelectedSecondItem.Name.Equals("Filter"))
            {
                var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                                where s.Name.Equals("Number of Filter")
                                select s).FirstOrDefault();
                if (subEntry != null)
                    WriteItemValue(subEntry, (uint) subEntry.Value + 1);
            }
        }

        /// <summary>
        /// Adds a variable under the selected third-level item by raising "Number of Variables".
        /// That item's Id goes into _globalId, and the next rebuild reselects down to the third
        /// level.
        /// </summary>
        public void AddFilter3()
        {
            EcSlaveCfgXml cfgxml = _slave.XmlSlaveData;
            if (cfgxml == null)
                return;

            _globalId = SelectedThirdItem.Id;

            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = SelectedSecondItem.FilterChildrenCollection.IndexOf(SelectedThirdItem);
            _indexOfFourthItem = null;

            var subEntry = (from s in cfgxml.FilterData.FilterCollection[0].FilterChildrenCollection[0].FilterSettings[1].SubEntries
                            where s.Name.Equals("Number of Variables")
                            select s).FirstOrDefault();
            if (subEntry != null)
                WriteItemValue(subEntry, (uint) subEntry.Value + 1);
        }

        /// <summary>
        /// Removes a module by writing 1 into marker sub-entries: its children first, the module
        /// last.
        /// </summary>
        public void RemoveFilter1()
        {
            if (_slave.XmlSlaveData == null)
                return;

            // The selection goes back one position. Removing the first module keeps position 0.
            _indexOfFirstItem = Math.Max(FilterCollection.IndexOf(SelectedFirstItem) - 1, 0);
            _indexOfSecondItem = null;
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            // When the first root item is not named "EL6731", every child except "Settings" that
            // has children of its own is walked.
            if (FilterCollection[0].Name != "EL6731")
            {
                foreach (Filter Module in SelectedFirstItem.FilterChildrenCollection)
                {
                    if (Module.Name != "Settings" && Module.FilterChildrenCollection.Count > 0)
                    {
                        foreach (Filter lvl2 in Module.FilterChildrenCollection)
                        {
                            // Items with more than one child get 1 written into sub-setting 1 of
                            // each child not named "Settings".
                            if (lvl2.FilterChildrenCollection.Count > 1)
                            {
                                foreach (Filter lvl3 in lvl2.FilterChildrenCollection)
                                {
                                    if (lvl3.Name != "Settings")
                                        WriteItemValue(lvl3.FilterSettings[0].SubSettings[1].SubEntry, 1);
                                }
                            }

                            // Then, by the Index of the item's first child's first setting, 1 goes
                            // into sub-setting 4 when Index is above 16384 or strictly between
                            // 8192 and 12288. Example: 10000 matches, while 12288 and 16384 match
                            // neither branch.
                            if (lvl2.FilterChildrenCollection[0].FilterSettings[0].Index > 16384)
                            {
                                WriteItemValue(lvl2.FilterChildrenCollection[0].FilterSettings[0].SubSettings[4].SubEntry, 1);
                            }
                            else if (lvl2.FilterChildrenCollection[0].FilterSettings[0].Index > 8192 && lvl2.FilterChildrenCollection[0].FilterSettings[0].Index < 12288)
                            {
                                WriteItemValue(lvl2.FilterChildrenCollection[0].FilterSettings[0].SubSettings[4].SubEntry, 1);
                            }
                        }
                    }
                }
            }

            // Finally, 1 goes into sub-setting 6 of the module's first child's first setting.
            var subEntry = SelectedFirstItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[6].SubEntry;
            if (subEntry != null)
                WriteItemValue(subEntry, 1);
        }

        /// <summary>
        /// Removes the selected third-level item; which sub-setting receives 1 depends on the first
        /// root item's name and on an Index range.
        /// </summary>
        public void RemoveFilter3()
        {
            if (_slave.XmlSlaveData == null)
                return;

            // Sub-setting position for the lowest range: 4 for "EL6751", 3 for "EL6751-0010",
            // otherwise 0.
            int subEntryNum = 0;
            if (FilterCollection[0].Name == "EL6751")
                subEntryNum = 4;

            if (FilterCollection[0].Name == "EL6751-0010")
                subEntryNum = 3;

            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            // Ranges use the Index of the item's first child's first setting. Above 24576 writes
            // sub-setting 2; strictly between 16384 and 24576 writes sub-setting 4; strictly
            // between 8192 and 12288 writes the variables and then subEntryNum. Example: 20000
            // takes the second branch, while exactly 24576 or 16384 takes none.
            if (SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index > 24576)
            {
                var subEntry4 = SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[2].SubEntry;
                if (subEntry4 != null)
                    WriteItemValue(subEntry4, 1);

                // Resets the root selection after the write; the next rebuild still uses the
                // positions stored above.
                SelectedFirstItem = FilterCollection[0];
            }
            else if (SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index > 16384 && SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index < 24576)
            {
                var subEntry4 = SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[4].SubEntry;
                if (subEntry4 != null)
                    WriteItemValue(subEntry4, 1);

                SelectedFirstItem = FilterCollection[0];
            }
            else if (SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index > 8192 && SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].Index < 12288)
            {
                if (SelectedThirdItem.FilterChildrenCollection.Count > 1)
                {
                    foreach (Filter Entries in SelectedThirdItem.FilterChildrenCollection)
                    {
                        if (Entries.Name != "Settings")
                            WriteItemValue(Entries.FilterSettings[0].SubSettings[1].SubEntry, 1);
                    }
                }

                var subEntry = SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[subEntryNum].SubEntry;
                if (subEntry != null)
                    WriteItemValue(subEntry, 1);

                SelectedFirstItem = FilterCollection[0];
            }
        }

        /// <summary>
        /// Removes the selected fourth-level item by writing 1 into sub-setting 1 of its first
        /// setting, keeping the root, second and third positions for the rebuild.
        /// </summary>
        public void RemoveFilter4()
        {
            if (_slave.XmlSlaveData == null)
                return;

            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = SelectedSecondItem.FilterChildrenCollection.IndexOf(SelectedThirdItem);
            _indexOfFourthItem = null;

            var subEntry = SelectedFourthItem.FilterSettings[0].SubSettings[1].SubEntry;
            if (subEntry != null)
                WriteItemValue(subEntry, 1);

            SelectedFirstItem = FilterCollection[0];
        }

        /// <summary>
        /// Renames a root item through an edit dialog. Nothing is written unless the dialog returns
        /// EOk and the name changed; then the new name goes into sub-setting 7 of the first child's
        /// first setting.
        /// </summary>
        public void RenameFilter1()
        {
            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = null;
            _indexOfThirdItem = null;
            _indexOfFourthItem = null;

            var editDialog = new TraceVariableEditDialogViewModel { Name = SelectedFirstItem.Name, EditMode = true, Filter = true };
            DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(_mainVm, editDialog);

            if (editDialog.DialogResult != DialogResult.EOk)
                return;

            if (editDialog.Name != SelectedFirstItem.Name)
            {
                var subEntry = SelectedFirstItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[7].SubEntry;
                if (subEntry != null)
                    WriteItemValue(subEntry, editDialog.Name);
            }
        }

        public void RenameFilter3()
        {
            // Name sub-setting: 5 for "EL6751", 4 for "EL6751-0010", otherwise 0. For the two
            // named devices this is one above the positions RemoveFilter3 uses.
            int subEntryNum = 0;

            if (FilterCollection[0].Name == "EL6751")
                subEntryNum = 5;

            if (FilterCollection[0].Name == "EL6751-0010")
                subEntryNum = 4;

            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = SelectedSecondItem.FilterChildrenCollection.IndexOf(SelectedThirdItem);
            _indexOfFourthItem = null;

            var editDialog = new TraceVariableEditDialogViewModel { Name = SelectedThirdItem.Name, EditMode = true, Filter = true };
            DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(_mainVm, editDialog);

            if (editDialog.DialogResult != DialogResult.EOk)
                return;

            // Written only on EOk with a changed name, into the sub-setting chosen above.
            if (editDialog.Name != SelectedThirdItem.Name)
            {
                var subEntry = SelectedThirdItem.FilterChildrenCollection[0].FilterSettings[0].SubSettings[subEntryNum].SubEntry;
                if (subEntry != null)
                    WriteItemValue(subEntry, editDialog.Name);
            }
        }

        /// <summary>
        /// Stores all four positions, so after the rename the next rebuild reselects the same
        /// fourth-level item. The new name goes into sub-setting 2 of its first setting.
        /// </summary>
        public void RenameFilter4()
        {
            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);
            _indexOfThirdItem = SelectedSecondItem.FilterChildrenCollection.IndexOf(SelectedThirdItem);
            _indexOfFourthItem = SelectedThirdItem.FilterChildrenCollection.IndexOf(SelectedFourthItem);

            var editDialog = new TraceVariableEditDialogViewModel { Name = SelectedFourthItem.Name, EditMode = true, Filter = true };
            DialogService.ServiceLocator.Resolve<IDialogService>().ShowDialog(_mainVm, editDialog);

            if (editDialog.DialogResult != DialogResult.EOk)
                return;

            if (editDialog.Name != SelectedFourthItem.Name)
            {
                var subEntry = SelectedFourthItem.FilterSettings[0].SubSettings[2].SubEntry;
                if (subEntry != null)
                    WriteItemValue(subEntry, editDialog.Name);
            }
        }

        /// <summary>
        /// Captures the current selections as positions for the next Update. Levels without a
        /// selection keep their previously stored index, which may belong to an earlier selection;
        /// IndexOf gives -1 when an item is not in its parent.
        /// </summary>
        public void SelectionHelper()
        {
            _indexOfFirstItem = FilterCollection.IndexOf(SelectedFirstItem);
            if (SelectedSecondItem != null)
            {
                _indexOfSecondItem = SelectedFirstItem.FilterChildrenCollection.IndexOf(SelectedSecondItem);

                if (SelectedThirdItem != null)
                {
                    _indexOfThirdItem = SelectedSecondItem.FilterChildrenCollection.IndexOf(SelectedThirdItem);

                    if (SelectedFourthItem != null)
                        _indexOfFourthItem = SelectedThirdItem.FilterChildrenCollection.IndexOf(SelectedFourthItem);
                }
            }
        }

        /// <summary>
        /// Id handed from the commands to Update, which writes it into the parentless filters. It
        /// is set by WriteItemValue for "GSD File", by AddFilter2, AddFilter3 and Copy, and read
        /// only in Update.
        /// </summary>
        private uint _globalId;
    }
}
