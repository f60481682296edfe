/*
 * Shows a slave's SoE object dictionary as a list of editable rows for one channel, read either
 * live from the slave (Online) or from its configuration (offline). Activation and refresh queue
 * OnActivationInternal on the dispatcher, and the _isRefreshPending flag decides whether it
 * reloads. Offline reads go through SoeOdHelper.CreateOd(false) and ReadItemsCfg, where a matching
 * init command overrides each entry's stored value. Online reads go through CreateOd(true) and
 * ReadItemsDiag. While the view is active, slow cyclic notifications poll the slave in the
 * background and merge the result into Items through UpdateItemsIfChanged. Rows call
 * SearchInitCommand, NewInitCommand and DeleteInitCommand to keep the slave's SoE init commands in
 * step with edits.
 */
using EcCore;
using EcEniEngine;
using EcViewModel.TreeVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using EcViewModel.DialogsVM;
using System.Collections.Concurrent;

namespace EcViewModel.ItemVM
{
    public class SoeOdViewModel : ViewModelBase
    {
        /// <summary>
        /// Job handle used to pair JobMon.Start with JobMon.Stop, so only one background poll is
        /// started at a time.
        /// </summary>
        private readonly object _job = EcGuiDevice.JobMonitor.Create("SoeOdViewModel");
        private readonly MainDialogViewModel _mainVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcDevice _device;
        private readonly SlaveViewModel _svm;
        private readonly EcSlave _slave;
        private readonly SoeOdHelper _soeOdHelper;
        /// <summary>
        /// Starts true so that the first activation loads the list; set again whenever a load fails
        /// or the data goes stale.
        /// </summary>
        private bool _isRefreshPending;
        /// <summary>
        /// One-entry cache for SearchInitCommand, keyed by reference to the last searched entry;
        /// NewInitCommand and DeleteInitCommand reset it.
        /// </summary>
        private EcSlaveCfgSoe.OdEntry _lastSearchedInitCommandSoeEntry;
        /// <summary>
        /// Count of InitCmds items when that list was last refreshed; a different count makes
        /// SearchInitCommand call Update on it again.
        /// </summary>
        private int _lastInitCommandCount;
        private InitCmdsViewModelSoeItem _lastSearchedInitCommand;
        /// <summary>
        /// Set by a row before it edits init commands, so that the next tree or tab notification,
        /// or the next background merge, is skipped once instead of rebuilding the rows.
        /// </summary>
        public bool ChangedItemValues { get; set; }

        private ObservableCollection<SoeOdViewModelItem> _items;
        public ObservableCollection<SoeOdViewModelItem> Items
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

        /// <summary>
        /// Grows with each channel seen in the init commands and is never cleared in this class.
        /// </summary>
        private List<char> _channels;
        public List<char> ChannelList
        {
            get
            {
                // Each init command's channel number maps to a letter, for example Chn 2 gives 'A'
                // + 2 = 'C', and each letter is added once.
                foreach (var initCmd in _slave.SoeData.InitCmds)
                {
                    var chn = (char)('A' + initCmd.Chn);
                    if (!_channels.Contains(chn))
                        _channels.Add(chn);
                }
                return _channels;
            }
        }

        /// <summary>
        /// Current channel number 0 to 7, read by the item builders, the init command search and
        /// the online reads. The field is static, so every SoeOdViewModel instance shares it.
        /// </summary>
        private static uint _chn;
        public char ChnSelector
        {
            get
            {
                switch (_chn)
                {
                    case 0:
                        return 'A';
                    case 1:
                        return 'B';
                    case 2:
                        return 'C';
                    case 3:
                        return 'D';
                    case 4:
                        return 'E';
                    case 5:
                        return 'F';
                    case 6:
                        return 'G';
                    case 7:
                        return 'H';
                    // Any _chn above 7 yields 'y'.
                    default:
                        return 'y';
                }
            }
            set
            {
                // A letter outside 'A' to 'H' leaves _chn unchanged, but the list is still
                // reloaded below.
                switch (value)
                {
                    case 'A':
                        _chn = 0;
                        break;
                    case 'B':
                        _chn = 1;
                        break;
                    case 'C':
                        _chn = 2;
                        break;
                    case 'D':
                        _chn = 3;
                        break;
                    case 'E':
                        _chn = 4;
                        break;
                    case 'F':
                        _chn = 5;
                        break;
                    case 'G':
                        _chn = 6;
                        break;
                    case 'H':
                        _chn = 7;
                        break;
                }
                // Forces the list to be rebuilt for the new channel, even offline where UpdateOds
                // would otherwise keep the existing Items.
                UpdateOds(true);
            }
        }

        public bool IsChannelBoxEnabled
        {
            get
            {
                // The selector is enabled only when the init commands use two or more channels.
                if (ChannelList.Count <= 1)
                    return false;
                return true;
            }
        }

        public EcEtherCatState State { get; set; }
        public bool Online { get; set; }
        public List<string> BoolEnumValues { get; set; }

        public SoeOdViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, EcSlave slave, SlaveViewModel svm)
        {
            // Two localized texts, in the order given by LangMan entries 20015 and 20016.
            BoolEnumValues = new List<string>() { LangMan[20015].Text, LangMan[20016].Text };
            _mainVm = mainVm;
            _svm = svm;
            _deviceVm = deviceVm;
            _device = slave.Device;
            _slave = slave;
            _soeOdHelper = new SoeOdHelper(slave);
            _channels = new List<char>();
            Online = false;
            _isRefreshPending = true; 
        }

        public override void OnActivation()
        { 
            // Queues the load on the dispatcher instead of running it inside the activation call.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnActivationInternal));
        }

        public override void OnRefresh()
        {
            // Clearing Items and marking a refresh pending makes OnActivationInternal do a full
            // reload.
            Items = null; 
            _isRefreshPending = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnActivationInternal));
        }

        private void OnActivationInternal()
        {
            // The flag is cleared first, so repeated activations do nothing until a failure,
            // refresh or notification sets it again.
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                if (Online)
                {
                    if (_slave == null)
                    {
                        State = _deviceVm != null ? _deviceVm.Device.GetMasterState() : EcEtherCatState.EUnknown;
                    }
                    else
                    {
                        State = _deviceVm != null ? _slave.GetSlaveStateByAddressFromCache() : EcEtherCatState.EUnknown;
                    }
                }

                if (Online)
                {
                    // UpdateOds reads the dictionary under a progress dialog. A false return
                    // clears the rows and re-arms the flag, so the next activation tries again.
                    if (!ProgressDialogViewModelHelper.Show(_mainVm, LangMan[3602].Text, new Action(UpdateOds), true))
                    {
                        if (Items != null)
                            Items.Clear();
                        _isRefreshPending = true;
                        return;
                    }
                    // Builds the rows again from whatever OdObjectsOnline holds after the dialog.
                    Items = ReadItemsDiag(this, _soeOdHelper.OdObjectsOnline, ChnSelector);

                    // An empty result also re-arms the flag, so an empty online read is retried on
                    // the next activation.
                    if ((Items == null) || (Items.Count == 0))
                    {
                        _isRefreshPending = true;
                        return;
                    }
                }
                else 
                    UpdateOds(true);
            }
        }

        public override void OnGenericDeviceNotification( NotificationCode code, object data, string msg )
        {
            switch ( code )
            {
                case NotificationCode.EMasterStateChanged:
                    if (_device != null)
                    {
                        State = (EcEtherCatState)data;
                    }
                    break;

                case NotificationCode.EConnected:
                    State = EcEtherCatState.EUnknown;
                    break;

                case NotificationCode.ESlaveStateChanged:
                    if (_slave != null)
                    {
                        State = _slave.GetSlaveStateByAddressFromCache();
                    }
                    break;

                case NotificationCode.EBusTopologyChanged:
                    if (_slave != null)
                    {
                        State = _slave.GetSlaveStateByAddressFromCache();
                        // Rows already shown while the slave is at Init or lower are marked for a
                        // reload on the next activation.
                        if ((Items != null) && State <= EcEtherCatState.EInit)
                        {
                            _isRefreshPending = true;
                        }
                    }
                    break;

                case NotificationCode.ECyclicSlowest:
                    // Polls only while online, visible, above Init and with no progress operation
                    // running.
                    if (Online && _mainVm.IsActiveView(this) && (_deviceVm != null) && (State > EcEtherCatState.EInit) && (!EcProgress.IsRunning()))
                    {
                        // The job is started before the read is scheduled. The trailing true
                        // reaches ReadItemsInBackground as paramList[0], which tells the later
                        // steps to stop the job.
                        if (_deviceVm.Device.JobMon.IsStopped(_job, 30))
                        {
                            _deviceVm.Device.JobMon.Start(_job);
                            _deviceVm.Device.ScheduleAction(false, ReadItemsInBackground, true);
                        }
                    }
                    break;

                case NotificationCode.EOnSoeOdTabChanged:
                case NotificationCode.EOnUpdateTree:
                    if (_mainVm != null && _mainVm.IsActiveView(this))
                    {
                        // Consumes the flag set by a row edit, so one notification that follows
                        // the edit leaves the rows as they are.
                        if (ChangedItemValues)
                        {
                            ChangedItemValues = false;
                            break;
                        }

                        if (_soeOdHelper.CreateOd(false))
                        {
                            var cfgOds = ReadItemsCfg();
                            // The false flag tells UpdateItemsIfChanged that no job needs
                            // stopping.
                            UpdateItemsIfChanged(new object[] { false, cfgOds });
                        }
                    }
                    else
                    {
                        _isRefreshPending = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs as an action scheduled by the device. It reads the current channel from the slave
        /// and, on success, schedules UpdateItemsIfChanged with the same job flag and the new rows,
        /// which then stops the job.
        /// </summary>
        private void ReadItemsInBackground(object[] paramList)
        {
            var startStopJobMon = (bool)paramList[0];
            if (_deviceVm == null)
                return;

            var soeOd = _soeOdHelper.OdObjectsOnline;
            if (soeOd != null)
            {
                // A failed read returns here without building rows.
                if (!soeOd.ReadOdEnties((byte)_chn, true))
                    return;

                var tmp = ReadItemsDiag(this, soeOd, ChnSelector);
                if ((tmp != null) && (_deviceVm != null))
                {
                    _deviceVm.Device.ScheduleAction(true, UpdateItemsIfChanged, startStopJobMon, tmp);
                    return;
                }
            }

            // Reached when there is no online dictionary or the rows could not be built. The job
            // is stopped here because no merge will run.
            if (startStopJobMon)
                _deviceVm.Device.JobMon.Stop(_job);
        }

        /// <summary>
        /// Merges freshly read rows into Items. paramList[0] says whether to stop the job and
        /// paramList[1] holds the new rows. Each early return stops the job when that flag is set.
        /// </summary>
        private void UpdateItemsIfChanged(object[] paramList)
        {
            var startStopJobMon = (bool)paramList[0];
            var diagObjects = (ObservableCollection<SoeOdViewModelItem>)paramList[1];

            // Results for a view that is no longer active are dropped.
            if (!_mainVm.IsActiveView(this))
            {
                if (startStopJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            if (ChangedItemValues)
            {
                ChangedItemValues = false;
                if (startStopJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            // With Items null, for example right after OnRefresh, nothing is merged and the next
            // activation loads the list.
            if ((Items == null) || (diagObjects == null))
            {
                if (startStopJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            // A change in item count replaces the list; for lists of the same size the new values
            // are copied into the existing items, so the bound rows stay in place.
            if (Items.Count != diagObjects.Count)
            {
                Items = diagObjects;
                if (startStopJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            // Rows are matched by position, not by Index, so this relies on both lists having the
            // same order.
            for (int index = 0; index < diagObjects.Count; index++)
            {
                Items[index].Value = diagObjects[index].Value;
                Items[index].ValueToWrite = diagObjects[index].ValueToWrite;
                Items[index].EnumValues = diagObjects[index].EnumValues;
                Items[index].ValueAsString = diagObjects[index].ValueAsString;
            }

            if (startStopJobMon)
                _deviceVm.Device.JobMon.Stop(_job);
        }

        /// <summary>
        /// Non-forced form, passed as the progress dialog action in OnActivationInternal.
        /// </summary>
        public void UpdateOds()
        {
            UpdateOds(false);
        }

        /// <summary>
        /// Online, each call reads the dictionary again and rebuilds Items. Offline, CreateOd only
        /// wraps the configuration entries, and Items is replaced only when there are none yet or
        /// force is true.
        /// </summary>
        public void UpdateOds(bool force)
        {
            if (Online)
            {
                if (!_soeOdHelper.CreateOd(true))
                    return;
                Items = ReadItemsDiag(this, _soeOdHelper.OdObjectsOnline, ChnSelector);
            } else {
                if (!_soeOdHelper.CreateOd(false))
                    return;
                if ((_items == null) || (force))
                    Items = ReadItemsCfg();
            }
        }

        /// <summary>
        /// Returns false when there is no device view model.
        /// </summary>
        public bool IsLocaLMaster()
        {
            if (_deviceVm == null)
                return false;
            return _deviceVm.Device.Device.IsLocalMaster();
        }

        /// <summary>
        /// Builds one row per configured entry, or an empty list when the configuration is not
        /// loaded. Value, ValueToWrite and ValueAsString come from the matching init command when
        /// there is one, otherwise from the entry itself.
        /// </summary>
        private ObservableCollection<SoeOdViewModelItem> ReadItemsCfg()
        {
            var soeOd = new ObservableCollection<SoeOdViewModelItem>();

            if (_soeOdHelper.OdObjectsOffline == null)
                return soeOd;

            foreach (var soeEntry in _soeOdHelper.OdObjectsOffline)
            {
                var soeCfgEntry = soeEntry;
                SoeOdViewModelItem item = new SoeOdViewModelItem(_deviceVm, this, soeCfgEntry.Index, soeCfgEntry.Name);

                item.Index = soeEntry.Index;
                // Replaces the hex label set by the SoeOdViewModelItem constructor with the
                // entry's IndexToWrite followed by the channel letter in parentheses.
                item.IndexAsString = soeEntry.IndexToWrite + '(' + ChnSelector + ')';
                // The three SearchInitCommand calls for one entry cost a single scan, because
                // later calls hit the reference cache.
                item.Value = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(soeEntry, SearchInitCommand(soeEntry));
                item.ValueAsString = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntryToString(soeEntry, SearchInitCommand(soeEntry));
                item.ValueToWrite = SoeOdViewModelSoeOdTypeHelper.ConvertSoeOdEntry(soeEntry, SearchInitCommand(soeEntry));
                item.EnumValues = soeEntry.EnumValues;
                item.Name = soeEntry.Name;
                item.SoeEntry = soeEntry;
                item.Chn = (byte)_chn;
                soeOd.Add(item);
            }
            return soeOd;
        }

        /// <summary>
        /// Static builder for live rows. indexOnly -1 takes every entry, and any other value keeps
        /// only entries with that Index. The channel argument only labels IndexAsString, while Chn
        /// comes from the shared _chn.
        /// </summary>
        private static ObservableCollection<SoeOdViewModelItem> ReadItemsDiag(SoeOdViewModel vm, EcSlaveDiagSoe soeOd, char channel, int indexOnly = -1)
        {
            var diagOd = new ObservableCollection<SoeOdViewModelItem>();

            if ((soeOd == null) || (soeOd.OdEntries == null))
                return diagOd;

            foreach (var soeEntry in soeOd.OdEntries)
            {
                if ((indexOnly == -1) || (soeEntry.Index == indexOnly))
                {
                    SoeOdViewModelItem item = new SoeOdViewModelItem(vm._deviceVm, vm, soeEntry.Index, soeEntry.Name);

                    item.Index = soeEntry.Index;
                    item.IndexAsString = soeEntry.IndexToWrite + '(' + channel + ')';
                    item.Value = soeEntry.Value;
                    item.ValueAsString = soeEntry.ValueAsString;
                    // ValueToWrite starts at the live value, so the edit field opens with what the
                    // slave reported.
                    item.ValueToWrite = soeEntry.Value;
                    item.EnumValues = soeEntry.EnumValues;
                    item.Name = soeEntry.Name;
                    item.SoeEntry = soeEntry;
                    item.Chn = (byte)_chn;
                    
                    diagOd.Add(item);
                }
            }
            return diagOd;
        }

        /// <summary>
        /// Writes through the online dictionary created by the last successful CreateOd(true), and
        /// passes its error code and text back unchanged.
        /// </summary>
        public bool UpdateEntryToSlave(byte chn, EcSlaveDiagSoe.OdEntry subEntry, object valueToWrite, out uint errorCode, out string errorText)
        {
            if (_soeOdHelper.UpdateEntryToSlave(chn, subEntry, valueToWrite, out errorCode, out errorText))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the SoE init command whose Idn equals the entry's Index and whose Chn equals the
        /// current channel, or null when there is none, no slave view model or no entry.
        /// </summary>
        public InitCmdsViewModelSoeItem SearchInitCommand(EcSlaveCfgSoe.OdEntry soeEntry)
        {
            if (_svm == null)
                return null;

            if (soeEntry == null)
                return null;

            // Repeated lookups for the same entry object return the cached result without
            // scanning.
            if (ReferenceEquals(_lastSearchedInitCommandSoeEntry, soeEntry))
                return _lastSearchedInitCommand;

            var initCmdViewModel = (InitCmdsViewModel)_svm.ViewModels["InitCmds"];
            // Refreshes the InitCmds view model when it has no items or its item count has changed
            // since the last refresh.
            if ((initCmdViewModel.Items == null) || (_lastInitCommandCount != initCmdViewModel.Items.Count))
            {
                initCmdViewModel.Update();
                _lastInitCommandCount = initCmdViewModel.Items.Count;
            }

            // Records the entry and clears the result before the scan, so a miss is cached as
            // null.
            _lastSearchedInitCommandSoeEntry = soeEntry;
            _lastSearchedInitCommand = null;
            foreach (var cmd in initCmdViewModel.Items)
            {
                var soeCmd = cmd as InitCmdsViewModelSoeItem;
                if (soeCmd != null)
                {
                    var tmpCmd = cmd.InitCmdObject as EcSlaveCfgSoe.InitCmd;
                    if ((tmpCmd != null)
                        && (soeEntry.Index == tmpCmd.Idn)
                        && (_chn == tmpCmd.Chn))
                    {
                        _lastSearchedInitCommand = soeCmd;
                        break;
                    }
                }
            }

            return _lastSearchedInitCommand;
        }

        /// <summary>
        /// Adds an init command for this entry on the current channel, using the entry name as
        /// comment and EPs as transition. It then refreshes the InitCmds list and clears the cache
        /// so that the search below finds the new command.
        /// </summary>
        public InitCmdsViewModelSoeItem NewInitCommand(EcSlaveCfgSoe.OdEntry soeEntry)
        {
            var soeInitCmd = new EcSlaveCfgSoe.InitCmd() { Idn = soeEntry.Index, Chn = _chn, Comment = soeEntry.Name };
            soeInitCmd.Transition.Add(EcSlaveCfgInitCmd.ETransition.EPs);

            _slave.SoeData.AddInitCmd(soeInitCmd);
            ((InitCmdsViewModel)_svm.ViewModels["InitCmds"]).Update();
            _lastSearchedInitCommandSoeEntry = null;
            _lastSearchedInitCommand = null;
            return SearchInitCommand(soeEntry);
        }

        /// <summary>
        /// Removes the entry's init command, if one exists, from the slave's SoE data and the
        /// InitCmds list. The cache is cleared so later lookups scan again.
        /// </summary>
        public void DeleteInitCommand(EcSlaveCfgSoe.OdEntry soeEntry)
        {
            var initCommand = SearchInitCommand(soeEntry);
            if (initCommand == null)
                return;

            var tmpInitCmd = initCommand.InitCmdObject as EcSlaveCfgSoe.InitCmd;
            if (tmpInitCmd != null)
            {
                _slave.SoeData.RemoveInitCmd(tmpInitCmd);
                ((InitCmdsViewModel)_svm.ViewModels["InitCmds"]).Update();
            }
            _lastSearchedInitCommandSoeEntry = null;
            _lastSearchedInitCommand = null;
        }

        /// <summary>
        /// Holds the dictionary objects for one slave: the live diagnostic one and a read-only view
        /// of the configured entries.
        /// </summary>
        private class SoeOdHelper
        {
            private readonly EcSlave _slave;
            public ReadOnlyCollection<EcSlaveCfgSoe.OdEntry> OdObjectsOffline { get; private set; }
            public EcSlaveDiagSoe OdObjectsOnline { get; private set; }

            public SoeOdHelper(EcSlave slave)
            {
                _slave = slave;
            }

            /// <summary>
            /// For online, reads the entries for the current channel and replaces OdObjectsOnline
            /// only when creation and reading both succeed, so a failed read keeps the previous
            /// dictionary. Offline always succeeds.
            /// </summary>
            public bool CreateOd(bool online)
            {
                if (online)
                {
                    var soeOd = EcSlaveDiagSoe.Create(_slave);
                    if (soeOd == null)
                        return false;
                    if (!soeOd.ReadOdEnties((byte)_chn, true))
                        return false;
                    OdObjectsOnline = soeOd;
                    return true;
                }
                else
                {
                    OdObjectsOffline = _slave.SoeData.OdEntries.AsReadOnly();
                    return true;
                }
            }

            public bool UpdateEntryToSlave(byte chn, EcSlaveDiagSoe.OdEntry entry, object valueToWrite, out uint errorCode, out string errorText)
            {
                return OdObjectsOnline.WriteOdEntry(chn, entry, valueToWrite, out errorCode, out errorText);
            }
        }
    }
}
