/*
 * Shows a slave's XML configuration data as editable view models. CfgXmlSlaveViewModel builds a
 * tree from _slave.XmlSlaveData.Entries and keeps only visible entries and sub-entries. Each
 * CfgXmlSlaveViewModelSubItem sends an edited value back through its parent's WriteItemValue.
 * CfgXmlSlotModSlaveViewModel rebuilds the slot rows from SlotModData but builds the module
 * catalog only once, and its commands assign a chosen module entry to the selected slot or clear
 * that slot. Both top-level view models postpone rebuilding while another view is active: they set
 * a pending flag, and the next activation consumes it.
 */
using EcCore;
using EcViewResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Tree view model of a slave's XML entries. Items is rebuilt as a whole collection rather than
    /// patched, and the Items setter resets the selection and expansion.
    /// </summary>
    public class CfgXmlSlaveViewModel : ViewModelBase
    {
        private readonly MainDialogViewModel _mainVm;
        private readonly EcSlave _slave;

        /// <summary>
        /// True when the shown items may be stale. It starts true so the first activation loads the
        /// data. OnActivationInternal consumes it, and notifications received while this view is
        /// inactive set it again.
        /// </summary>
        private bool _isRefreshPending;

        /// <summary>
        /// While true, the next matching device notification is skipped once and the flag is reset.
        /// This keeps a refresh from replacing the items in that case.
        /// </summary>
        public bool ChangedItemValues { get; set; }


        public TreeSelectionHelper SelectionHelper { get; private set; }

        private object _selectedItem;
        private ObservableCollection<CfgXmlSlaveViewModelItem> _items;

        public ObservableCollection<CfgXmlSlaveViewModelItem> Items
        {
            get { return _items; }
            set
            {
                // Reference comparison, so assigning a freshly built collection always runs the
                // block below, even when its content equals the old one.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");

                    // For a null or empty collection, SelectedItem keeps whatever it held before.
                    if ((_items != null) && (_items.Count > 0))
                    {
                        this.SelectedItem = _items[0];
                    }

                    // ExpandAll only raises a change when its value differs. Setting false and
                    // then true guarantees two notifications, so bound trees expand the new items
                    // even if ExpandAll was already true.
                    ExpandAll = false;
                    ExpandAll = true;
                }
            }
        }
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                }
            }
        }

        private bool _expandAll;
        public bool ExpandAll
        {
            get => _expandAll;
            set
            {
                if (_expandAll != value)
                {
                    _expandAll = value;
                    this.OnPropertyChanged("ExpandAll");
                }
            }
        }


        /// <summary>
        /// The two localized texts in BoolEnumValues are the choices offered for boolean values.
        /// _expandAll is set on the field directly, so no notification is raised during
        /// construction.
        /// </summary>
        public CfgXmlSlaveViewModel(MainDialogViewModel mainVm, EcSlave slave)
        {
            this.BoolEnumValues = new List<string>
            {
                this.LangMan[20015].Text,
                this.LangMan[20016].Text
            };

            SelectionHelper = new TreeSelectionHelper();
            _mainVm = mainVm;
            _slave = slave;

            _isRefreshPending = true;
            _expandAll = true;
        }


        public override void OnActivation()
        {
            this.OnActivationInternal();
        }

        /// <summary>
        /// Setting Items to null first raises a change and leaves SelectedItem alone. The pending
        /// flag is then forced so OnActivationInternal reloads, whatever its state was.
        /// </summary>
        public override void OnRefresh()
        {
            this.Items = null;

            _isRefreshPending = true;
            this.OnActivationInternal();
        }

        /// <summary>
        /// Rebuilds at most once per pending request. The flag is cleared before Update runs.
        /// </summary>
        private void OnActivationInternal()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                this.Update();
            }
        }

        /// <summary>
        /// Only XML-slave and process-data changes are handled. When this view is active, it
        /// rereads and replaces the items at once unless ChangedItemValues asks to skip once.
        /// Otherwise it only marks the data as pending for the next activation.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            switch (code)
            {
                case NotificationCode.EOnXmlSlaveChanged:
                case NotificationCode.EProcessDataChanged:

                    if (_mainVm != null && _mainVm.IsActiveView(this) == true)
                    {
                        if (this.ChangedItemValues == true)
                        {
                            this.ChangedItemValues = false;
                            break;
                        }

                        ObservableCollection<CfgXmlSlaveViewModelItem> newItems = this.ReadItems();
                        // UpdateItemsIfChanged reads the collection from index 1 of this array.
                        this.UpdateItemsIfChanged(new object[] { false, newItems });
                    }
                    else
                    {
                        _isRefreshPending = true;
                    }
                    break;
            }

        }

        /// <summary>
        /// Checks the active-view and ChangedItemValues conditions again, then replaces Items with
        /// the collection at paramList[1]. It does not compare that collection with the current
        /// items.
        /// </summary>
        private void UpdateItemsIfChanged(object[] paramList)
        {
            ObservableCollection<CfgXmlSlaveViewModelItem> newItems = (ObservableCollection<CfgXmlSlaveViewModelItem>)(paramList[1]);

            if (_mainVm.IsActiveView(this) == false)
            {
                return;
            }

            if (this.ChangedItemValues == true)
            {
                this.ChangedItemValues = false;
                return;
            }

            // The Items setter then toggles ExpandAll from false back to true, which produces the
            // expand notifications.
            ExpandAll = true; //switch trigger value
            this.Items = newItems;
        }

        /// <summary>
        /// ReadItems always returns a new collection, so the Items setter always runs its selection
        /// and expand logic here.
        /// </summary>
        public void Update()
        {
            ObservableCollection<CfgXmlSlaveViewModelItem> itemCollection = this.ReadItems();

            this.Items = itemCollection;
            ExpandAll = true;
        }

        /// <summary>
        /// Builds one item per visible entry and, under it, one sub-item per visible sub-entry. An
        /// entry whose sub-entries are all hidden still appears, with an empty SubItems.
        /// </summary>
        private ObservableCollection<CfgXmlSlaveViewModelItem> ReadItems()
        {
            ObservableCollection<CfgXmlSlaveViewModelItem> itemCollection = new ObservableCollection<CfgXmlSlaveViewModelItem>();

            foreach (EcSlaveCfgXml.Entry entry in _slave.XmlSlaveData.Entries)
            {
                if (entry.Visible)
                {
                    // The item constructor formats the index as four hex digits, e.g. 6656 becomes
                    // "0x1A00".
                    CfgXmlSlaveViewModelItem item = new CfgXmlSlaveViewModelItem(this, entry.Index, entry.Name);
                    item.SubItems = new ObservableCollection<CfgXmlSlaveViewModelSubItem>();

                    foreach (EcSlaveCfgXml.SubEntry subEntry in entry.SubEntries)
                    {
                        if (subEntry.Visible)
                        {
                            CfgXmlSlaveViewModelSubItem item1 = new CfgXmlSlaveViewModelSubItem(this);
                            // SubIndex is the position in the full SubEntries list, hidden ones
                            // included. Sub-entries [visible, hidden, visible] therefore give
                            // SubIndex 0 and 2, not 0 and 1.
                            item1.SubIndex = (uint)entry.SubEntries.IndexOf(subEntry);
                            item1.SubIndexAsString = string.Format("{0}", (uint)entry.SubEntries.IndexOf(subEntry));
                            item1.Name = subEntry.Name;
                            item1.Value = subEntry.Value;
                            // Seeds the pending write value with the current value, so running
                            // Update without an edit writes the existing value back.
                            item1.ValueToWrite = subEntry.Value;
                            item1.EnumValues = subEntry.EnumValues;
                            item1.ValueAsString = subEntry.ValueAsString;
                            item1.TypeAsString = subEntry.Type;
                            // Read-only sub-entries are shown but not editable, which also
                            // disables their UpdateCommand.
                            item1.IsEditable = !subEntry.ReadOnly;
                            item1.Entry = subEntry;
                            item.SubItems.Add(item1);
                        }
                    }
                    itemCollection.Add(item);
                }
            }

            return itemCollection;
        }


        public List<string> BoolEnumValues { get; set; }


        /// <summary>
        /// Passes the write straight to the slave's XML data with false as the third argument and
        /// returns the bool that call yields.
        /// </summary>
        public bool WriteItemValue(EcSlaveCfgXml.SubEntry entry, object newValue)
        {
            return _slave.XmlSlaveData.Write(entry, newValue, false);
        }
    }

    /// <summary>
    /// One editable sub-entry row. It keeps the value shown (Value) separate from the value to be
    /// written (_valueToWrite).
    /// </summary>
    public class CfgXmlSlaveViewModelSubItem : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        protected CfgXmlSlaveViewModel Parent;

        private string _valueAsString;
        private object _valueToWrite;

        private RelayCommand _updateCommand;
        public System.Windows.Input.ICommand UpdateCommand
        {
            // Created lazily on first read. It can execute only while IsEditable is true.
            get { return _updateCommand ?? (_updateCommand = new RelayCommand((param) => this.Update(), (param) => CanUpdate)); }
        }


        public uint SubIndex { get; set; }
        public string SubIndexAsString { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Picks one of two localized access texts depending on whether the row is editable.
        /// </summary>
        public string Access { get { return (this.IsEditable == false) ? this.Parent.LangMan[2430].Text : this.Parent.LangMan[2431].Text; } }
        public object Value { get; set; }
        public System.Collections.IEnumerable EnumValues { get; set; }
        public string ValueAsString
        {
            get { return _valueAsString; }
            set
            {
                if (_valueAsString != value)
                {
                    _valueAsString = value;
                    OnPropertyChanged("ValueAsString");
                }
            }
        }
        /// <summary>
        /// The getter returns Value while the setter stores into _valueToWrite. A bound editor
        /// therefore reads back the shown value, and its edits wait in _valueToWrite until Update
        /// writes them.
        /// </summary>
        public object ValueToWrite
        {
            get { return this.Value; }
            set
            {
                // This compares object references, so a newly boxed value equal to the old one
                // still counts as a change.
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        public bool IsEditable { get; set; }
        public string TypeAsString { get; set; }

        public EcSlaveCfgXml.SubEntry Entry { get; set; }

        public bool CanUpdate { get { return this.IsEditable; } }

        public CfgXmlSlaveViewModelSubItem(CfgXmlSlaveViewModel parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Writes the held edit through the parent into the sub-entry this row was built from.
        /// </summary>
        private void Update()
        {
            this.Parent.WriteItemValue(this.Entry, _valueToWrite);
        }

        /// <summary>
        /// Name/Value pair whose ToString returns Name, so a list bound to it displays the name.
        /// </summary>
        public class MyEnum
        {
            public string Name { get; set; }
            public uint Value { get; set; }

            public override string ToString() { return this.Name; }
        }

        public string ToListSelectionItem()
        {
            // Formats SubIndex as four hex digits, e.g. 3 becomes "0x0003".
            return string.Format("0x{0:X4}", this.SubIndex);
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
        }

        /// <summary>
        /// Sub-items are leaves of the selection tree and have no children.
        /// </summary>
        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            return null;
        }
    }

    /// <summary>
    /// One visible entry row, holding its visible sub-entry rows as tree children.
    /// </summary>
    public class CfgXmlSlaveViewModelItem : ViewModelBase, TreeSelectionHelper.IItem, ListSelectionHelper.IItem
    {
        public CfgXmlSlaveViewModel Parent { get; set; }

        public uint Index { get; set; }
        public string IndexAsString { get; set; }
        public string Name { get; set; }

        public ObservableCollection<CfgXmlSlaveViewModelSubItem> SubItems { get; set; }

        public CfgXmlSlaveViewModelItem(CfgXmlSlaveViewModel parent, uint index, string name)
        {
            this.Parent = parent;
            this.Index = index;
            this.IndexAsString = string.Format("0x{0:X4}", index);
            this.Name = name;
        }

        /// <summary>
        /// Treats a missing SubItems collection as zero sub-items.
        /// </summary>
        public static int GetSubItemCount(CfgXmlSlaveViewModelItem item)
        {
            if (item.SubItems == null)
            {
                return 0;
            }

            return item.SubItems.Count;
        }

        /// <summary>
        /// Clears dst's sub-items and refills them with src's own sub-item instances, so both items
        /// then share the same row objects. dst.SubItems must already exist whenever src.SubItems
        /// is non-null. If src.SubItems is null, dst is left unchanged.
        /// </summary>
        public static void CopyItem(CfgXmlSlaveViewModelItem src, CfgXmlSlaveViewModelItem dst)
        {
            if (src.SubItems != null)
            {
                dst.SubItems.Clear();

                for (int i = 0; i < src.SubItems.Count; i++)
                {
                    dst.SubItems.Add(src.SubItems[i]);

                    dst.SubItems[i].Value = src.SubItems[i].Value;
                    dst.SubItems[i].ValueToWrite = src.SubItems[i].ValueToWrite;
                    dst.SubItems[i].EnumValues = src.SubItems[i].EnumValues;
                    dst.SubItems[i].ValueAsString = src.SubItems[i].ValueAsString;
                    dst.SubItems[i].TypeAsString = src.SubItems[i].TypeAsString;
                }
            }
        }

        /// <summary>
        /// Creates SubItems on demand and appends the given rows in order. Existing rows are kept.
        /// </summary>
        public void AddSubItems(ObservableCollection<CfgXmlSlaveViewModelSubItem> subitems)
        {
            if (this.SubItems == null)
            {
                this.SubItems = new ObservableCollection<CfgXmlSlaveViewModelSubItem>();
            }

            foreach (CfgXmlSlaveViewModelSubItem subitem in subitems)
            {
                this.SubItems.Add(subitem);
            }
        }

        public string ToListSelectionItem()
        {
            return string.Format("0x{0:X4}", this.Index);
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
        }

        public IEnumerable<TreeSelectionHelper.IItem> GetTreeSelectionSubItems()
        {
            // The sub-item rows form this node's children for tree selection.
            return this.SubItems;
        }
    }

    /// <summary>
    /// Slot/module assignment view model. It shows each slot with its assigned module entry, if
    /// any, and a module catalog to choose from.
    /// </summary>
    public class CfgXmlSlotModSlaveViewModel : ViewModelBase
    {
        private readonly MainDialogViewModel _mainDialogVm;
        private readonly EcSlave _slave;

        private ObservableCollection<CfgXmlSlotModSlaveViewModelSlotVm> _slots;
        private CfgXmlSlotModSlaveViewModelSlotVm _selectedSlot;

        private ObservableCollection<CfgXmlSlotModSlaveViewModelModuleVm> _modules;
        private object _selectedModule;

        /// <summary>
        /// Same deferral as in CfgXmlSlaveViewModel. It starts true so the first activation builds
        /// the lists.
        /// </summary>
        private bool _isRefreshPending;

        public ObservableCollection<CfgXmlSlotModSlaveViewModelSlotVm> Slots
        {
            get { return _slots; }
            set
            {
                if (_slots != value)
                {
                    _slots = value;
                    OnPropertyChanged("Slots");
                }
            }
        }
        public CfgXmlSlotModSlaveViewModelSlotVm SelectedSlot
        {
            get => _selectedSlot;
            set
            {
                if (_selectedSlot != value)
                {
                    _selectedSlot = value;
                    this.OnPropertyChanged("SelectedSlot");
                }
            }
        }

        public ObservableCollection<CfgXmlSlotModSlaveViewModelModuleVm> Modules
        {
            get { return _modules; }
            set
            {
                if (_modules != value)
                {
                    _modules = value;
                    OnPropertyChanged("Modules");
                }
            }
        }
        public object SelectedModule
        {
            get => _selectedModule;
            set
            {
                if (_selectedModule != value)
                {
                    _selectedModule = value;
                    this.OnPropertyChanged("SelectedModule");
                }
            }
        }


        #region | commands |----------------------------------------------------------------------------------------

        private RelayCommand _applySlotCommand;
        public System.Windows.Input.ICommand ApplySlotCommand
        {
            get
            {
                // No command is created once disposing has started. In that case the getter
                // returns null if it was never created.
                if (_applySlotCommand == null && IsDisposing == false)
                {
                    _applySlotCommand = new RelayCommand((param) => this.ApplySlot(), (param) => this.CanApplySlot);
                }

                return _applySlotCommand;
            }
        }

        /// <summary>
        /// Applying needs a selected slot that has no module yet, and a module entry, not a module
        /// group, selected in the catalog.
        /// </summary>
        private bool CanApplySlot
        {
            get
            {
                if (this.IsDisposing)
                {
                    return false;
                }

                if (this.SelectedSlot == null)
                {
                    return false;
                }

                if (this.SelectedSlot.AssignedModuleEntry != null)
                {
                    return false;
                }

                if (!(this.SelectedModule is CfgXmlSlotModSlaveViewModelModuleEntryVm))
                {
                    return false;
                }

                return true;
            }
        }

        private RelayCommand _clearSlotCommand;
        public System.Windows.Input.ICommand ClearSlotCommand
        {
            get
            {
                if (_clearSlotCommand == null && IsDisposing == false)
                {
                    _clearSlotCommand = new RelayCommand((param) => this.ClearSlot(), (param) => this.CanClearSlot);
                }

                return _clearSlotCommand;
            }
        }


        /// <summary>
        /// Clearing needs a selected slot that currently has a module assigned.
        /// </summary>
        private bool CanClearSlot
        {
            get { return this.IsDisposing == false && this.SelectedSlot != null && this.SelectedSlot.AssignedModuleEntry != null; }
        }

        #endregion

        #region | public |-----------------------------------------------------------------------------------------

        public ListSelectionHelper ListSelectionHelper { get; private set; }

        public CfgXmlSlotModSlaveViewModel(MainDialogViewModel mainDialogVm, EcSlave slave)
        {
            // Update uses this helper to decide whether the slot list changed and which slot to
            // reselect.
            this.ListSelectionHelper = new ListSelectionHelper() { SupportUpdateListSelection = true };

            _mainDialogVm = mainDialogVm;
            _slave = slave;

            _isRefreshPending = true;
        }

        /// <summary>
        /// Checks only that a slot and a module entry are selected. Whether the slot is already
        /// assigned is left to CanApplySlot.
        /// </summary>
        public void ApplySlot()
        {
            CfgXmlSlotModSlaveViewModelSlotVm slotVm = this.SelectedSlot;

            if (slotVm == null)
            {
                return;
            }

            CfgXmlSlotModSlaveViewModelModuleEntryVm moduleEntryVm = this.SelectedModule as CfgXmlSlotModSlaveViewModelModuleEntryVm;

            if (moduleEntryVm == null)
            {
                return;
            }

            this.ApplySlot(slotVm, moduleEntryVm);
        }

        public void ClearSlot()
        {
            if (this.SelectedSlot == null)
            {
                return;
            }

            this.ClearSlot(this.SelectedSlot);
        }

        #endregion

        #region | protected |--------------------------------------------------------------------------------------

        /// <summary>
        /// Shared by all instances. Slot rows show ConnectedImg when assigned and DisconnectedImg
        /// otherwise, and catalog rows use DefaultImg.
        /// </summary>
        protected static System.Windows.Media.Imaging.BitmapImage DefaultImg = ViewModelSettings.ConfigDeviceIcon;
        public static System.Windows.Media.Imaging.BitmapImage ConnectedImg = EcViewResources.EcIconManager.Instance["connect.png"];
        public static System.Windows.Media.Imaging.BitmapImage DisconnectedImg = EcViewResources.EcIconManager.Instance["disconnect.png"];

        public override void OnActivation()
        {
            base.OnActivation();

            if (_isRefreshPending == true)
            {
                _isRefreshPending = false;
                this.Update();
            }
        }

        /// <summary>
        /// Rebuilds straight away, without the pending check that OnActivation uses.
        /// </summary>
        public override void OnRefresh()
        {
            this.Update();
        }

        /// <summary>
        /// Handles the same two notification codes as CfgXmlSlaveViewModel, but rebuilds directly
        /// and has no skip-once flag.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            switch (code)
            {
                case NotificationCode.EOnXmlSlaveChanged:
                case NotificationCode.EProcessDataChanged:

                    if (_mainDialogVm != null && _mainDialogVm.IsActiveView(this) == true)
                    {
                        this.Update();
                    }
                    else
                    {
                        _isRefreshPending = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// The selection moves to the row after the first unassigned slot in the current Slots
        /// list. With [assigned, empty, empty], i stops at 1 and Slots[2] is selected. The last
        /// slot is never tested, and if no earlier slot is empty the selection stays as it was.
        /// </summary>
        public void ApplySlot(CfgXmlSlotModSlaveViewModelSlotVm slotVm, CfgXmlSlotModSlaveViewModelModuleEntryVm moduleEntryVm)
        {
            _slave.XmlSlaveData.ApplySlot(slotVm.Slot, moduleEntryVm.ModuleEntryData, false);

            //go to next row
            for (int i = 0; i < this.Slots.Count - 1; ++i)
            {
                if (this.Slots[i].AssignedModuleEntry == null)
                {
                    this.SelectedSlot = this.Slots[i + 1];
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing for a slot that has no entry in Pairs.
        /// </summary>
        public void ClearSlot(CfgXmlSlotModSlaveViewModelSlotVm slotVm)
        {
            if (_slave.XmlSlaveData.SlotModData.Pairs.ContainsKey(slotVm.Slot) == false)
            {
                return;
            }

            _slave.XmlSlaveData.ClearSlot(slotVm.Slot, false);
        }

        #endregion


        #region | private methods |------------------------------------------------------

        /// <summary>
        /// Rebuilds the slot rows from SlotModData and replaces Slots only when ListSelectionHelper
        /// reports a change. Modules is built only while it is null, so later calls keep the first
        /// catalog.
        /// </summary>
        private void Update()
        {
            EcSlaveCfgXml xmlSlaveData = _slave.XmlSlaveData;

            if (xmlSlaveData == null)
            {
                return;
            }

            ObservableCollection<CfgXmlSlotModSlaveViewModelSlotVm> slots = new ObservableCollection<CfgXmlSlotModSlaveViewModelSlotVm>();

            for (int i = 0; i < xmlSlaveData.SlotModData.Slots.Count; ++i)
            {
                EcSlaveCfgXml.Slot slot = xmlSlaveData.SlotModData.Slots[i];
                // Name is "Slot [Module]" for an assigned slot and "Slot [--]" otherwise, e.g.
                // "Slot1 [--]".
                EcSlaveCfgXml.ModuleEntry moduleEntry = (xmlSlaveData.SlotModData.Pairs.ContainsKey(slot) ? xmlSlaveData.SlotModData.Pairs[slot] : null);

                CfgXmlSlotModSlaveViewModelSlotVm slotVm = new CfgXmlSlotModSlaveViewModelSlotVm()
                {
                    Slot = slot,
                    Name = (moduleEntry != null) ? String.Format("{0} [{1}]", slot.Name, moduleEntry.Name) : (slot.Name + " [--]"),
                    Image = (moduleEntry != null) ? ConnectedImg : DisconnectedImg,
                    AssignedModuleEntry = moduleEntry
                };

                slots.Add(slotVm);
            }

            if (this.ListSelectionHelper.Update(this.Slots, slots, this.SelectedSlot))
            {
                this.Slots = slots;
                // The helper supplies the slot to select after the swap, matched to the previous
                // selection.
                this.SelectedSlot = this.ListSelectionHelper.SelectedItem as CfgXmlSlotModSlaveViewModelSlotVm;
            }

            if (this.Modules == null)
            {
                ObservableCollection<CfgXmlSlotModSlaveViewModelModuleVm> modules = new ObservableCollection<CfgXmlSlotModSlaveViewModelModuleVm>();

                foreach (EcSlaveCfgXml.Module module in xmlSlaveData.SlotModData.Modules)
                {
                    CfgXmlSlotModSlaveViewModelModuleVm moduleVm = new CfgXmlSlotModSlaveViewModelModuleVm()
                    {
                        Name = module.Name,
                        IsExpanded = true,
                        Image = DefaultImg,
                        Entries = new List<CfgXmlSlotModSlaveViewModelModuleEntryVm>()
                    };

                    foreach (EcSlaveCfgXml.ModuleEntry moduleEntry in module.ModuleEntries)
                    {
                        moduleVm.Entries.Add(new CfgXmlSlotModSlaveViewModelModuleEntryVm()
                        {
                            Name = moduleEntry.Name,
                            Image = DefaultImg,
                            ModuleEntryData = moduleEntry
                        });
                    }


                    modules.Add(moduleVm);
                }

                this.Modules = modules;
            }
        }

        #endregion

    }

    /// <summary>
    /// Shared row data for slots, modules and module entries. TextColor starts black.
    /// </summary>
    public class CfgXmlSlotModSlaveViewModelBaseVm : ViewModelBase
    {
        private System.Windows.Media.Brush _textColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

        public EcSlaveCfgXml.Slot Slot { get; set; }
        public BitmapImage Image { get; set; }
        public string Name { get; set; }
        public bool IsExpanded { get; set; }

        public System.Windows.Media.Brush TextColor { get { return _textColor; } set { if (_textColor != value) { _textColor = value; OnPropertyChanged("TextColor"); } } }
    }

    /// <summary>
    /// Slot row. It supports in-place updates through ListSelectionHelper.
    /// </summary>
    public class CfgXmlSlotModSlaveViewModelSlotVm : CfgXmlSlotModSlaveViewModelBaseVm, ListSelectionHelper.IItem
    {
        public EcSlaveCfgXml.ModuleEntry AssignedModuleEntry { get; set; }

        public string ToListSelectionItem()
        {
            return this.Name;
        }

        public void UpdateListSelectionItem(ListSelectionHelper.IItem item)
        {
            // Copies the properties of the newer row into this one, then raises a change with an
            // empty name, the INotifyPropertyChanged convention for all properties.
            ListSelectionHelper.CopyItemProperties(item, this, null);

            this.OnPropertyChanged("");
        }
    }

    /// <summary>
    /// Catalog group node whose Entries are the selectable module entries.
    /// </summary>
    public class CfgXmlSlotModSlaveViewModelModuleVm : CfgXmlSlotModSlaveViewModelBaseVm
    {
        public List<CfgXmlSlotModSlaveViewModelModuleEntryVm> Entries { get; set; }
    }

    /// <summary>
    /// Selectable catalog leaf. ApplySlot passes its ModuleEntryData to the slave.
    /// </summary>
    public class CfgXmlSlotModSlaveViewModelModuleEntryVm : CfgXmlSlotModSlaveViewModelBaseVm
    {
        public EcSlaveCfgXml.ModuleEntry ModuleEntryData { get; set; }
    }
}
