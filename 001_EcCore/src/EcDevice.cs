using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using EcEniEngine;
using Microsoft.Win32;

namespace EcCore
{
    /// <summary>
    /// This class contains an EC-Master device. It contains
    /// the master Emi data and slave configuration.
    /// </summary>
    public class EcDevice : EcTreeDevice, IDisposable
    {
        /// <summary>
        /// These counters hand out values with a post-increment: a read returns the current value
        /// and then advances it. Unique ids and visible station addresses both start at 1.
        /// </summary>
        private uint _uniqueId = 1;
        private uint _stationAddress = 1;
        /// <summary>
        /// Invisible station addresses start at 0x10000, outside the range of the visible counter.
        /// The hidden slave that ReadBusConfig inserts uses the same value.
        /// </summary>
        private uint _stationAdressInvisible = 0x10000;
        private EcMasterUnit _masterUnit;
        private readonly Stack<ECaching> _caching;

        /// <summary>
        /// Occurs when an generic event is received
        /// </summary>
        public event GenericNotificationEventHandler GenericNotificationEvent;

        /// <summary>
        /// Keeps track of the ManagedThreadId of the assigned thread
        ///
        /// Note: 
        ///     Null: Any thread has access
        ///     Value: Only the thread with the matching ManagedThreadId has access
        /// </summary>
        private static int? ThreadAccessBinding
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the notifier of the device.
        /// </summary>
        public EcNotifier Notifier
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the children of the device.  
        /// </summary>
        public List<EcTreeDevice> Children
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the slaves.  
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<EcSlave> Slaves
        {
            get
            {
                // A new list is built on every access. Code that reads Slaves repeatedly inside a
                // loop pays for a full scan of Children each time.
                return ((from c in this.Children
                         where c is EcSlave
                         select c as EcSlave).ToList()).AsReadOnly();
            }
        }

        /// <summary>
        /// Contains a tree of the slave connections.
        /// </summary>
        public EcTree Tree
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the eni file. Please read the documentation of EniEngine for further information.
        /// 
        /// </summary>
        public EcEniEngine.EcEniFile EniFile
        {
            get;
            set;
        }

        /// <summary>
        /// Use device as eni device for access device methods and properties.
        /// </summary>
        public EcEniEngine.EcEniDevice EniDevice
        {
            get
            {
                if (EniFile == null)
                    return null;
                return EniFile.Device;
            }
        }

        /// <summary>
        /// Contains the process image handler. Please read the documentation of EniEngine for further information.
        /// </summary>
        public EcProcessImage ProcessImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the EcAppInstance of the configuration.
        /// </summary>
        public EcAppInstance AppInstance
        {
            get { return Configuration.AppInstance; }
        }

        /// <summary>
        /// Contains the configuration if the device is contained in an EcConfiguration.  
        /// May be null if none available.
        /// </summary>
        public EcConfiguration Configuration
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the capture file name of the CapturerHelper.  
        /// </summary>
        public string CaptureFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the next unique id. Used by profibus, ethercat devices, ...etc.
        /// </summary>
        public uint NextUniqueId
        {
            // Every read uses up one id, so read this property only when a new id is actually
            // needed, for example not in a debugger watch.
            get { return _uniqueId++; }
        }

        /// <summary>
        /// Contains the next station address. Used by profibus, ethercat devices, ...etc.
        /// </summary>
        public uint NextStationAddress
        {
            // Every read uses up one address. UpdateStationAddress resets the counter from the
            // existing slaves.
            get { return _stationAddress++; }
        }

        /// <summary>
        /// Contains the next invisible station address.
        /// </summary>
        public uint NextStationAddressInvisible
        {
            get { return _stationAdressInvisible++; }
        }

        /// <summary>
        /// Contains the status of the connection.  
        /// True if connected, other-wise false.
        /// </summary>
        public bool IsConnected
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the name of the master.  
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Contains a description of the device if available. Returns Unknown if device
        /// is not officially supported.
        /// </summary>
        public string Description
        {
            get
            {
                if (Emi == null)
                    return "Unknown";
                return Emi.Description;
            }
        }

        internal bool ExportSlaveNamesWithType
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains any custom properties that were defined in the EMI.
        /// </summary>
        public EcCustomPropertyList CustomProperties
        {
            get;
            protected set;
        }

        /// <summary>
        /// Contains the root slave of the device.
        /// </summary>
        public EcEniEngine.EcEniSlave RootSlave
        {
            get;
            internal set;
        }

        /// <summary>
        /// Contains the master unit of the device.
        /// </summary>
        public EcMasterUnit MasterUnit
        {
            get { return _masterUnit; }
        }

        internal int LastCleanupIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the selected network adapter metadata.
        /// </summary>
        public NetworkInterface AssignedNetworkAdapter
        {
            get
            {
                // A stored index that is negative or past the end of the list falls back to
                // adapter 0, so a stale setting from a machine with more adapters still resolves
                // to an adapter. With no adapters the result is null.
                if (NetworkAdapters.Count > 0)
                {
                    int sna = SettingsData.Settings.SelectedNetworkAdapter;
                    if (sna >= 0 && sna < NetworkAdapters.Count)
                        return NetworkAdapters[sna];
                    return NetworkAdapters[0];
                }
                return null;
            }

            set
            {
                // An adapter that is not in the list selects index 0 rather than leaving the old
                // selection unchanged.
                int i = 0;
                for (int j = 0; j < NetworkAdapters.Count; j++)
                {
                    if (value == NetworkAdapters[j])
                    {
                        i = j;
                        break;
                    }
                }
                SettingsData.Settings.SelectedNetworkAdapter = i;
            }
        }

        /// <summary>
        /// Contains the network adapter metadata
        /// </summary>
        public List<NetworkInterface> NetworkAdapters
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the network adapter metadata which are reserved for tap.
        /// </summary>
        public List<NetworkInterface> TapNetworkAdapters
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the EtherCAT master configuration. EMI File.  
        /// </summary>
        public EcEmi Emi
        {
            get;
            set;
        }

        /// <summary>
        /// Contains the update dependencies flag.
        /// </summary>
        public bool UpdateDependenciesNeeded
        {
            get { return EniDevice.UpdateDependenciesNeeded; }
        }

        /// <summary>
        /// Returns true if the devices contains imported safety slaves. This information
        /// can not be restored if the device is converted to file format.
        /// </summary>
        public bool ContainsImportedSafetySlaves
        {
            get { return ProcessImage.GetDevice().ContainsImportedSafetySlaves; }
        }

        /// <summary>
        /// Back pointer to the device configuration settings. DO NOT USE DIRECTLY! USE SettingsData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgSettings SettingsData
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the device configuration cyclic tasks. DO NOT USE DIRECTLY! USE CyclicTasksData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgCyclicTasks CyclicTasksData
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the device configuration groups. DO NOT USE DIRECTLY! USE GroupsData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgGroups GroupsData
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the device configuration variables. DO NOT USE DIRECTLY! USE VariablesData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgVariables VariablesData
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the device configuration slave to slave configuration. DO NOT USE DIRECTLY! USE SlaveToSlaveData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgSlaveToSlave SlaveToSlaveData
        {
            get;
            private set;
        }

        /// <summary>
        /// Back pointer to the device trace data. DO NOT USE DIRECTLY! USE TraceData.Settings INSTEAD TO BE ABLE TO HANDLE DOUBLE BUFFERING!
        /// </summary>
        public EcDeviceCfgTraceData TraceData
        {
            get;
            private set;
        }

        public uint LastErrorCode
        {
            get { return MasterUnit == null ? 0 : MasterUnit.LastErrorCode; }
        }

        public string LastErrorText
        {
            get { return MasterUnit == null ? "" : MasterUnit.LastErrorText; }
        }

        public EcMasterUnitState State
        {
            get { return MasterUnit == null ? EcMasterUnitState.EDisconnected : MasterUnit.State; }
        }

        public EcCaptureFile CaptureFile
        {
            get { return MasterUnit == null ? null : MasterUnit.CaptureFile; }
        }

        public bool IsBusMisMatch
        {
            get { return MasterUnit != null && MasterUnit.IsBusMisMatch; }
        }

        public bool IsLinkConnected
        {
            get { return MasterUnit != null && MasterUnit.IsLinkConnected; }
        }

        public bool IsLineCrossed
        {
            get { return MasterUnit != null && MasterUnit.IsLineCrossed; }
        }

        public bool EnableRescueScan
        {
            get { return MasterUnit != null && MasterUnit.EnableRescueScan; }
            set
            {
                if (MasterUnit == null)
                    return;
                MasterUnit.EnableRescueScan = value;
            }
        }

        public bool EnableAutomaticMode
        {
            get { return MasterUnit != null && MasterUnit.EnableAutomaticMode; }
            set
            {
                if (MasterUnit == null)
                    return;
                MasterUnit.EnableAutomaticMode = value;
            }
        }

        public bool AutomaticModeActive
        {
            get { return MasterUnit != null && MasterUnit.AutomaticModeActive; }
            set
            {
                if (MasterUnit == null)
                    return;
                MasterUnit.AutomaticModeActive = value;
            }
        }

        public DateTime? NextSaveDeviceState
        {
            get { return MasterUnit == null ? null : MasterUnit.NextSaveDeviceState; }
            set
            {
                if (MasterUnit == null)
                    return;
                MasterUnit.NextSaveDeviceState = value;
            }
        }

        public bool IsScanWithoutRevisionPossible
        {
            get;
            set;
        }

        public bool LastProcessDataUpdateWasSuccessful
        {
            get { return MasterUnit != null && MasterUnit.LastProcessDataUpdateWasSuccessful; }
        }

        /// <summary>
        /// Contains the last scan as byte array.
        /// </summary>
        public byte[] LastScan
        {
            get;
            set;
        }

        public List<EcSlave> DisabledSlaves2
        {
            get;
            private set;
        }

        public List<EcSlave> UnconnectedSlaves
        {
            get;
            private set;
        }

        /// <summary>
        /// Obsolete: Configure the master to use distributed clock, tight cycle times and 1ms cycle time.
        /// </summary>
        /// <param name="configuration">we need a configuration that contains the app instance options and also host the device.</param>
        /// <returns>instance of the EcDevice</returns>
        [Obsolete("CreateDefaultDevice is deprecated, please use CreateDevice instead.")]
        public static EcDevice CreateDefaultDevice(EcConfiguration configuration, EcEmi emi = null)
        {
            return CreateDevice(configuration, emi);
        }

        /// <summary>
        /// Create an new EC-Master.
        /// </summary>
        /// <param name="configuration">we need a configuration that contains the app instance options and also host the device.</param>
        /// <param name="emi">optional: initialize device with the device settings from emi, if null the default device settings are used. The emi will be cloned.</param>
        /// <returns>instance of the EcDevice</returns>
        public static EcDevice CreateDevice(EcConfiguration configuration, EcEmi emi = null)
        {
            if (EcResources.Logger.InternalError.AssertArgument(configuration != null, "CreateDevice: configuration is null!"))
                return null;
            EcDevice device = new EcDevice(configuration, emi);
            // A fresh device always starts with cyclic task "0". The settings are written so the
            // task list is stored before dependencies are built.
            device.SettingsData.Settings.CyclicTasks.Add(new EcDeviceCfgSettings.CyclicTask { TaskId = "0", Comment = "Task 0" });
            device.SettingsData.Write(device.SettingsData.Settings, false);
            device.UpdateDependencies();

            return device;
        }

        /// <summary>
        /// Creates a new device. Creation of the network adapter list, creation of the device configs and use the emi input as default config
        /// </summary>
        /// <param name="configuration">we need a configuration that contains the app instance options and also host the device.</param>
        /// <param name="emi">Emi config, if null the default device settings are used. The emi will be cloned</param>
        protected EcDevice(EcConfiguration configuration, EcEmi emi)
        {
            // set custom properties first
            CustomProperties = new EcCustomPropertyList();
            Configuration = configuration;
            // This ENI file is replaced again further down. It already exists at this point
            // because the master unit and the steps that follow may reach EniFile.
            EniFile = new EcEniEngine.EcEniFile(Configuration.AppInstance, null)
            {
                LanguageTag = Configuration.AppInstance.EniFile.LanguageTag
            };
            _caching = new Stack<ECaching>();
            _masterUnit = new EcMasterUnit(this);
            _masterUnit.GenericNotificationEvent += GenericNotificationHandler;
            UpdateNetworkAdapterList();
            // The EMI is cloned, so the caller's instance is never changed by this device. The
            // hash is built from the clone.
            Emi = emi != null ? emi.Clone() : new EcEmi();
            Emi.Hash = EcEmi.BuildHash(Emi);
            Children = new List<EcTreeDevice>();
            Tree = new EcTree();
            ProcessImage = new EcProcessImage(this);
            Notifier = new EcNotifier(this);
            // The ENI file is created a second time, through AppInstance, which resolves to the
            // same Configuration.AppInstance. This instance is the one kept.
            EniFile = new EcEniEngine.EcEniFile(AppInstance, null)
            {
                LanguageTag = AppInstance.EniFile.LanguageTag
            };
            Name = "Network";
            LoadEmiDefaults();

            // The settings objects are created after the EMI defaults are loaded, since they are
            // built from this device and its EMI.
            SettingsData = EcDeviceCfgSettings.Create(this);
            CyclicTasksData = EcDeviceCfgCyclicTasks.Create(this);
            GroupsData = EcDeviceCfgGroups.Create(this);
            VariablesData = EcDeviceCfgVariables.Create(this);
            SlaveToSlaveData = EcDeviceCfgSlaveToSlave.Create(this);
            TraceData = EcDeviceCfgTraceData.Create(this);

            DisabledSlaves2 = new List<EcSlave>();
            UnconnectedSlaves = new List<EcSlave>();
            // This must run last because it reads Slaves and the EMI start address, which need
            // Children and Emi to be set. With no slaves yet, the next address comes from
            // SlaveStartAddress.
            UpdateStationAddress();
        }

        /// <summary>
        /// Cleanup if object is Disposed (ie. using statement)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup if object is disposed
        /// </summary>
        /// <param name="disposing">called by Dispose = true, if called by Destructor = false</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (_masterUnit != null)
            {
                _masterUnit.GenericNotificationEvent -= GenericNotificationHandler;
                _masterUnit.Dispose();
                _masterUnit = null;
            }
        }

        /// <summary>
        /// string conversion. Returns the expected name of the network device.
        /// </summary>
        /// <returns>Device name as string</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// ToTreeName. Returns the expected name of the device inside the device tree.
        /// </summary>
        /// <returns>ToTreeName</returns>
        public override string ToTreeName()
        {
            return "MASTER";
        }

        /// <summary>
        /// Serialize the contents of this object.
        /// </summary>
        /// <returns>object containing the data as object class instance</returns>
        public override object Serialize()
        {
            // serialize device
            byte[] emiBytes;
            using (MemoryStream stream = new MemoryStream())
            {
                Emi.Save(stream);
                emiBytes = stream.ToArray();
            }

            // serialize slaves
            List<EcSlave.ConfigSlave> slaves = Children.Select(c => (c.Serialize() as EcSlave.ConfigSlave)).Where(m => m != null).ToList();

            // store esi cache
            List<ConfigEsiCache> cache = new List<ConfigEsiCache>();
            // The indices recorded here are positions in the filtered slave list. Deserialize
            // reads them back as positions in config.Slaves, so the two must keep the same order.
            for (int i = 0; i < slaves.Count; i++)
            {
                byte[] d = slaves[i].EsiCache;

                // try to find existing entry
                ConfigEsiCache tableEntry = cache.FirstOrDefault(s => s.Data.SequenceEqual(d));
                if (tableEntry == null)
                {
                    // create new entry
                    tableEntry = new ConfigEsiCache { Data = d, Slaves = new List<int>() };
                    cache.Add(tableEntry);
                }
                tableEntry.Slaves.Add(i);
                slaves[i].EsiCache = null;
            }

            // convert customproperty elements into serializable byte array
            List<EcConfiguration.KeyValue<string, string>> serializedXml = new List<EcConfiguration.KeyValue<string, string>>();
            CustomProperties.SerializeToXml(serializedXml);

            // return structure
            return new ConfigDevice
            {
                Name = Name,
                Emi = emiBytes,
                Slaves = slaves,
                Tree = Tree.Serialize() as List<EcTree.ConfigEntry>,
                Groups = GroupsData.Groups,
                TraceVariables = TraceData.Variables,
                CopyLinks = SlaveToSlaveData.CopyLinks,
                Settings = SettingsData.Settings,
                MasterSyncUnits = CyclicTasksData.MasterSyncUnits,
                SyncUnitPairs = CyclicTasksData.SyncUnitPairs,
                CustomProperties = serializedXml,
                EsiCache = cache,
            };
        }

        /// <summary>
        /// Deserialize the contents of this object.
        /// </summary>
        /// <param name="data">object containing the data as object class instance</param>
        public override void Deserialize(object data)
        {
            ConfigDevice config = data as ConfigDevice;
            if (config == null)
                return;

            // read custom properties
            CustomProperties.DeserializeXml(config.CustomProperties);

            // create esi slave cache table
            Dictionary<int, byte[]> cacheTable = new Dictionary<int, byte[]>();
            // Adding the same slave index twice throws, so each index may belong to only one cache
            // entry.
            foreach (ConfigEsiCache cache in config.EsiCache)
                foreach (int idx in cache.Slaves)
                    cacheTable.Add(idx, cache.Data);

            // create emi file
            EcEmi emi = new EcEmi();
            using (MemoryStream stream = new MemoryStream(config.Emi))
                emi.Load(stream);

            // apply data to device instance
            Name = config.Name;
            Emi = emi;
            SettingsData.Settings = config.Settings;

            // add slaves
            Children.Clear();
            using (EcEniEngine.EcProgressBar progress = EcEniEngine.EcProgressBar.Create(config.Slaves.Count))
            {
                foreach (EcSlave.ConfigSlave cs in config.Slaves)
                {
                    // update progress
                    if (!progress.Update())
                        return; // progress = cancel -> exit

                    // attach cache if available
                    int idx = config.Slaves.IndexOf(cs);
                    cs.EsiCache = cacheTable[idx];

                    // create instance and deserialize configuration
                    EcSlave slave = EcSlave.CreateSlave(this, null);
                    slave.Deserialize(cs);
                    Children.Add(slave);
                }
            }

            // Loaded slaves carry their stored unique ids. The counter is moved past the largest
            // of them so that new slaves never collide with loaded ones.
            AdjustUniqueId();

            // add device groups
            GroupsData.Groups.Clear();
            foreach (EcDeviceCfgGroups.Group group in config.Groups)
                GroupsData.Add(group, true);

            // add trace variables
            TraceData.Variables.Clear();
            foreach (EcDeviceCfgTraceData.Variable traceVar in config.TraceVariables)
                TraceData.Variables.Add(traceVar);

            // add slave to slave configuration
            SlaveToSlaveData.CopyLinks.Clear();
            foreach (EcDeviceCfgSlaveToSlave.CopyLink cl in config.CopyLinks)
                SlaveToSlaveData.CopyLinks.Add(cl);

            // deserialize disabled slaves (old format)
            List<OldDisabledSlave> disabledSlaves = new List<OldDisabledSlave>();
            // The old format stored disabled slaves as separate trees with member ids. Those trees
            // are rebuilt here and merged into the main tree by ConvertDisabledSlaves.
            if (config.DisabledSlaves != null && config.DisabledSlaves.Count > 0)
            {
                foreach (ConfigDisabledSlave entry in config.DisabledSlaves)
                {
                    // The search list includes this device, so member ids may match the master
                    // itself. Only matches that are EcSlave are kept.
                    List<EcTreeDevice> slaves = new List<EcTreeDevice>();
                    slaves.Add(this);
                    slaves.AddRange(Children);
                    List<EcSlave> dslaves = new List<EcSlave>();
                    foreach (uint id in entry.Members)
                    {
                        EcTreeDevice slave = slaves.FirstOrDefault(d => d.UniqueId == id);
                        if (slave != null && slave is EcSlave)
                            dslaves.Add(slave as EcSlave);
                    }
                    EcTree tree = new EcTree();
                    tree.Deserialize(entry.Tree, this);
                    disabledSlaves.Add(new OldDisabledSlave { Members = dslaves, Tree = tree, Group = entry.Group });
                }
            }

            // add master sync units
            CyclicTasksData.MasterSyncUnits.Clear();
            foreach (EcDeviceCfgCyclicTasks.MasterSyncUnit su in config.MasterSyncUnits)
                CyclicTasksData.MasterSyncUnits.Add(su);

            // add sync unit pairs
            CyclicTasksData.SyncUnitPairs.Clear();
            foreach (EcDeviceCfgCyclicTasks.SyncUnitPair su in config.SyncUnitPairs)
                CyclicTasksData.SyncUnitPairs.Add(su);

            // set tree
            Tree = new EcTree();
            Tree.Deserialize(config.Tree, this);

            // convert disabled slaves into new format
            ConvertDisabledSlaves(disabledSlaves);
        }

        /// <summary>
        /// Each old disabled branch becomes one EDisabled entry from the device to its first
        /// member. The entry's data holds a fresh group id, the old parent id and the old port.
        /// Entries with no members or no tree are skipped.
        /// </summary>
        internal void ConvertDisabledSlaves(List<OldDisabledSlave> disabledSlaves)
        {
            foreach (OldDisabledSlave entry in disabledSlaves)
            {
                if (entry.Members.Count == 0 || entry.Tree.Entries.Count == 0)
                    continue;

                // get old values
                EcSlave slave = entry.Members[0];
                EcTree.Entry oldEntry = entry.Tree.Entries[0];
                // The parent id is 0 when the old first entry did not hang under a slave, for
                // example when it was attached directly to the master.
                uint parentId = oldEntry.Type == EcTree.EntryType.ESlave ? oldEntry.Dst.UniqueId : 0;
                uint portName = oldEntry.TypeDataAsUint;

                // insert new entry
                EcTree.Entry newEntry = new EcTree.Entry { Dst = this, Src = slave, Type = EcTree.EntryType.EDisabled };
                newEntry.TypeDataAsUintArray = new uint[] { Tree.GenNextGroupId(EcTree.EntryType.EDisabled), parentId, portName };
                Tree.Entries.Add(newEntry);

                // insert rest of entries
                foreach (EcTree.Entry e in entry.Tree.Entries)
                    if (oldEntry != e)
                        Tree.Entries.Add(e);

                // restore group
                if (entry.Group != null)
                    GroupsData.Groups.Add(entry.Group); // add group of disabled slaves again, there must be only 1 hc head on a HotConnect branch, so we can add it!
            }
        }

        /// <summary>
        /// Updates the internal slave address of this device to be used for the next slave creation.
        /// </summary>
        public void UpdateStationAddress()
        {
            // first we are looking for the maximum address and increment it for the new one
            List<EcSlave> slaves = Slaves.Where(s => !s.SettingsData.Settings.Invisible).ToList();

            if (slaves.Count == 0)
                _stationAddress = Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
            else
            {
                uint maxAddress = 0;

                // The root slave is left out of the maximum. One past the highest address found
                // becomes the next address.
                foreach (EcSlave slave in slaves)
                {
                    if (!slave.IsRootSlave)
                    {
                        if (slave.Address > maxAddress)
                            maxAddress = slave.Address;
                    }
                }
                _stationAddress = maxAddress + 1;
            }

            // second, we are looking for the first free address in the valid range
            uint baseAddress = Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
            uint maxCount = Emi.MasterGrp["MaxSlaveCount"].GetAsUint32(EcEmiProperty.EObject.EValue);
            // When the next address would run past SlaveStartAddress plus MaxSlaveCount, the first
            // unused address in that window is taken instead. For example, with start 1001, count
            // 4 and addresses 1001, 1002 and 1004 in use, the next address 1005 overflows and 1003
            // is chosen. If the window is full, the address past the end stays as it is. A
            // MaxSlaveCount of 0 turns the limit off.
            if (maxCount > 0 && _stationAddress + 1 > baseAddress + maxCount)
            {
                for (uint maxSlave = baseAddress; maxSlave < baseAddress + maxCount; maxSlave++)
                {
                    // This check uses every slave, including invisible ones. The maximum above
                    // uses only visible slaves.
                    if (!Slaves.Any(slave => slave.Address == maxSlave))
                    {
                        _stationAddress = maxSlave;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Generates an ENI from the device configuration. Which can be used directly by the EC-Master.
        /// </summary>
        /// <param name="filename">the filename of the ENI, no checks (uses the default ConfigurationXmlData.zip as documented in EniEngine).</param>
        /// <returns>true if successful.</returns>
        public bool GenerateEni(string filename)
        {
            FileStream fileStream = null;
            try
            {
                using (MemoryStream eniStream = new MemoryStream())
                {
                    // generate eni into memory stream
                    if (!GenerateEni(eniStream))
                        return false;

                    // copy data stream into output stream
                    eniStream.Position = 0;
                    // The ENI is built completely in memory before the file is opened, so a failed
                    // generation never truncates an existing file. Any exception during writing
                    // returns false without reporting anything.
                    fileStream = File.Open(filename, FileMode.Create, FileAccess.Write);
                    EcXmlUtility.CopyStream(eniStream, fileStream);

                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
            return false;
        }

        /// <summary>
        /// Generates an ENI from the device configuration. Which can be used directly by the EC-Master.
        /// </summary>
        /// <param name="outStream">stream where the function copies the ENI file to (uses the default ConfigurationXmlData.zip as documented in EniEngine).</param>
        /// <returns>true if successful.</returns>
        public bool GenerateEni(Stream outStream)
        {
            return ProcessImage.GenerateEni(outStream);
        }

        /// <summary>
        /// Loads the EMI defaults into the instance.
        /// </summary>
        private void LoadEmiDefaults()
        {
            if (!string.IsNullOrEmpty(Emi.MasterGrp["UnitName"].Value))
                Name = Emi.MasterGrp["UnitName"].Value;
            // ExportSlaveNamesWithType is read only when the EMI defines a UnitName. Otherwise it
            // keeps its previous value.
            if (!string.IsNullOrEmpty(Emi.MasterGrp["UnitName"].Value))
                ExportSlaveNamesWithType = Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);
        }

        /// <summary>
        /// Adds the slave to the device. The bus topology is determined automatically.
        /// </summary>
        /// <param name="newSlave">a new instance of EcSlave (see EcSlave class for help).</param>
        /// <returns>true if successful.</returns>
        [Obsolete("AddSlave is deprecated, please use AppendSlave instead.")]
        public bool AddSlave(EcSlave newSlave)
        {
            //To put the new slave before adding it to the process image allows undo/redo
            AddSlave2(newSlave);
            EcEniEngine.EcEniSlave eniSlave = ProcessImage.CreateSlave(newSlave);
            if (eniSlave == null)
                return false;
            ProcessImage.GetDevice().RootSlave.AppendSlave(eniSlave);
            return ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Adds the slave to the device.
        /// </summary>
        /// <param name="slave">a new instance of EcSlave (see EcSlave class for help).</param>
        public void AddSlave2(EcSlave slave)
        {
            // make sure that the slave will have an unique name
            slave.CreateDefaultSlaveName();

            // add the slave to the list
            Children.Add(slave);

            // notify about slave add
            Notifier.Add(NotificationCode.EOnAddSlave, slave);
        }

        /// <summary>
        /// Update the dependency inside the eni engine. This function must be called when the device configuration changes.
        /// </summary>
        /// <param name="force">forces the function to update the ENI (ignores the UpdateDependenciesNeeded flag). Highly recommend false=>see important information why force =true</param>
        /// <remarks>
        /// <para>
        /// <b>IMPORTANT:</b> Not calling UpdateDependencies() can result in performance reduction or inconsistent 
        /// behaviour, as required data might not be fetched from the EniEngine.
        /// </para>
        /// </remarks>
        public void UpdateDependencies(bool force = false)
        {
            // update slaves
            foreach (EcSlave slave in Slaves)
            {
                if (slave.EniSlave.Device.SettingsData.CycleTimeUs != SettingsData.Settings.CycleTimeUs)
                {
                    slave.EniSlave.Device.SettingsData.CycleTimeUs = SettingsData.Settings.CycleTimeUs;
                    slave.EniSlave.Device.SettingsUpdate(slave.EniSlave.Device.SettingsData, false);
                    slave.EniSlave.Device.VerifyUpdateDependencies();
                }
                slave.OnUpdateDependency();
            }

            // update process image
            ProcessImage.Rebuild(force);

            // notify
            if (!EniFile.HideErrors)
                Notifier.Notify();

            Notifier.Clear();
        }

        /// <summary>
        /// Adjusts the next unique id so that it is bigger than all unique ids of the children.
        /// </summary>
        internal void AdjustUniqueId()
        {
            // is max value bigger than ours, if so adjust this max value
            if (Children.Count == 0)
                return;
            // This is the counterpart of the post-increment in NextUniqueId. It guarantees that
            // the next id is greater than every child's id. With no children the counter is left
            // unchanged.
            uint max = Children.Max(s => s.UniqueId);
            if (max >= _uniqueId)
                _uniqueId = max + 1;
        }

        private void VerifySupportedMailboxProtocols()
        {
            foreach (EcSlave slave in Slaves)
            {
                // When the EMI disables SoE, only the first slave that uses SoE is reported.
                if (Emi.FeaturesGrp["SoE"].GetAsBoolean(EcEmiProperty.EObject.EValue) == false)
                {
                    if (slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ESoe))
                    {
                        AppInstance.Notify(EcCoreCode.EErrProtocolIsNotSupportedFromMaster, slave.Name, "SoE");
                        break;
                    }
                }
            }
        }

        private void VerifyBlockedSlaves()
        {
            if (EcDefaultSettings.BlockedSlaveRules.Count == 0)
                return;

            foreach (EcSlave slave in Slaves)
            {
                foreach (EcDefaultSettings.BlockedSlaveRule rule in EcDefaultSettings.BlockedSlaveRules)
                {
                    if (rule.Type == EcDefaultSettings.BlockedSlaveRule.EType.EVendorIdAndProductCode)
                    {
                        // A rule of this type keeps the vendor id in Data[0] and the product code
                        // in Data[1]. Both are cast to uint, so they must be stored as boxed uint
                        // values. The first match reports and ends the check.
                        uint vendorId = (uint)rule.Data[0];
                        uint productCode = (uint)rule.Data[1];
                        if (slave.VendorId == vendorId && slave.ProductCode == productCode)
                        {
                            AppInstance.Notify(EcCoreCode.EErrSlaveIsNotSupportedFromMaster, slave.Name);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update variables when the device configuration changes.
        /// </summary>
        public void OnUpdateDependency()
        {
            VariablesData.Read(); // update variables
        }

        /// <summary>
        /// Verifies that the parameters of the slave, device and emi are valid.
        /// </summary>
        public void VerifyDependencies()
        {
            // only valid when disconnected
            if (IsConnected)
                return;

            VerifySupportedMailboxProtocols();
            VerifyBlockedSlaves();

            // verify line is crossed
            if (IsLineCrossed && Slaves.Count != 0)
                AppInstance.Notify(EcCoreCode.EWrnLineCrossed);
            else if (IsLineCrossed && Slaves.Count == 0)
                AppInstance.Notify(EcCoreCode.EWrnLineCrossedUnsupported);

            uint baseAddress = Emi.MasterGrp["SlaveStartAddress"].GetAsUint32(EcEmiProperty.EObject.EValue);
            uint maxCount = Emi.MasterGrp["MaxSlaveCount"].GetAsUint32(EcEmiProperty.EObject.EValue);
            if (maxCount > 0)
            {
                // verify valid slave address
                foreach (EcSlave slave in Slaves)
                {
                    // Only the upper bound is checked, and only the first slave out of range is
                    // reported. A MaxSlaveCount of 0 skips the check.
                    if (slave.Address >= baseAddress + maxCount)
                    {
                        AppInstance.Notify(EcCoreCode.EErrInvalidSlaveAddress, slave.Address);
                        break;
                    }
                }
            }

            // verify unconnected slaves
            if (UnconnectedSlaves.Count > 0)
                AppInstance.Notify(EcCoreCode.EErrUnconnectedSlaveFound, UnconnectedSlaves[0].Name);

            // verify valid topology
            if (UnconnectedSlaves.Count == 0)
            {
                EcSlave errSlave;
                string errRule;

                if (!VerifyValidTopology(out errSlave, out errRule))
                    AppInstance.Notify(EcCoreCode.EErrInvalidTopology, errSlave.Name, errRule);
            }
        }

        /// <summary>
        /// Verifies that the slave configuration can be configured by the EC-Master.
        /// </summary>
        /// <param name="firstSlave">contains the first invalid slave.</param>
        /// <param name="rule">contains the description of the violated rule.</param>
        /// <returns>true if successful, otherwise false.</returns>
        private bool VerifyValidTopology(out EcSlave firstSlave, out string rule)
        {
            firstSlave = null;
            rule = null;

            // verify no fixed hc group on master
            foreach (EcSlave hcHead in Slaves.Where(EcDeviceCfgGroups.IsHeadOfHcGroup).ToList())
            {
                EcTree.Entry masterEntry = Tree.Entries.FirstOrDefault(e => e.Src == hcHead);
                if (masterEntry != null && masterEntry.Type == EcTree.EntryType.EMaster)
                {
                    firstSlave = hcHead;
                    rule = "fixed HC group on master, please detach HC group";
                    return false;
                }
            }

            // verify slave not connected to hc group
            List<EcSlave> hcSlaves = Slaves.Where(EcDeviceCfgGroups.IsMemberOfHcGroup).ToList();
            foreach (EcSlave slave in Slaves.Where(s => hcSlaves.All(hc => hc != s)).ToList())
            {
                EcTreeDevice parentSlave = Tree.GetParentSlave(slave);
                if (parentSlave != null && hcSlaves.Any(hc => hc == parentSlave))
                {
                    firstSlave = slave;
                    rule = "slave connected to HC group";
                    return false;
                }
            }

            // verify port types are compatible
            foreach (EcSlave slave in Slaves)
            {
                foreach (EcSlave.SlavePort srcPort in slave.Ports)
                {
                    // Port A is taken to be the input side. Every other port is an output whose
                    // connected slave's port A must have the same type.
                    if (srcPort.Name != EcSlave.SlavePort.PortName.EPortA)
                    {
                        EcSlave dstSlave = Tree.GetConnectedSlave(slave, srcPort.Name) as EcSlave;
                        if (dstSlave != null)
                        {
                            // find port of dest slave
                            EcSlave.SlavePort dstPort = dstSlave.Ports.FirstOrDefault(p => p.Name == EcSlave.SlavePort.PortName.EPortA);
                            if (dstPort != null)
                            {
                                if (dstPort.Type != srcPort.Type)
                                {
                                    firstSlave = dstSlave;
                                    rule = "slave connected with different port type";
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Imports the configuration of the EC-Master from an Eni file.
        /// </summary>
        /// <param name="fileName">the filename of the eni file.</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. for testing mainly.</param>
        /// <returns>true if successful.</returns>
        public bool ImportEni(string fileName, bool skipUpdateDependencies = false)
        {
            EcEniImport import = new EcEniImport(this);
            return import.Import(fileName, skipUpdateDependencies);
        }

        /// <summary>
        /// Counts the number of the slaves connected to the EC Master which has MDP slot configuration messages.
        /// </summary>
        /// <returns>count of slaves.</returns>
        public uint CountSlavesWithMdpSupport()
        {
            return CountSlavesWithMdpSupport(Slaves.ToList());
        }

        /// <summary>
        /// Counts the number of the slaves connected to the EC Master which has MDP slot configuration messages.
        /// </summary>
        /// <param name="slaves">the slave list.</param>
        /// <returns>count of slaves.</returns>
        private static uint CountSlavesWithMdpSupport(List<EcSlave> slaves)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slaves != null, "CountSlavesWithMdpSupport: slaves is null!"))
                return 0;
            uint count = 0;
            foreach (EcSlave slave in slaves)
            {
                if (slave != null && slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Counts the number of the slaves connected to the EC Master which has auto PDO upload 
        /// support.
        /// </summary>
        /// <returns>count of slaves.</returns>
        public uint CountSlavesWithAutoPdoUploadSupport()
        {
            return CountSlavesWithAutoPdoUploadSupport(Slaves.ToList());
        }

        /// <summary>
        /// Counts the number of the slaves connected to the EC Master which has auto PDO upload 
        /// support.
        /// </summary>
        /// <param name="slaves">the slave list.</param>
        /// <returns>count of slaves.</returns>
        private static uint CountSlavesWithAutoPdoUploadSupport(List<EcSlave> slaves)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slaves != null, "CountSlavesWithAutoPdoUploadSupport: slaves is null!"))
                return 0;
            uint count = 0;
            foreach (EcSlave slave in slaves)
            {
                if (slave != null && HasSlaveAutoPdoUploadSupport(slave))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns the unique slave id inside the EC Master.
        /// </summary>
        /// <param name="slave">the slave instance.</param>
        /// <returns>the unique id.</returns>
        /// <remarks>
        /// In RAS configuration this ID has to be used instead of the station address 
        /// to identify the slave. This may be in future also valid for other operation modes.
        /// </remarks>
        public uint GetSlaveId(EcSlave slave)
        {
            return MasterUnit.GetSlaveId(slave.Address);
        }

        /// <summary>
        /// Only slaves with slot configuration are scanned. A slave whose module read fails is left
        /// out of the result. The method returns false if the user cancels or if no module list was
        /// read at all.
        /// </summary>
        private bool ScanModules(List<EcSlave> slaves, Dictionary<EcSlave, Dictionary<uint, uint>> modules)
        {
            modules.Clear();
            using (EcEniEngine.EcProgressBar progress = EcEniEngine.EcProgressBar.Create(slaves.Count))
            {
                foreach (EcSlave slave in slaves)
                {
                    // update progress
                    if (!progress.Update())
                        return false; // progress = cancel -> exit

                    // break for unsupported slaves
                    if (!slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp))
                        continue;

                    // scan
                    Dictionary<uint, uint> modList = ScanModules(slave);
                    if (modList != null)
                        modules.Add(slave, modList);
                }
            }
            return modules.Count > 0;
        }

        /// <summary>
        /// Scans modules assigned to the slave and updates the slave.
        /// </summary>
        /// <param name="slave">the slave instance.</param>
        /// <returns>true if the complete operation was successful.</returns>
        public bool ScanModulesAndUpdate(EcSlave slave)
        {
            Dictionary<uint, uint> module = ScanModules(slave);
            if (module == null)
                return false;

            // update module configuration
            AssignModuleEntries(new Dictionary<EcSlave, Dictionary<uint, uint>> { { slave, module } });
            return true;
        }

        /// <summary>
        /// Scans modules assigned to the slave.
        /// </summary>
        /// <param name="slave">the slave instance.</param>
        /// <returns>the scan result.</returns>
        private Dictionary<uint, uint> ScanModules(EcSlave slave)
        {
            // switch to pre op
            if (MasterUnit.GetSlaveState(GetSlaveId(slave)) < EcEtherCatState.EPreop &&
                !MasterUnit.SetSlaveState(GetSlaveId(slave), EcEtherCatState.EPreop))
            {
                AppInstance.Notify(EcCoreCode.EDebug,
                    string.Format("SetSlaveState(EPreop) failed: {0} (ErrCode: 0x{1:X})",
                        MasterUnit.LastErrorText, MasterUnit.LastErrorCode));
                return null;
            }

            // scan
            Dictionary<uint, uint> modules = MasterUnit.ReadSlotModuleList(
                    GetSlaveId(slave),
                    slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ECoeCompleteAccess),
                    0xF050,
                    slave.Address);
            if (modules == null)
                AppInstance.Notify(EcCoreCode.EDebug,
                    string.Format("ReadModuleList(SlaveId={0}) failed: {1} (ErrCode: 0x{2:X})",
                        GetSlaveId(slave), MasterUnit.LastErrorText, MasterUnit.LastErrorCode));
            return modules;
        }

        private void AssignModuleEntries(Dictionary<EcSlave, Dictionary<uint, uint>> modules)
        {
            foreach (EcSlave slave in Slaves)
            {
                // break for unsupported slaves
                if (!slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp))
                    continue;

                // break for slave that wasnt scanned
                if (!modules.ContainsKey(slave))
                    continue;

                // load pdos and assign module entries
                slave.VariablesData.Read();
                slave.MdpData.AssignModuleEntries(modules[slave]);
            }
        }

        /// <summary>
        /// Scans the PDO mapping of the slave and creates new entries in the PDO configuration. 
        /// </summary>
        /// <param name="slave">the slave instance.</param>
        /// <returns>true if successful.</returns>
        public bool PdoScan(EcSlave slave)
        {
            // switch to pre op
            if (MasterUnit.GetSlaveState(GetSlaveId(slave)) < EcEtherCatState.EPreop &&
                !MasterUnit.SetSlaveState(GetSlaveId(slave), EcEtherCatState.EPreop))
                return false;

            // break if cancel was pressed
            if (EcEniEngine.EcProgressBar.WasCancelPressed())
                return false;

            // read pdo information
            List<EcMasterUnit.Pdo> pdoList = MasterUnit.ReadPdoInfo(
                    GetSlaveId(slave),
                    slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ECoeCompleteAccess));
            if (pdoList == null)
                return false;

            // break if cancel was pressed
            if (EcEniEngine.EcProgressBar.WasCancelPressed())
                return false;

            // convert to config data
            List<EcSlaveCfgPdo.Pdo> pdoConfiguration = new List<EcSlaveCfgPdo.Pdo>();
            foreach (EcMasterUnit.Pdo pdoEntry in pdoList)
            {
                // convert
                EcSlaveCfgPdo.Pdo pdo = new EcSlaveCfgPdo.Pdo {
                    IsOutput = !pdoEntry.IsInput,
                    Name = pdoEntry.Name,
                    Index = pdoEntry.Index,
                    Sm = pdoEntry.Sm,
                    Virtual = (pdoEntry.Entries.Count == 0),
                    Mandatory = false,
                    Fixed = (pdoEntry.Entries.Count > 0) };
                foreach (EcMasterUnit.PdoEntry entryEntry in pdoEntry.Entries)
                {
                    EcSlaveCfgPdo.PdoEntry entry = new EcSlaveCfgPdo.PdoEntry {
                        Name = entryEntry.Name,
                        Index = entryEntry.Index,
                        Subindex = entryEntry.Subindex,
                        Datatype = entryEntry.Datatype,
                        BitLen = entryEntry.BitLen,
                        RootVarName = entryEntry.RootVarName };
                    pdo.PdoEntries.Add(entry);
                }

                // adjust pdo
                pdoConfiguration.Add(pdo);

                // break if cancel was pressed
                if (EcEniEngine.EcProgressBar.WasCancelPressed())
                    return false;
            }

            // store configuration
            return slave.PdosData.WritePdos(pdoConfiguration);
        }

        /// <summary>
        /// Writes the identification value into the EEPROM of the slave. 
        /// </summary>
        /// <param name="busSlave">the bus slave instance.</param>
        /// <param name="eepromValue">the register value.</param>
        /// <returns>true if successful.</returns>
        public bool WriteIdentificationValueToEeprom(EcSlave busSlave, object eepromValue)
        {
            // switch to init
            if (busSlave.SettingsData.Settings.AssignToPdi &&
                MasterUnit.GetSlaveState(GetSlaveId(busSlave)) != EcEtherCatState.EInit &&
                !MasterUnit.SetSlaveState(GetSlaveId(busSlave), EcEtherCatState.EInit))
                return false;

            // break if cancel was pressed
            if (EcEniEngine.EcProgressBar.WasCancelPressed())
                return false;

            if (eepromValue == null)
                return false;

            // get diag eeprom instance
            EcSlaveDiagEeprom diagEeprom = EcSlaveDiagEeprom.Create(busSlave);
            diagEeprom.Read();

            // find alias address register and write it
            foreach (EcSlaveDiagEeprom.Entry entry in diagEeprom.Entries)
            {
                // The identification value is written to the EEPROM entry at offset 4. If no entry
                // has that offset, the method returns false.
                if (entry.Offset == 4)
                    return diagEeprom.Write(entry, eepromValue);

                // break if cancel was pressed
                if (EcEniEngine.EcProgressBar.WasCancelPressed())
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Removes all slaves from the device.
        /// </summary>
        public void ClearAllSlaves()
        {
            Children.Clear();
            Tree.Clear();
            UpdateDependencies();
        }

        /// <summary>
        /// Reads the configuration from the EC-Master.
        /// </summary>
        /// <param name="scanBus">true, performs a bus scan.</param>
        /// <param name="rasIsConfigured">true, if the master is
        ///     already configured in RasClient && !scanBus mode.</param>
        /// <param name="ignoreRevision">ignore the revision. overwrite exising in case of imcompatibility.</param>
        /// <returns>true if successful.</returns>
        public bool ReadBusConfig(bool scanBus, bool rasIsConfigured, bool ignoreRevision)
        {
            if (_masterUnit != null)
            {
                // get config from master
                List<EcMasterUnit.BusScanSlave> busScanSlaves = new List<EcMasterUnit.BusScanSlave>();
                if (_masterUnit.ReadBusConfig(busScanSlaves))
                {
                    // read src mac address
                    if (!IsMasterVersionSmaller("02.07.01.06", true))
                    {
                        byte[] srcMacAddress = _masterUnit.GetSrcMacAddress();
                        if (srcMacAddress == null)
                            AppInstance.Notify(EcCoreCode.EDebug,
                                string.Format("GetSrcMacAddress() failed: {0} (ErrCode: 0x{1:X})",
                                    MasterUnit.LastErrorText, MasterUnit.LastErrorCode));
                        else
                        {
                            SettingsData.Settings.SourceMacAddress = srcMacAddress;
                            SettingsData.Write(SettingsData.Settings, false);
                        }
                    }

                    // first device is hidden due K bridge
                    if (scanBus && busScanSlaves.Count > 0 &&
                        !string.IsNullOrEmpty(busScanSlaves[0].Physics) &&
                        busScanSlaves[0].Physics[0] == 'K')
                    {
                        busScanSlaves.Insert(0, new EcMasterUnit.BusScanSlave
                        {
                            Name = "Slave",
                            StationAddress = 0x10000,
                            VendorId = EcEniSlave.VendorIdBeckhoff,
                            ProductCode = 78654546,
                            RevisionNo = 5000,
                            Physics = "YK"
                        });
                        busScanSlaves[1].ParentSlave = busScanSlaves[0];
                    }

                    // add slaves to tree
                    Dictionary<EcMasterUnit.BusScanSlave, EcSlave> slaveTable = new Dictionary<EcMasterUnit.BusScanSlave, EcSlave>();
                    bool isLineCrossed = false;

                    foreach (EcMasterUnit.BusScanSlave busScanSlave in busScanSlaves)
                    {
                        // check if revison is supported
                        if (ignoreRevision && EniFile.EsiManager.GetDevices(busScanSlave.VendorId, busScanSlave.ProductCode, busScanSlave.RevisionNo).Length == 0)
                        {
                            List<EcEniEngine.EcEsiManager.Device> devices = EniFile.EsiManager.GetDevices(busScanSlave.VendorId, busScanSlave.ProductCode, null).Where(d => d.Physics.Equals(busScanSlave.Physics)).OrderByDescending(d => d.RevisionNo).ToList();
                            if (devices.Count > 0)
                                busScanSlave.RevisionNo = devices[0].RevisionNo;
                        }

                        EcSlave slave = EcSlave.CreateSlave(this, busScanSlave.VendorId, busScanSlave.ProductCode, busScanSlave.RevisionNo);

                        // make sure the line remains crossed
                        if (busScanSlave.WrongConnected || isLineCrossed)
                        {
                            if (busScanSlave.WrongConnected && !isLineCrossed)
                                slave.IsLineCrossed = true;

                            // add as disconnected slave
                            AddSlave2(slave);
                            List<EcSlave> disconnectedSlaves = new List<EcSlave> { slave };
                            Tree.DisconnectSlaves(disconnectedSlaves);
                            isLineCrossed = true;
                            continue;
                        }

                        // get parent slave
                        EcSlave parentSlave = null;
                        // A parent that has not been seen yet, for example a slave that was
                        // skipped as disconnected, leaves the slave attached directly to the
                        // master.
                        if (busScanSlave.ParentSlave != null && slaveTable.ContainsKey(busScanSlave.ParentSlave))
                            parentSlave = slaveTable[busScanSlave.ParentSlave];

                        // update slave
                        slaveTable[busScanSlave] = slave;

                        // append slave
                        if (parentSlave == null)
                        {
                            AddSlave2(slave);
                            Tree.Add(this, slave);
                        }
                        else
                        {
                            AddSlave2(slave);
                            Tree.Add(parentSlave, slave, EcTree.PortNameToPort((EcSlave.SlavePort.PortName)busScanSlave.ParentPort));
                        }

                        // When reading a configured master rather than scanning, the address, name
                        // and physics come from the master. During a live scan the locally
                        // assigned values are kept.
                        if (!scanBus)
                        {
                            // use the values from the real product
                            if (busScanSlave.StationAddress != 0)
                                slave.Address = busScanSlave.StationAddress;
                            if (busScanSlave.Name != null)
                                slave.Name = busScanSlave.Name;
                            if (busScanSlave.Physics != null && string.IsNullOrEmpty(slave.EniSlave.PortPhysics))
                                slave.PortPhysics = busScanSlave.Physics;
                        }
                    }

                    // when reading generated configuration, disable sync out
                    if (!scanBus && !Emi.DcGrp.Visible)
                    {
                        // ENI errors stay hidden while port types are first set up. The second
                        // UpdateDependencies(true) then reports everything.
                        EniFile.HideErrors = true;

                        // need slaves with initialized port types first
                        UpdateDependencies();

                        // disable sync out
                        EcSlave[] slaves = Slaves.Where(s =>
                            s.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EDc) &&
                            s.DcData.Settings2.OpMode.RegHelper.SyncOutEnabled).ToArray();
                        if (slaves.Length > 0)
                        {
                            foreach (EcSlave slave in slaves)
                            {
                                // find OpMode without SYNC0 set
                                EcSlaveCfgDc.OpModeEntry2 opMode = slave.DcData.OpModes2.FirstOrDefault(o =>
                                    !o.RegHelper.SyncOutEnabled && !o.IsUserDefined);

                                // set OpMode
                                if (opMode != null)
                                {
                                    slave.DcData.Settings2.OpMode = opMode;
                                    slave.DcData.Write2(slave.DcData.Settings2, false);
                                }
                                else
                                {
                                    EcSlaveCfgDc.OpModeEntry2 userDefinedOpMode = slave.DcData.OpModes2.FirstOrDefault(o => o.IsUserDefined);
                                    if (userDefinedOpMode != null)
                                    {
                                        // set to FreeRun
                                        userDefinedOpMode.RegHelper.SyncOutEnabled = false;
                                        slave.DcData.Settings2.OpMode = userDefinedOpMode;
                                        slave.DcData.Write2(slave.DcData.Settings2, false);
                                    }
                                }
                            }
                        }

                        EniFile.HideErrors = false;
                        UpdateDependencies(true);
                    }
                    else
                        UpdateDependencies(true);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Connect to the EC-Master.
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool Connect()
        {
            if (SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ECaptureFile)
            {
                MasterUnit.WorkerSleepTimeMs = EcDefaultSettings.MasterUnitRemoteWorkerSleepTimeMs;
                MasterUnit.Properties.UseRemoteMaster = false;
                MasterUnit.Properties.UseCaptureFile = true;
                MasterUnit.Properties.CaptureFile = SettingsData.Settings.CaptureFile;
                MasterUnit.Properties.CaptureFileIdx = SettingsData.Settings.CaptureFileIdx;
            }
            else if (SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ERemote)
            {
                MasterUnit.WorkerSleepTimeMs = EcDefaultSettings.MasterUnitRemoteWorkerSleepTimeMs;
                MasterUnit.Properties.UseRemoteMaster = true;
                MasterUnit.Properties.UseCaptureFile = false;
                try
                {
                    // An invalid IP address is reported but does not stop the connect attempt. The
                    // address keeps its previous value. The port and instance fields that follow
                    // use Parse, which throws on bad text.
                    MasterUnit.Properties.RemoteIpAddress = IPAddress.Parse(Emi.RemoteSystemGrp["IPAddress"].Value).GetAddressBytes();
                }
                catch (FormatException)
                {
                    AppInstance.Notify(EcCoreCode.EErrInvalidIpAddress, Emi.RemoteSystemGrp["IPAddress"].Value);
                }
                MasterUnit.Properties.RemotePort = ushort.Parse(Emi.RemoteSystemGrp["Port"].Value);
                MasterUnit.Properties.RemoteMasterInstance = uint.Parse(Emi.RemoteSystemGrp["MasterInstance"].Value);
                MasterUnit.Properties.EoeUseEndPointDriver = SettingsData.Settings.EoeUseEndPointDriver;
                MasterUnit.Properties.EoeConnectionName = SettingsData.Settings.EoeConnectionName;
            }
            else if (SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ELocal)
            {
                MasterUnit.WorkerSleepTimeMs = EcDefaultSettings.MasterUnitLocalWorkerSleepTimeMs;
                MasterUnit.Properties.UseRemoteMaster = false;
                MasterUnit.Properties.UseCaptureFile = false;
                MasterUnit.Properties.AdapterId = AssignedNetworkAdapter.Id;
                // The master's slave limit comes from the EMI's MaxSlaveCount text. The text must
                // fit into a ushort, otherwise Parse throws.
                MasterUnit.Properties.MaxBusSlaves = ushort.Parse(Emi.MasterGrp["MaxSlaveCount"].Value);
                MasterUnit.Properties.EoeUseEndPointDriver = SettingsData.Settings.EoeUseEndPointDriver;
                MasterUnit.Properties.EoeConnectionName = SettingsData.Settings.EoeConnectionName;
                if (SettingsData.Settings.EoeUseEndPointDriver)
                {
                    // verify tap adapter usage in network adapter list
                    foreach (NetworkInterface netif in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (netif.Id.Equals(SettingsData.Settings.EoeConnectionName))
                        {
                            if (netif.OperationalStatus != OperationalStatus.Down)
                            {
                                // tap adapter is already in use!
                                if (MasterUnit != null)
                                {
                                    MasterUnit.LastErrorCode = 0x98110008;
                                    MasterUnit.LastErrorText = "Tap Adapter is already in use!";
                                }
                                return false;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            // A mode other than the three handled above returns false without connecting.
            return _masterUnit.Connect();
        }

        /// <summary>
        /// Handle for the different generic notification from the EC-Master unit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GenericNotificationHandler(object sender, GenericNotificationEventArgs e)
        {
            NotificationCode code = e.Code;
            object data = e.Data;

            switch (code)
            {
                case NotificationCode.EConnected:
                    if ((bool)data)
                        IsConnected = true;
                    break;

                case NotificationCode.EDisconnected:
                    if (IsConnected)
                        IsConnected = false;
                    break;

                case NotificationCode.ECoeEmergencyError:
                    EcMasterUnit.CoeEmergencyError ea = data as EcMasterUnit.CoeEmergencyError;
                    if (ea != null && MasterUnit != null)
                    {
                        uint vendorId, productCode, revisionNo;
                        if (MasterUnit.GetSlaveVendorIdProductCodeRevNo(ea.StationAddress, out vendorId, out productCode, out revisionNo))
                            AppInstance.Notify(EcCoreCode.EErrCoeEmergency, ea.StationAddress, vendorId, productCode, revisionNo, ea.ErrorCode, ea.ErrorRegister, ea.Data[0], ea.Data[1], ea.Data[2], ea.Data[3], ea.Data[4]);
                    }
                    break;
            }

            // Every notification is passed on to subscribers, including the ones handled above,
            // after the device's own state has been updated.
            SendGenericNotification(sender, e);
        }

        /// <summary>
        /// Triggers the event <see cref="EcDevice.GenericNotificationEvent"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SendGenericNotification(object sender, GenericNotificationEventArgs e)
        {
            if (GenericNotificationEvent != null)
                GenericNotificationEvent(sender, e);
        }

        /// <summary>
        /// Disconnects from the master.
        /// </summary>
        public void Disconnect()
        {
            if (_masterUnit != null)
                _masterUnit.Disconnect();
            IsConnected = false;
        }

        /// <summary>
        /// Frees all internal attached resources.
        /// </summary>
        public void Cleanup()
        {
            if (_masterUnit != null)
                _masterUnit.Disconnect();
        }

        /// <summary>
        /// Copy GenericNotificationHandler to new device
        /// </summary>
        public void CopyGenericNotificationHandler(EcDevice device)
        {
            // This replaces the whole invocation list with the other device's subscribers.
            // Handlers already registered on this device are dropped.
            GenericNotificationEvent = device.GenericNotificationEvent;
        }

        /// <summary>
        /// Updates the internal list of network adapter
        /// </summary>
        /// <returns></returns>
        public bool UpdateNetworkAdapterList()
        {
            // get list of tap entries
            string[] tapNetworkAdapters = GetTapNetworkAdapterList();

            // find network device
            List<NetworkInterface> networkAdapters = new List<NetworkInterface>();
            List<NetworkInterface> tapAdapters = new List<NetworkInterface>();
            NetworkInterface[] netifs = NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i < netifs.Length; i++)
            {
                NetworkInterface netif = netifs[i];
                // Only Ethernet adapters are listed. TAP adapters go into a separate list and
                // never appear in NetworkAdapters.
                if (netif.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;

                // check for tap
                if (tapNetworkAdapters.FirstOrDefault(t => t.Equals(netif.Id)) != null)
                {
                    if (netif.GetIPProperties() != null)
                        tapAdapters.Add(netif);
                    continue;
                }

                networkAdapters.Add(netif);
            }
            // When the adapter list is unchanged, compared in order by Id, the existing list
            // instances are kept and false is returned, so callers can skip refreshing.
            if (NetworkAdapters != null &&
                NetworkAdapters.Count == networkAdapters.Count &&
                NetworkAdapters.Count == NetworkAdapters.Where((t, i) => t.Id.Equals(networkAdapters[i].Id)).Count())
                return false;
            NetworkAdapters = networkAdapters;
            TapNetworkAdapters = tapAdapters;
            return true;
        }

        /// <summary>
        /// Reads the list of tap network adapters.
        /// </summary>
        private string[] GetTapNetworkAdapterList()
        {
            List<string> tapAdapters = new List<string>();

            // Registry errors, whether for the whole key or for a single entry, are ignored. The
            // result is then a shorter or empty TAP list.
            try
            {
                RegistryKey nicsList = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}\", RegistryKeyPermissionCheck.ReadSubTree);
                if (nicsList == null)
                    return tapAdapters.ToArray();

                foreach (string nicId in nicsList.GetSubKeyNames())
                {
                    try
                    {
                        if (nicId.Equals("Properties"))
                            continue;

                        RegistryKey nicEntry = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + nicId);
                        if (nicEntry == null)
                            continue;

                        // An entry counts as a TAP adapter when its MatchingDeviceId starts with
                        // "tap". Its NetCfgInstanceId is the value that is later compared with
                        // NetworkInterface.Id.
                        if (!((string)nicEntry.GetValue("MatchingDeviceId", "")).StartsWith("tap"))
                            continue;

                        string netCfgInstanceId = (string)nicEntry.GetValue("NetCfgInstanceId", "");
                        tapAdapters.Add(netCfgInstanceId);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return tapAdapters.ToArray();
        }

        /// <summary>
        /// Checks all modules of slave that would be removed when the slave will be exchanged.
        /// </summary>
        /// <param name="slave">slave to check</param>
        /// <param name="revisionNo">revision to check</param>
        /// <param name="firstMissingModuleEntry">first missing module entry in new slave or null (if found)</param>
        /// <returns>true if all modules are found in new slave</returns>
        public bool CheckMdpModulesForChangeSlave(EcSlave slave, uint revisionNo, out EcSlaveCfgMdp.ModuleEntry firstMissingModuleEntry)
        {
            firstMissingModuleEntry = null;
            EcSlave newSlave = EcSlave.CreateSlave(this, slave.VendorId, slave.ProductCode, revisionNo);
            // When no slave can be created for this revision, nothing can be compared, and the
            // result counts as compatible.
            if (newSlave == null)
                return true;
            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
            {
                List<EcSlaveCfgMdp.ModuleEntry> moduleEntries = new List<EcSlaveCfgMdp.ModuleEntry>();
                foreach (EcSlaveCfgMdp.Module moduleConfig in newSlave.MdpData.Modules)
                    moduleEntries.AddRange(moduleConfig.ModuleEntries);

                // Every module the current slave has in a slot must exist among the new revision's
                // modules, compared by ModuleIdent. The first one missing is returned.
                foreach (EcSlaveCfgMdp.SlotModule pair in slave.MdpData.SlotModulePairs)
                {
                    if (moduleEntries.All(m => m.ModuleIdent != pair.ModuleEntry.ModuleIdent))
                    {
                        firstMissingModuleEntry = pair.ModuleEntry;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Change a slave.
        /// </summary>
        /// <param name="slave"></param>
        /// <param name="revisionNo"></param>
        /// <param name="resetMdpCouplerData"></param>
        /// <returns></returns>
        public bool ChangeSlave(EcSlave slave, uint revisionNo, bool resetMdpCouplerData = false)
        {
            EcSlave newSlave = EcSlave.CreateSlave(this, slave.VendorId, slave.ProductCode, revisionNo);
            if (newSlave == null)
                return false; // no slaves devices

            // force update
            newSlave.UpdateSlaveDependencies(false);

            // store slave config
            EcSlave.ConfigSlave slaveConfig = slave.Serialize() as EcSlave.ConfigSlave;
            EcSlave.ConfigSlave newSlaveConfig = newSlave.Serialize() as EcSlave.ConfigSlave;

            // copy revision
            slaveConfig.RevisionNo = newSlaveConfig.RevisionNo;

            // copy esi cache
            slaveConfig.EsiCache = newSlaveConfig.EsiCache;

            // update fixed mdp coupler data
            if (resetMdpCouplerData)
            {
                if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
                {
                    EcSlave esiSlave = EcSlave.CreateSlave(this, slave.VendorId, slave.ProductCode, slave.RevisionNo);

                    // remove old non user entries
                    foreach (EcSlaveCfgPdo.Pdo p in slaveConfig.Pdos.Where(p => esiSlave.PdosData.Pdos.Any(p2 => p2.Index == p.Index)).ToList())
                        slaveConfig.Pdos.Remove(p);
                    slaveConfig.Pdos.InsertRange(0, newSlaveConfig.Pdos);

                    // remove old non user entries
                    foreach (EcSlaveCfgVariables.ConfigVariable p in slaveConfig.Variables.Where(p => esiSlave.PdosData.Pdos.Any(p2 => p2.ToListItem() == p.Pdo)).ToList())
                        slaveConfig.Variables.Remove(p);
                    slaveConfig.Variables.InsertRange(0, newSlaveConfig.Variables);

                    // remove old non user entries
                    foreach (EcSlaveCfgCoe.InitCmd p in slaveConfig.CoeInitCmds.Where(p => esiSlave.CoeData.InitCmds.Any(p2 => p2.Index == p.Index && p2.SubIndex == p.SubIndex)).ToList())
                        slaveConfig.CoeInitCmds.Remove(p);
                    slaveConfig.CoeInitCmds.InsertRange(0, newSlaveConfig.CoeInitCmds);
                }
            }

            // replace slave
            EcSlave newReplacedSlave = EcSlave.CreateSlave(this, null);
            newReplacedSlave.Deserialize(slaveConfig);
            // The replacement keeps the unique id from the deserialized configuration, so
            // references to the old slave stay valid.
            ReplaceSlave(slave, newReplacedSlave, newReplacedSlave.UniqueId);
            return true;
        }

        /// <summary>
        /// Replace a slave.
        /// </summary>
        /// <param name="slave1"></param>
        /// <param name="slave2"></param>
        /// <param name="newUniqueId"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public EcSlave ReplaceSlave(EcSlave slave1, EcSlave slave2, uint? newUniqueId = null, bool skipUpdateDependencies = false)
        {
            // copy slave
            object serializedSlave2 = slave2.Serialize();
            EcSlave newSlave = EcSlave.CreateSlave(this, null);
            newSlave.Deserialize(serializedSlave2);

            // copy properties
            newSlave.Name = slave1.Name;
            newSlave.Address = slave1.Address;
            if (newUniqueId != null)
                newSlave.UniqueId = newUniqueId.Value;
            else
                newSlave.UniqueId = NextUniqueId;

            // increment name when name already exists
            int repalcedSlaveNameCounter = 1;
            string newName = slave2.Name;

            // The name is then taken from slave2 and made unique against every slave except
            // slave1. For example, "Drive" becomes "Drive_2", then "Drive_3". This overwrites the
            // slave1 name set above.
            while (slave1.Device.Slaves.FirstOrDefault(s => s != slave1 && s.Name.Equals(newName)) != null)
            {
                newName = string.Format("{0}_{1}", slave2.Name, ++repalcedSlaveNameCounter);
            }

            newSlave.Name = newName;

            // replace slave in list
            int pos = Children.IndexOf(slave1);
            Children[pos] = newSlave;

            // update tree
            foreach (EcTree.Entry e in Tree.Entries)
            {
                if (e.Src == slave1)
                    e.Src = newSlave;
                if (e.Dst == slave1)
                    e.Dst = newSlave;
            }

            // notify about replace
            VPReplaceSlaveParameter vp = new VPReplaceSlaveParameter(slave1, newSlave, slave1.UniqueId);
            Notifier.Add(NotificationCode.EOnSlaveReplaced, vp);
            Notifier.Add(NotificationCode.EOnUpdateTree, null);

            // update dependencies
            if (skipUpdateDependencies)
                return newSlave;

            UpdateDependencies();
            return newSlave;
        }
        public class ProjectTemplate
        {
            public string Path { get; set; }
            public bool IgnoreRevision { get; set; }
        }

        /// <summary>
        /// Scan the Bus with no initialization of the EC-Master.
        /// </summary>
        /// <param name="scanBus">true, performs a bus scan.</param>
        /// <param name="rasIsConfigured">true if ras is enabled and already configured.</param>
        /// <param name="ignoreRevision">ignore the revision. overwrite exising in case of imcompatibility.</param>
        /// <param name="projectTemplate">apply data from this project template</param>
        /// <returns>true if successful.</returns>
        public bool Scan(bool scanBus, bool rasIsConfigured, bool ignoreRevision = false, ProjectTemplate projectTemplate = null)
        {
            // Caching is pushed before the scan and popped after it, so notifications, process
            // image rebuilds and ENI engine errors stay suppressed for the whole scan. An early
            // return inside ScanWithNotifications still reaches the pop, because the result is
            // only returned after SetCaching(EOff). An exception thrown inside the scan skips the
            // pop and leaves the mode on the stack.
            SetCaching(ECaching.ENoNotifications | ECaching.ENoProcessImageUpdate | ECaching.ENoEniEngineErrors);
            bool result = ScanWithNotifications(scanBus, rasIsConfigured, ignoreRevision, projectTemplate);
            SetCaching(ECaching.EOff);
            return result;
        }

        private bool ScanWithNotifications(bool scanBus, bool rasIsConfigured, bool ignoreRevision = false, ProjectTemplate projectTemplate = null)
        {
            using (EcProgressBar progress = EcProgressBar.Create(4))
            {
                IsScanWithoutRevisionPossible = false;
                // Without scanBus no enumeration is done, and the configuration already present in
                // the master is read.
                bool scanDone = !scanBus || _masterUnit.EnumerateBus();
                if (!progress.Update())
                    return false;

                if (scanDone)
                {
                    // reset from previous sessions
                    ClearAllSlaves();
                    TraceData.ClearVariables();
                    SlaveToSlaveData.ClearLinks();
                    SettingsData.Settings.CyclicTasks.Clear();
                    SettingsData.Settings.CyclicTasks.Add(new EcDeviceCfgSettings.CyclicTask { TaskId = "0", Comment = "Task 0" });
                    SettingsData.Write(SettingsData.Settings, false);

                    if (!IsMasterVersionSmaller("02.07.00.00", true))
                    {
                        if (scanBus && !rasIsConfigured && !ConfigureMaster(true))
                            if (!ConfigureMaster(false))
                                return false;
                    }

                    // read slave information, skip when pre config failed
                    if (ReadBusConfig(scanBus, rasIsConfigured, ignoreRevision))
                    {
                        // break if cancel was pressed
                        if (!progress.Update())
                            return false;

                        // After the slaves are read, the master is configured again with the ENI
                        // built from them, so later PREOP scans work on the real configuration.
                        if (scanBus && !rasIsConfigured)
                        {
                            if (!ConfigureMaster(false))
                                return false;
                        }

                        if (!scanBus)
                        {
                            UpdateFromMasterOd();
                        }

                        // create a copy in case we need to exclude slaves based on 
                        // agreement with project template
                        List<EcSlave> slaves = Slaves.ToList();
                        // Slaves replaced from the project template already have their
                        // configuration, so they are left out of the MDP and PDO scans.
                        if (!MasterUnit.IsBusMisMatch && projectTemplate != null)
                        {
                            List<uint> replacedSlaves = ProjectTemplateScan(projectTemplate, Slaves.Select(slave => slave.UniqueId).ToList());
                            foreach (uint replacedSlave in replacedSlaves)
                            {
                                EcSlave slave = slaves.FirstOrDefault(s => s.UniqueId == replacedSlave);
                                if (slave != null)
                                    slaves.Remove(slave);
                            }
                        }

                        // mdp scan
                        if (!MasterUnit.IsBusMisMatch && !IsLineCrossed)
                            MdpScan(slaves);

                        // break if cancel was pressed
                        if (!progress.Update())
                            return false;

                        // auto pdo scan
                        if ((scanBus || rasIsConfigured) && !MasterUnit.IsBusMisMatch && !IsLineCrossed)
                            AutoPdoScan(slaves);

                        // break if cancel was pressed
                        if (!progress.Update())
                            return false;

                        // try to read the identification value
                        foreach (EcSlave slave in Slaves)
                        {
                            ushort register = slave.IdentificationValueRegister;
                            if (register == 0x134 && IsMasterVersionSmaller("02.09.00.00", true))
                                continue;
                            if (register == 0x134)
                            {
                                ushort value = 0;
                                if (MasterUnit.ReadSlaveIdentification((ushort)slave.Address, register, ref value))
                                {
                                    slave.SettingsData.Settings.IdentificationValue = value;
                                    if ((ushort)slave.SettingsData.Settings.IdentificationValue != 0)
                                        slave.SettingsData.Write(slave.SettingsData.Settings, false);
                                }
                            }
                            else
                            {
                                byte[] data;
                                if (MasterUnit.ReadSlaveRegister((ushort)slave.Address, register, 2, out data))
                                {
                                    slave.SettingsData.Settings.IdentificationValue =
                                        (ushort)EcTypeConverter.ReadItemValue(data, 0, 0, 16, "UINT", false);
                                    if ((ushort)slave.SettingsData.Settings.IdentificationValue != 0)
                                        slave.SettingsData.Write(slave.SettingsData.Settings, false);
                                }
                            }
                        }

                        // postprocess and update dependencies
                        foreach (EcSlave slave in Slaves.Where(s => !s.EniSlave.IsEsiInfoValid))
                        {
                            // A slave without valid ESI information whose vendor and product have
                            // more than one ESI device makes a rescan without revision possible.
                            if (EniFile.EsiManager.GetDevices(slave.VendorId, slave.ProductCode, null).Length > 1)
                            {
                                IsScanWithoutRevisionPossible = true;
                                break;
                            }
                        }
                        UpdateDependencies();

                        // update last scan
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // The whole configuration after the scan is saved as LastScan, so it
                            // can be compared with later scans.
                            if (AppInstance.Configuration.Save(stream, true))
                                LastScan = stream.ToArray();
                        }
                        return true;
                    }
                    // If reading the bus configuration fails, dependencies are still updated, so
                    // the cleared device is consistent even though the method returns false.
                    UpdateDependencies();
                }
                return false;
            }
        }

        /// <summary>
        /// Updates the slaves from the object dictionary of the EC-Master.
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool ReadBusConfigOnly()
        {
            UpdateFromMasterOd();
            return true;
        }

        /// <summary>
        /// Updates from EC-Master, so this is regardless the way how
        /// the bus was read, whether by GenEni or by live scan.
        /// </summary>
        private void UpdateFromMasterOd()
        {
            if (!VerifyMasterState(EcEtherCatState.EInit))
                return;

            foreach (EcSlave slave in Slaves)
                slave.UpdateFromMasterOd();
        }
        private void MdpScan(List<EcSlave> slaves)
        {
            // The MDP scan is skipped when the EMI disables it or when no slave supports slot
            // configuration.
            if (!Emi.MasterGrp["MdpScan"].GetAsBoolean(EcEmiProperty.EObject.EValue) ||
                CountSlavesWithMdpSupport(slaves) <= 0)
                return;

            // cant scan coupler modules in safe op master state
            if (!VerifyMasterIsInPreop())
            {
                AppInstance.Notify(EcCoreCode.EWrnMdpScanFailed);
                return;
            }

            // scan modules
            Dictionary<EcSlave, Dictionary<uint, uint>> modules = new Dictionary<EcSlave, Dictionary<uint, uint>>();
            if (ScanModules(slaves, modules))
            {
                if (modules.Count > 0)
                    AssignModuleEntries(modules);
                else
                    AppInstance.Notify(EcCoreCode.EWrnMdpScanFailed);
            }
        }

        private static bool HasSlaveAutoPdoUploadSupport(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "HasSlaveAutoPdoUploadSupport: slave is null!"))
                return false;

            // coupler slaves does not have auto pdo upload support
            if (slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp))
                return false;

            return slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ECoePdoConfig);
        }


        private void AutoPdoScan(List<EcSlave> slaves)
        {
            // break if no slave supports the feature
            if (CountSlavesWithAutoPdoUploadSupport(slaves) == 0)
                return;

            // cant scan coupler modules in safe op master state
            if (!VerifyMasterIsInPreop())
            {
                AppInstance.Notify(EcCoreCode.EWrnPdoUploadFailed);
                return;
            }

            // start scanning
            using (EcEniEngine.EcProgressBar progress = EcEniEngine.EcProgressBar.Create(slaves.Count))
            {
                List<EcEniEngine.EcEniSlave> uploadedSlaves = new List<EcEniEngine.EcEniSlave>();
                foreach (EcSlave slave in slaves)
                {
                    // update progress
                    if (!progress.Update())
                        return; // progress = cancel -> exit

                    // break for unsupported slaves
                    if (!HasSlaveAutoPdoUploadSupport(slave))
                        continue;

                    // scan
                    bool ret = slave.Device.PdoScan(slave);
                    if (ret)
                        uploadedSlaves.Add(slave.EniSlave);

                    // break if cancel was pressed
                    if (EcEniEngine.EcProgressBar.WasCancelPressed())
                        return;

                    // notify
                    AppInstance.Notify(EcCoreCode.EDebug,
                        string.Format("AutoPdoUpload(SlaveId={0}): {1}",
                        slave.Device.GetSlaveId(slave), ret ? "successful" : "failed"));
                }

                // update dependencies
                if (uploadedSlaves.Count > 0)
                {
                    // Dependencies are rebuilt before variable names are checked, because device
                    // variables are derived from the uploaded PDOs.
                    UpdateDependencies(); // variables on device depend on slave pdos
                    EniDevice.VerifyUniqueVariableNames(uploadedSlaves.ToArray(), false);
                }
            }
        }

        /// <summary>
        /// Scans a device structure based on a project template.
        /// </summary>
        /// <param name="projectTemplate">location of template project</param>
        /// <param name="slaves">unique slave ids of slaves that can be replaced</param>
        /// <returns>List of slaves that were replaced based on project template</returns>
        public List<uint> ProjectTemplateScan(ProjectTemplate projectTemplate, List<uint> slaves)
        {
            List<uint> replacedSlaves = new List<uint>();

            // update eni structures for identification
            UpdateDependencies();

            // load template
            using (EcAppInstance appInstance = new EcAppInstance(null, null))
            {
                if (appInstance.Configuration.Load(projectTemplate.Path, ""))
                {
                    // for each potential replaced slave - find replacement slave
                    foreach (uint addedSlave in slaves)
                    {
                        EcSlave scannedSlave = Slaves.FirstOrDefault(s => s.UniqueId == addedSlave);
                        if (scannedSlave != null)
                        {
                            List<EcSlave> replacementSlaves = new List<EcSlave>();
                            foreach (EcDevice templateDevice in appInstance.Configuration.Devices)
                            {
                                foreach (EcSlave replacementSlave in templateDevice.Slaves)
                                {
                                    if (replacementSlave.VendorId == scannedSlave.VendorId &&
                                        replacementSlave.ProductCode == scannedSlave.ProductCode)
                                        if ((projectTemplate.IgnoreRevision) || (replacementSlave.RevisionNo == scannedSlave.RevisionNo))
                                        {
                                            // add for further treatment
                                            replacementSlaves.Add(replacementSlave);
                                        }
                                }
                            }

                            // replace slave with first match found
                            if (replacementSlaves.Count > 0)
                            {
                                // replace slave do not use updatedependency due we need matching pdo sizes
                                ReplaceSlave(scannedSlave, replacementSlaves[0], scannedSlave.UniqueId, true);

                                string msg = replacementSlaves.Count > 1 ? "successful (first match)" : "successful";
                                AppInstance.Notify(EcCoreCode.EDebug,
                                    string.Format("ProjectTemplateScan(SlaveId={0}): {1}",
                                    scannedSlave.Device.GetSlaveId(scannedSlave), msg));

                                // add for later exclude on universal scan
                                replacedSlaves.Add(scannedSlave.UniqueId);
                            }
                        }
                    }

                    // update deps in case some matches were found
                    if (replacedSlaves.Count > 0)
                        UpdateDependencies(true);
                }
            }

            return replacedSlaves;
        }

        /// <summary>
        /// Verifies that the EC-Master is in state pre op.
        /// </summary>
        /// <returns>true if successful.</returns>
        /// <remarks>
        /// <para>Selects the necessary state if not already called using this function.</para>
        /// </remarks>
        public bool VerifyMasterIsInPreop()
        {
            return VerifyMasterState(EcEtherCatState.EPreop);
        }

        /// <summary>
        /// Verifies that the EC-Master is in the requested master state.
        /// </summary>
        /// <param name="state">the expected master state</param>
        /// <returns>true if successful.</returns>
        /// <remarks>
        /// <para>Selects the requested state if not already called using this function.</para>
        /// </remarks>
        public bool VerifyMasterState(EcEtherCatState state)
        {
            // select requested master state if not already reached
            if (MasterUnit.GetMasterStateNoCache() < state && !MasterUnit.SetMasterState(state))
            {
                AppInstance.Notify(EcCoreCode.EDebug,
                    string.Format("SetMasterState({0}) failed: {1} (ErrCode: 0x{2:X})",
                        state, MasterUnit.LastErrorText, MasterUnit.LastErrorCode));
                return false;
            }

            // capture file adjusted master state check
            if (SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ECaptureFile)
                return MasterUnit.GetMasterStateNoCache() >= state;

            // wait for master unit state
            for (int i = 0; i < 60; i++, System.Threading.Thread.Sleep(300))
            {
                if (MasterUnit.GetMasterStateNoCache() >= state)
                {
                    MasterUnit.UpdateSlaveStatesCache();
                    return true;
                }
            }

            AppInstance.Notify(EcCoreCode.EDebug, string.Format("GetMasterState() != {0}", state));
            return false;
        }

        /// <summary>
        /// Configure master.
        /// </summary>
        /// <param name="genPreopEni">use pre op eni file</param>
        public bool ConfigureMaster(bool genPreopEni)
        {
            // generate pre op eni if line is not crossed
            if (genPreopEni && !IsLineCrossed)
                return MasterUnit.ConfigureMasterForGenPreopEni();

            // op eni only for remote
            bool opEni = SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ERemote;

            // not supported by older versions of the ec-master
            if (IsMasterVersionSmaller("02.05.01.00", true))
                opEni = false;
            if (!genPreopEni & opEni)
                AppInstance.Notify(EcCoreCode.EDebug, "Re-configuring EC-Master");

            using (MemoryStream eniStream = new MemoryStream())
            {
                if (!GenerateEni(eniStream))
                    return false;

                eniStream.Position=0;
                return MasterUnit.ConfigureMaster(eniStream, opEni);
            }
        }

        /// <summary>
        /// Create a new empty Slave.
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="productCode"></param>
        /// <param name="revisionNo"></param>
        /// <returns></returns>
        public EcSlave CreateSlave(uint vendorId, uint productCode, uint revisionNo)
        {
            return EcSlave.CreateSlave(this, vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// Append a slave to the master and update the bus topology.
        /// </summary>
        /// <param name="newSlave"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool AppendSlave(EcSlave newSlave, bool skipUpdateDependencies = false)
        {
            AddSlave2(newSlave);
            Tree.Add(this, newSlave);
            if (!skipUpdateDependencies)
                UpdateDependencies();
            return true;
        }

        /// <summary>
        /// Gets possible port connections for a given list of slaves.
        /// </summary>
        /// <param name="parentSlave">parent slave</param>
        /// <param name="slaves">source slaves</param>
        /// <param name="subTree">subtree to check (use for faster operation)</param>
        /// <param name="free">if true, excludes occupied ports, otherwise include them</param>
        /// <returns>generated list of port connections</returns>
        public List<EcTree.PortConnection> GetPossiblePortConnections(EcTreeDevice parentSlave, List<EcSlave> slaves, EcTree subTree = null, bool free = true)
        {
            if (subTree == null)
                subTree = Tree.BuildSubTree(slaves, false);
            List<EcTree.PortConnection> result = Tree.GetPossiblePortConnections(parentSlave, slaves, subTree, free);
            if (parentSlave is EcSlave)
            {
                EcSlave s = (EcSlave)parentSlave;
                if (s.IsMainSubDevice || s.IsSubDevice)
                {
                    List<EcTree.PortConnection> restricedResult = new List<EcTree.PortConnection>();
                    foreach (EcTree.PortConnection port in result)
                    {
                        // For a main or sub device, ports whose ENI slave already has a sub device
                        // connected are removed from the candidates.
                        EcEniEngine.EcEniSlave eniSlave = s.Device.ProcessImage.GetSlave(s);
                        if (eniSlave == null || !eniSlave.Ports.Any(p => (int)p.Name == (int)port.InputPort.PortName &&
                                                                         p.ConnectedSlave != null &&
                                                                         p.ConnectedSlave.IsSubDevice))
                            restricedResult.Add(port);
                    }
                    return restricedResult;
                }
            }
            return result;
        }

        /// <summary>
        /// Find a compatible port from one slave to another.
        /// </summary>
        /// <param name="src">source slave</param>
        /// <param name="dst">destination slave</param>
        /// <param name="free">if true, excludes occupied ports, otherwise include them</param>
        /// <returns>the compatible port</returns>
        public EcSlave.SlavePort.PortName FindCompatiblePort(EcTreeDevice src, EcTreeDevice dst, bool free)
        {
            // check if it is a slave and abort if not, device does not have ports
            if (src is EcSlave == false)
                return EcSlave.SlavePort.PortName.EPortUndef;
            return Tree.FindCompatiblePort(src, dst, free);
        }

        /// <summary>
        /// Find the compatible ports from one slave to another.
        /// </summary>
        /// <param name="src">source slave</param>
        /// <param name="dst">destination slave</param>
        /// <param name="free">if true, excludes occupied ports, otherwise include them</param>
        /// <returns>list of compatible ports</returns>
        public IEnumerable<EcSlave.SlavePort.PortName> GetCompatiblePorts(EcTreeDevice src, EcTreeDevice dst, bool free)
        {
            // check if it is a slave and abort if not, device does not have ports
            if (src is EcSlave == false)
                return new List<EcSlave.SlavePort.PortName>();
            return Tree.GetCompatiblePorts(src, dst, free);
        }

        /// <summary>
        /// Get connected slave from any root/slave at a specific port.
        /// </summary>
        /// <param name="parentSlave">the root/slave</param>
        /// <param name="parentPort">the port</param>
        /// <returns></returns>
        public EcTreeDevice GetConnectedSlave(EcSlave parentSlave, EcSlave.SlavePort.PortName parentPort)
        {
            // For the root slave, any EMaster entry counts as a connection. For other slaves,
            // there must be an entry from this slave at the given port. Otherwise the method
            // returns null without asking the tree.
            if (Tree.Entries.Where(e => parentSlave.IsRootSlave ? e.Type == EcTree.EntryType.EMaster : e.Dst == parentSlave && e.TypeDataAsUint == EcTree.PortNameToPort(parentPort)).ToList().Count == 0)
                return null;
            return parentSlave.Device.Tree.GetConnectedSlave(parentSlave, parentPort);
        }

        /// <summary>
        /// Add a list of slaves.
        /// </summary>
        /// <param name="slaves"></param>
        /// <returns></returns>
        public List<EcSlave> AddSlaves(List<EcSlave> slaves)
        {
            List<EcSlave> result = new List<EcSlave>();
            foreach (EcSlave slave in slaves)
            {
                // add the slave to the list
                AddSlave2(slave);
                result.Add(slave);

                // add sub slaves if any (we need them for process image update)
                List<EcEniEngine.EcEniSlave> subSlaves;
                List<int> subEnableStatus;
                List<int> subSlaveIndices;
                // Sub slaves reported by the ENI engine are created and added right after their
                // parent. They are marked dirty so the process image includes them.
                if (EniDevice.GetSubSlaves2(slave.EniSlave, false, out subSlaves, out subEnableStatus, out subSlaveIndices))
                {
                    foreach (EcEniEngine.EcEniSlave subSlave in subSlaves)
                    {
                        EcSlave newSlave = EcSlave.CreateSlave(this, subSlave.VendorId, subSlave.ProductCode, subSlave.RevisionNo);
                        AddSlave2(newSlave);
                        result.Add(newSlave);
                        ProcessImage.MarkPiSlaveAsDirty(newSlave);
                    }
                }
                ProcessImage.MarkPiSlaveAsDirty(slave); // because of automated chain reaction add
            }
            return result;
        }

        /// <summary>
        /// Add a slave to the first compatible port.
        /// </summary>
        /// <param name="newSlave"></param>
        /// <returns></returns>
        public bool AddSlaveToFirstCompatiblePort(EcSlave newSlave)
        {
            // find insert position
            List<EcEniEngine.EcEniSlave> eniSlaves = ProcessImage.ConvertSlaves(Slaves).ToList();
            eniSlaves.Insert(0, ProcessImage.GetDevice().RootSlave);

            // search first by bus and second by list for compatible port
            EcEniEngine.EcEniSlave parentEniSlave;
            EcEniEngine.EcEniSlave.SlavePort.PortName parentPort;
            if (EcEniEngine.EcEniDevice.FindCompatibleParentSlave(eniSlaves, newSlave.EniSlave, false, out parentEniSlave, out parentPort))
            {
                EcSlave slave = ProcessImage.GetSlave(parentEniSlave);
                // The first call with true only tests whether the slave can be appended. The
                // second call with false performs it.
                if (slave != null && slave.AppendSlaveInt(newSlave, (EcSlave.SlavePort.PortName)parentPort, true))
                {
                    slave.AppendSlaveInt(newSlave, (EcSlave.SlavePort.PortName)parentPort, false);
                    UpdateDependencies();
                    return true;
                }
            }

            // test if another connection in series is possible
            if (EcEniEngine.EcEniDevice.FindCompatibleParentSlave(eniSlaves, newSlave.EniSlave, true, out parentEniSlave, out parentPort))
            {
                EcSlave slave = ProcessImage.GetSlave(parentEniSlave);
                if (slave != null && slave.CanInsertAfterSlaveInt())
                {
                    slave.InsertAfterSlaveInt(newSlave, (EcSlave.SlavePort.PortName)parentPort, false);
                    UpdateDependencies();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the slave from the bus configuration.
        /// </summary>
        /// <param name="slave">remove slave disconnects the slaves.</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. test only.</param>
        /// <returns>true if successful.</returns>
        [Obsolete("RemoveSlave is deprecated, please use RemoveSlave3 instead.")]
        public bool RemoveSlave(EcSlave slave, bool skipUpdateDependencies = false)
        {
            List<EcSlave> slaves = new List<EcSlave> {slave};
            return RemoveSlavesInt(slaves, skipUpdateDependencies);
        }

        /// <summary>
        /// Removes the slaves from the bus configuration.
        /// </summary>
        /// <param name="slaves">a list of slave instances, which must not contain hidden or sub slaves. Remove sub slaves disconnects the slaves.</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. test only.</param>
        [Obsolete("RemoveSlaves is deprecated, please use RemoveSlaves3 instead.")]
        public bool RemoveSlaves(IEnumerable<EcSlave> slaves, bool skipUpdateDependencies = false)
        {
            return RemoveSlavesInt(slaves, skipUpdateDependencies);
        }

        /// <summary>
        /// Removes the slave from the bus configuration.
        /// </summary>
        /// <param name="slaves">a list of slave instances, which must not contain hidden or sub slaves</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. test only.</param>
        private bool RemoveSlavesInt(IEnumerable<EcSlave> slaves, bool skipUpdateDependencies = false)
        {
            // reverse list to delete more slaves faster
            List<EcSlave> reversedSlaves = slaves.ToList();
            reversedSlaves.Reverse();

            Dictionary<EcSlave, EcSlave> parentSlaves = new Dictionary<EcSlave, EcSlave>();
            foreach (EcSlave slave in slaves)
                parentSlaves.Add(slave, slave.GetParentSlave());

            foreach (EcSlave slave in reversedSlaves)
            {
                // get associated eni slave
                EcEniEngine.EcEniSlave eniSlave = ProcessImage.GetSlave(slave);
                if (eniSlave == null)
                    return false;

                // remove from list
                Children.Remove(slave);

                // notify about removal
                Notifier.Add(NotificationCode.EOnRemoveSlave, new List<EcSlave> { slave, parentSlaves[slave] });

                // remove from device
                ProcessImage.GetDevice().RemoveSlave(eniSlave, skipUpdateDependencies);
            }

            // only rebuild device tree (done by removeSlave) or everything
            if (!skipUpdateDependencies)
                return true;

            return ProcessImage.RebuildDeviceTree();
        }

        /// <summary>
        /// Checks one or more slave for whether it is possible to remove slave(s)
        /// </summary>
        /// <param name="slaves">list of slaves</param>
        /// <returns>State of slave</returns>
        public bool CanRemoveSlaves3(List<EcSlave> slaves)
        {
            // verify slaves are not used in copy link
            if (slaves.Any(s => s.LinkedCopyLinkSlave))
                return false;

            // verify slaves are not used in a group
            if (slaves.Any(EcDeviceCfgGroups.IsMemberOfGroup))
                return false;

            return true;
        }

        /// <summary>
        /// Removes a slave from the device.
        /// </summary>
        /// <param name="slave">the slave instance, which must not be a hidden or sub slave</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. test only.</param>
        public bool RemoveSlave3(EcSlave slave, bool skipUpdateDependencies = false)
        {
            return RemoveSlaves3(new List<EcSlave>() { slave }, EcSlave.SlavePort.PortName.EPortUndef, skipUpdateDependencies);
        }

        /// <summary>
        /// Removes one or more slaves from the device.
        /// </summary>
        /// <param name="slaves">a list of slave instances, which must not contain hidden or sub slaves</param>
        /// <param name="parentPort">port name on the parent slave to connect sub trees on, optional parameter, default undefined</param>
        /// <param name="skipUpdateDependencies">skip update dependencies. test only.</param>
        public bool RemoveSlaves3(List<EcSlave> slaves, EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef, bool skipUpdateDependencies = false)
        {
            // make a backup copy of tree in case it must fails
            EcTree backupTree = Tree.Clone() as EcTree;
            if (backupTree == null)
                return false;
            // Parents are recorded before the slaves are disconnected, for the removal
            // notifications.
            Dictionary<EcSlave, EcSlave> parentSlaves = new Dictionary<EcSlave, EcSlave>();
            foreach (EcSlave slave in slaves)
                parentSlaves.Add(slave, slave.GetParentSlave());

            // loop over all slaves to remove
            EcTree subTree = Tree.DisconnectSlaves(slaves, true, parentPort);
            if (subTree == null)
            {
                Tree = backupTree;
                return false;
            }
            // disconnect subtree
            foreach (EcTree.Entry entry in subTree.Entries)
            {
                Tree.Entries.Remove(entry);
            }
            foreach (EcSlave slave in slaves)
            {
                // remove any sync unit pairs if any
                foreach (EcDeviceCfgCyclicTasks.SyncUnitPair suPair in CyclicTasksData.SyncUnitPairs.Where(suPair => suPair.SlaveAddress == slave.Address).ToList())
                    CyclicTasksData.SyncUnitPairs.Remove(suPair);

                // remove from list
                Children.Remove(slave);

                // notify about removal
                Notifier.Add(NotificationCode.EOnRemoveSlave, new List<EcSlave>() { slave, parentSlaves[slave]});
            }

            // update dependencies
            if (!skipUpdateDependencies)
                UpdateDependencies();

            // record test script
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.ERemove, () => new object[] { EcTestScriptManager.ConvertList(slaves.Select(s => s.Address)) });
            return true;
        }

        /// <summary>
        /// Change the master unit with this new master unit information.
        /// </summary>
        /// <param name="emi"></param>
        /// <returns></returns>
        public bool ChangeMasterUnit(EcEmi emi)
        {
            // update from new data
            Emi = emi.Clone();
            // The hash is built from the caller's EMI, not from the clone. The settings are
            // rebuilt afterwards because they depend on the new EMI.
            Emi.Hash = EcEmi.BuildHash(emi);
            LoadEmiDefaults();
            SettingsData = EcDeviceCfgSettings.Create(this);

            // update treeview
            Notifier.Add(NotificationCode.EOnUpdateTree, null);
            UpdateDependencies(true);
            return true;
        }

        /// <summary>
        /// Reads the master info structure from the EC-Master.
        /// </summary>
        /// <param name="masterInfo">the master info instance.</param>
        /// <returns>true if successful.</returns>
        public bool ReadMasterInfo(out MasterInfo masterInfo)
        {
            masterInfo = null;
            return MasterUnit != null && MasterUnit.ReadMasterInfo(out masterInfo);
        }

        /// <summary>
        /// Checks whether the EC-Master is running on the local machine or on a remote machine.
        /// </summary>
        /// <returns>true if local</returns>
        public bool IsLocalMaster()
        {
            return MasterUnit != null && !MasterUnit.Properties.UseRemoteMaster;
        }

        /// <summary>
        /// Returns current master state and caches it internally.
        /// </summary>
        /// <returns>current state or EcEtherCatState.EUnknown</returns>
        /// <remarks>
        /// This function is cached, for the uncached version see GetMasterStateNoCache().
        /// </remarks>
        public EcEtherCatState GetMasterState()
        {
            return MasterUnit == null ? EcEtherCatState.EUnknown : MasterUnit.GetMasterState();
        }

        /// <summary>
        /// Returns current master state but do not cache it internally.
        /// </summary>
        /// <returns>current state or EcEtherCatState.EUnknown</returns>
        public EcEtherCatState GetMasterStateNoCache()
        {
            return MasterUnit == null ? EcEtherCatState.EUnknown : MasterUnit.GetMasterStateNoCache();
        }

        /// <summary>
        /// Returns device config checksum.
        /// </summary>
        /// <returns>checksum</returns>
        public int GetConfigCheckSum()
        {
            return MasterUnit == null ? 0 : MasterUnit.GetConfigCheckSum();
        }

        /// <summary>
        /// Checks whether all slave are in the current master state.
        /// </summary>
        /// <returns>true if all slaves are in the current master state.</returns>
        public bool AreAllSlavesInMasterState()
        {
            if (MasterUnit == null)
                return false;
            MasterInfo masterInfo;
            return MasterUnit.ReadMasterInfo(out masterInfo) && masterInfo.SlavesInMasterState;
        }

        /// <summary>
        /// Checks whether the EC-Master version is smaller than the given string.
        /// </summary>
        /// <param name="version">version in format '00.00.00.00'.</param>
        /// <param name="defaultValue">default value to be used when the version of the master is unknown.</param>
        /// <returns>true if the version is smaller</returns>
        public bool IsMasterVersionSmaller(string version, bool defaultValue)
        {
            return MasterUnit == null ? defaultValue : MasterUnit.IsMasterVersionSmaller(version, defaultValue);
        }

        /// <summary>
        /// Clears all slave error counters.
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool ClearAllSlaveErrorCounters()
        {
            return MasterUnit != null && MasterUnit.ClearAllSlaveErrorCounters();
        }

        /// <summary>
        /// Clears all other bus diagnosis counters.
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool ClearBusDiagnosisCounters()
        {
            return MasterUnit != null && MasterUnit.ClearBusDiagnosisCounters();
        }

        /// <summary>
        /// Enables/Disables logging of performance counters in CaptureFile
        /// </summary>
        /// <param name="enable">true if logging shall be enabled</param>
        public void PerformanceMonitoring(bool enable)
        {
            if (MasterUnit != null)
                MasterUnit.PerformanceMonitoring(enable);
        }

        /// <summary>
        /// Saves snapshot of the current application state to a capture file.
        /// </summary>
        /// <param name="filename">the output filename</param>
        /// <param name="settings">settings what to collect</param>
        /// <param name="appendIfExists">true: we append the snapshots into an existing capture file.</param>
        /// <returns>true if successful.</returns>
        public bool SaveSnapshot(string filename, EcCaptureFile.CollectSettings settings, bool appendIfExists = false)
        {
            FileStream fileStream = null;
            try
            {
                using (MemoryStream snapshotStream = new MemoryStream())
                {
                    // generate snapshot into memory stream
                    if (!SaveSnapshot(snapshotStream, settings))
                        return false;

                    // append into exiting capture file
                    if (appendIfExists && File.Exists(filename))
                    {
                        EcCaptureFile captureFile =
                            new EcCaptureFile(AppInstance, null);
                        if (captureFile.Load(filename))
                        {
                            // append the stream to the capture file
                            snapshotStream.Position = 0;
                            if (!captureFile.Append(snapshotStream))
                                return false;

                            // save capture file into the snapshot stream
                            snapshotStream.Position = 0;
                            if (!captureFile.Save(snapshotStream))
                                return false;
                        }
                    }

                    // copy data stream into output stream
                    snapshotStream.Position = 0;
                    fileStream = File.Open(filename, FileMode.Create, FileAccess.Write);
                    EcXmlUtility.CopyStream(snapshotStream, fileStream);

                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
            return false;
        }

        /// <summary>
        /// Saves snapshot of the current application state to a capture file.
        /// </summary>
        /// <param name="outStream">stream where the function copies the snapshot file to</param>
        /// <param name="settings">settings what to collect</param>
        /// <returns>true if successful.</returns>
        public bool SaveSnapshot(Stream outStream, EcCaptureFile.CollectSettings settings)
        {
            return EcCaptureFile.WriteToStream(this, settings, outStream);
        }

        /// <summary>
        /// Reset the EC-Master cache table.
        /// </summary>
        public void InitCache()
        {
            if (MasterUnit != null)
                MasterUnit.InitCache();
        }

        /// <summary>
        /// Configures the EC-Master with the generated pre op configuration.
        /// </summary>
        /// <returns>true if successful, otherwise false.</returns>
        public bool ConfigureMasterForGenPreopEni()
        {
            return MasterUnit != null && MasterUnit.ConfigureMasterForGenPreopEni();
        }

        /// <summary>
        /// Configures the EC-Master with the passed ENI configuration.
        /// </summary>
        /// <param name="eniStream">the ENI configuration.</param>
        /// <param name="diagOnly">diag only ENI usage.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public bool ConfigureMaster(Stream eniStream, bool diagOnly)
        {
            return MasterUnit != null && MasterUnit.ConfigureMaster(eniStream, diagOnly);
        }

        /// <summary>
        /// Set's the EC-Master state.
        /// </summary>
        /// <param name="state">the new master state.</param>
        /// <returns>true if successful, otherwise false.</returns>
        /// <remarks>This is the uncached version. The cached version is called
        /// VerifyMasterState().</remarks>
        public bool SetMasterState(EcEtherCatState state)
        {
            return MasterUnit != null && MasterUnit.SetMasterState(state);
        }

        /// <summary>
        /// Reads the bus and device configuration slave count.
        /// </summary>
        /// <param name="busSlaveCnt">detected bus slave count.</param>
        /// <param name="cfgSlaveCnt">configured bus slave count.</param>
        public bool ReadSlaveCount(out int busSlaveCnt, out int cfgSlaveCnt)
        {
            busSlaveCnt = 0;
            cfgSlaveCnt = 0;
            return MasterUnit != null && MasterUnit.ReadSlaveCount(out busSlaveCnt, out cfgSlaveCnt);
        }

        /// <summary>
        /// Checks whether it is possible to enable slave(s)
        /// </summary>
        /// <param name="slaves">list of slaves</param>
        /// <returns>false if one of slaves is not disabled</returns>
        public bool CanEnableSlaves(List<EcSlave> slaves)
        {
            // Enabling is allowed only when every slave in the list is in DisabledSlaves2.
            return slaves.All(s => DisabledSlaves2.Any(s2 => s2 == s));
        }

        /// <summary>
        /// Re-enables disabled slaves and connects them to the given parent device.
        /// </summary>
        /// <param name="slaves">a list of slave instances, which contains the list to enable</param>
        /// <param name="parentSlave">the parent device or null</param>
        /// <param name="parentPort">the parent port or undefined</param>
        /// <param name="parentSlave2">the second parent device or null
        /// Only to be set if two disabled branches will be rejoint</param>
        /// <param name="parentPort2">the parent port or undefined</param>
        public bool EnableSlaves(List<EcSlave> slaves, EcTreeDevice parentSlave, EcSlave.SlavePort.PortName parentPort, EcTreeDevice parentSlave2, EcSlave.SlavePort.PortName parentPort2)
        {
            // verify state
            if (!CanEnableSlaves(slaves))
                return false;

            // verify arguments
            EcSlave headSlave = slaves[0];
            // The first slave must have a tree entry, which is its disabled entry.
            if (Tree.Entries.FirstOrDefault(e => e.Src == headSlave) == null)
                return false;

            // make a backup copy of tree in case it must fails
            EcTree backupTree = Tree.Clone() as EcTree;
            if (backupTree == null)
                return false;

            // loop over all slaves to enable
            EcTree subTree = Tree.DisconnectSlaves(slaves, false, EcSlave.SlavePort.PortName.EPortUndef, EcTree.EntryType.EDisabled);
            if (subTree == null)
            {
                Tree = backupTree;
                return false;
            }

            // convert into sub tree
            if (parentSlave != null)
            {
                // Without a parent, the enabled branch stays disconnected. With a second parent,
                // two disabled branches are joined again.
                if (!Tree.ConnectSubTree(parentSlave, subTree, parentPort, parentSlave2, parentPort2))
                {
                    // restore the backup copy
                    Tree = backupTree;
                    return false;
                }
            }

            foreach (EcSlave s in slaves)
                Notifier.Add(NotificationCode.EOnEnableSlave, s);

            UpdateDependencies();

            // record test script
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EEnable, () => new object[] { EcTestScriptManager.ConvertList(slaves.Select(s => s.Address)), (parentSlave as EcSlave != null ? ((EcSlave)parentSlave).Address.ToString() : "MASTER"), EcSlave.SlavePort.GetPortShortName(parentPort), (parentSlave2 as EcSlave != null ? ((EcSlave)parentSlave2).Address.ToString() : "NONE"), EcSlave.SlavePort.GetPortShortName(parentPort2) });
            return true;
        }

        /// <summary>
        /// Checks whether it is possible to disable slaves
        /// </summary>
        /// <param name="slaves">list of slaves</param>
        /// <returns>false if one of slaves is already disabled</returns>
        public bool CanDisableSlaves(List<EcSlave> slaves)
        {
            // verify that no slave is already in disable list
            if (slaves.Any(s => s.IsDisabled))
                return false;

            // verify slaves are not used in copy link
            if (slaves.Any(s => s.LinkedCopyLinkSlave))
                return false;

            // verify slaves do not violate hc group member rules
            foreach (EcDeviceCfgGroups.Group group in GroupsData.Groups)
            {
                // get membership count
                int count = slaves.Count(s => group.Members.Any(g => g == s.UniqueId));
                if (count != 0)
                {
                    // do not allow to disable or enable slaves that are partially members of an HC group
                    if (count > 0 && GroupsData.IsFloatingHcGroup(group))
                        return false;

                    // it is not allowed to disable or enable modular devices with modules
                    if (count != group.Members.Count)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Disables a list of slaves
        /// </summary>
        /// <param name="slaves">list of slaves</param>
        public bool DisableSlaves(List<EcSlave> slaves, bool skipUpdateDependencies = false)
        {
            // verify state
            if (!CanDisableSlaves(slaves))
                return false;

            // make a backup copy of tree in case it must fails
            EcTree backupTree = Tree.Clone() as EcTree;
            if (backupTree == null)
                return false;

            // loop over all slaves to disable
            // do not disable group from this slave
            EcTree subTree = Tree.DisconnectSlaves(slaves);
            if (subTree == null)
            {
                Tree = backupTree;
                return false;
            }

            // replace tree entry with disabled entry with first entry
            List<EcTree.Entry> sortedEntries = subTree.SortedEntries;
            if (sortedEntries.Count == 0)
            {
                Tree = backupTree;
                return false;
            }

            // insert the master entry at the first position
            EcTree.Entry srcEntry = sortedEntries[0];
            uint[] srcData = srcEntry.TypeDataAsUintArray;
            srcEntry.TypeDataAsUintArray = new uint[]{Tree.GenNextGroupId(EcTree.EntryType.EDisabled), srcData[1], srcData[2]};
            srcEntry.Type = EcTree.EntryType.EDisabled;
            srcEntry.Dst = this;
            srcEntry.SortPosition = 0;

            foreach (EcSlave s in slaves)
                Notifier.Add(NotificationCode.EOnDisableSlave, s);

            if (!skipUpdateDependencies)
                UpdateDependencies();

            // record test script
            EcTestScriptManager.Rec(EcTestScriptManager.EcCmd.EDisable, () => new object[] { EcTestScriptManager.ConvertList(slaves.Select(s => s.Address)) });
            return true;
        }

        /// <summary>
        /// Caching modes form a stack. Each non-EOff call ORs the new flags with the current top
        /// and pushes the result, so nested scopes only add suppression. For example,
        /// ENoNotifications (0x1) pushed over ENoProcessImageUpdate (0x2) gives 0x3. EOff pops one
        /// level and reapplies whatever is left. Calls must pair up, because popping an empty stack
        /// throws.
        /// </summary>
        public void SetCaching(ECaching caching)
        {
            if (caching == ECaching.EOff)
            {
                // pop previous caching mode
                _caching.Pop();
                caching = GetCaching();
            }
            else
            {
                // push incremental caching mode
                caching |= GetCaching();
                _caching.Push(caching);
            }
            // After every push or pop, all three flags are applied to the process image, the
            // notifier and the ENI file, so a flag that is cleared on pop is turned back on here.
            bool noProcessImageUpdate = (caching & ECaching.ENoProcessImageUpdate) != 0;
            bool noNotifications = (caching & ECaching.ENoNotifications) != 0;
            bool noEniErrors = (caching & ECaching.ENoEniEngineErrors) != 0;

            // configure caching modes
            ProcessImage.AutoRebuildEnabled = !noProcessImageUpdate;
            Notifier.EnableCaching(noNotifications);
            EniFile.HideErrors = noEniErrors;
        }

        public ECaching GetCaching()
        {
            return _caching.Count == 0 ? ECaching.EOff : _caching.Peek();
        }

        /// <summary>
        /// EC-Product API, must not be called directly, unless you intend to dispose
        /// library instance immediately after thread deserialization
        /// </summary>
        public static bool CheckThreadAccess()
        {
            // When a thread is bound, only that thread passes. When nothing is bound, every thread
            // passes. The binding is static, so it applies to all devices.
            if (ThreadAccessBinding != null)
                return ThreadAccessBinding == Thread.CurrentThread.ManagedThreadId;

            return true;
        }

        /// <summary>
        /// EC-Product API, must not be called directly.
        /// Lock thread access to current thread for EC-Product API access
        /// </summary>
        public static void LockThreadAccess()
        {
            ThreadAccessBinding = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// EC-Product API, must not be called directly.
        /// Unlock binding of master to a specific thread (COM API)
        /// </summary>
        public static void UnlockThreadAccess()
        {
            ThreadAccessBinding = null;
        }

        public bool IsProcessImageLayoutFeatureSet(EcEniEngine.EcEniDevice.SettingsProcessImageLayout feature)
        {
            // A missing or empty EMI value means no feature bits are set. Otherwise the value is
            // read as a bit mask.
            if (string.IsNullOrEmpty(Emi.MasterGrp["ProcessImageWithHeaders"].Value))
                return false;
            return (Emi.MasterGrp["ProcessImageWithHeaders"].GetAsUint32(EcEmiProperty.EObject.EValue) & (uint)feature) != 0;
        }

        public bool IsCyclicFrameLayoutFeatureSet(EcEniEngine.EcEniDevice.SettingsCyclicFrameLayoutMode feature)
        {
            if (string.IsNullOrEmpty(Emi.MasterGrp["CyclicFrameLayout"].Value))
                return false;
            return (Emi.MasterGrp["CyclicFrameLayout"].GetAsUint32(EcEmiProperty.EObject.EValue) & (uint)feature) != 0;
        }

        public EcEniEngine.EcEniSlave CreateEsiSlave(uint vendorId, uint productCode, uint revisionNo)
        {
            EcEniEngine.EcEniSlave esi = null;
            // An ESI file found by the app's finder is used first. The ENI file's own ESI lookup
            // is the fallback.
            if (AppInstance.EsiFinder != null)
            {
                string device = AppInstance.EsiFinder.GetEsiFileName(this, vendorId, productCode, revisionNo);
                if (device != null)
                    esi = EniFile.CreateEsiSlaveFromEsiFile(device, vendorId, productCode, revisionNo);
            }
            if (esi == null)
                esi = EniFile.CreateEsiSlave(vendorId, productCode, revisionNo);
            return esi;
        }

        /// <summary>
        /// old disabled slave list
        /// </summary>
        public class ConfigDisabledSlave
        {
            public List<uint> Members
            {
                get;
                set;
            }

            public List<EcTree.ConfigEntry> Tree
            {
                get;
                set;
            }

            public EcDeviceCfgGroups.Group Group
            {
                get;
                set;
            }

            public ConfigDisabledSlave()
            {
                Members = new List<uint>();
                Tree = new List<EcTree.ConfigEntry>();
            }
        }

        /// <summary>
        /// Data holds one shared ESI blob. Slaves holds the positions, in ConfigDevice.Slaves, of
        /// the slaves that use it.
        /// </summary>
        public class ConfigEsiCache
        {
            public byte[] Data { get; set; }
            public List<int> Slaves { get; set; }
        }

        /// <summary>
        /// serialized device class
        /// </summary>
        public class ConfigDevice
        {
            public string Name
            {
                get;
                set;
            }

            public byte[] Emi
            {
                get;
                set;
            }

            public List<EcSlave.ConfigSlave> Slaves
            {
                get;
                set;
            }

            public List<EcTree.ConfigEntry> Tree
            {
                get;
                set;
            }

            public List<EcDeviceCfgGroups.Group> Groups
            {
                get;
                set;
            }

            public List<EcDeviceCfgTraceData.Variable> TraceVariables
            {
                get;
                set;
            }

            public List<EcDeviceCfgSlaveToSlave.CopyLink> CopyLinks
            {
                get;
                set;
            }

            public List<ConfigDisabledSlave> DisabledSlaves
            {
                get;
                set;
            }

            public EcDeviceCfgSettings.DeviceSettings Settings
            {
                get;
                set;
            }

            public List<EcDeviceCfgCyclicTasks.MasterSyncUnit> MasterSyncUnits
            {
                get;
                set;
            }

            public List<EcDeviceCfgCyclicTasks.SyncUnitPair> SyncUnitPairs
            {
                get;
                set;
            }

            public List<EcConfiguration.KeyValue<string, string>> CustomProperties
            {
                get;
                set;
            }

            public List<ConfigEsiCache> EsiCache
            {
                get;
                set;
            }
        }

        [Flags]
        public enum ECaching
        {
            EOff = 0x0,
            ENoNotifications = 0x1,
            ENoProcessImageUpdate = 0x2,
            ENoEniEngineErrors = 0x4,
        }

        internal class OldDisabledSlave
        {
            public List<EcSlave> Members
            {
                get;
                set;
            }

            public EcTree Tree
            {
                get;
                set;
            }

            public EcDeviceCfgGroups.Group Group
            {
                get;
                set;
            }

            public OldDisabledSlave()
            {
                Members = new List<EcSlave>();
                Tree = new EcTree();
            }
        }
    }
}
