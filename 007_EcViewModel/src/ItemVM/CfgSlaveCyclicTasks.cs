/*
 * Builds the cyclic task view of one slave: a list of master sync units taken from the device,
 * plus one view model per slave sync unit with its process variables, total sizes and offsets.
 * Update refills MasterSyncUnits before it rebuilds the sync unit list, because each new sync unit
 * view model looks up its master sync unit in that list. Device notifications refresh the view at
 * once only while it is active; otherwise they set a pending flag that OnActivation acts on. A
 * master sync unit chosen in a child view model is written back through ChangeMasterSyncUnit.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;
using EcViewModel.TreeVM;
using EcViewPlugin;
using EcResources;

namespace EcViewModel.ItemVM
{
    public class CfgSlaveCyclicTasks : ViewModelBase
    {
        /// <summary>
        /// Master sync unit names longer than this are cut to their first 20 characters before the
        /// id prefix is added.
        /// </summary>
        const int MaxMasterSyncUnitNameLength = 20;

        private readonly SlaveViewModel _slaveVm;
        private readonly EcSlave _slave;
        private ObservableCollection<CfgSlaveCyclicTaskViewModel> _syncUnits;
        /// <summary>
        /// Kept as object; Update casts it to TreeSelectionHelper.IItem, so it must be null or a
        /// tree item.
        /// </summary>
        private object _selectedSyncUnit;
        /// <summary>
        /// Starts true so the first activation builds the lists. Notifications that arrive while
        /// the view is inactive set it again.
        /// </summary>
        private bool _isRefreshPending;

        public class MasterSyncUnit : ViewModelBase
        {
            public uint Id
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            /// <summary>
            /// Makes the object's text its Name, for example "Id 3: Axis".
            /// </summary>
            public override string ToString() { return Name; }
        }

        /// <summary>
        /// Liste der Master Sync Units
        /// </summary>
        public ObservableCollection<MasterSyncUnit> MasterSyncUnits
        {
            get;
            set;
        }

        public TreeSelectionHelper TreeSelectionHelper
        {
            get;
            private set;
        }

        /// <summary>
        /// Liste der angezeigten Tasks 
        /// </summary>
        public ObservableCollection<CfgSlaveCyclicTaskViewModel> SyncUnits
        {
            get
            {
                return _syncUnits;
            }
            set
            {
                if (_syncUnits != value)
                {
                    _syncUnits = value;
                    OnPropertyChanged("SyncUnits");
                }
            }
        }

        /// <summary>
        /// Ausgesuchter Task der angezeigt wird
        /// </summary>
        public object SelectedSyncUnit
        {
            get
            {
                return _selectedSyncUnit;
            }
            set
            {
                if (_selectedSyncUnit != value)
                {
                    _selectedSyncUnit = value;
                    OnPropertyChanged("SelectedSyncUnit");
                }
            }
        }


        public CfgSlaveCyclicTasks(SlaveViewModel slaveVm)
        {
            TreeSelectionHelper = new TreeSelectionHelper()
            {
                SupportUpdateListSelection = true
            };

            MasterSyncUnits = new ObservableCollection<MasterSyncUnit>();

            _slaveVm = slaveVm;
            _slave = slaveVm.Slave;

            SyncUnits = new ObservableCollection<CfgSlaveCyclicTaskViewModel>();
            _isRefreshPending = true;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            // Child view models are disposed before the list is cleared and dropped. The SyncUnits
            // setter raises a change notification for the null value.
            foreach (var su in SyncUnits)
            {
                su.Dispose();
            }

            SyncUnits.Clear();
            SyncUnits = null;
        }

        public void Update()
        {
            // Cleared and refilled rather than replaced, so the same collection instance is kept.
            MasterSyncUnits.Clear();

            // Generated master sync units are added first, then those configured on the device.
            // Ids are not checked for duplicates, so the lookup by id in CreateSyncUnitsList takes
            // the first match.
            var generatedMasterSyncUnits = _slave.Device.ProcessImage.GetDevice().CyclicTasksData.ReadGeneratedMasterSyncUnits(true);

            if (generatedMasterSyncUnits != null)
            {
                foreach (var msu in generatedMasterSyncUnits)
                {
                    string name = msu.Name;
                    // A 25-character name keeps its first 20 characters. The format puts the id
                    // first, giving "Id 5: " followed by the shortened name.
                    if (name.Length > MaxMasterSyncUnitNameLength)
                    {
                        name = name.Substring(0, MaxMasterSyncUnitNameLength);
                    }
                    MasterSyncUnits.Add(new MasterSyncUnit
                    {
                        Id = msu.SyncUnitId,
                        Name = String.Format("Id {1}: {0}", name, msu.SyncUnitId),
                    });
                }
            }

            if (_slave.Device.CyclicTasksData.MasterSyncUnits != null)
            {
                foreach (var msu in _slave.Device.CyclicTasksData.MasterSyncUnits)
                {
                    string name = msu.Name;
                    if (name.Length > MaxMasterSyncUnitNameLength)
                    {
                        name = name.Substring(0, MaxMasterSyncUnitNameLength);
                    }
                    MasterSyncUnits.Add(new MasterSyncUnit
                    {
                        Id = msu.SyncUnitId,
                        Name = String.Format("Id {1}: {0}", name, msu.SyncUnitId),
                    });
                }
            }

            // Built after MasterSyncUnits is refilled, because each sync unit view model takes its
            // MasterSyncUnit from that list.
            var newSyncUnits = CreateSyncUnitsList();

            // The list and the selection are replaced only when TreeSelectionHelper.Update returns
            // true. Otherwise the current SyncUnits instance is left as it is.
            if (TreeSelectionHelper.Update(SyncUnits, newSyncUnits, (TreeSelectionHelper.IItem)SelectedSyncUnit))
            {
                SyncUnits = newSyncUnits;
                SelectedSyncUnit = TreeSelectionHelper.SelectedItem as TreeSelectionHelper.IItem;
            }
        }

        /// <summary>
        /// Gibt die Liste der Tasks zurück
        /// </summary>
        public ObservableCollection<CfgSlaveCyclicTaskViewModel> CreateSyncUnitsList()
        {
            ObservableCollection<CfgSlaveCyclicTaskViewModel> tmpList = new ObservableCollection<CfgSlaveCyclicTaskViewModel>();

            // With no variables there are no rows, so an empty list is returned without reading
            // the sync units.
            if (_slave.VariablesData.Variables.Count == 0)
            {
                return tmpList;
            }

            EcSlaveCfgVariables.OffsetCalculator variablesOffsetCalculator = new EcSlaveCfgVariables.OffsetCalculator();

            var syncUnits = _slave.PdosData.SyncUnits;

            foreach (var SyncUnit in syncUnits)
            {
                uint totalInputSize = 0;
                uint totalOutputSize = 0;

                // The sync unit's position in the PDO list serves as its index for the name, the
                // pairing lookup and matching variables to it.
                int suIdx = syncUnits.IndexOf(SyncUnit);

                CfgSlaveCyclicTaskViewModel syncUnitViewModel =
                    new CfgSlaveCyclicTaskViewModel
                    {
                        Parent = this,
                        Su = suIdx,
                        Name = "SyncUnit " + suIdx,
                        InputSize = "0",
                        OutputSize = "0",
                    };

                // Without a pairing entry for this slave address and sync unit index, the id stays
                // 0. MasterSyncUnit becomes null when no listed master sync unit has that id.
                uint msuId = 0;
                var syncUnitPair = _slave.Device.CyclicTasksData.SyncUnitPairs.FirstOrDefault(p => p.SlaveAddress == _slave.Address && p.SlaveSu == suIdx);

                if (syncUnitPair != null)
                {
                    msuId = syncUnitPair.SyncUnit;
                }

                syncUnitViewModel.MasterSyncUnit = MasterSyncUnits.FirstOrDefault(m => m.Id == msuId);
                // Master sync unit selection is switched off for slaves with change-only tasks.
                syncUnitViewModel.MasterSyncUnitEnabled = !EcDeviceCfgCyclicTasks.IsSlaveWithChangeOnlyTasks(_slave);

                foreach (var variable in _slave.VariablesData.Variables)
                {
                    // A variable without a PDO is counted as belonging to sync unit 0.
                    if (suIdx == (int)(variable.Pdo?.Su ?? 0))
                    {
                        // Sizes are in bits. Alignment entries add to the totals but get no row.
                        if (variable.IsInput == true)
                        {
                            totalInputSize += variable.Size;
                        }
                        else
                        {
                            totalOutputSize += variable.Size;
                        }

                        if (variable.IsAlignmentEntry == false)
                        {
                            uint variableOffset = variablesOffsetCalculator.CalcAbsoluteBitOffset(variable);

                            // With the complete-name option, the path is empty and the name is the
                            // custom name, or path plus name when no custom name is set. Size and
                            // offset are bits shown as bytes.bits. A 12-bit variable gives "1.4".
                            // An input at bit offset 35 gives "  IN :         4.3": the direction
                            // is right-aligned in four characters and the byte in ten.
                            syncUnitViewModel.SubItems.Add(
                                new CfgSlaveCyclicTaskEntryViewModel
                                {
                                    Parent = this,

                                    VariablePath = ChangeCompleteVariableName == true ? "" : variable.Path,
                                    VariableName = ChangeCompleteVariableName == true ? (String.IsNullOrEmpty(variable.CustomName) ? variable.Path + variable.Name : variable.CustomName) : variable.Name,
                                    Datatype = variable.DataType,
                                    Size = (variable.Size / 8).ToString() + "." + (variable.Size % 8).ToString(),
                                    Offset = String.Format("{0,4} :{1,10}.{2:0}", variable.IsInput ? "IN" : "OUT", (variableOffset / 8), (variableOffset % 8))

                                }
                            );
                        }
                    }
                }

                // 20 input bits, for example, give "2.4".
                syncUnitViewModel.InputSize = (totalInputSize / 8).ToString() + "." + (totalInputSize % 8).ToString();
                syncUnitViewModel.OutputSize = (totalOutputSize / 8).ToString() + "." + (totalOutputSize % 8).ToString();

                tmpList.Add(syncUnitViewModel);
            }

            return tmpList;
        }

        public void ChangeMasterSyncUnit(int su, uint msuId)
        {
            // Passes this slave, the sync unit index and the master sync unit id to the device's
            // cyclic task data.
            _slave.Device.CyclicTasksData.ChangeSlaveSu(_slave, su, msuId);
        }


        /// <summary>
        /// Configuration editor has been activated
        /// </summary>
        public override void OnActivation()
        {
            if (_isRefreshPending == true)
            {
                // The flag is cleared before Update runs, so a pending refresh happens only once
                // per activation.
                _isRefreshPending = false;
                Update();
            }
        }


        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            // Without a main dialog there is no view to check for activity, so the notification is
            // dropped.
            if (_slaveVm.MainDialogVm == null)
            {
                return;
            }

            if ((code == NotificationCode.EOnUpdateTree) || (code == NotificationCode.EOnCyclicTasksTabChanged))
            {
                // Only the active view refreshes at once; otherwise the refresh waits for
                // OnActivation.
                if (_slaveVm.MainDialogVm.IsActiveView(this) == true)
                {
                    Update();
                }
                else
                {
                    _isRefreshPending = true;
                }
            }
        }



        public bool CanNew { get { return true; } }

        public bool ChangeCompleteVariableName
        {
            get
            {
                // Read from the device's master group on each access, so every row built and every
                // Name read uses the current setting. False when the slave or its device is
                // missing.
                return _slave != null && _slave.Device != null && _slave.Device.Emi.MasterGrp["EditCompleteVariableName"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            }
        }
    }
}
