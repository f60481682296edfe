/*
 * Shows the object dictionary of either the master device or one slave as rows of
 * CoeOdViewModelItem with nested CoeOdViewModelSubItem entries. The nested CoeOdHelper holds the
 * data source. Online, it reads entries through EcSlaveDiagCoe. Offline, in slave mode only, it
 * wraps the slave's configured entries and can narrow them by PDO-mapping flags. The outer class
 * turns those entries into rows, can reduce them to ESetting-flagged rows, and keeps them current.
 * A slower cyclic notification rereads the dictionary in a scheduled background action, and
 * UpdateItemsIfChanged then merges the result into the existing rows. Writes and first-expand
 * loads refresh a single index and set ChangedItemValues, which makes the next merge or tab reload
 * skip once. _isRefreshPending ties activation, refresh and the state notifications together so
 * that a failed or empty load is retried on the next activation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EcCore;
using EcEniEngine;
using EcResources;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// Online, SdoInfo and IsFiltered are public settable flags read on every load path. Online
    /// starts false, so until a caller sets it only the configuration path runs, and in master mode
    /// that path shows nothing.
    /// </summary>
    public class CoeOdViewModel : ViewModelBase
    {
        /// <summary>
        /// Master mode is chosen by the constructor that takes a device, which leaves _slave null;
        /// the other constructor gives slave mode. The helper keeps the most recently created
        /// online dictionary and the offline entry list between calls.
        /// </summary>
        private class CoeOdHelper
        {
            private readonly EcDevice _device;
            private readonly EcSlave _slave;
            /// <summary>
            /// Fixed at construction. It only affects the offline list through
            /// FilteredOdObjectsOffline; online entries are not filtered here.
            /// </summary>
            private readonly CoeOdFilter _filter;
            public ReadOnlyCollection<EcSlaveCfgCoe.OdEntry> OdObjectsOffline { get; private set; }
            /// <summary>
            /// Recomputed on every read, so each access walks all offline objects again. It yields
            /// an empty list while OdObjectsOffline is still null.
            /// </summary>
            public List<Filtered> FilteredOdObjectsOffline { get { return FilterObjects(OdObjectsOffline); } }
            /// <summary>
            /// Replaced only after a successful read in CreateOd, or created on demand by
            /// UpdateSubIndices. A failed read leaves the previous dictionary in place.
            /// </summary>
            public EcSlaveDiagCoe OdObjectsOnline { get; private set; }
            private bool IsMasterOd { get { return _slave == null; } }
            public bool IsSlaveOd { get { return _slave != null; } }

            public CoeOdHelper(EcDevice device, CoeOdFilter filter)
            {
                _device = device;
                _slave = null;
                _filter = filter;
            }

            public CoeOdHelper(EcSlave slave, CoeOdFilter filter)
            {
                _device = null;
                _slave = slave;
                _filter = filter;
            }

            /// <summary>
            /// In slave mode this only wraps the configured entries. In master mode CreateOd
            /// ignores the online flag and reads the device online anyway.
            /// </summary>
            public bool CreateOfflineOd()
            {
                return CreateOd(false, false, false);
            }

            public bool CreateOnlineOd(bool mixed, bool isFiltered)
            {
                return CreateOd(true, mixed, isFiltered);
            }

            /// <summary>
            /// The master branch always reads the device with mixed mode off and the second
            /// ReadOdEnties flag true, whatever the arguments. In slave mode, online reads pass
            /// mixedOd through, and isfiltered selects false for the second flag instead of true.
            /// </summary>
            private bool CreateOd(bool online, bool mixedOd, bool isfiltered = false)
            {
                if (IsMasterOd)
                {
                    var ecOd = EcSlaveDiagCoe.CreateForDevice(_device);

                    if (ecOd == null)
                        return false;

                    if (!ecOd.ReadOdEnties(false, true))
                        return false;

                    // Assigned only after ReadOdEnties succeeded, so callers never see a half-read
                    // dictionary from this call.
                    OdObjectsOnline = ecOd;

                    return true;
                }
                else
                {
                    if (online)
                    {
                        var ecOd = EcSlaveDiagCoe.Create(_slave);
                        if (ecOd == null)
                            return false;

                        if (isfiltered)
                        {
                            if (!ecOd.ReadOdEnties(mixedOd, false))
                                return false;
                        }
                        else
                        {
                            if (!ecOd.ReadOdEnties(mixedOd, true))
                                return false;
                        }

                        OdObjectsOnline = ecOd;
                        return true;
                    }
                    else
                    {
                        // Offline creation cannot fail once the slave exists; it exposes the
                        // slave's configured CoE entries read-only.
                        OdObjectsOffline = _slave.CoeData.OdEntries.AsReadOnly();
                        return true;
                    }
                }
            }

            /// <summary>
            /// Creates the dictionary lazily if none exists yet. It then refreshes the values of
            /// the one object index before re-reading the entry list, so OdEntries carries the new
            /// values. If either step fails it returns false, but a newly created dictionary stays
            /// stored.
            /// </summary>
            public bool UpdateSubIndices(uint index, bool mixedOd, bool onFirstRowExpandOnly, bool useProgress)
            {
                if (IsMasterOd)
                {
                    if (OdObjectsOnline == null)
                    {
                        var ecOd = EcSlaveDiagCoe.CreateForDevice(_device);
                        if (ecOd == null)
                            return false;

                        OdObjectsOnline = ecOd;
                    }

                    // The master path re-reads with mixed mode off, like CreateOd; the slave path
                    // below passes mixedOd.
                    if (!OdObjectsOnline.UpdateValuesOfOdEntry(index, onFirstRowExpandOnly, useProgress))
                        return false;

                    if (!OdObjectsOnline.ReadOdEnties(false, true))
                        return false;

                    return true;
                }
                else
                {
                    if (OdObjectsOnline == null)
                    {
                        var ecOd = EcSlaveDiagCoe.Create(_slave);
                        if (ecOd == null)
                            return false;

                        OdObjectsOnline = ecOd;
                    }

                    if (!OdObjectsOnline.UpdateValuesOfOdEntry(index, onFirstRowExpandOnly, useProgress))
                        return false;

                    if (!OdObjectsOnline.ReadOdEnties(mixedOd, true))
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// Precondition: an online dictionary must already exist, because OdObjectsOnline is
            /// used without a null check. Error code and text come straight from WriteOdEntry.
            /// </summary>
            public bool UpdateEntryToSlave(EcSlaveDiagCoe.OdSubEntry subEntry, object valueToWrite, out uint errorCode, out string errorText)
            {
                return OdObjectsOnline.WriteOdEntry(subEntry, valueToWrite, out errorCode, out errorText);
            }

            /// <summary>
            /// An object stays when at least one of its sub-entries passes FilterEntry. Its first
            /// sub-entry is always kept and the rest only if they pass. Example with ERx: sub 0 has
            /// no flags, sub 1 is Rx-mapped, sub 2 is not. Sub 1 keeps the object, and the kept
            /// list becomes [sub 0, sub 1].
            /// </summary>
            private List<Filtered> FilterObjects(ReadOnlyCollection<EcSlaveCfgCoe.OdEntry> coeOdObjects)
            {
                var tmpData = new List<Filtered>();
                if (coeOdObjects == null)
                    return tmpData;

                foreach (var coe in coeOdObjects)
                {
                    if (!FilterObject(coe))
                    {
                        var filteredData = new Filtered { Index = coe, SubEntries = new List<EcSlaveCfgCoe.OdSubEntry>() };
                        var index = 0;
                        foreach (var subEntry in coe.SubEntries)
                        {
                            // The post-increment is 0 only on the first pass, so the first
                            // sub-entry is kept unconditionally. ReadItemsCfg later uses it as the
                            // row's own value.
                            if (index++ == 0 || !FilterEntry(subEntry))
                            {
                                filteredData.SubEntries.Add(subEntry);
                            }
                        }

                        tmpData.Add(filteredData);
                    }
                }
                return tmpData;
            }

            /// <summary>
            /// Returns true to drop the object. With ENone nothing is dropped; with any other
            /// filter an object without sub-entries is dropped, because go stays false.
            /// </summary>
            private bool FilterObject(EcSlaveCfgCoe.OdEntry coe)
            {
                if (_filter != CoeOdFilter.ENone)
                {
                    var go = false;
                    foreach (var subEntry in coe.SubEntries)
                    {
                        if (!FilterEntry(subEntry))
                        {
                            go = true;
                            break;
                        }
                    }
                    if (!go)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Returns true when the entry is excluded. ENone and EMaster match no branch and
            /// therefore keep every entry.
            /// </summary>
            private bool FilterEntry(EcSlaveCfgCoe.OdSubEntry entry)
            {
                if (_filter != CoeOdFilter.ENone)
                {
                    if (_filter == CoeOdFilter.ETxRx)
                    {
                        // ETxRx keeps an entry that is mapped in either direction. Only entries
                        // with neither mapping flag are excluded.
                        if (!entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ETxPdoMapping) && !entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ERxPdoMapping))
                            return true;
                    }
                    else if (_filter == CoeOdFilter.ERx)
                    {
                        if (!entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ERxPdoMapping))
                            return true;
                    }
                    else if (_filter == CoeOdFilter.ETx)
                    {
                        if (!entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ETxPdoMapping))
                            return true;
                    }
                    else if (_filter == CoeOdFilter.EReadOnly)
                    {
                        // EReadOnly keeps an entry only when it carries ETxPdoMapping; every other
                        // entry is excluded.
                        if (entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ETxPdoMapping) || entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ETxPdoMapping) ||
                            entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ETxPdoMapping))
                            return false;
                        return true;
                    }
                    else if (_filter == CoeOdFilter.EWriteOnly)
                    {
                        // EWriteOnly keeps an entry only when it carries ERxPdoMapping; every
                        // other entry is excluded.
                        if (entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ERxPdoMapping) || entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ERxPdoMapping) ||
                            entry.Flags.Contains(EcEniSlaveCoe.ECoeOdFlags.ERxPdoMapping))
                            return false;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The values after EMaster number on automatically, from 2 for ETx to 6 for EWriteOnly.
        /// </summary>
        public enum CoeOdFilter
        {
            ENone = 0,
            EMaster = 1,
            ETx,
            ERx,
            ETxRx,
            EReadOnly,
            EWriteOnly
        }

        private readonly MainDialogViewModel _mainVm;
        private readonly DeviceViewModel _deviceVm;
        private readonly EcDevice _device;
        private readonly SlaveViewModel _svm;
        private readonly EcSlave _slave;
        /// <summary>
        /// Single data source for this view. Its mode matches whether _slave is set.
        /// </summary>
        private readonly CoeOdHelper _coeOdHelper;
        /// <summary>
        /// One monitor handle per instance that keeps background reads from overlapping.
        /// ECyclicSlower starts a read only when the handle reports stopped, and the read path
        /// stops it again on each of its exits.
        /// </summary>
        private readonly object _job = EcGuiDevice.JobMonitor.Create("CoeOdViewModel");
        /// <summary>
        /// OnActivationInternal reloads only while this is true and clears it first. Failure paths,
        /// empty results, state drops and tab changes while inactive set it again.
        /// </summary>
        private bool _isRefreshPending;
        /// <summary>
        /// Single-entry cache for SearchInitCommand: the last sub-entry looked up and the match
        /// found for it. A null match is cached as well.
        /// </summary>
        private EcSlaveCfgCoe.OdSubEntry _lastSearchedInitCommandCoeEntry;
        /// <summary>
        /// Size of the init command list at its last Update. A different count makes
        /// SearchInitCommand call Update again.
        /// </summary>
        private int _lastInitCommandCount;
        private InitCmdsViewModelCoeItem _lastSearchedInitCommand;
        private ObservableCollection<CoeOdViewModelItem> _items;
        /// <summary>
        /// Last row object handed over by the view for first-expand loading.
        /// </summary>
        private object _onFirstRowExpand;
        private RelayCommand _exportCommand;
        private RelayCommand _filterSettingFlag;

        public ICommand ExportToXmlCommand
        {
            get
            {
                // Created once on first access. The command is enabled only while Online, and the
                // bool returned by ExportToXml is discarded.
                return _exportCommand ?? (_exportCommand = new RelayCommand(param =>
                {
                    ExportToXml();
                }, param => CanExportToXml));
            }
        }

        public ICommand FilterSettingFlagCommand
        {
            get
            {
                // Always enabled. Running it forces a rebuild of the rows.
                return _filterSettingFlag ?? (_filterSettingFlag = new RelayCommand(param =>
                {
                    FilterSettingFlag();
                }, param => CanFilterSettingFlag));
            }
        }

        /// <summary>
        /// Set after a single index has been refreshed. The next UpdateItemsIfChanged or tab-change
        /// reload resets it and skips that round instead of replacing the rows.
        /// </summary>
        public bool ChangedItemValues { get; set; }
        /// <summary>
        /// Turns on the ESetting-only row filter, and online selects the ReadOdEnties variant with
        /// false as second flag.
        /// </summary>
        public bool IsFiltered { get; set; }

        public ObservableCollection<CoeOdViewModelItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Compares by reference, so assigning the same collection raises no change, while
                // a new collection with equal contents does.
                if (!ReferenceEquals(_items, value))
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        public object OnFirstRowExpand
        {
            get { return _onFirstRowExpand; }
            // While online, a CoeOdViewModelItem handed in here has its sub-indices loaded under a
            // progress dialog and its row refreshed. Any other value, or offline use, is only
            // stored. !SdoInfo is passed as the mixed-mode flag.
            set
            {
                if (!ReferenceEquals(_onFirstRowExpand, value))
                {
                    _onFirstRowExpand = value;

                    var tmpItem = _onFirstRowExpand as CoeOdViewModelItem;
                    if (tmpItem != null && Online)
                    {
                        var result = false;
                        ProgressDialogViewModelHelper.Show(_mainVm, _mainVm.LangMan[ELangPart.DATA_TREE_COEOD_LOAD_SUBINDICES].Text,
                            () =>
                            {
                                // The dialog action writes result through the closure; it is
                                // checked after Show returns.
                                result = _coeOdHelper.UpdateSubIndices(tmpItem.Index, !SdoInfo, true, true);
                            }, false);
                        if (result)
                        {
                            // Replaces or inserts only this index's row and sets
                            // ChangedItemValues.
                            UpdateSubIndices((int) tmpItem.Index);
                        }
                    }

                    OnPropertyChanged("OnFirstRowExpand");
                }
            }
        }

        public bool CanFilterSettingFlag
        {
            get { return true; }
        }

        public bool CanExportToXml
        {
            get { return Online; }
        }

        public bool IsFilterVisible
        {
            get { return _coeOdHelper.IsSlaveOd; }
        }

        /// <summary>
        /// The export button needs an online connection, SDO info, slave mode and the slave's
        /// online-OD feature.
        /// </summary>
        public bool IsExportOdVisible
        {
            get { return Online && SdoInfo && _coeOdHelper.IsSlaveOd && _slave != null && _slave.IsSupported(EcSlave.EFeature.ECoeOnlineOd); }
        }

        public EcEtherCatState State { get; set; }
        public bool Online { get; set; }
        public bool SdoInfo { get; set; }
        public List<String> BoolEnumValues { get; set; }

        public bool UseLoadOnFirstExpand
        {
            get { return Online; }
        }

        public MainDialogViewModel MainDialogViewModel
        {
            get
            {
                return _mainVm;
            }
        }

        /// <summary>
        /// Master mode: _svm stays null, so SearchInitCommand finds nothing. deviceVm must not be
        /// null, because its Device is read at once.
        /// </summary>
        public CoeOdViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, CoeOdFilter filter = CoeOdFilter.ENone)
        {
            // Localized true/false captions in that order, for boolean value pickers.
            BoolEnumValues = new List<string>(new string[]
                {
                    LangMan[ELangPart.COMMON_TRUE].Text,
                    LangMan[ELangPart.COMMON_FALSE].Text
                });
            _mainVm = mainVm;
            _deviceVm = deviceVm;
            _device = deviceVm.Device.Device;
            _slave = null;
            _coeOdHelper = new CoeOdHelper(_device, filter);
            Online = false;
            _isRefreshPending = true;
        }

        /// <summary>
        /// Slave mode: the device is taken from the slave itself rather than from deviceVm, and svm
        /// gives access to the InitCmds view model.
        /// </summary>
        public CoeOdViewModel(MainDialogViewModel mainVm, DeviceViewModel deviceVm, EcSlave slave, SlaveViewModel svm, CoeOdFilter filter = CoeOdFilter.ENone)
        {
            BoolEnumValues = new List<string>(new string[]
                {
                    LangMan[ELangPart.COMMON_TRUE].Text,
                    LangMan[ELangPart.COMMON_FALSE].Text
                });
            _mainVm = mainVm;
            _svm = svm;
            _deviceVm = deviceVm;
            _device = slave.Device;
            _slave = slave;
            _coeOdHelper = new CoeOdHelper(slave, filter);
            Online = false;
            _isRefreshPending = true;
        }

        public override void OnActivation()
        {
            // Queues the load on the current thread's dispatcher, so it runs after the activation
            // call has returned.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnActivationInternal), null);
        }

        public override void OnRefresh()
        {
            // Clearing Items first makes the view empty until the queued reload has run.
            Items = null;
            _isRefreshPending = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(OnActivationInternal), null);
        }

        /// <summary>
        /// The flag is cleared before loading, so only an explicit failure path re-arms it. Online,
        /// it refreshes State, loads under a progress dialog and rebuilds the rows from the
        /// helper's dictionary. Offline, it forces a rebuild from the configuration.
        /// </summary>
        private void OnActivationInternal()
        {
            if (_isRefreshPending)
            {
                _isRefreshPending = false;

                if (Online)
                {
                    if (_slave == null)
                    {
                        // Master mode reads the live master state; without a device view model the
                        // state is EUnknown.
                        State = _deviceVm != null ? _deviceVm.Device.GetMasterState() : EcEtherCatState.EUnknown;
                    }
                    else
                    {
                        // Slave mode uses the cached slave state. The _deviceVm check only decides
                        // between that and EUnknown.
                        State = _deviceVm != null ? _slave.GetSlaveStateByAddressFromCache() : EcEtherCatState.EUnknown;
                    }
                }

                if (Online)
                {
                    // Passes the UpdateOds() overload as the dialog action. If the dialog reports
                    // failure, the rows are emptied and the next activation tries again.
                    if (!ProgressDialogViewModelHelper.Show(_mainVm, LangMan[ELangPart.DATA_TREE_COEOD_LOAD].Text, UpdateOds, true))
                    {
                        if (Items != null)
                            Items.Clear();
                        _isRefreshPending = true;
                        return;
                    }

                    // Rebuilt from whatever dictionary UpdateOds left in the helper, then filtered
                    // when IsFiltered is set.
                    Items = ReadItemsDiag(this, _coeOdHelper.OdObjectsOnline);
                    if (IsFiltered)
                    {
                        Items = Filter(Items);
                    }

                    // An empty online result re-arms the flag, so the next activation reads again.
                    if (Items == null || Items.Count == 0)
                    {
                        _isRefreshPending = true;
                        return;
                    }
                }
                else
                {
                    UpdateOds(true);
                }
            }
        }

        /// <summary>
        /// data depends on the code: EBusScanFinished expects a boxed bool, and EMasterStateChanged
        /// expects a boxed EcEtherCatState; the casts throw on anything else.
        /// </summary>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            switch (code)
            {
                case NotificationCode.EOnSwitchToDiagMode:
                    break;
                case NotificationCode.EBusScanFinished:
                    State = EcEtherCatState.EUnknown;
                    // After a successful scan the master state is read fresh; otherwise State
                    // stays EUnknown.
                    if (_deviceVm != null && (bool)data)
                    {
                        State = _deviceVm.Device.GetMasterState();
                    }
                    break;
                case NotificationCode.EBusTopologyChanged:
                    State = EcEtherCatState.EUnknown;
                    break;
                case NotificationCode.EMasterStateChanged:
                    if (_device != null)
                    {
                        State = (EcEtherCatState)data;
                    }
                    break;
                case NotificationCode.ESlaveStateChanged:
                    if (_slave != null)
                    {
                        State = _slave.GetSlaveStateByAddressFromCache();
                        // The comparison relies on the enum's numeric order: a slave at or below
                        // EInit with rows loaded gets a reload on its next activation.
                        if (Items != null && State <= EcEtherCatState.EInit)
                        {
                            _isRefreshPending = true;
                        }
                    }
                    break;
                case NotificationCode.ECyclicSlower:
                    // A background reread runs only for the active, online view above EInit, with
                    // no progress dialog running and the job idle for the given interval.
                    if (Online && _mainVm.IsActiveView(this) && _deviceVm != null && State > EcEtherCatState.EInit &&
                        !EcProgress.IsRunning() && _deviceVm.Device.JobMon.IsStopped(_job, 30))
                    {
                        // Starting the job before scheduling blocks the next ECyclicSlower.
                        // ReadItemsInBackground receives true, so it or UpdateItemsIfChanged stops
                        // the job.
                        _deviceVm.Device.JobMon.Start(_job);
                        _deviceVm.Device.ScheduleAction(false, ReadItemsInBackground, new object[] { true });
                    }
                    break;
                case NotificationCode.ECyclic:
                    break;
                case NotificationCode.EOnSettingsTabChanged:
                    break;
                // When this view is active it rebuilds from the configuration and merges, even
                // while online, in slave mode only. A pending ChangedItemValues consumes this
                // notification instead. An inactive view is re-armed for its next activation.
                case NotificationCode.EOnCoeOdTabChanged:
                case NotificationCode.EOnInitCmdTabChanged:
                    if (_mainVm != null && _mainVm.IsActiveView(this))
                    {
                        if (ChangedItemValues)
                        {
                            ChangedItemValues = false;
                            break;
                        }
                        if (_coeOdHelper.IsSlaveOd && _coeOdHelper.CreateOfflineOd())
                        {
                            var newItems = ReadItemsCfg();
                            if (IsFiltered)
                            {
                                newItems = Filter(newItems);
                            }
                            // false because no job was started on this path, so the merge must not
                            // stop one.
                            UpdateItemsIfChanged(new object[] { false, newItems });
                        }
                    }
                    else
                    {
                        _isRefreshPending = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rereads the existing online dictionary only, never creating one. Success hands the rows
        /// to UpdateItemsIfChanged through a second scheduled action. Each early exit stops the job
        /// when updateJobMon is set.
        /// </summary>
        private void ReadItemsInBackground(object[] paramList)
        {
            var updateJobMon = (bool)paramList[0];

            if (_deviceVm == null)
                return;

            var od = _coeOdHelper.OdObjectsOnline;
            if (od != null)
            {
                if (IsFiltered)
                {
                    // The same ReadOdEnties variants as CreateOd: !SdoInfo as mixed mode, and the
                    // second flag false when filtered.
                    if (!od.ReadOdEnties(!SdoInfo, false))
                    {
                        if (updateJobMon)
                            _deviceVm.Device.JobMon.Stop(_job);
                        return;
                    }
                }
                else
                {
                    if (!od.ReadOdEnties(!SdoInfo, true))
                    {
                        if (updateJobMon)
                            _deviceVm.Device.JobMon.Stop(_job);
                        return;
                    }
                }

                var items = ReadItemsDiag(this, od);
                if (items != null)
                {
                    if (IsFiltered)
                    {
                        items = Filter(items);
                    }
                    if (_deviceVm != null)
                    {
                        _deviceVm.Device.ScheduleAction(true, UpdateItemsIfChanged, new object[] { updateJobMon, items });
                        // Returns without stopping the job, because UpdateItemsIfChanged stops it
                        // after the merge.
                        return;
                    }
                }
            }

            if (updateJobMon)
                _deviceVm.Device.JobMon.Stop(_job);
        }

        /// <summary>
        /// Merges freshly read rows into Items. Different row counts, or different sub-item counts
        /// in any row, replace the whole list. Otherwise the values are copied into the existing
        /// row objects, which stay in place. Example: both lists have 10 rows, but row 3 has 5
        /// sub-items in Items and 4 in the new list. Rows 0 to 2 are copied, then Items becomes the
        /// new list. Each exit stops the job when updateJobMon is true.
        /// </summary>
        private void UpdateItemsIfChanged(object[] paramList)
        {
            var updateJobMon = (bool)paramList[0];
            var items = (ObservableCollection<CoeOdViewModelItem>)paramList[1];

            // A view that is no longer active keeps its rows unchanged.
            if (!_mainVm.IsActiveView(this))
            {
                if (updateJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            // Skips exactly one merge after a single-index refresh and resets the flag.
            if (ChangedItemValues)
            {
                ChangedItemValues = false;
                if (updateJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            if (Items == null || items == null)
            {
                if (updateJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            if (Items.Count != items.Count)
            {
                Items = items;
                if (updateJobMon)
                    _deviceVm.Device.JobMon.Stop(_job);
                return;
            }

            for (int index = 0; index < items.Count; index++)
            {
                if (CoeOdViewModelItem.GetSubItemCount(items[index]) != CoeOdViewModelItem.GetSubItemCount(Items[index]))
                {
                    Items = items;
                    if (updateJobMon)
                        _deviceVm.Device.JobMon.Stop(_job);
                    return;
                }
                CoeOdViewModelItem.CopyItem(items[index], Items[index]);
            }

            if (updateJobMon)
                _deviceVm.Device.JobMon.Stop(_job);
        }

        /// <summary>
        /// Parameterless form that fits the Action the progress dialog takes; offline it keeps
        /// existing rows.
        /// </summary>
        public void UpdateOds()
        {
            UpdateOds(false);
        }

        /// <summary>
        /// Online, this always creates a new dictionary and rebuilds Items, ignoring force.
        /// Offline, it works only in slave mode and rebuilds only when no rows exist yet or force
        /// is set.
        /// </summary>
        public void UpdateOds(bool force)
        {
            if (Online)
            {
                // Im gefilterten Modus ProgressDialog verwenden
                if (IsFiltered && !EcProgress.IsRunning())
                {
                    // Shows its own progress dialog only when none is running yet. Only the
                    // dialog's result is checked here.
                    if (!ProgressDialogViewModelHelper.Show(_mainVm, LangMan[ELangPart.DATA_TREE_COEOD_LOAD_FILTERED].Text,
                        () =>
                        {
                            _coeOdHelper.CreateOnlineOd(!SdoInfo, true);
                        }, false))
                    {
                        return;
                    }
                }
                else if (!_coeOdHelper.CreateOnlineOd(!SdoInfo, IsFiltered))
                    return;

                Items = ReadItemsDiag(this, _coeOdHelper.OdObjectsOnline);
                if (IsFiltered)
                {
                    Items = Filter(Items);
                }
            }
            else
            {
                if (!_coeOdHelper.IsSlaveOd || !_coeOdHelper.CreateOfflineOd())
                    return;

                if (_items == null || force)
                {
                    Items = ReadItemsCfg();
                    if (IsFiltered)
                    {
                        Items = Filter(Items);
                    }
                }
            }
        }

        /// <summary>
        /// Kontrolliert, ob der Master als "Umgebender" Master vorhanden ist.
        /// </summary>
        /// <returns>true: Umgebender Master vorhanden, sonst false</returns>
        public bool IsLocaLMaster()
        {
            // Uses the device behind _deviceVm, not _device, and returns false when there is no
            // device view model.
            if (_deviceVm != null && _deviceVm.Device.Device.IsLocalMaster())
                return true;
            return false;
        }

        /// <summary>
        /// Builds rows from the filtered offline objects. The first kept sub-entry fills the row's
        /// own fields, and the rest become sub-items. Values, text and font weight come from
        /// CoeOdViewModelCoeOdTypeHelper together with the matching init command. Objects without
        /// kept sub-entries are skipped.
        /// </summary>
        private ObservableCollection<CoeOdViewModelItem> ReadItemsCfg()
        {
            var items = new ObservableCollection<CoeOdViewModelItem>();
            if (_coeOdHelper.OdObjectsOffline == null)
            {
                return items;
            }

            // Uses the helper's flag-filtered view, not OdObjectsOffline directly, so the
            // constructor's filter applies here.
            foreach (var temp in _coeOdHelper.FilteredOdObjectsOffline)
            {
                var coeOdObject = temp.Index;
                var item = new CoeOdViewModelItem(_deviceVm, this, coeOdObject.Index, coeOdObject.Name);

                if (temp.SubEntries.Count > 1)
                {
                    item.SubItems = new ObservableCollection<CoeOdViewModelSubItem>();
                    foreach (var slaveCfgCoeOdEntry in temp.SubEntries)
                    {
                        // A reference comparison with the first kept sub-entry, which
                        // FilterObjects always keeps as the object's own first sub-entry.
                        if (slaveCfgCoeOdEntry == temp.SubEntries[0])
                        {
                            var mainItem = slaveCfgCoeOdEntry;
                            // SearchInitCommand is called several times with the same entry. Its
                            // single-entry cache answers every call after the first.
                            item.Value = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(mainItem, SearchInitCommand(mainItem));
                            item.ValueToWrite = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(mainItem, SearchInitCommand(mainItem));
                            item.EnumValues = mainItem.EnumValues;
                            item.ValueAsString = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(mainItem, SearchInitCommand(mainItem));
                            item.TypeAsString = mainItem.TypeAsString;
                            item.FontWeight = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToFontWeight(mainItem, SearchInitCommand(mainItem));
                            item.Online = Online;
                            item.State = State;
                            item.Flags = mainItem.FlagsAsString;
                            item.Flags2 = mainItem.Flags;
                            item.CoeEntry = mainItem;
                        }
                        else
                        {
                            var subItem = new CoeOdViewModelSubItem(_deviceVm, this)
                            {
                                SubIndex = slaveCfgCoeOdEntry.SubIndex,
                                SubIndexAsString = string.Format("{0}", slaveCfgCoeOdEntry.SubIndex),
                                Name = slaveCfgCoeOdEntry.Unit != "" ? slaveCfgCoeOdEntry.Name + " [" + slaveCfgCoeOdEntry.Unit + "]" : slaveCfgCoeOdEntry.Name,
                                Value = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(slaveCfgCoeOdEntry, SearchInitCommand(slaveCfgCoeOdEntry)),
                                ValueToWrite = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(slaveCfgCoeOdEntry, SearchInitCommand(slaveCfgCoeOdEntry)),
                                EnumValues = slaveCfgCoeOdEntry.EnumValues,
                                ValueAsString = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(slaveCfgCoeOdEntry, SearchInitCommand(slaveCfgCoeOdEntry)),
                                TypeAsString = slaveCfgCoeOdEntry.TypeAsString,
                                FontWeight = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToFontWeight(slaveCfgCoeOdEntry, SearchInitCommand(slaveCfgCoeOdEntry)),
                                Online = Online,
                                State = State,
                                Flags = slaveCfgCoeOdEntry.FlagsAsString,
                                Flags2 = slaveCfgCoeOdEntry.Flags,
                                CoeEntry = slaveCfgCoeOdEntry
                            };
                            item.SubItems.Add(subItem);
                        }
                    }
                }
                else if(temp.SubEntries.Count > 0)
                {
                    var entry = temp.SubEntries[0];
                    // The row name gets the same bracketed unit suffix as sub-items do. Unit is
                    // also stored separately.
                    item.Name = entry.Unit != "" ? item.Name + " [" + entry.Unit + "]" : item.Name;
                    item.Value = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(entry, SearchInitCommand(entry));
                    item.Unit = entry.Unit;
                    item.ValueToWrite = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntry(entry, SearchInitCommand(entry));
                    item.EnumValues = entry.EnumValues;
                    item.ValueAsString = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToString(entry, SearchInitCommand(entry));
                    item.TypeAsString = entry.TypeAsString;
                    item.FontWeight = CoeOdViewModelCoeOdTypeHelper.ConvertCoeOdEntryToFontWeight(entry, SearchInitCommand(entry));
                    item.Online = Online;
                    item.State = State;
                    item.Flags = entry.FlagsAsString;
                    item.Flags2 = entry.Flags;
                    item.CoeEntry = entry;
                }
                else
                {
                    continue;
                }

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Pairs an object with its kept sub-entries. Index holds the whole OdEntry, not a number.
        /// </summary>
        private class Filtered
        {
            public EcSlaveCfgCoe.OdEntry Index { get; set; }
            public List<EcSlaveCfgCoe.OdSubEntry> SubEntries { get; set; }
        }

        /// <summary>
        /// Static, and takes the view model explicitly for its device, online flag and state.
        /// indexOnly -1 means all objects, and any other value keeps only that index. Values come
        /// straight from the diagnostic entries with normal font weight.
        /// </summary>
        private static ObservableCollection<CoeOdViewModelItem> ReadItemsDiag(CoeOdViewModel vm, EcSlaveDiagCoe coeOd, int indexOnly = -1)
        {
            var items = new ObservableCollection<CoeOdViewModelItem>();
            if (coeOd == null || coeOd.OdEntries == null)
                return items;

            foreach (var coeOdObject in coeOd.OdEntries)
            {
                // Example: indexOnly 0x6000 yields at most the row of object 0x6000, which
                // UpdateSubIndices requires as exactly one row.
                if (indexOnly != -1 && coeOdObject.Index != indexOnly)
                    continue;

                var item = new CoeOdViewModelItem(vm._deviceVm, vm, coeOdObject.Index, coeOdObject.Name);

                if (coeOdObject.SubEntries.Count > 1)
                {
                    item.SubItems = new ObservableCollection<CoeOdViewModelSubItem>();
                    foreach (var subOdEntry in coeOdObject.SubEntries)
                    {
                        if (subOdEntry == coeOdObject.SubEntries[0])
                        {
                            var mainItem = subOdEntry;
                            item.Value = mainItem.Value;
                            item.ValueToWrite = mainItem.Value;
                            item.EnumValues = mainItem.EnumValues;
                            item.ValueAsString = mainItem.ValueAsString;
                            item.TypeAsString = mainItem.TypeAsString;
                            item.FontWeight = FontWeights.Normal;
                            item.Online = vm.Online;
                            item.State = vm.State;
                            item.Flags = mainItem.FlagsAsString;
                            item.Flags2 = mainItem.Flags;
                            item.CoeEntry = mainItem;
                        }
                        else
                        {
                            var subItem = new CoeOdViewModelSubItem(vm._deviceVm, vm)
                            {
                                SubIndex = subOdEntry.SubIndex,
                                SubIndexAsString = string.Format("{0}", subOdEntry.SubIndex),
                                Name = subOdEntry.Name,
                                Value = subOdEntry.Value,
                                ValueToWrite = subOdEntry.Value,
                                EnumValues = subOdEntry.EnumValues,
                                ValueAsString = subOdEntry.ValueAsString,
                                TypeAsString = subOdEntry.TypeAsString,
                                FontWeight = FontWeights.Normal,
                                Online = vm.Online,
                                State = vm.State,
                                Flags = subOdEntry.FlagsAsString,
                                Flags2 = subOdEntry.Flags,
                                CoeEntry = subOdEntry
                            };
                            // Patches each sub-item after creation. The row-level check inside
                            // runs again for each sub-item.
                            PatchDiagSubItem(vm, item, subItem);

                            item.SubItems.Add(subItem);
                        }
                    }
                }
                else if(coeOdObject.SubEntries.Count == 1)
                {
                    var subOdEntry = coeOdObject.SubEntries[0];
                    item.Value = subOdEntry.Value;
                    item.ValueToWrite = subOdEntry.Value;
                    item.EnumValues = subOdEntry.EnumValues;
                    item.ValueAsString = subOdEntry.ValueAsString;
                    item.TypeAsString = subOdEntry.TypeAsString;
                    item.FontWeight = FontWeights.Normal;
                    item.Online = vm.Online;
                    item.State = vm.State;
                    item.Flags = subOdEntry.FlagsAsString;
                    item.Flags2 = subOdEntry.Flags;
                    item.CoeEntry = subOdEntry;
                    // null tells PatchDiagSubItem to check only the row-level replacement.
                    PatchDiagSubItem(vm, item, null);
                }
                else
                {
                    continue;
                }

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// A row whose own flags include ESetting is kept whole. Otherwise only its ESetting
        /// sub-items remain, and the row is kept if any are left. A row without sub-items and
        /// without that flag is dropped. The passed rows are modified in place.
        /// </summary>
        private ObservableCollection<CoeOdViewModelItem> Filter(IEnumerable<CoeOdViewModelItem> items)
        {
            var newItems = new ObservableCollection<CoeOdViewModelItem>();
            foreach (var item in items)
            {
                if (item.Flags2.Any(flag => flag == EcEniSlaveCoe.ECoeOdFlags.ESetting))
                {
                    newItems.Add(item);
                }
                else
                {
                    if(item.SubItems != null)
                    {
                        var newSubItems = new ObservableCollection<CoeOdViewModelSubItem>();
                        foreach (var subItem in item.SubItems)
                        {
                            // A sub-item is added once for each ESetting occurrence in its flags.
                            foreach (var flag in subItem.Flags2)
                            {
                                if (flag == EcEniSlaveCoe.ECoeOdFlags.ESetting)
                                {
                                    newSubItems.Add(subItem);
                                }
                            }
                        }
                        // The old collection is emptied before being replaced, so anything still
                        // holding it sees it cleared.
                        item.SubItems.Clear();
                        item.SubItems = newSubItems;
                        if (item.SubItems.Count > 0)
                        {
                            newItems.Add(item);
                        }
                    }
                }
            }

            return newItems;
        }

        private void FilterSettingFlag()
        {
            // force is needed offline, where UpdateOds otherwise keeps the existing rows and a
            // changed IsFiltered would not show.
            UpdateOds(true);
        }

        /// <summary>
        /// Reads the dictionary directly from the slave into the chosen file. It relies on _slave
        /// being set, which IsExportOdVisible requires before the command is offered. Returns false
        /// when the dictionary cannot be created, the progress dialog reports failure or
        /// cancellation, or the export fails.
        /// </summary>
        private bool ExportToXml()
        {
            ISaveFileDialog dialog = new SaveFileDialogViewModel();
            // Relies on _slave being set, as the export is offered only in slave mode.
            dialog.FileName = _slave.Name + ".xml";
            dialog.Title = LangMan[ELangPart.DATA_TREE_COEOD_EXPORT].Text;
            dialog.Filter = LangMan[ELangPart.DATA_TREE_COEOD_EXPORT_FILTER].Text;
            var dialogService = ServiceLocator.Resolve<IDialogService>();
            // Cancelling the dialog, or an empty file name, falls through to the final return
            // true.
            if (dialogService.ShowSaveFileDialog(_mainVm, dialog) && !String.IsNullOrEmpty(dialog.FileName))
            {
                // A separate dictionary instance, independent of OdObjectsOnline, is used only for
                // the export.
                var ecOd = EcSlaveDiagCoe.Create(_slave);
                if (ecOd == null)
                    return false;
                var result = false;
                if(!ProgressDialogViewModelHelper.Show(_mainVm, LangMan[ELangPart.DATA_TREE_COEOD_EXPORT_IN_PROGRESS].Text,
                    () =>
                    {
                        result = ecOd.ExportOd(dialog.FileName);
                    }, true))
                {
                    return false;
                }
                if (!result)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs only for the local master. It replaces the device name in 0x1008 with OEM data
        /// unless the OEM value is "-", and replaces vendor ID 0x1018:1 only when the OEM value is
        /// positive.
        /// </summary>
        private static void PatchDiagSubItem(CoeOdViewModel vm, CoeOdViewModelItem item, CoeOdViewModelSubItem subItem)
        {
            // Auf 0x1008 ("Device name") im 'umgebenden Master' EC-Master --> gegen OEM-Daten ersetzen
            if (vm.IsLocaLMaster() && item.Index == 0x1008 && item.ValueAsString.Equals("EC-Master") && !EcOemDataManager.Instance.Get("DeviceName").Equals("-"))
            {
                item.ValueAsString = EcOemDataManager.Instance.Get("DeviceName");
                // The type text follows the new length: a 12-character name gives "STRING(12)".
                item.TypeAsString = String.Format("STRING({0})", item.ValueAsString.Length);
            }

            // Auf 0x1018:1 ("Vendor ID") im 'umgebenden Master' 16724 (0x4154) --> gegen OEM-Daten ersetzen
            if (subItem != null && vm.IsLocaLMaster() && item.Index == 0x1018 && subItem.SubIndex == 1 && subItem.ValueAsString.Equals("16724 (0x4154)"))
            {
                int vendorId = EcOemDataManager.Instance.GetAsInt("VendorId");
                if (vendorId > 0)
                {
                    // Writes decimal and four-digit hex from the same number: 4660 gives "4660
                    // (0x1234)".
                    subItem.ValueAsString = String.Format("{0} (0x{0:X4})", vendorId);
                }
            }
        }

        /// <summary>
        /// Writes the value, rereads the parent index without progress UI and replaces that row. A
        /// refresh failure returns false even though the write has already reached the slave. The
        /// out values always come from the write.
        /// </summary>
        public bool UpdateEntryToSlave(EcSlaveDiagCoe.OdSubEntry subEntry, Object valueToWrite, out uint errorCode, out String errorText)
        {
            if (_coeOdHelper.UpdateEntryToSlave(subEntry, valueToWrite, out errorCode, out errorText))
            {
                if (_coeOdHelper.UpdateSubIndices(subEntry.Parent.Index, !SdoInfo, false, false))
                {
                    UpdateSubIndices((int) subEntry.Parent.Index);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the editable, non-complete-access CoE init command with the entry's object index
        /// and sub-index; the first match wins. It returns null without a slave view model or an
        /// entry. A repeated lookup of the same entry returns the cached match without consulting
        /// the list, so only NewInitCommand and DeleteInitCommand clear it.
        /// </summary>
        public InitCmdsViewModelCoeItem SearchInitCommand(EcSlaveCfgCoe.OdSubEntry coeEntry)
        {
            if (_svm == null)
                return null;
            if (coeEntry == null)
                return null;

            if (_lastSearchedInitCommandCoeEntry == coeEntry)
                return _lastSearchedInitCommand;

            if (_svm.ViewModels["InitCmds"] == null)
                return null;

            var initSvm = (InitCmdsViewModel)_svm.ViewModels["InitCmds"];

            // A changed count refreshes the list: a stored count of 3 and a current count of 4
            // trigger Update, and the stored count becomes 4.
            if (initSvm.Items == null || _lastInitCommandCount != initSvm.Items.Count)
            {
                initSvm.Update();
                _lastInitCommandCount = initSvm.Items.Count;
            }

            _lastSearchedInitCommandCoeEntry = coeEntry;
            _lastSearchedInitCommand = null;
            foreach (var initCmd in initSvm.Items)
            {
                if (initCmd.IsEditable)
                {
                    var coeInitCmd = initCmd as InitCmdsViewModelCoeItem;
                    if (coeInitCmd != null)
                    {
                        var cmd = initCmd.InitCmdObject as EcSlaveCfgCoe.InitCmd;
                        if (cmd != null && !cmd.CompleteAccess && coeEntry.Parent.Index == cmd.Index && coeEntry.SubIndex == cmd.SubIndex)
                        {
                            _lastSearchedInitCommand = coeInitCmd;
                            break;
                        }
                    }
                }
            }
            return _lastSearchedInitCommand;
        }

        /// <summary>
        /// Adds a download init command for the entry's index and sub-index at the IP transition
        /// and refreshes the InitCmds list. It then clears the cache so that the lookup returns the
        /// new item. Slave mode is required, since _slave and _svm are used directly.
        /// </summary>
        public InitCmdsViewModelCoeItem NewInitCommand(EcSlaveCfgCoe.OdSubEntry coeEntry)
        {
            var cmd = new EcSlaveCfgCoe.InitCmd()
            {
                Index = coeEntry.Parent.Index,
                SubIndex = coeEntry.SubIndex,
                Transition = { EcSlaveCfgInitCmd.ETransition.EIp }
            };
            cmd.Comment = "Download to " + coeEntry.Name;
            _slave.CoeData.AddInitCmd(cmd);
            ((InitCmdsViewModel)_svm.ViewModels["InitCmds"]).Update();
            _lastSearchedInitCommandCoeEntry = null;
            _lastSearchedInitCommand = null;
            return SearchInitCommand(coeEntry);
        }

        public void DeleteInitCommand(EcSlaveCfgCoe.OdSubEntry coeEntry)
        {
            // A cached result counts here too, so the command removed is the one this view last
            // matched.
            var initCmd = SearchInitCommand(coeEntry);
            if (initCmd == null)
                return;

            var cmd = initCmd.InitCmdObject as EcSlaveCfgCoe.InitCmd;
            if (cmd != null)
            {
                _slave.CoeData.RemoveInitCmd(cmd);
                ((InitCmdsViewModel)_svm.ViewModels["InitCmds"]).Update();
            }
            // Clears the cache after a successful removal as well, so the next lookup rescans the
            // updated list.
            _lastSearchedInitCommandCoeEntry = null;
            _lastSearchedInitCommand = null;
        }

        /// <summary>
        /// Rebuilds one row from the online dictionary and copies it into the existing row with the
        /// same index. If no such row exists, Items becomes the one-row list. Items must not be
        /// null. Both outcomes set ChangedItemValues, so the next background merge is skipped.
        /// </summary>
        private void UpdateSubIndices(int index)
        {
            var loadedItems = ReadItemsDiag(this, _coeOdHelper.OdObjectsOnline, index);
            if (loadedItems == null || loadedItems.Count != 1)
                return;
            var loadedItem = loadedItems[0];
            foreach (var item in Items)
            {
                if (item.Index == index)
                {
                    CoeOdViewModelItem.CopyItem(loadedItem, item);
                    ChangedItemValues = true;
                    return;
                }
            }

            Items = loadedItems;
            ChangedItemValues = true;
        }
    }
}
