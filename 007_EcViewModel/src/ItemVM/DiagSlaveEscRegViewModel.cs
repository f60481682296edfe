/*
 * Displays a slave's ESC registers as an editable two-level table and keeps that table in step
 * with the device. A read covers the window set by EscRegOffset, EscRegLength and EscRegCompact.
 * CreateItems turns the read into rows with bit-field sub-rows, and the device's ScheduleAction
 * passes those rows to UpdateItemsIfChanged. That method either swaps in the new collection when
 * the layout differs or copies changed values into the existing rows. Reads start from the
 * property setters, OnRefresh, OnActivation and cyclic notifications. Edits go from a row's
 * UpdateCommand through WriteItemValue to the slave, and then start a fresh read.
 */
using EcCore;
using EcResources;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static EcViewModel.EcGuiDevice;

namespace EcViewModel.ItemVM
{
    public class DiagSlaveEscRegViewModel : ViewModelBase
    {
        private readonly MainDialogViewModel _mainVm;
        private readonly DeviceViewModel _deviceVm;

        private readonly EcSlave _slave;

        /// <summary>
        /// Null until the first read completes. UpdateItemsIfChanged treats null as "replace all",
        /// and OnActivation treats null or empty as "nothing loaded yet".
        /// </summary>
        private ObservableCollection<DiagSlaveEscRegViewModelItem> _items;
        public ObservableCollection<DiagSlaveEscRegViewModelItem> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        private ushort _escRegOffset;
        /// <summary>
        /// Changing any of the three window properties starts a read at once through Update.
        /// Setting the same value does nothing.
        /// </summary>
        public ushort EscRegOffset
        {
            get { return _escRegOffset; }
            set
            {
                if (value != _escRegOffset)
                {
                    _escRegOffset = value;
                    Update();
                }
            }
        }

        private ushort _escRegLength;
        public ushort EscRegLength
        {
            get { return _escRegLength; }
            set
            {
                if (value != _escRegLength)
                {
                    _escRegLength = value;
                    Update();
                }
            }
        }

        private bool _escRegCompact;
        public bool EscRegCompact
        {
            get { return _escRegCompact; }
            set
            {
                if (_escRegCompact != value)
                {
                    _escRegCompact = value;
                    Update();
                }
            }
        }

        /// <summary>
        /// Job handle used only by the cyclic path. OnGenericDeviceNotification starts it, and the
        /// read chain stops it at whichever step ends the chain, so a later cycle can find it
        /// stopped again.
        /// </summary>
        private readonly object _job = JobMonitor.Create("DiagSlaveEscRegViewModel");

        public DiagSlaveEscRegViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, EcSlave slave)
        {
            _mainVm = mainVm;
            _deviceVm = deviceVm;

            _slave = slave;

            // The backing fields are set directly so that construction does not start a read.
            // Default window: offset 0, 1024 bytes, compact.
            _escRegOffset = 0;
            _escRegLength = 1024;
            _escRegCompact = true;
        }

        public override void OnActivation()
        {
            base.OnActivation();

            // Loads only when nothing is shown yet; later refreshes come from cyclic notifications
            // or OnRefresh. While EcProgress is running, the load is skipped and waits for a later
            // activation.
            if (Items == null || Items.Count == 0)
            {
                if (EcEniEngine.EcProgress.IsRunning())
                {
                    return;
                }

                // Needed when pressing at the (view) Reload All button. Update() does not work there.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(Update));
            }
        }

        public override void OnRefresh()
        {
            Update();
        }

        /// <summary>
        /// Set only for the span of the ProgressDialogViewModelHelper.Show call. A second Update
        /// that arrives during that call, for example from a setter, returns without reading.
        /// </summary>
        private bool _updateInProgress;

        public void Update()
        {
            if (_updateInProgress)
            {
                return;
            }
            _updateInProgress = true;
            ProgressDialogViewModelHelper.Show(_mainVm, LangMan[ResourceString.STRING_Update].Text, () =>
            {
                // Passing false means this manual read never stops the cyclic job, so it cannot
                // end a job that the notification path started.
                ReadItemsInBackground(new object[] { false });
            }, false);
            _updateInProgress = false;
        }

        /// <summary>
        /// escRegItem must be an EcSlaveDiagEscReg.Entry or a SubEntry; any other object fails the
        /// SubEntry cast. On success the table is reread so it shows what the slave now holds. On
        /// failure an error is shown and the rows keep their edited ValueToWrite.
        /// </summary>
        public bool WriteItemValue(object escRegItem, string newValue)
        {
            var regs = EcSlaveDiagEscReg.Create(_slave);
            if (escRegItem is EcSlaveDiagEscReg.Entry ? 
                regs.WriteEscReg((EcSlaveDiagEscReg.Entry)escRegItem, newValue) : 
                regs.WriteEscReg((EcSlaveDiagEscReg.SubEntry)escRegItem, newValue))
            {
                Update();
                return true;
            }

            _deviceVm.ShowMasterError(ResourceString.STRING_escregWriteFailed);
            return false;
        }

        public override void OnGenericDeviceNotification(EcCore.NotificationCode code, object data, string msg)
        {
            // A read is scheduled only on ECyclic notifications, only while this view is shown,
            // not during EcProgress, and only once the previous cyclic read has stopped the job
            // (IsStopped with 5). Starting the job before scheduling makes later cycles fail the
            // IsStopped test, so reads do not overlap.
            if (code == EcCore.NotificationCode.ECyclic &&
                _mainVm.IsActiveView(this) &&
                !EcEniEngine.EcProgress.IsRunning() &&
                _deviceVm.Device.JobMon.IsStopped(_job, 5))
            {
                _deviceVm.Device.JobMon.Start(_job);

                _deviceVm.Device.ScheduleAction(
                    false,
                    ReadItemsInBackground,
                    true);
            }
        }

        /// <summary>
        /// paramList[0] says whether this read owns the cyclic job. When Read fails, the job is
        /// stopped here. When Read succeeds, the flag is passed on to UpdateItemsIfChanged, which
        /// stops the job.
        /// </summary>
        private void ReadItemsInBackground(object[] paramList)
        {
            var updateJobMon = (bool) paramList[0];
            var regs = EcSlaveDiagEscReg.Create(_slave);
            if (regs.Read(_escRegOffset, _escRegLength, _escRegCompact))
            {
                var items = CreateItems(this, regs);
                if (items != null)
                {
                    _deviceVm.Device.ScheduleAction(
                        true,
                        UpdateItemsIfChanged,
                        updateJobMon,
                        items);
                }
                else if (updateJobMon)
                {
                    _deviceVm.Device.JobMon.Stop(_job);
                }
            }
            else if (updateJobMon)
            {
                _deviceVm.Device.JobMon.Stop(_job);
            }
        }

        /// <summary>
        /// Builds a new collection and never touches Items. A null register set gives an empty
        /// collection, not null.
        /// </summary>
        public static ObservableCollection<DiagSlaveEscRegViewModelItem> CreateItems(DiagSlaveEscRegViewModel vm, EcSlaveDiagEscReg escRegisters)
        {
            var items = new ObservableCollection<DiagSlaveEscRegViewModelItem>();

            if (escRegisters == null)
            {
                return items;
            }

            foreach (EcSlaveDiagEscReg.Entry reg in escRegisters.Entries)
            {
                // Index is the byte offset as four hex digits; for example, ByteOffset 0x20 gives
                // "0x0020", and UpdateItemsIfChanged matches rows by this string. EnumValues is
                // null when there are no enum entries, and the write logic relies on that.
                var item = new DiagSlaveEscRegViewModelItem
                {
                    Parent = vm,
                    Item = reg,
                    Index = string.Format("0x{0:X4}", reg.ByteOffset),
                    Name = reg.Name,
                    ReadOnly = reg.ReadOnly,
                    Value = reg.Value,
                    ValueToWrite = reg.Value,
                    EnumValues = reg.EnumValues.Count > 0 ? reg.EnumValues : null,
                    ValueAsString = reg.ValueAsString,
                    Type = reg.Type,
                    SubItems = new ObservableCollection<DiagSlaveEscRegViewModelSubItem>()
                };

                items.Add(item);

                foreach (var subReg in reg.SubEntries)
                {
                    // Computing a bit address lets a sub-entry's bit offset run past one byte.
                    // Example: ByteOffset 0x110 and BitOffset 10 give 272*8+10 = 2186, which is
                    // shown as byte 2186/8 = 273 (0x0111) and bit 2186%8 = 2, that is "0x0111:02".
                    var bitAddress = reg.ByteOffset * 8u + subReg.BitOffset;
                    var subItem = new DiagSlaveEscRegViewModelSubItem
                    {
                        Parent = vm,
                        SubItem = subReg,
                        Address = string.Format("0x{0:X4}:{1:D2}", bitAddress / 8u, bitAddress % 8u),
                        Bits = subReg.Bits,
                        Name = subReg.Name,
                        ReadOnly = subReg.ReadOnly,
                        Value = subReg.Value,
                        ValueToWrite = subReg.Value,
                        EnumValues = subReg.EnumValues.Count > 0 ? subReg.EnumValues : null,
                        ValueAsString = subReg.ValueAsString,
                        Type = subReg.Type
                    };

                    item.SubItems.Add(subItem);
                }
            }

            return items;
        }

        /// <summary>
        /// Last step of every successful read; paramList is { updateJobMon, new rows }. Any layout
        /// change replaces the whole collection: no rows yet, a different row count, a different
        /// Index at the same position, or a different sub-row count. Otherwise values are patched
        /// into the existing row objects, so their bindings stay.
        /// </summary>
        private void UpdateItemsIfChanged(object[] paramList)
        {
            var updateJobMon = (bool) paramList[0];
            var items = (ObservableCollection<DiagSlaveEscRegViewModelItem>) paramList[1];

            if (_items == null)
            {
                Items = items;
                if (updateJobMon)
                {
                    _deviceVm.Device.JobMon.Stop(_job);
                }
                return;
            }

            if (_items.Count != items.Count)
            {
                Items = items;
                if (updateJobMon)
                {
                    _deviceVm.Device.JobMon.Stop(_job);
                }
                return;
            }

            for (int i = 0; i < _items.Count; i++)
            {
                var cur = _items[i];
                var upd = items[i];

                // Check whether we need to completely reload with the new content, as the
                // address changes. This means that registers changed.
                if (cur.Index != upd.Index)
                {
                    Items = items;
                    if (updateJobMon)
                    {
                        _deviceVm.Device.JobMon.Stop(_job);
                    }
                    return;
                }

                // Values are compared by their display string. Only on a difference are Value,
                // ValueToWrite and ValueAsString copied, and this replaces any ValueToWrite typed
                // but not yet written.
                if (!cur.ValueAsString.Equals(upd.ValueAsString))
                {
                    cur.Value = upd.Value;
                    cur.ValueToWrite = upd.ValueToWrite;
                    cur.ValueAsString = upd.ValueAsString;
                }

                // Check whether we need to completely reload with the new content, as the
                // address changes. This means that registers changed.
                if (cur.SubItems.Count != upd.SubItems.Count)
                {
                    Items = items;
                    if (updateJobMon)
                    {
                        _deviceVm.Device.JobMon.Stop(_job);
                    }
                    return;
                }

                for (int j = 0; j < cur.SubItems.Count; j++)
                {
                    if (!cur.SubItems[j].ValueAsString.Equals(upd.SubItems[j].ValueAsString))
                    {
                        cur.SubItems[j].Value = upd.SubItems[j].Value;
                        cur.SubItems[j].ValueToWrite = upd.SubItems[j].ValueToWrite;
                        cur.SubItems[j].ValueAsString = upd.SubItems[j].ValueAsString;
                    }

                    // The Entry and SubEntry references are always swapped for the fresh read's
                    // objects, even when values match, so later writes go through the newest
                    // entries.
                    cur.SubItems[j].SubItem = upd.SubItems[j].SubItem;
                }

                cur.Item = upd.Item;
            }

            if (updateJobMon)
            {
                _deviceVm.Device.JobMon.Stop(_job);
            }
        }
    }

    /// <summary>
    /// State shared by register rows and bit-field rows. ValueToWrite holds the edit, and
    /// UpdateCommand calls the subclass Update, which writes it through Parent.
    /// </summary>
    public class DiagSlaveEscRegViewModelItemBase : ViewModelBase
    {
        private object _value;
        public object Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        private string _valueAsString;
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

        protected object _valueToWrite;

        public object ValueToWrite
        {
            get { return _valueToWrite; }
            set
            {
                if (_valueToWrite != value)
                {
                    _valueToWrite = value;
                    OnPropertyChanged("ValueToWrite");
                }
            }
        }

        public List<EcSlaveDiagEscReg.EnumEntry> _enumValues;
        public List<EcSlaveDiagEscReg.EnumEntry> EnumValues
        {
            get { return _enumValues; }
            set
            {
                if (_enumValues != value)
                {
                    _enumValues = value;
                    OnPropertyChanged("EnumValues");
                }
            }
        }

        public string Name { get; set; }

        public string Type { get; set; }

        public bool ReadOnly { get; set; }


        #region Commands

        private RelayCommand _updateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                return _updateCommand ??
                       (_updateCommand = new RelayCommand(param => Update(),
                                                          param => CanUpdate));
            }
        }

        /// <summary>
        /// ReadOnly is set when CreateItems builds the row and raises no change notification.
        /// </summary>
        public bool CanUpdate { get { return !ReadOnly; } }

        #endregion // Commands

        public DiagSlaveEscRegViewModel Parent { get; set; }

        protected virtual void Update()
        {
        }
    }

    public class DiagSlaveEscRegViewModelSubItem : DiagSlaveEscRegViewModelItemBase
    {
        public string Address { get; set; }

        public string Bits { get; set; }

        public EcSlaveDiagEscReg.SubEntry SubItem { get; set; }

        /// <summary>
        /// When enum choices exist and ValueToWrite is an int, the int is used as a position in
        /// EnumValues, so 2 writes EnumValues[2].Value. Otherwise ValueToWrite.ToString() is
        /// written. Parent must be set, as CreateItems does.
        /// </summary>
        protected override void Update()
        {
            var newValue = _valueToWrite.ToString();
            if (EnumValues != null && _valueToWrite is int)
            {
                newValue = EnumValues[(int)_valueToWrite].Value;
            }
            Parent.WriteItemValue(SubItem, newValue);
        }
    }

    public class DiagSlaveEscRegViewModelItem : DiagSlaveEscRegViewModelItemBase
    {
        public string Index { get; set; }

        public ObservableCollection<DiagSlaveEscRegViewModelSubItem> SubItems { get; set; }

        public EcSlaveDiagEscReg.Entry Item { get; set; }

        /// <summary>
        /// Same conversion as the sub-row, but written to the whole register entry.
        /// </summary>
        protected override void Update()
        {
            var newValue = _valueToWrite.ToString();
            if (EnumValues != null && _valueToWrite is int)
            {
                newValue = EnumValues[(int)_valueToWrite].Value;
            }
            Parent.WriteItemValue(Item, newValue);
        }
    }
}
