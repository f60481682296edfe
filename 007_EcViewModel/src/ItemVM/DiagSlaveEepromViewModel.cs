/*
 * Shows a slave's diagnostic EEPROM entries as a list of item view models, loads them when the
 * view is activated, refreshed or the slave's state changes, and writes single values back. Every
 * read goes through EcCore.EcSlaveDiagEeprom: ReadItemsInBackground reads, CreateItems turns
 * entries into items, and UpdateItemsIfChanged either replaces Items or patches the existing items
 * by Index. Reads triggered by state changes are bracketed by the job monitor entry _job, which is
 * started before scheduling and stopped on every path that ends the read. While the slave is
 * assigned to PDI and not in INIT, activation, refresh and notifications skip reading, and
 * IsAssignToPdi reports Visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using static EcViewModel.EcGuiDevice;

using EcResources;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;



namespace EcViewModel.ItemVM
{
    public class DiagSlaveEepromViewModel : ViewModelBase
    {
        /// <summary>
        /// A new EcSlaveDiagEeprom is created from this slave for each read or write; no EEPROM
        /// object is kept between calls.
        /// </summary>
        private readonly EcCore.EcSlave _slave;

        private ObservableCollection<DiagSlaveEepromViewModelItem> _items;

        /// <summary>
        /// Re-entry guard for Update: a second call made while the progress dialog call is still
        /// running returns at once.
        /// </summary>
        private bool _updateInProgress;

        /// <summary>
        /// OnGenericDeviceNotification schedules a read only while JobMon reports this job stopped.
        /// </summary>
        private readonly object _job = JobMonitor.Create("DiagSlaveEepromViewModel");

        #region Commands
        private ICommand _loadEeprom;
        public ICommand LoadEepromCommand
        {
            get
            {
                if (_loadEeprom == null)
                {
                    _loadEeprom = new RelayCommand(param =>
                        LoadEeprom()
                        );
                }
                return _loadEeprom;
            }
        }
        #endregion


        public DeviceViewModel DeviceVm { get; private set; }
        public ObservableCollection<DiagSlaveEepromViewModelItem> Items
        {
            get { return _items; }
            set
            {
                if (!Equals(_items, value))
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }
        /// <summary>
        /// Visible exactly when CheckAssignToPdi is true, which is also when every load path
        /// returns without reading; otherwise Collapsed.
        /// </summary>
        public Visibility IsAssignToPdi
        {
            get
            {
                if (CheckAssignToPdi())
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }


        public DiagSlaveEepromViewModel(DeviceViewModel deviceVm, EcCore.EcSlave slave)
        {
            DeviceVm = deviceVm;
            _slave = slave;
        }

        public override void OnActivation()
        {
            // When assigned to PDI outside INIT, activation stops here, before base.OnActivation
            // and without loading.
            if (CheckAssignToPdi())
            {
                return;
            }
            base.OnActivation();

            // Loads only while the list is missing or empty; BeginInvoke queues Update on the
            // current dispatcher, so it runs after OnActivation returns rather than inside it.
            if (Items == null || Items.Count == 0)
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                dispatcher.BeginInvoke(new Action(() => Update()), null);
            }
        }

        public override void OnRefresh()
        {
            if (CheckAssignToPdi())
            {
                return;
            }
            Update();
        }

        public bool WriteItemValue(EcCore.EcSlaveDiagEeprom.Entry item, object newValue)
        {
            // On success the whole list is reread through Update so the display shows the device's
            // values; on failure the master error is shown and the list stays as it was.
            var diagEepromData = EcCore.EcSlaveDiagEeprom.Create(_slave);
            if (diagEepromData.Write(item, newValue))
            {
                Update();
                return true;
            }
            else
            {
                DeviceVm.ShowMasterError(3411);
            }

            return false;
        }


        #region Methods
        public void Update()
        {
            if (_updateInProgress)
            {
                return;
            }

            _updateInProgress = true;
            // The read runs inside a progress dialog with stopJobMonitorAfterUpdate false, so this
            // path never stops _job.
            ProgressDialogViewModelHelper.Show(DeviceVm.MainDialogVm, LangMan[3412].Text, () =>
            {
                ReadItemsInBackground(new object[] { false });
            });
            _updateInProgress = false;
        }

        private bool CheckAssignToPdi()
        {
            // Example: AssignToPdi set and cached state EInit gives false; AssignToPdi set and any
            // other cached state gives true; AssignToPdi clear always gives false.
            if (_slave.SettingsData.Settings.AssignToPdi && _slave.GetSlaveStateByAddressFromCache() != EcCore.EcEtherCatState.EInit)
            {
                return true;
            }
            return false;
        }

        public override void OnGenericDeviceNotification(EcCore.NotificationCode code, object data, string msg)
        {
            // Only a slave state change, on the currently active view and outside PDI assignment,
            // triggers a reread.
            if (code != EcCore.NotificationCode.ESlaveStateChanged)
            {
                return;
            }
            if (!DeviceVm.MainDialogVm.IsActiveView(this))
            {
                return;
            }
            if (CheckAssignToPdi())
            {
                return;
            }

            // Start is called before ScheduleAction, so a later notification sees the job as
            // started and schedules nothing until the read stops it.
            if (!EcEniEngine.EcProgress.IsRunning() && DeviceVm.Device.JobMon.IsStopped(_job, 5))
            {
                DeviceVm.Device.JobMon.Start(_job);
                DeviceVm.Device.ScheduleAction(false, ReadItemsInBackground, new object[] { true });
            }
        }

        private void ReadItemsInBackground(object[] paramList)
        {
            // paramList[0] tells whether this read must stop _job: Update passes false,
            // state-change notifications pass true.
            var stopJobMonitorAfterUpdate = (bool)paramList[0];
            var diagEepromData = EcCore.EcSlaveDiagEeprom.Create(_slave);

            // A failed read falls through to the Stop below, so a job started for it is not left
            // running.
            if (diagEepromData.Read())
            {
                var itmes = CreateItems(this, diagEepromData);
                if (itmes != null)
                {
                    // On success the merge is handed back through ScheduleAction with the flag,
                    // and UpdateItemsIfChanged does the Stop instead.
                    DeviceVm.Device.ScheduleAction(true, UpdateItemsIfChanged, new object[] { stopJobMonitorAfterUpdate, itmes });
                    return;
                }
            }

            // stop job monitoring after conversion in case of error
            if (stopJobMonitorAfterUpdate)
            {
                DeviceVm.Device.JobMon.Stop(_job);
            }
        }

        /// <summary>
        /// Copies each entry's Value into both Value and ValueToWrite, so the edit field starts at
        /// the current value; a null eepromData gives an empty collection. Index is the offset as
        /// 0x plus four uppercase hex digits, e.g. offset 28 becomes 0x001C.
        /// </summary>
        public static ObservableCollection<DiagSlaveEepromViewModelItem> CreateItems(DiagSlaveEepromViewModel vm, EcCore.EcSlaveDiagEeprom eepromData)
        {
            var items = new ObservableCollection<DiagSlaveEepromViewModelItem> { };

            if(eepromData == null)
            {
                return items;
            }
            foreach (var item in eepromData.Entries)
            {
                var vmItem = new DiagSlaveEepromViewModelItem
                {
                    Parent = vm,
                    Item = item,

                    Index = $"0x{item.Offset:X4}",
                    Name = item.Name,
                    Value = item.Value,
                    ValueToWrite = item.Value,
                    ValueAsString = item.ValueAsString,
                    Type = item.Type
                };

                // mailbox protocol: value to string
                if (vmItem.Index == "0x001C")
                {
                    // Convert.ToByte throws for values above 255 or not convertible; 0 keeps the
                    // plain ValueAsString. Example: Value 12 gives "12 (CoE; FoE)".
                    var val = Convert.ToByte(vmItem.Value);
                    if (val > 0)
                    {
                        vmItem.ValueAsString = $"{vmItem.Value} ({GenerateProtocols(val)})";
                    }
                }
                items.Add(vmItem);
            }

            return items;
        }

        /// <summary>
        /// Names bits 0 to 5 in ascending bit order separated by "; "; higher bits are ignored and
        /// a value with none of them set gives an empty string. Example: 0x03 gives "AoE; EoE".
        /// </summary>
        private static string GenerateProtocols(byte value)
        {
            var ret = "";

            if ((value & 0x01) != 0)
            {
                ret += "AoE";
            }
            if ((value & 0x02) != 0)
            {
                if(ret != "")
                {
                    ret += "; ";
                }
                ret += "EoE";
            }
            if ((value & 0x04) != 0)
            {
                if(ret != "")
                {
                    ret += "; ";
                }
                ret += "CoE";
            }
            if ((value & 0x08) != 0)
            {
                if (ret != "")
                {
                    ret += "; ";
                }
                ret += "FoE";
            }
            if ((value & 0x10) != 0)
            {
                if (ret != "")
                {
                    ret += "; ";
                }
                ret += "SoE";
            }
            if ((value & 0x20) != 0)
            {
                if (ret != "")
                {
                    ret += "; ";
                }
                ret += "VoE";
            }

            return ret;
        }

        private void UpdateItemsIfChanged(object[] paramList)
        {
            var stopJobMonitorAfterUpdate = (bool)paramList[0];
            var newItems = (ObservableCollection<DiagSlaveEepromViewModelItem>)paramList[1];

            // With no list yet, or a different entry count, the new collection replaces Items
            // wholesale.
            if (_items == null)
            {
                Items = newItems;
                // stop monitoring after update
                if (stopJobMonitorAfterUpdate)
                {
                    DeviceVm.Device.JobMon.Stop(_job);
                }
                return;
            }

            if (_items.Count != newItems.Count)
            {
                Items = newItems;
                // stop monitoring after update
                if (stopJobMonitorAfterUpdate)
                {
                    DeviceVm.Device.JobMon.Stop(_job);
                }
                return;
            }

            // Same count: the existing item objects are kept and patched by matching Index, so
            // only the changed properties raise notifications. An item whose ValueAsString is
            // unchanged is left alone, and one with no match in newItems keeps its old values.
            foreach (var item in _items)
            {
                foreach (var itemN in newItems)
                {
                    if (item.Index != itemN.Index)
                    {
                        continue;
                    }

                    if (item.ValueAsString.Equals(itemN.ValueAsString))
                    {
                        break;
                    }

                    item.Value = itemN.Value;
                    item.ValueToWrite = itemN.ValueToWrite;
                    item.ValueAsString = itemN.ValueAsString;
                    break;
                }
            }

            // stop monitoring after update
            if (stopJobMonitorAfterUpdate)
            {
                // Every branch ends with this conditional Stop, pairing the Start made in
                // OnGenericDeviceNotification.
                DeviceVm.Device.JobMon.Stop(_job);
            }
        }

        /// <summary>
        /// Unlike Update, this reads on the calling thread without a progress dialog or job monitor
        /// and replaces Items instead of merging; only a Yes answer proceeds.
        /// </summary>
        private void LoadEeprom()
        {
            // Return unless the confirmation is answered with Yes
            if (ServiceLocator.Resolve<IDialogService>().ShowMessageBox(DeviceVm.MainDialogVm,
                    LangMan[3436].Text, EcCore.EcDefaultSettings.ProductName,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // set slave state: INIT
            if (!_slave.SetSlaveStateByAddress(EcCore.EcEtherCatState.EInit))
            {
                // If switching the slave to INIT fails, nothing is read and no error is shown.
                return;
            }

            var diagEepromData = EcCore.EcSlaveDiagEeprom.Create(_slave);
            if (diagEepromData.Read())
            {
                var itmes = CreateItems(this, diagEepromData);
                if (itmes != null)
                {
                    Items = itmes;
                }
            }
        }
        #endregion
    }
}
