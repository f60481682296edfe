/*
 * Holds one EtherCAT-style network configuration: a root slave, the active and disabled slaves,
 * the master description (`Emi`), five configuration data objects and a list of edit tasks. Most
 * edits do not change slaves directly. They queue a task in `TaskList` and then call
 * `UpdateDependencies`, which has `EniGenerator` verify and apply the tasks. It then reuses or
 * creates `EcSlave` objects by unique slave id, links them port to port, runs checks and re-reads
 * the data objects. Nested helpers cache the task tree and configuration file bytes, snapshot the
 * topology for comparison and connectivity checks, and enumerate network adapters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using EcEniEngine;
using Microsoft.Win32;

namespace EcCore.UpgradeV15
{
    public class EcDevice : System.IDisposable
    {
        public class ProjectTemplate
        {		
            public string Path { get; set;}
            public bool IgnoreRevision { get; set; }
        }

        /// <summary>
        /// Caches the tree built from the device's task list so repeated calls avoid rebuilding it.
        /// </summary>
        internal class EcDeviceTaskCache
        {
            private readonly EcDevice _device;

            private EcTaskList.EcDeviceTask _tree;
            private int _taskCount;

            public EcDeviceTaskCache(EcDevice device)
            {
                _device = device;
            }

            public EcTaskList.EcDeviceTask BuildTree()
            {
                // Staleness is judged only by the task count. For example, with 4 tasks cached and
                // a fifth added, the tree is rebuilt. A task whose data is replaced in place
                // through `TaskList.Set` leaves the count, and so the cached tree, unchanged.
                if (_tree == null || _taskCount != _device.TaskList.Items.Count)
                {
                    _tree = _device.TaskList.BuildTree();
                    _taskCount = _device.TaskList.Items.Count;
                }

                return _tree;
            }
        }

        /// <summary>
        /// Keeps configuration files as byte arrays under `uint` ids. A file is later loaded on
        /// demand and may be replaced in memory by an upgraded form.
        /// </summary>
        internal class EccFileCache
        {
            public class Elem
            {
                public uint ConfigId  { get; set; }
                public byte[] ConfigFile { get; set; }
                public byte[] ConfigFileOld { get; set; }
            }

            /// <summary>
            /// Highest id issued or registered so far, so that ids from `Add(byte[])` always come
            /// after every known id.
            /// </summary>
            private uint _configId;

            public List<Elem> Entries { get; private set; }

            public EccFileCache()
            {
                Entries = new List<Elem>();
            }
            
            /// <summary>
            /// Registers a file under a given id and raises the counter when that id is higher. For
            /// example, with the counter at 3, `Add(7, …)` makes the next automatic id 8. Duplicate
            /// ids are not checked; lookups by id find the earliest entry.
            /// </summary>
            public void Add(uint configId, byte[] configFile)
            {
                if(configId > _configId)
                    _configId = configId;

                Entries.Add(new Elem { ConfigId = configId, ConfigFile = configFile});
            }

            /// <summary>
            /// Deduplicates by content, comparing against both the current and the pre-upgrade
            /// bytes of each entry. A file that `Get` has since upgraded therefore still maps to
            /// its old id when offered again in its original form. Otherwise the file is stored
            /// under counter + 1.
            /// </summary>
            public uint Add(byte[] configFile)
            {
                if(Entries.FirstOrDefault(e => e.ConfigFile.SequenceEqual(configFile) || (e.ConfigFileOld != null && e.ConfigFileOld.SequenceEqual(configFile))) is var configId && configId != null)
                    return configId.ConfigId;
                    
                var id = ++_configId;

                Entries.Add(new Elem { ConfigId = id, ConfigFile = configFile});

                return id;
            }

            /// <summary>
            /// Returns null when the id is unknown or the bytes cannot be loaded. The returned
            /// configuration is always the one loaded from the bytes as they were before this call.
            /// The upgrade only changes what is stored for later use.
            /// </summary>
            public EcConfiguration Get(uint configFileId)
            {
                var entry = Entries.FirstOrDefault(e => e.ConfigId == configFileId);
                if(entry != null)
                {
                    var ecc = EcConfiguration.LoadConfigurationForRead(entry.ConfigFile, false);
                    if(ecc != null)
                    {
                        var configFileNew = EcConfiguration.GetUpgradedConfigForRead(entry.ConfigFile);
                        if (configFileNew != null)
                        {
                            // The old bytes are kept so that `Add(byte[])` can still recognise the
                            // file in its pre-upgrade form.
                            entry.ConfigFileOld = entry.ConfigFile;
                            entry.ConfigFile = configFileNew;
                        }
                        return ecc;
                    }                    
                }

                return null;
            }
            
            public void Remove(uint configFileId)
            {
                var entry = Entries.FirstOrDefault(e => e.ConfigId == configFileId);
                if(entry != null)
                    Entries.Remove(entry);
            }

            /// <summary>
            /// Trims the cache to the config ids referenced by copy-with-cache tasks, using element
            /// 5 of each task's data.
            /// </summary>
            public static void Cleanup(EcDevice device)
            {
                var configIds = new List<uint>();
                foreach(var copyTask in device.TaskList.Items.Where(t => t.Type == EcTaskList.EType.ECopySlaveWithEccCache).ToList())
                {
                    var copyTaskConfig = device.TaskList.Get(copyTask);
                    if(copyTaskConfig.Length < 6)
                        return;

                    // The cast unboxes, so the task data must hold a `uint` in this slot.
                    var configFileId = (uint)copyTaskConfig[5];
                    // Each id is collected once, in order of first reference.
                    if(configIds.All(e => e != configFileId))
                        configIds.Add(configFileId);
                }

                // Equal counts are treated as "nothing to remove" and the list is left as is.
                if(device.EccCache.Entries.Count == configIds.Count)
                    return;
                
                // The result is ordered by first reference. Entries no task references are
                // dropped, and so are referenced ids that have no entry. For example, entries
                // {1,2,3} with tasks referencing 3 then 1 become [3,1].
                device.EccCache.Entries = configIds.Select(configFileId => device.EccCache.Entries.FirstOrDefault( e => e.ConfigId == configFileId)).Where( entry => entry != null).ToList();
            }
        }

        /// <summary>
        /// A disabled head slave together with the slaves below it, rebuilt on each dependency
        /// update.
        /// </summary>
        public class DisabledSlave
        {
            public EcSlave Head { get; set; }
            public List<EcSlave> Children { get; set; }
            
            /// <summary>
            /// Builds a new list on every read, head first, so changing the returned list does not
            /// change the group.
            /// </summary>
            public List<EcSlave> Members
            {
                get
                {
                    var all = new List<EcSlave> { Head };
                    all.AddRange(Children);
                    return all;
                }
            }

            public DisabledSlave()
            {
                Children = new List<EcSlave>();
            }
        }

        /// <summary>
        /// Flat, order-independent description of the topology: one entry per slave giving its
        /// parent address and parent port. It is used to compare two topologies and to find slaves
        /// that cannot be reached from a root.
        /// </summary>
        public class DeviceTree
        {
            /// <summary>
            /// Entries order and compare by their text form, so sorting is textual rather than
            /// numeric.
            /// </summary>
            public class Entry : System.IComparable
            {
                public uint Slave { get; set; }
                public uint ParentSlave { get; set; }
                public string ParentPort { get; set; }
                public EntryType Type { get; set; }

                /// <summary>
                /// Hot Connect Group Id. Devices in the same group will have the same id.
                /// </summary>
                public uint HcGroup { get; set; }

                /// <summary>
                /// The text form drops fields that do not apply. Master-attached entries omit
                /// parent and port, and hot connect entries show only their group. For example,
                /// `Slave`=5, `ParentSlave`=3, `ParentPort`="X1", `Type`=ESlave gives "5 -&gt; 3
                /// (X1) - ESlave".
                /// </summary>
                public override string ToString()
                {
                    if (Type == EntryType.EMaster)
                        return string.Format("{0} -> MASTER", Slave);
                    if (Type == EntryType.EHcSlave)
                        return string.Format("{0} -> HC{1}", Slave, HcGroup);
                    return string.Format("{0} -> {1} ({2}) - {3}", Slave, ParentSlave, ParentPort, Type);
                }

                /// <summary>
                /// String comparison of the text forms, so "10 -&gt; …" sorts before "2 -&gt; …".
                /// </summary>
                public int CompareTo(object obj)
                {
                    return ToString().CompareTo(obj.ToString());
                }
            }

            public enum EntryType
            {
                EUnknown,
                ESlave,
                EMaster,
                EHcSlave
            }

            /// <summary>
            /// Group counter starting at 0. Each `EHcSlave` entry added takes the current value and
            /// advances it, so the first gets 0, the next 1, and so on.
            /// </summary>
            private uint _hcGroupId;

            public DeviceTree()
            {
                Entries = new List<Entry>();
            }

            public List<Entry> Entries { get; set; }

            /// <summary>
            /// Returns a sorted copy, leaving `Entries` in insertion order.
            /// </summary>
            public List<Entry> SortedEntries
            {
                get
                {
                    var entries = new List<Entry>();
                    entries.AddRange(Entries);
                    entries.Sort();
                    return entries;
                }
            } 

            /// <summary>
            /// A slave whose parent is the root slave becomes `EMaster`, any other parent gives
            /// `ESlave`, and no parent gives `EHcSlave` with a new group id. The parent port is the
            /// parent's port wired to this slave, or "Undef" when none is.
            /// </summary>
            public void Add(EcSlave slave)
            {
                EntryType type;
                var parentSlave = 0u;
                var parentPort = "Undef";
                if (slave.Parent != null)
                {
                    type = slave.Parent.IsRootSlave ? EntryType.EMaster : EntryType.ESlave;
                    parentSlave = slave.Parent.Address;
                    var port = slave.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == slave);
                    if (port != null)
                        parentPort = EcSlave.SlavePort.GetPortShortName(port.Name);
                }
                else
                    type = EntryType.EHcSlave;

                Entries.Add(new Entry
                {
                    Slave = slave.Address,
                    ParentSlave = parentSlave,
                    ParentPort = parentPort,
                    HcGroup = type == EntryType.EHcSlave ? _hcGroupId++ : 0,
                    Type = type
                });
            }

            public void Add(uint slave, uint parentSlave, string parentPort, EntryType type)
            {
                Entries.Add(new Entry
                {
                    Slave = slave,
                    ParentSlave = parentSlave,
                    ParentPort = parentPort,
                    HcGroup = type == EntryType.EHcSlave ? _hcGroupId++ : 0,
                    Type = type
                });
            }

            /// <summary>
            /// Overload, not an override of `object.Equals`. Two trees match when their sorted text
            /// forms match pairwise, so insertion order does not matter. Fields left out of the
            /// text form are not compared, for example the parent of an `EMaster` entry or the
            /// group of an ESlave entry.
            /// </summary>
            public bool Equals(DeviceTree deviceTree)
            {
                if (Entries.Count != deviceTree.Entries.Count)
                    return false;

                var entries = SortedEntries;
                var deviceEntries = deviceTree.SortedEntries;

                for (var i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    var deviceEntry = deviceEntries[i];

                    if (!entry.ToString().Equals(deviceEntry.ToString()))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Adds one entry per slave in the device's `Slaves` collection.
            /// </summary>
            public static DeviceTree FromEcDevice(EcDevice device)
            {
                var tree = new DeviceTree();
                foreach (var slave in device.Slaves)
                {
                    tree.Add(slave);
                }
                return tree;
            }

            /// <summary>
            /// Every entry that is not `ESlave` (master-attached, hot connect or unknown) acts as a
            /// root. An `ESlave` is connected when it can be reached from some root by following
            /// `ParentSlave` links downward. For example, with root 1, slave 2 under 1 and slave 3
            /// under 9, slave 2 is found below 1 but slave 3 is not. The result is false with
            /// `unconnectedSlave`=3, the first failure in sorted order.
            /// </summary>
            public bool AreAllSlavesConnected(out uint unconnectedSlave)
            {
                unconnectedSlave = 0;
                var treeEntries = SortedEntries;
                var rootNodes = treeEntries.Where(e => e.Type != EntryType.ESlave).ToList();
                var slaves = treeEntries.Where(e => e.Type == EntryType.ESlave).ToList();

                foreach (var slave in slaves)
                {
                    if (!rootNodes.Any(rootNode => FindSlaveRecursively(slaves, rootNode, slave.Slave)))
                    {
                        unconnectedSlave = slave.Slave;
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Depth-first search that descends only through `ESlave` entries whose parent is the
            /// current entry's address.
            /// </summary>
            private bool FindSlaveRecursively(List<Entry> slaves, Entry slave, uint search)
            {
                if (slave.Slave == search) return true;

                foreach (var c in slaves.Where(e => e.ParentSlave == slave.Slave).ToList())
                {
                    if (FindSlaveRecursively(slaves, c, search))
                        return true;
                }

                return false;
            }
        }

		/// <summary>
		/// Verifies and applies the queued tasks during `UpdateDependencies` and supplies the
		/// unique ids of the resulting ENI slaves.
		/// </summary>
		internal EcEniGenerator EniGenerator { get; private set; }
        /// <summary>
        /// Queued edits. Most public edit methods add a task here and then call
        /// `UpdateDependencies`.
        /// </summary>
        internal EcTaskList TaskList { get; set; }
		public EcEniFile EniFile { get; set; }

		public EcEniDevice EniDevice => EniFile?.Device;

		/// <summary>
		/// The slave on the root's port B, which is where `AddSlaveInt` attaches a slave given no
		/// parent.
		/// </summary>
		public EcSlave FirstSlave
        {
            get
            {
                var firstSlavePort = Ports?.FirstOrDefault(p => p.Name == EcSlave.SlavePort.PortName.EPortB);
                return firstSlavePort?.ConnectedSlave;
            }
        }
       
        public EcAppInstance AppInstance { get; private set; }

    	private readonly EcSlave _rootSlave;
        private uint _uniqueSlaveId = 1;
        /// <summary>
        /// Reading this property consumes an id. With the counter at 7 it returns 7 and the next
        /// read returns 8, so it must not be read just to inspect it.
        /// </summary>
        public uint NextUniqueSlaveId { get { return _uniqueSlaveId++; } }

        public bool IsConnected { get; set; }

		/// <summary>
		/// Forwards to the ENI device, so `EniFile` must be set before this property is used. The
		/// setter writes only when the name actually changes.
		/// </summary>
		public string Name
		{
			get => EniDevice.Name;
			set
			{
				if (!EniDevice.Name.Equals(value))
					EniDevice.Name = value;
			}
		}

		public string Description => Emi == null ? "Unknown" : Emi.Description;

	    public EcCustomPropertyList CustomProperties { get; protected set; }

		public EcSlave RootSlave => _rootSlave;

	    internal int LastCleanupIndex { get; set; }

	    /// <summary>
	    /// `AssertArgument` returning true means the check failed, and null is returned. The
	    /// settings are written back and all data objects are read once, so a new device starts
	    /// with consistent configuration data.
	    /// </summary>
	    public static EcDevice CreateDefaultDevice(EcAppInstance appInstance, EcEmi emi = null)
	    {
            if(EcResources.Logger.InternalError.AssertArgument(appInstance != null && appInstance.Configuration != null, null)) 
				return null;

            var device = new EcDevice(appInstance, emi);
	        device.SettingsData.Write(device.SettingsData.Settings, false);
            device.OnUpdateDependency();

            return device;
        }

        /// <summary>
        /// Only consulted by `UpdateNetworkAdapterList(true)`, and cleared each time the list is
        /// rebuilt.
        /// </summary>
        public bool NetworkAdapterListIsDirty { protected get; set; }

        /// <summary>
        /// The stored selection is an index into `NetworkAdapters`. An out-of-range index falls
        /// back to the first adapter, for example index 5 with 3 adapters gives adapter 0. The
        /// getter returns null when there are no adapters. The setter stores 0 when the value is
        /// not in the list.
        /// </summary>
        public NetworkInterface AssignedNetworkAdapter
        {
            get
            {
                if (NetworkAdapters.Count > 0)
                {
                    var selectedIndex = SettingsData.Settings.SelectedNetworkAdapter;
                    if (selectedIndex >= 0 && selectedIndex < NetworkAdapters.Count)
                        return NetworkAdapters[selectedIndex];
                    return NetworkAdapters[0];
                }
                return null;
            }
            set
            {
                var selected = 0;
                for (var i = 0; i < NetworkAdapters.Count; i++)
                    if (value == NetworkAdapters[i])
                    {
                        selected = i;
                        break;
                    }
                SettingsData.Settings.SelectedNetworkAdapter = selected;
            }
        }
        /// <summary>
        /// Ethernet adapters not identified as tap adapters. `TapNetworkAdapters` holds the tap
        /// ones.
        /// </summary>
        public List<NetworkInterface> NetworkAdapters { get; private set; }
        public List<NetworkInterface> TapNetworkAdapters { get; private set; }

		public EcEmi Emi { get; set; }

        public bool UpdateDependenciesNeeded => EniDevice.UpdateDependenciesNeeded;

		public bool ContainsImportedSafetySlaves => EniDevice.ContainsImportedSafetySlaves;

		public EcDeviceCfgSettings SettingsData { get; private set; }
        public EcDeviceCfgGroups GroupsData { get; private set; }
        public EcDeviceCfgVariables VariablesData { get; private set; }
        public EcDeviceCfgSlaveToSlave SlaveToSlaveData { get; private set; }
        public EcDeviceCfgTraceData TraceData { get; private set; }

        public List<EcSlave.SlavePort> Ports => RootSlave?.Ports;

		public bool IsScanWithoutRevisionPossible { get; set; }

        /// <summary>
        /// Replaced as a whole by each dependency update. A collection obtained earlier keeps
        /// listing the slaves from before the update.
        /// </summary>
        public ReadOnlyCollection<EcSlave> Slaves { get; private set; }

		/// <summary>
		/// Maps the ENI bus order onto slave objects by address. ENI slaves with no matching object
		/// are skipped, and each call builds a new list.
		/// </summary>
		public ReadOnlyCollection<EcSlave> SlavesInBusOrder
		{
            get
            {
                var slaves = new List<EcSlave>();
                foreach (var eniSlave in EniDevice.SlavesInBusOrder)
                {
                    var slave = Slaves.FirstOrDefault(s => s.EniSlave.Address == eniSlave.Address);
                    if (slave != null)
                        slaves.Add(slave);
                }
                
                return slaves.AsReadOnly();
            }
		}

		public byte[] LastScan { get; set; }

	    public List<DisabledSlave> DisabledSlaves { get; private set; }

        internal EccFileCache EccCache { get; private set; }
        internal EcDeviceTaskCache TreeCache { get; private set; }

        /// <summary>
        /// Order matters here. `EniFile` must exist before `Name` is set and before the root slave
        /// is created from `EniDevice`. The `Emi` must be set before `LoadEmiDefaults`. The data
        /// objects are created last because they take the finished device.
        /// </summary>
        protected EcDevice(EcAppInstance appInstance, EcEmi emi)
        {
            CustomProperties = new EcCustomPropertyList();
            EccCache = new EccFileCache();
            TreeCache = new EcDeviceTaskCache(this);

            AppInstance = appInstance;
            UpdateNetworkAdapterList(false);

            // The caller's `Emi` is cloned so later changes to it do not affect this device. The
            // hash is built from the argument, which may be null.
            Emi = emi != null ? emi.Clone() : new EcEmi();
            Emi.Hash = EcEmi.BuildHash(emi);

            TaskList = new EcTaskList();
            Slaves = new List<EcSlave>().AsReadOnly();
            EniGenerator = new EcEniGenerator(this);
            EniFile = new EcEniFile(AppInstance, null) { LanguageTag = AppInstance.EniFile.LanguageTag };
            Name = "Network";

            // The root slave uses unique id 0.
            _rootSlave = EcSlave.CreateSlave(this, EniDevice.RootSlave, 0);
            _rootSlave.IsRootSlave = true;
            _rootSlave.SetName("Network");
            // May replace the default name "Network" with the master unit name.
            LoadEmiDefaults();
            SettingsData = EcDeviceCfgSettings.Create(this);
            GroupsData = EcDeviceCfgGroups.Create(this);
            VariablesData = EcDeviceCfgVariables.Create(this);
            SlaveToSlaveData = EcDeviceCfgSlaveToSlave.Create(this);
            TraceData = EcDeviceCfgTraceData.Create(this);
            DisabledSlaves = new List<DisabledSlave>();
        }
 
		/// <summary>
		/// The master unit name, when non-empty, overrides the current device name.
		/// </summary>
		private void LoadEmiDefaults()
		{
			if(!string.IsNullOrEmpty(Emi.MasterGrp["UnitName"].Value))
				Name = Emi.MasterGrp["UnitName"].Value;

		}

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing here; derived classes may override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The stopped notification follows whatever the internal step returns, so listeners see a
        /// start/stop pair for both true and false results.
        /// </summary>
        public bool UpdateDependencies(bool force = false)
        {   
            AppInstance.Notify(EcCoreCode.EStatUpdateDependenciesStarted, new object[] { this });
            var result = UpdateDependenciesInt(force);
            AppInstance.Notify(EcCoreCode.EStatUpdateDependenciesStopped, new object[] { this });
            return result;
        }

        /// <summary>
        /// Rebuilds the object model from the ENI device after the generator has applied the queued
        /// tasks. First slaves and disabled groups are recreated or reused by unique id. Then the
        /// ports are rewired from the ENI port links, the checks run, and every slave and the
        /// device data objects are refreshed. It returns false without touching the current slaves
        /// when verification fails.
        /// </summary>
        private bool UpdateDependenciesInt(bool force)
        {
            if (!EniGenerator.VerifyUpdateDependencies(force))
                return false;

            RootSlave.UpdateEniSlave(EniDevice.RootSlave);
            // Moves the id counter above every id known to the generator before any new ids are
            // needed.
            AdjustUniqueSlaveId(null);
            var newSlaves = new Dictionary<EcEniSlave, EcSlave>();

            foreach (var eniSlave in EniDevice.Slaves)
            {
                // Reusing objects by unique id keeps existing `EcSlave` references valid across
                // rebuilds.
                var slave = CreateSlave(EniGenerator.EniSlaveIds[eniSlave], eniSlave);
                newSlaves.Add(eniSlave, slave);

				// Pending custom properties are applied once and then removed, so a later update
				// does not apply them again.
				var customProperties = EniGenerator.PendingCustomProperties.FirstOrDefault(c => c.Key == EniGenerator.EniSlaveIds[eniSlave]);
				if (customProperties != null)
				{
					slave.CustomProperties.DeserializeXml(EniGenerator.EniSlaveIds[eniSlave], EniGenerator.PendingCustomProperties);
					EniGenerator.PendingCustomProperties.Remove(customProperties);
				}
            }

            var disabledSlaves = new List<DisabledSlave>();
            foreach (var disabledSlave in EniGenerator.DisabledSlaves)
            {
                var newDisabledSlave = new DisabledSlave();

                // Root slave
                newDisabledSlave.Head = CreateSlave(disabledSlave.Head.Key, disabledSlave.Head.Value);

                // Children
                foreach (var children in disabledSlave.Children)
                {
                    var slave = CreateSlave(children.Key, children.Value);
                    newDisabledSlave.Children.Add(slave);
                }

                disabledSlaves.Add(newDisabledSlave);
            }
            // These collections are replaced only after every `CreateSlave` call, because
            // `CreateSlave` searches the current `Slaves` and `DisabledSlaves` for objects to
            // reuse.
            DisabledSlaves = disabledSlaves;
            Slaves = newSlaves.Select(ecSlave => ecSlave.Value).ToList().AsReadOnly();

            // Reset Ports
            if (RootSlave != null)
            {
                // `ConnectSlavePorts` refuses an occupied port, so the root ports are cleared
                // before the first slave is attached again.
                foreach (var port in RootSlave.Ports)
                    port.ConnectedSlave = null;
            }

            var firstSlave = EniDevice.Slaves.Count > 0 ? EniDevice.Slaves[0] : null;
            foreach (var eniSlave in EniDevice.Slaves)
            {
                if (eniSlave == null)
                    continue;

                // Connect first slave to RootSlave
                if (eniSlave == firstSlave)
                {
                    var ecSlave = newSlaves[eniSlave];
                    if (ecSlave == null)
                        continue;
                    // A null parent makes `AddSlaveInt` attach the slave to the root's port B.
                    ecSlave.Device.AddSlaveInt(null, EcSlave.SlavePort.PortName.EPortUndef, ecSlave);
                }
                // Each port other than A that has a neighbour links that neighbour's port A to the
                // matching port of this slave. Port A is skipped because it leads back toward the
                // parent.
                foreach (var ps in eniSlave.Ports)
                {
                    if (ps.Name == EcEniSlave.SlavePort.PortName.EPortA || ps.ConnectedSlave == null)
                        continue;

                    // Connect ports
                    var parentSlave = newSlaves[eniSlave];
                    var newSlave = newSlaves[ps.ConnectedSlave];                    
                    if (parentSlave != null && newSlave != null)
                    {
                        var s = EcSlave.SlavePort.PortName.EPortUndef;
                        if (ps.Name == EcEniSlave.SlavePort.PortName.EPortA) s = EcSlave.SlavePort.PortName.EPortA;
                        else if (ps.Name == EcEniSlave.SlavePort.PortName.EPortB) s = EcSlave.SlavePort.PortName.EPortB;
                        else if (ps.Name == EcEniSlave.SlavePort.PortName.EPortC) s = EcSlave.SlavePort.PortName.EPortC;
                        else if (ps.Name == EcEniSlave.SlavePort.PortName.EPortD) s = EcSlave.SlavePort.PortName.EPortD;

                        AddSlaveInt(parentSlave, s, newSlave);
                    }
                }
            }

            // Each check reports only its first offending slave and then stops.
            VerifySupportedMailboxProtocols();
            VerifyBlockedSlaves();

            foreach (var s in Slaves)
                s.OnUpdateDependency();

			// `ReplaceSlave` sets `HideErrors` to suppress this notification while it makes
			// intermediate updates.
			if (!EniFile.HideErrors) 
				AppInstance.Notify(EcCoreCode.EStatOnVerifyDependencies, new object[] { this });

            OnUpdateDependency();
            return true;
        }

        internal void AdjustUniqueSlaveId(uint? slaveId = null)
        {
            //After UpdateDependency all unique ids of slaveids inside EniGenerator are valid again                   

            //e.g. if we apply a hotconnect group, we know the unique id before update dependency is executed the next time, 
            //All these new unique ids should never clash with any unique id contained in eniSlaveIds!!
            if (slaveId != null)
            {
                // A given id moves the counter only when it is not below it. For example, with the
                // counter at 5 and an id of 9, the next id issued is 10.
                if (slaveId.Value >= _uniqueSlaveId)
                    _uniqueSlaveId = slaveId.Value + 1;
                return;                
            }

            // Without a given id the counter moves past the highest id the generator holds. For
            // example, ids {0,4,9} with the counter at 3 make the next id 10.
            if (EniGenerator.EniSlaveIds.Count > 0)
            {
                var maxId = EniGenerator.EniSlaveIds.Max(s => s.Value);
                if (maxId >= _uniqueSlaveId)
                    _uniqueSlaveId = maxId + 1;
            }
        }

		/// <summary>
		/// Reports an error when the master unit does not offer SoE but a slave supports it.
		/// </summary>
		private void VerifySupportedMailboxProtocols()
		{
			foreach (var s in Slaves)
			{
				if (!Emi.FeaturesGrp["SoE"].GetAsBoolean(EcEmiProperty.EObject.EValue) && s.IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe))
				{
					AppInstance.Notify(EcCoreCode.EErrProtocolIsNotSupportedFromMaster, new object[] { s.Name, "SoE" });
					return;
				}
			}
		}

        /// <summary>
        /// Only vendor-id-and-product-code rules are evaluated. Their `Data` holds the vendor id at
        /// 0 and the product code at 1, and both must be boxed `uint` values for the casts to
        /// succeed.
        /// </summary>
        private void VerifyBlockedSlaves()
        {
            if (EcDefaultSettings.BlockedSlaveRules.Count == 0)
                return;

            foreach(var s in Slaves)
            {
                foreach(var rule in EcDefaultSettings.BlockedSlaveRules)
                {
                    if(rule.Type == EcDefaultSettings.BlockedSlaveRule.EType.EVendorIdAndProductCode)
                    {
                        var vendorId = (uint)rule.Data[0];
                        var productCode = (uint)rule.Data[1];

                        if(s.VendorId == vendorId && s.ProductCode == productCode)
                        {
                            AppInstance.Notify(EcCoreCode.EErrSlaveIsNotSupportedFromMaster, new object[] { s.Name });
                            return;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Looks for an existing object with this unique id among the active slaves and then among
		/// the members of disabled groups. Any object found gets the new ENI slave; otherwise a new
		/// slave is created with that id.
		/// </summary>
		private EcSlave CreateSlave(uint uniqueSlaveId, EcEniSlave eniSlave)
        {
            EcSlave slave = null;

            foreach (var ecSlave in Slaves)
            {
                if (ecSlave.UniqueSlaveId != uniqueSlaveId)
                    continue;

                slave = ecSlave;
                slave.UpdateEniSlave(eniSlave);
                break;
            }

            foreach(var disabledSlave in DisabledSlaves)
            {
                var ecSlave = disabledSlave.Members.FirstOrDefault(s => s.UniqueSlaveId == uniqueSlaveId);
                if(ecSlave == null)
                    continue;

                slave = ecSlave;
                slave.UpdateEniSlave(eniSlave);
                break;
            }

            if (slave == null)
                slave = EcSlave.CreateSlave(this, eniSlave, uniqueSlaveId);

            return slave;
        }

        /// <summary>
        /// With no parent the slave goes to the root's port B, and `parentPort` is ignored.
        /// </summary>
        private bool AddSlaveInt(EcSlave parentSlave, EcSlave.SlavePort.PortName parentPort, EcSlave newSlave, bool tryOnly = false)
        {
			if (parentSlave == null) 
				return ConnectSlavePorts(RootSlave, EcSlave.SlavePort.PortName.EPortB, newSlave, tryOnly);

			return ConnectSlavePorts(parentSlave, parentPort, newSlave, tryOnly);
        }

        /// <summary>
        /// Requires the new slave to have a port A and the parent to have the requested port with
        /// nothing connected to it. With `tryOnly` the method stops after these checks. Otherwise
        /// both sides are linked, so each port points to the other slave.
        /// </summary>
        private bool ConnectSlavePorts(EcSlave parentSlave, EcSlave.SlavePort.PortName parentPort, EcSlave newSlave, bool tryOnly = false)
        {
            var portA = newSlave.Ports.FirstOrDefault(p => p.Name == EcSlave.SlavePort.PortName.EPortA);
            if (portA == null) 
				return false;

            var parentPortConnect = parentSlave.Ports.FirstOrDefault(p => p.Name == parentPort);
            if(parentPortConnect == null || parentPortConnect.ConnectedSlave != null)
                return false;

            if (tryOnly) 
				return true;

            portA.ConnectedSlave = parentSlave;
            parentPortConnect.ConnectedSlave = newSlave;

            return true;
        }

        /// <summary>
        /// Reloads all five configuration data objects from the current device state.
        /// </summary>
        protected void OnUpdateDependency()
        {
            SettingsData.Read();
            GroupsData.Read();
            VariablesData.Read();
            SlaveToSlaveData.Read();
            TraceData.Read();
        }

		public bool GenerateEni(System.IO.Stream outStream)
		{ 
			return EniDevice.GenerateEni(outStream);
		}

		/// <summary>
		/// Counts only active slaves; members of disabled groups are not included.
		/// </summary>
		public uint CountSlavesWithMdpSupport()
		{
			return CountSlavesWithMdpSupport(Slaves.ToList());
		}

		private static uint CountSlavesWithMdpSupport(List<EcSlave> slaves)
		{
			if(EcResources.Logger.InternalError.AssertArgument(slaves != null, "CountSlavesWithMdpSupport: slaves is null!")) 
				return 0;

			uint slaveCount = 0;
			foreach (var s in slaves)
			{
				if(s != null && s.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp)) 
					slaveCount++;
			}

			return slaveCount;
		}

        /// <summary>
        /// The tree is stored in the task and takes effect through the following unforced update.
        /// </summary>
        public void RebuildTree(DeviceTree deviceTree)
        {
            TaskList.Add(EcTaskList.EType.ERebuildTree, deviceTree);
            UpdateDependencies();
        }

        public void ClearAllSlaves()
        {
            TaskList.Add(EcTaskList.EType.EClearSlaves);
            UpdateDependencies();
        }

        /// <summary>
        /// Returns false only when the new adapter ids match the current list in the same order. It
        /// returns true when the refresh was skipped because the list was not dirty, or when the
        /// lists were replaced. For example, [A,B] becoming [B,A] counts as a change.
        /// `TapNetworkAdapters` is updated only together with `NetworkAdapters`.
        /// </summary>
        public bool UpdateNetworkAdapterList(bool onlyIfDirty)
        {
            if (onlyIfDirty && !NetworkAdapterListIsDirty)
                return true;

            NetworkAdapterListIsDirty = false;

            var tapNames = GetTapNetworkAdapterList();
            var networkAdapters = new List<NetworkInterface>();
            var tapNetworkAdapters = new List<NetworkInterface>();
            var adapters = NetworkInterface.GetAllNetworkInterfaces();

            for (var i = 0; i < adapters.Length; i++)
            {
                var netif = adapters[i];
                if (netif.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;

                // An adapter is treated as a tap adapter when its `Id` equals a `NetCfgInstanceId`
                // collected from the registry.
                if (tapNames.FirstOrDefault(t => t.Equals(netif.Id)) != null)
                {
                    if (netif.GetIPProperties() != null)
                        tapNetworkAdapters.Add(netif);
                }
                else
                    networkAdapters.Add(netif);
            }

            if (NetworkAdapters != null && NetworkAdapters.Count == networkAdapters.Count &&
                NetworkAdapters.Count == NetworkAdapters.Where((t, i) => t.Id.Equals(networkAdapters[i].Id)).Count())
            {
                return false;
            }

            NetworkAdapters = networkAdapters;
            TapNetworkAdapters = tapNetworkAdapters;

            return true;
        }

        /// <summary>
        /// Collects `NetCfgInstanceId` values of registry entries under the given class key whose
        /// `MatchingDeviceId` starts with "tap" (case-sensitive). A failing entry is skipped, and a
        /// failure on the outer key returns whatever was collected so far, possibly nothing.
        /// </summary>
        private string[] GetTapNetworkAdapterList()
        {
            var tapNames = new List<string>();
            try
            {
                var subKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\", RegistryKeyPermissionCheck.ReadSubTree);
                if (subKey == null)
                    return tapNames.ToArray();

                foreach (var subKeyName in subKey.GetSubKeyNames())
                {
                    try
                    {
                        // The "Properties" subkey is not an adapter entry and is skipped.
                        if (subKeyName.Equals("Properties"))
                            continue;

                        var connectionSubKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + subKeyName);
                        if (connectionSubKey == null)
                            continue;

                        var matchingDeviceId = (string)connectionSubKey.GetValue("MatchingDeviceId", "");
                        if (!matchingDeviceId.StartsWith("tap"))
                            continue;
                        var netCfgInstanceId = (string)connectionSubKey.GetValue("NetCfgInstanceId", "");
                        tapNames.Add(netCfgInstanceId);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {}

            return tapNames.ToArray();
        }

        /// <summary>
        /// Returns false without reloading when the ESI cache reports that reloading is not
        /// possible. Otherwise a forced update rebuilds the ENI from the reloaded data.
        /// </summary>
        public bool ResetEsiData(bool resetModulesCache)
        {
            if (!EniFile.EsiSlaveCache.CanReloadEsiData())
                return false;
          
            EniFile.EsiSlaveCache.ReloadEsiData(resetModulesCache);
            TaskList.Add(EcTaskList.EType.ERebuildEni);
            return UpdateDependencies(true);
        }

        /// <summary>
        /// Finds the task that created this slave and writes the new revision into it. The slot
        /// layout depends on the task type: the unique id sits at index 2 or 1 and the revision at
        /// 5 or 4. For the ById types, the slot after the revision is also set to 0. For example,
        /// an `EAppendSlaveById` task with id 17 at index 2 gets `data[5]=rev` and `data[6]=0`.
        /// Only the first match is changed. With `tryOnly` the method only reports whether such a
        /// task exists.
        /// </summary>
        public bool ChangeSlave(EcSlave slave, uint revisionNo, bool tryOnly = false)
        {
            var changedTask = false;
            foreach (var task in TaskList.Items)
            {
                if (task.Type == EcTaskList.EType.EAppendSlave ||
                    task.Type == EcTaskList.EType.EInsertAfterSlave ||
                    task.Type == EcTaskList.EType.EAppendOnlineSlave ||
                    task.Type == EcTaskList.EType.EAppendSubSlave)
                {
                    var data = TaskList.Get(task);
                    // Tasks with too little data, or created for another slave, are skipped.
                    if (data.Length < 6 || ((uint)data[2]) != slave.UniqueSlaveId)
                        continue;

                    if(tryOnly)
                        return true;

                    data[5] = revisionNo;
                    TaskList.Set(task, data);
                    changedTask = true;
                    break;
                }

                if (task.Type == EcTaskList.EType.EInsertSlaveBefore)
                {
                    var data = TaskList.Get(task);
                    if (data.Length < 5 || ((uint)data[1]) != slave.UniqueSlaveId)
                        continue;

                    if(tryOnly)
                        return true;

                    data[4] = revisionNo;
                    TaskList.Set(task, data);
                    changedTask = true;
                    break;
                }

                if (task.Type == EcTaskList.EType.ECopyEsiSlave)
                {
                    var data = TaskList.Get(task);
                    if (data.Length < 6 || ((uint)data[1]) != slave.UniqueSlaveId)
                        continue;
                    
                    if(tryOnly)
                        return true;

                    data[5] = revisionNo;
                    TaskList.Set(task, data);
                    changedTask = true;
                    break;
                }

                if (task.Type == EcTaskList.EType.EAppendSlaveById ||
                    task.Type == EcTaskList.EType.EInsertAfterSlaveById ||
                    task.Type == EcTaskList.EType.EAppendSubSlaveById)
                {
                    var data = TaskList.Get(task);
                    if (data.Length < 7 || ((uint)data[2]) != slave.UniqueSlaveId)
                        continue;

                    if(tryOnly)
                        return true;

                    data[5] = revisionNo;
                    data[6] = 0u;
                    TaskList.Set(task, data);
                    changedTask = true;
                    break;
                }

                if (task.Type == EcTaskList.EType.EInsertSlaveBeforeById)
                {
                    var data = TaskList.Get(task);
                    if (data.Length < 6 || ((uint)data[1]) != slave.UniqueSlaveId)
                        continue;
                    
                    if(tryOnly)
                        return true;

                    data[4] = revisionNo;
                    data[5] = 0u;
                    TaskList.Set(task, data);
                    changedTask = true;
                    break;
                }

                if (task.Type == EcTaskList.EType.ECopyEsiSlaveById)
                {
                    var data = TaskList.Get(task);
                    if (data.Length >= 7 && ((uint)data[1]) == slave.UniqueSlaveId)
                    {
                        if(tryOnly)
                            return true;

                        data[5] = revisionNo;
                        data[6] = 0u;
                        TaskList.Set(task, data);
                        changedTask = true;
                        break;
                    }                    
                }
            }
            // A change queues a rebuild and forces an update so that the ENI reflects the new
            // revision.
            if (changedTask)
            {
                TaskList.Add(EcTaskList.EType.ERebuildEni);
                UpdateDependencies(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Puts a copy of `slave2` in place of `slave1`. The method checks placement and, for a
        /// slave from another device, serialises that device's configuration for the copy. The copy
        /// is inserted, the slaves downstream of `slave1` are moved onto it, and `slave1` is
        /// removed. The copy then takes `slave1`'s address and a unique form of `slave2`'s name.
        /// `HideErrors` stays set throughout and is cleared on every exit path.
        /// </summary>
        public bool ReplaceSlave(EcSlave slave1, EcSlave slave2, bool isDifferentDevice, bool skipUpdateDependencies = false)
        {
            var index = slave2.Device.AppInstance.Configuration.Devices.IndexOf(slave2.Device);
            var uniqueSlaveId = slave2.UniqueSlaveId;

            byte[] buffer = null;

            // A trial insert before `slave1`, or any compatible port between the two ENI slaves,
            // must exist; otherwise nothing is changed.
            if (!slave1.InsertSlaveBefore(slave2, true) && EcEniDevice.GetFirstCompatiblePort(slave1.EniSlave, slave2.EniSlave) == null)
                return false;

            if (isDifferentDevice)
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    if (!slave2.Device.AppInstance.Configuration.Save(ms, true))
                        return false;

                    buffer = ms.ToArray();
                }
            }

            slave1.Device.EniFile.HideErrors = true;

            if (!EcSlave.CopySlave(slave1, slave2, index, uniqueSlaveId, 1, EcSlave.EOperation.ECopySingle, true, buffer))
            {
                slave1.Device.EniFile.HideErrors = false;
                return false;
            }

            // After the copy, `slave1`'s parent is treated as the inserted copy.
            var parentSlave = slave1.Parent;
            foreach(var port in parentSlave.Ports.ToArray())
            {
                // Each free output port of the copy takes over the neighbour on the same-named
                // port of `slave1`, so the downstream chain is not lost when `slave1` is removed.
                if(port.IsOutput && port.ConnectedSlave == null)
                {
                    var outPort = slave1.Ports.FirstOrDefault( p => p.Name == port.Name);
                    if(outPort != null && outPort.ConnectedSlave != null) 
                        outPort.ConnectedSlave.OpChangePreviousSlave(parentSlave, outPort);
                }
            }

            if (!RemoveSlave(slave1, false))
            {
                slave1.Device.EniFile.HideErrors = false;
                return false;
            }

            // The copy first inherits `slave1`'s name and address, then the name is made unique in
            // the update below.
            parentSlave.Name = slave1.Name;
            parentSlave.Address = slave1.Address;
            UpdateDependencies();
            var nameCounter = 1;
            var newName = slave2.Name;
            // Appends _2, _3, … until no slave has the name. For example, with "Drive" and
            // "Drive_2" taken, the result is "Drive_3".
            while (slave1.Device.Slaves.FirstOrDefault(s => s.Name.Equals(newName)) != null)
            {
                newName = string.Format("{0}_{1}", slave2.Name, ++nameCounter);
            }
            parentSlave.Name = newName;

            slave1.Device.EniFile.HideErrors = false;
            UpdateDependencies(!skipUpdateDependencies);

            return true;
        }

        public EcSlave CreateSlave(uint vendorId, uint productCode, uint revisionNo)
        {
            return EcSlave.CreateSlave(this, vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// Always returns true; the root slave decides where the new slave goes.
        /// </summary>
        public bool AddSlave(EcSlave newSlave)
        {
            RootSlave.AppendSlave(newSlave);
            return true;
        }

        /// <summary>
        /// First searches for a parent the slave can be appended to, with the flag false. If none
        /// is found, it searches again with the flag true and inserts after the found slave. It
        /// returns false when neither search finds a slave in this device.
        /// </summary>
        public bool AddSlaveToFirstCompatiblePort(EcSlave newSlave)
        {
            EcEniSlave compatibleSlave;
            EcEniSlave.SlavePort.PortName newSlavePort;
            if (EcEniDevice.FindCompatibleParentSlave(Slaves.Select(s => s.EniSlave).ToList(), newSlave.EniSlave, false, out compatibleSlave, out newSlavePort))
            {
                var ecCompatibleSlave = Slaves.FirstOrDefault(s => s.EniSlave == compatibleSlave);
                if (ecCompatibleSlave != null)
                    return ecCompatibleSlave.AppendSlave(newSlave, (EcSlave.SlavePort.PortName)newSlavePort);
            }

            if (EcEniDevice.FindCompatibleParentSlave(Slaves.Select(s => s.EniSlave).ToList(), newSlave.EniSlave, true, out compatibleSlave, out newSlavePort))
            {
                var ecCompatibleSlave = Slaves.FirstOrDefault(s => s.EniSlave == compatibleSlave);
                if (ecCompatibleSlave != null)
                    return ecCompatibleSlave.InsertAfterSlave(newSlave, (EcSlave.SlavePort.PortName)newSlavePort);
            }
            return false;
        }

        public bool RemoveSlave(EcSlave slave, bool skipUpdateDependencies = false)
        {
            return RemoveSlaves(new List<EcSlave> { slave }, skipUpdateDependencies);
        }

        /// <summary>
        /// Queues one removal task per slave, with the parent's id or 0 when there is no parent, in
        /// reverse of the given order. For example, [A,B,C] is queued as C, B, A. A single update
        /// then applies them all, and the result is always true.
        /// </summary>
        public bool RemoveSlaves(IEnumerable<EcSlave> slaves, bool skipUpdateDependencies = false)
        {
            var list = slaves.ToList();
            list.Reverse();

            foreach (var slave in list)
            {
                var parentId = slave.Parent != null ? slave.Parent.UniqueSlaveId : 0;
                TaskList.Add(EcTaskList.EType.ERemoveSlave, slave.UniqueSlaveId, parentId);
            }

            UpdateDependencies();
            return true;
        }

		/// <summary>
		/// Replaces the master description with a clone and rebuilds the settings data for it. It
		/// then forces an ENI rebuild. The name may change through the master unit name.
		/// </summary>
		public bool ChangeMasterUnit(EcEmi emi)
		{
			Emi = emi.Clone();
			Emi.Hash = EcEmi.BuildHash(emi);
			LoadEmiDefaults();

            SettingsData = EcDeviceCfgSettings.Create(this);

			TaskList.Add(EcTaskList.EType.ERebuildEni);
			UpdateDependencies(true);

			return true;
		}

        public string GenerateHash(object data)
        {
            return TaskList.GenerateHash(data);
        }

        #region Copy, Replace, Cache

        /// <summary>
        /// Returns the ESI description of `copySlave` as stored in the target file's ESI cache,
        /// adding it there when no entry with the same content exists. The source is the copying
        /// device's cache, looked up by unique id when there is one, else by vendor, product and
        /// revision. It falls back to the target file's lookup and finally to a copy of the slave's
        /// own ENI slave. The target also receives the source's modules cache.
        /// </summary>
        internal static EcEniSlave CopyEsiSlaveIntoCache(EcEniFile eniFile, EcSlave copySlave)
        {
            //Is id available
            EcEniSlave esiSlave;
            if (copySlave.EniSlave.UniqueId > 0)
                esiSlave = copySlave.Device.EniFile.EsiSlaveCache.FindEsiSlaveById(copySlave.EniSlave.UniqueId, true);
            else 
                esiSlave = copySlave.Device.EniFile.EsiSlaveCache.FindEsiSlaveOnly(copySlave.VendorId, copySlave.ProductCode, copySlave.RevisionNo, true);
            if (esiSlave != null)
            {
                // A cache hit whose identity differs from the slave is reported and replaced by a
                // copy of the slave's own ENI slave. Group settings and copy links are reset on
                // that copy.
                if (copySlave.VendorId != esiSlave.VendorId || copySlave.ProductCode != esiSlave.ProductCode ||
                    copySlave.RevisionNo != esiSlave.RevisionNo)
                {
                    EcResources.Logger.InternalError.ShowAssertion("ESI cache contains invalid slave: " + copySlave.Name);
                    esiSlave = copySlave.EniSlave.Copy();
                    esiSlave.ResetGroupSettings();
                    esiSlave.ResetCopyLinks();
                }
            }

            if (esiSlave == null)
            {
                esiSlave = eniFile.FindEsiSlaveOnly(copySlave.VendorId, copySlave.ProductCode, copySlave.RevisionNo, true);
                if (esiSlave == null)
                {
                    esiSlave = copySlave.EniSlave.Copy();
                    esiSlave.ResetGroupSettings();
					esiSlave.ResetCopyLinks();
                }
            }

            if (esiSlave.UniqueId == 0)
                eniFile.EsiSlaveCache.FindEsiSlaveOnly(copySlave.VendorId, copySlave.ProductCode, copySlave.RevisionNo, true);

            // Matching by content avoids storing the same description twice in the target cache. A
            // new entry gets the next cache id and a copy with its copy links reset.
            var cacheSlave = eniFile.EsiSlaveCache.FindEsiSlaveByContent(esiSlave);
            if (cacheSlave == null)
            {
                var uniqueId = eniFile.EsiSlaveCache.NextUniqueId;
                var newEsiSlave = esiSlave.Copy();
                newEsiSlave.ResetCopyLinks();
                cacheSlave = eniFile.EsiSlaveCache.Add(uniqueId, newEsiSlave);
            }

            eniFile.CopyModulesCache(copySlave.Device.EniFile);
            return cacheSlave;
        }

        #endregion
    }
}
