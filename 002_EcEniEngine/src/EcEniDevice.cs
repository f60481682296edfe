/*
 * Holds one EtherCAT network configuration: a root slave that stands for the master heads a
 * physical tree of EcEniSlave objects, and an EcConfigDevice holds the settings, the slave configs
 * and the computed dependencies that WriteEni serializes. Most edits (adding, removing or copying
 * slaves, groups, settings, ENI import) only set UpdateDependenciesNeeded.
 * VerifyUpdateDependencies later runs the full pass: it rebuilds the slave list from the tree,
 * recomputes the config dependencies, marks copy-link and sub-device slaves, refreshes the
 * Settings, Groups, port-link and task-data snapshots, and reports duplicates or absent ESI data
 * through the engine's Notify. GenerateEni runs any pending pass before writing, so the output
 * reflects every marked edit. Nested types hold the settings snapshot, group descriptions, a
 * duplicate-name checker and a flat, comparable description of the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// EtherCAT Device of the EtherCAT Network Information (ENI) file opened with the EtherCAT Tool.
    /// </summary>
    public class EcEniDevice : IDisposable
    {
        /// <summary>
        /// Top-level node of the physical slave tree, also stored as RootSlave.PhysicalTreeNode.
        /// Dispose disposes it and clears this reference, while BuildSlaveList reads this field
        /// directly rather than going through RootSlave.
        /// </summary>
        EcToplevelSlaveNode _phyRootNode;
        /// <summary>
        /// Slave object that stands for the master itself. It is flagged IsRootSlave, and every
        /// traversal in this class skips it, so Slaves, SlavesInBusOrder and GetSlavesInEniOrder
        /// list only real slaves.
        /// </summary>
        readonly EcEniSlave _rootSlave;
        /// <summary>
        /// Configuration model behind this device: device settings, the config slave list and the
        /// dependency result (process image, first DC-enabled slave) that UpdateDependencies
        /// computes. Null when the constructor's assertion fails or the application has no engine
        /// to create one.
        /// </summary>
        readonly EcConfigDevice _configDevice;

        #region Public properties

        /// <summary>
        /// Application instance
        /// </summary>
        public EcEniFile AppInstance { get; private set; }

        /// <summary>
        /// Counter for invalid slaves
        /// </summary>
        public uint InvalidSlavesCounter { get; set; }

        /// <summary>
        /// Station address of the master
        /// </summary>
        public uint StartStationAddress
        {
            // Only resets the counter that NextStationAddress consumes. There is no getter, so the
            // current counter value can be seen only by consuming it.
            set { _stationAddressCounter = value; }
        }

        /// <summary>
        /// Station address for the next slave
        /// </summary>
        public uint NextStationAddress
        {
            // Post-increment: each read returns the current counter and then advances it, so
            // reading has a side effect. With the default start of 1, the first read yields 1 and
            // the second yields 2; after StartStationAddress = 1000, the next read yields 1000.
            get { return _stationAddressCounter++; }
        }

        /// <summary>
        /// Are all slaves found
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Name of the device.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is stored in the config device description, not cached in this object,
                // so it goes into the configuration model directly.
                return ConfigDevice.Description;
            }
            // The setter also writes the value into the root slave's information type, which keeps
            // the root's label in the topology equal to the config description. The constructor's
            // Name assignment therefore needs RootSlave to exist already.
            set
            {
                // ignore if ConfigDevice is not valid anymore
                if (Logger.InternalError.Assert(ConfigDevice != null))
                {
                    return;
                }

                RootSlave.SlaveConfig.Information.Type = value;
                ConfigDevice.Description = value;
            }
        }

        /// <summary>
        /// Root slave => master slave (only for the topology)
        /// </summary>
        public EcEniSlave RootSlave
        {
            get { return _rootSlave; }
        }

        /// <summary>
        /// First slave
        /// </summary>
        public EcEniSlave FirstSlave
        {
            get
            {
                if (Ports == null)
                {
                    return null;
                }
                // The top-level slave is the one linked to port B of the root slave. ConnectSlaves
                // sets that link during a refresh, so this returns null until a pass or the
                // constructor has linked a first slave.
                var port1 = Ports.FirstOrDefault(p => p.Name == EcEniSlave.SlavePort.PortName.EPortB);
                return port1 != null ? port1.ConnectedSlave : null;
            }
        }
       
        /// <summary>
        /// For EoE communication
        /// </summary>
        public bool EoeUseEndPointDriver { get; set; }

        /// <summary>
        /// For EoE communication
        /// </summary>
        public string EoeConnectionName { get; set; }

        internal EcConfigDevice ConfigDevice
        {
            get { return _configDevice; }
        }

        /// <summary>
        /// Is the Device adapter in "update dependencies" mode
        /// </summary>
        public bool UpdateDependenciesNeeded { get; set; }

        /// <summary>
        /// Asks for one more dependency pass. VerifyUpdateDependenciesInt runs that extra pass at
        /// most once per call and then clears the flag.
        /// </summary>
        internal bool UpdateDependenciesNeededAgain { get; set; }

        /// <summary>
        /// Device contains Safety slaves
        /// </summary>
        public bool ContainsImportedSafetySlaves { get; private set; }

        /// <summary>
        /// Settings data
        /// </summary>
        public Settings SettingsData { get; private set; }

        /// <summary>
        /// Group data
        /// </summary>
        public List<GroupMember> Groups { get; private set; }

        /// <summary>
        /// Cyclic tasks data
        /// </summary>
        public EcEniDeviceCyclicTasks CyclicTasksData { get; private set; }

        /// <summary>
        /// Slave to slave data
        /// </summary>
        public EcEniDeviceSlaveToSlave SlaveToSlaveData { get; private set; }

        /// <summary>
        /// Trace data
        /// </summary>
        public EcEniDeviceTraceData TraceData { get; private set; }

        /// <summary>
        /// Ports
        /// </summary>
        public ReadOnlyCollection<EcEniSlave.SlavePort> Ports
        {
            // These are the root slave's ports; port B leads to the top-level slave.
            get { return RootSlave.Ports; }
        }

        /// <summary>
        /// Slaves in project view order
        /// </summary>
        public ReadOnlyCollection<EcEniSlave> Slaves { get; private set; }

        /// <summary>
        /// Slaves in topology order
        /// </summary>
        public ReadOnlyCollection<EcEniSlave> SlavesInBusOrder
        {
            get
            {
                var list = new List<EcEniSlave>();
                // Rebuilt on every read by a pre-order walk from the root node, so it reflects the
                // tree at once, even before a dependency pass refreshes Slaves. It yields the same
                // sequence as GetSlavesInEniOrder() called without a start slave.
                foreach (var slaveNode in RootSlave.PhysicalTreeNode.PreOrderTraversalEnumerator)
                {
                    if (slaveNode.Value.IsRootSlave)
                    {
                        continue;
                    }
                    list.Add(slaveNode.Value);
                }
                return list.AsReadOnly();
            }
        }

        /// <summary>
        /// Process data size (result of the UpdateDependencies()).
        /// </summary>
        public uint ProcessImageInputByteSize
        {
            get
            {
                // Zero until a dependency pass has produced a process image. The output size below
                // follows the same rule.
                var dependency = ConfigDevice.Dependency;
                if (dependency.ProcessImage == null)
                {
                    return 0;
                }
                return dependency.ProcessImage.ImageInByteSize;
            }
        }

        /// <summary>
        /// Process data size (result of the UpdateDependencies()).
        /// </summary>
        public uint ProcessImageOutputByteSize
        {
            get
            {
                var dependency = ConfigDevice.Dependency;
                if (dependency.ProcessImage == null)
                {
                    return 0;
                }
                return dependency.ProcessImage.ImageOutByteSize;
            }
        }

        /// <summary>
        /// Update dependency mode
        /// </summary>
        public EUpdateDependencyMode UpdateDependencyMode
        {
            // The two enums are converted by numeric value, so each member of
            // EUpdateDependencyMode has to keep the same value as its counterpart in
            // EcConfigDeviceSettings.EUpdateDependencyMode.
            get { return (EUpdateDependencyMode)ConfigDevice.Settings.UpdateDependencyMode; }
            set { ConfigDevice.Settings.UpdateDependencyMode = (EcConfigDeviceSettings.EUpdateDependencyMode)value; }
        }
        
        /// <summary>
        /// Ethernet frame size
        /// </summary>
        public uint EthernetFrameSize
        {
            get
            {
                var processImage = ConfigDevice.Dependency.ProcessImage;
                if (processImage == null)
                {
                    return 0;
                }

                uint frameSize = 0;
                // Sums over every cyclic task. The 2-byte and 14-byte additions below are made
                // once per task, not once per frame, so a device with two tasks adds them twice.
                foreach (var cyclicTask in processImage.CyclicTasks)
                {
                    foreach (var frame in cyclicTask.Frames)
                    {
                        foreach (var command in frame.Commands)
                        {
                            // Each command adds a 10-byte header, its data and 2 more bytes.
                            // Example with one task, one frame and commands of 4 and 8 bytes:
                            // (10+4+2)+(10+8+2) = 36, plus 2 and 14 gives 52, which the minimum
                            // below raises to 84.
                            frameSize += 10 + command.DataLength + 2;
                        }
                    }
                    // wkc
                    frameSize += 2;
                    // eth header + ecat header
                    frameSize += 14;
                }

                // min ethernet frame size
                if (frameSize < 84)
                {
                    // Values under 84 are raised to 84. A process image whose tasks hold no
                    // commands therefore reports 84, while a null process image reports 0.
                    frameSize = 84;
                }
                return frameSize;
            }
        }

        /// <summary>
        /// EC-Master only receives correct responses for the last cyclic command.
        /// </summary>
        public bool IsFinalRebuild
        {
            // Forwards to the config device; this class never reads the flag itself.
            get { return ConfigDevice.IsFinalRebuild; }
            set { ConfigDevice.IsFinalRebuild = value; }
        }

        #endregion

        /// <summary>
        /// Create a default device in the app instance.
        /// </summary>
        /// <returns>Default Application instance.</returns>
        [Obsolete("CreateDefaultDevice is deprecated, please use CreateDevice instead.")]
        public static EcEniDevice CreateDefaultDevice(EcEniFile appInstance)
        {
            // Create a device
            return CreateDevice(appInstance);
        }

        /// <summary>
        /// Create an EtherCAT Device.
        /// </summary>
        /// <returns>EcEniDevice-Object.</returns>
        public static EcEniDevice CreateDevice(EcEniFile appInstance)
        {
            // Returns null when the Assert call returns true for the failed null check; the same
            // guard form is used throughout this class.
            if (Logger.InternalError.Assert(appInstance != null, "EcEniDevice.CreateDevice: appInstance is null!"))
            {
                return null;
            }

            // HideErrors is switched on only if it was off, and switched off again only in that
            // case. A caller that already hides errors keeps that state, and errors from the first
            // pass of the new device are not shown.
            var successResetHide = false;
            if (appInstance.HideErrors == false)
            {
                appInstance.HideErrors = true;
                successResetHide = true;
            }

            EcEniDevice device = new EcEniDevice(appInstance);
        
            // The constructor leaves UpdateDependenciesNeeded set, so this call runs the first
            // full dependency pass.
            device.VerifyUpdateDependencies();

            if (successResetHide)
            {
                appInstance.HideErrors = false;
            }

            return device;
        }

        #region Private methods

        /// <summary>
        /// Backing counter for NextStationAddress and StartStationAddress; it starts at 1.
        /// </summary>
        uint _stationAddressCounter = 1;

        #endregion

        /// <summary>
        /// Constructor for the EtherCAT Device
        /// </summary>
        internal EcEniDevice(EcEniFile appInstance, EcConfigDevice cfg = null)           
        {
            // If the assertion fails, the constructor returns with the root slave, the config
            // device and all data objects left null.
            if (Logger.InternalError.Assert(appInstance != null, "EcEniDevice: appInstance is null!"))
            {
                return;
            }

            // A config device can be passed in; otherwise the application's engine creates a new
            // one.
            _configDevice = cfg ?? (appInstance != null && appInstance.EniEngine != null ? appInstance.EniEngine.CreateDevice() : null);
            AppInstance = appInstance;
            // The root slave parses the port description "YY", gets a fixed type label and its own
            // top-level tree node. Node and slave refer to each other, which every walk that
            // starts at RootSlave.PhysicalTreeNode depends on.
            _rootSlave = EcEniSlave.CreateSlave(this);
            _rootSlave.IsRootSlave = true;
            _rootSlave.Port.Parse("YY");
            _rootSlave.SlaveConfig.Information.Type = "Network";
            _phyRootNode = new EcToplevelSlaveNode(_rootSlave);
            _rootSlave.PhysicalTreeNode = _phyRootNode;

            // Set only after the root slave exists, because the Name setter writes to RootSlave as
            // well as to the config device.
            Name = "Network";
            // Slaves starts empty and has to be non-null before OnUpdateDependency below, which
            // iterates it.
            Slaves = (new List<EcEniSlave>()).AsReadOnly();

            // device settings
            SettingsData = LoadSettings();

            // group settings
            Groups = new List<GroupMember>();

            // cyclic tasks settings
            CyclicTasksData = EcEniDeviceCyclicTasks.Create(this);

            // slave to slave settings
            SlaveToSlaveData = EcEniDeviceSlaveToSlave.Create(this);

            // trace settings
            TraceData = EcEniDeviceTraceData.Create(this);

            // default: full update after constructor
            UpdateDependenciesNeeded = true;
            // Fills the snapshots (settings, groups, port links, task data) once from the
            // still-empty state so they are usable before the first full pass. The three data
            // objects created above must exist first, because this calls Read on each of them.
            OnUpdateDependency();
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Releases the tree's top-level node once; a second Dispose finds the field null and
            // does nothing.
            if(_phyRootNode != null)
            {
                _phyRootNode.Dispose();
                _phyRootNode = null;
            }
        }

        /// <summary>
        /// Build tree
        /// </summary>
        /// <param name="slaveList">Just the connected ports will be connected.</param>
        internal void OpBuildTree(List<EcEniSlave> slaveList)
        {
            // A null list leaves the current tree as it is. A non-null list, even an empty one,
            // first drops every child of the top-level node.
            if (slaveList == null)
            {
                return;
            }

            var slaveNode = (EcToplevelSlaveNode)RootSlave.PhysicalTreeNode;
            slaveNode.Children.Clear();
            // The tree is rebuilt beneath the top-level node from the list, and the port layout is
            // made afterwards so that it sees the final children.
            EcEniPhysicalSlaveNode.BuildTree(slaveList, slaveNode);
            slaveNode.MakePortLayout();
        }

        /// <summary>
        /// Updates the dependencies of all devices
        /// </summary>
        public void UpdateDependencies()
        {
            // Delayed Update Dependencies adds the option to update dependencies after
            // the important parameters (e.g. SM/PDO assignment) are fully updated.
            UpdateDependenciesNeeded = true;
        }
        
        /// <summary>
        /// check if updateDependencies is necessary and if run it
        /// set force to true to enforce running
        /// </summary>
        /// <param name="force"></param>
        public void VerifyUpdateDependencies(bool force = false)
        {
            // Without force, nothing runs unless a change has marked the device. ImportEni passes
            // force to rerun the pass right after rebuilding the tree.
            if (!force && !UpdateDependenciesNeeded)
            {
                return;
            }

            // The flag is cleared before the pass runs. A change that marks the device again
            // during the pass therefore stays pending for the next call instead of being lost.
            UpdateDependenciesNeeded = false;
            AppInstance.EniEngine.Notify(EcEniEngineCode.EStatUpdateDependenciesStarted);

            VerifyUpdateDependenciesInt();

            AppInstance.EniEngine.Notify(EcEniEngineCode.EStatUpdateDependenciesStopped);
        }

        /// <summary>
        /// Internal function for the verification
        /// </summary>
        /// <param name="againMode"></param>
        void VerifyUpdateDependenciesInt(bool againMode = false)
        {
            // Engine errors are cleared first, so VerifyNoEniEngineErrors later counts only the
            // errors raised during this pass.
            AppInstance.EniEngineErrors.Clear();

            // Order matters here. The slave list has to be rebuilt from the tree before the config
            // device recomputes its dependencies, and the per-slave and device snapshots are
            // refreshed only after that computation.
            BuildSlaveList();

            _configDevice.UpdateDependencies();

            foreach (var slave in Slaves)
            {
                // Each slave refreshes its own view from the newly computed config dependencies.
                slave.OnUpdateDependency();
            }

            // Calculate if a slave is target of a slave to slave copy link
            MarkSlavesAsLinked();

            // Calculate if a slave is marked as slave of a subdevice master slave (slave with subdevice section and matching product/revision numbers)
            MarkSlavesAsSubDevice();

            // Device snapshots are refreshed after the per-slave update, because UpdateSettings
            // reads each slave's dependency PDO list and UpdateGroups reads the group numbers of
            // the config slaves.
            OnUpdateDependency();

            // When the stored mode has the ENoVerifications flag set, none of the checks run, so
            // no duplicate or invalid-slave notifications are raised.
            if (!ConfigDevice.Settings.IsUpdateDependencyModeFeatureSet(EcConfigDeviceSettings.EUpdateDependencyMode.ENoVerifications))
            {
                // Each check reports through Notify. The invalid-slave, physical-address, alias
                // and slave-name checks report only the first problem they find.
                VerifyInvalidSlaves();
                VerifyNoEniEngineErrors();
                VerifyUniquePhySlaveAddresses();
                VerifyUniqueStationAliasAddresses();
                VerifyUniqueSlaveNames();
                // Runs only when the engine default enables auto-renaming, and here it only
                // reports the first duplicate, since tryOnly defaults to true. Renaming takes
                // place from ImportEni.
                VerifyUniqueVariableNames(Slaves);
            }
            
            // A second pass runs only from the outer call (againMode false), so a pass that asks
            // for yet another one cannot recurse further. The flag is cleared by both calls.
            if (!againMode && UpdateDependenciesNeededAgain)
            {
                VerifyUpdateDependenciesInt(true);
            }
            UpdateDependenciesNeededAgain = false;
        }

        /// <summary>
        /// Build the list of connected slaves. First slave is the top-level slave.
        /// </summary>
        internal void BuildSlaveList()
        {
            // The config device's slave list is rebuilt from scratch, so removed or moved slaves
            // cannot remain from an earlier pass.
            _configDevice.Slaves.Clear();
            // EniOrderEnumerator fixes the order of the config slave list. Slaves is refilled at
            // the end from the pre-order walk, so the two lists come from different enumerators.
            foreach (var slaveNode in _phyRootNode.EniOrderEnumerator)
            {
                var slave = slaveNode.Value;
                if (slave.IsRootSlave)
                {
                    continue;
                }
                
                var configSlaveSettings = slave.SlaveConfig.Settings;
                // Reset on every pass, so a slave that is now top-level, or whose parent is the
                // root, keeps no stale previous port.
                configSlaveSettings.HasPreviousPort = false;

                // The top-level slave, whose parent is the root, gets no previous port. Every
                // other slave records its parent's physical address and the parent port it hangs
                // on.
                if (slaveNode.Parent != null && !slaveNode.Parent.Value.IsRootSlave)
                {
                    EcEniPhysicalSlaveNode parentNode = (EcEniPhysicalSlaveNode)(slaveNode.Parent);
                    EcEniSlave parentSlave = parentNode.Value;
                    EcEniPort parentPort = parentNode.Lookup(slave);
                    var previousPort = configSlaveSettings.PreviousPort;
                    // Only parent ports B, C and D are mapped. For any other port,
                    // PreviousPort.Port keeps its earlier value, while PhysAddr and
                    // HasPreviousPort are still set.
                    switch (parentPort)
                    {
                        case EcEniPort.EPortB:
                            previousPort.Port = EcPortNumber.EPortB;
                            break;
                        case EcEniPort.EPortC:
                            previousPort.Port = EcPortNumber.EPortC;
                            break;
                        case EcEniPort.EPortD:
                            previousPort.Port = EcPortNumber.EPortD;
                            break;
                    }
                    previousPort.PhysAddr = parentSlave.SlaveConfig.Settings.PhysAddr;
                    configSlaveSettings.HasPreviousPort = true;
                }

                // Slaves whose information is not loaded stay in the tree and in Slaves but are
                // left out of the config device's slave list.
                if (slave.SlaveConfig.Information.InfoLoaded())
                {
                    if (slave.SlaveConfig.Information.MdpSupported)
                    {
                        // For MDP slaves, the slot/module pairs from the settings are pushed into
                        // the slot list before the config slave is added.
                        slave.MdpSlotList.SetSlotModulePairs(slave.SlaveConfig.Settings.SlotModulePairs, slave.MdpModulesList);
                    }
                    _configDevice.Slaves.Add(slave.SlaveConfig);
                }
            }

            // Update lists
            Slaves = GetSlavesInEniOrder();
        }

        /// <summary>
        /// Determine if the target of a slave to slave copy link. 
        /// </summary>
        void MarkSlavesAsLinked()
        {
            var linkedSlaves = new List<uint>();

            // Collects, once each, the address of every slave that owns at least one copy link and
            // every destination address of those links; the All checks keep duplicates out of the
            // list.
            foreach (var slave in Slaves)
            {
                foreach (var eniSlaveLink in slave.SlaveConfig.Settings.SlaveToSlaveCopyLinks)
                {
                    if (linkedSlaves.All(a => a != slave.Address))
                    {
                        // Linked to this slave, hole copy connected
                        linkedSlaves.Add(slave.Address);
                    }

                    if (linkedSlaves.All(a => a != eniSlaveLink.DstSlavePhysAddr))
                    {
                        // Linked to this slave, slave to slave connected
                        linkedSlaves.Add(eniSlaveLink.DstSlavePhysAddr);
                    }
                }
            }

            // The flag is cleared for all slaves first, so a slave whose links were removed loses
            // its mark.
            foreach (var slave in Slaves)
            {
                slave.LinkedCopyLinkSlave = false;
            }

            // Only addresses that belong to a slave in Slaves are marked; a destination with no
            // matching slave is ignored. Example: slave 1001 with a link to 1003 marks both 1001
            // and 1003.
            foreach (var address in linkedSlaves)
            {
                foreach (var slave in Slaves)
                {
                    if (slave.Address == address)
                    {
                        slave.LinkedCopyLinkSlave = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Determine if the slave is the member of a subdevice declaration.
        /// </summary>
        void MarkSlavesAsSubDevice()
        {
            // All sub-device marks are cleared before they are recomputed, so each pass starts
            // from scratch.
            foreach (var subSlave in Slaves)
            {
                subSlave.IsMainSubDevice = false;
                subSlave.MainSubDevice = 0;
            }

            foreach (var mainSlave in Slaves)
            {
                // Only slaves whose ESI lists sub-devices are used as the list to match against
                // below.
                if (mainSlave.SlaveConfig.Information.SubDevices == null || mainSlave.SlaveConfig.Information.SubDevices.Count == 0)
                {
                    continue;
                }

                foreach (var subSlave in Slaves)
                {
                    // A slave counts as a sub-device when it is a different slave of the same
                    // vendor, and one listed entry has its product code together with either no
                    // revision or its exact revision.
                    if (subSlave == mainSlave || subSlave.VendorId != mainSlave.VendorId || !mainSlave.SlaveConfig.Information.SubDevices.Any(s => s.ProductCode == subSlave.ProductCode && (!s.RevisionNo.HasValue || s.RevisionNo.Value == subSlave.RevisionNo)))
                    {
                        continue;
                    }
                    
                    // The main device is the nearest ancestor, starting at the direct parent,
                    // whose own sub-device list is non-empty; that ancestor is not necessarily
                    // mainSlave. If no such ancestor exists, the slave keeps MainSubDevice = 0.
                    var searchSlave = subSlave.Parent;
                    while (searchSlave != null)
                    {
                        if (searchSlave.SlaveConfig.Information.SubDevices == null || searchSlave.SlaveConfig.Information.SubDevices.Count == 0)
                        {
                            searchSlave = searchSlave.Parent;
                        }
                        else
                        {
                            searchSlave.IsMainSubDevice = true;
                            subSlave.MainSubDevice = searchSlave.Address;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Addresses of visible slaves are compared as decimal strings, and invisible slaves are
        /// left out. The first duplicate is reported with the names of the first two slaves that
        /// share the address.
        /// </summary>
        void VerifyUniquePhySlaveAddresses()
        {
            var visibleSlaves = Slaves.Where(s => !s.SettingsData.Settings.Invisible).ToList();
            var verifier = new UniqueNameVerifier<EcEniSlave>
            {
                Objects = visibleSlaves.ToArray(),
                Names = visibleSlaves.Select(s => s.Address.ToString()).ToArray(),
                StopOnFirst = true
            };
            if (verifier.Verify())
            {
                return;
            }
            AppInstance.EniEngine.Notify(EcEniEngineCode.EErrSlavesWithSamePhyAddressFound, verifier.FoundObjects[0].Objects[0].Name, verifier.FoundObjects[0].Objects[1].Name);
        }

        void VerifyUniqueStationAliasAddresses()
        {
            // Only groups with a Hot Connect identification value take part. Two groups with the
            // same value are reported with their head slaves' names and the shared value.
            var identifiedGroups = Groups.Where(s => s.HcIdentificationValue != null).ToList();
            var verifier = new UniqueNameVerifier<GroupMember>
            {
                Objects = identifiedGroups.ToArray(),
                Names = identifiedGroups.Select(s => s.HcIdentificationValue.Value.ToString()).ToArray(),
                StopOnFirst = true
            };
            if (verifier.Verify())
            {
                return;
            }
            AppInstance.EniEngine.Notify(EcEniEngineCode.EErrSlavesWithSameStationAliasAddressFound, 
                verifier.FoundObjects[0].Objects[0].HeadSlave.Name, 
                verifier.FoundObjects[0].Objects[1].HeadSlave.Name, 
                verifier.FoundObjects[0].Objects[0].HcIdentificationValue.Value);
        }

        void VerifyUniqueSlaveNames()
        {
            // Duplicate names among visible slaves are reported with the addresses of the first
            // two slaves that share a name.
            var visibleSlaves = Slaves.Where(s => !s.SettingsData.Settings.Invisible).ToList();
            var verifier = new UniqueNameVerifier<EcEniSlave>
            {
                Objects = visibleSlaves.ToArray(),
                Names = visibleSlaves.Select(s => s.Name).ToArray(),
                StopOnFirst = true
            };
            if (verifier.Verify())
            {
                return;
            }
            AppInstance.EniEngine.Notify(EcEniEngineCode.EErrSlavesWithSameNameFound, verifier.FoundObjects[0].Objects[0].Address, verifier.FoundObjects[0].Objects[1].Address);
        }

        /// <summary>
        /// Inputs are checked first, and outputs only if the input check returns false. With
        /// tryOnly true, a duplicate input is reported and the outputs are not checked. Nothing
        /// happens when the engine default disables auto-renaming, even in report-only mode.
        /// </summary>
        public void VerifyUniqueVariableNames(IEnumerable<EcEniSlave> slaves, bool tryOnly = true)
        {
            if (Logger.InternalError.Assert(slaves != null, "EcEniDevice.VerifyUniqueVariableNames: slaves is null!"))
            {
                return;
            }
            if (EcEniEngineDefaults.EnableAutoRenamingDuplicateVariables == false)
            {
                return;
            }
            var changeableVariables = slaves.ToList();
            if (!VerifyUniqueVariableNames(changeableVariables, true, tryOnly))
            {
                VerifyUniqueVariableNames(changeableVariables, false, tryOnly);
            }
        }

        bool VerifyUniqueVariableNames(IEnumerable<EcEniSlave> slaves, bool isInput, bool tryOnly)
        {
            // Alignment entries are left out, and inputs and outputs are checked separately, so
            // the same name may appear once as an input and once as an output.
            var changeableVariables = slaves.SelectMany(slave => slave.VariablesData.Variables,
                (slave, ecProcessVariable) => new { slave, ecProcessVariable }).Where(a => !a.ecProcessVariable.IsAlignmentEntry).Where(a => a.ecProcessVariable.IsInput == isInput).Select(a => a.ecProcessVariable).ToList();

            // The name compared for a variable is its custom name if one is set, otherwise its
            // path followed by its name.
            var verifier = new UniqueNameVerifier<EcEniSlaveVariables.Variable>
            {
                Objects = changeableVariables.ToArray(),
                Names = changeableVariables.Select(s => s.CustomName != null ? s.CustomName : s.Path + s.Name).ToArray(),
                StopOnFirst = tryOnly
            };

            // Verify returns true when every name is unique; this method then returns false, which
            // lets the caller go on to the other direction.
            if (verifier.Verify())
            {
                return false;
            }

            if (tryOnly)
            {
                // Bit offsets are shown as byte.bit: offset 19 becomes "2.3" (19 / 8 = 2, 19 % 8 =
                // 3). Returning true stops the caller before the outputs are checked.
                AppInstance.EniEngine.Notify(EcEniEngineCode.EErrVariableWithSameNameFound, string.Format("{0}.{1}", verifier.FoundObjects[0].Objects[0].Offset / 8, verifier.FoundObjects[0].Objects[0].Offset % 8), string.Format("{0}.{1}", verifier.FoundObjects[0].Objects[1].Offset / 8, verifier.FoundObjects[0].Objects[1].Offset % 8), verifier.FoundObjects[0].Name);
                return true;
            }

            // Rename mode: within each group of equal names the variables are sorted by offset,
            // the lowest keeps its name and every other one gets a numbered name. Names handed out
            // are collected, so later groups do not reuse them.
            var newProcessVariableNames = new List<string>();
            foreach (var foundObject in verifier.FoundObjects)
            {
                foundObject.Objects.Sort((x, y) => x.Offset.CompareTo(y.Offset));
                foreach (var processVariable in foundObject.Objects)
                {
                    // IndexOf gives the position in the sorted group; position 0 is the variable
                    // with the lowest offset, which is left unchanged.
                    if (foundObject.Objects.IndexOf(processVariable) != 0)
                    {
                        string newName = GenerateVariableName(newProcessVariableNames, processVariable);
                        processVariable.Parent.WriteName(processVariable, newName, false);
                        // The returned short name is added as well, so the list holds both the
                        // compared form and the written form of every new name.
                        newProcessVariableNames.Add(newName);
                    }
                }
            }

            // Returns false after renaming, so the public overload also processes the outputs.
            return false;
        }

        /// <summary>
        /// Tries the suffixes _1, _2 and so on after the compared name (custom name, or path plus
        /// name) until the result is not in the list. It records that result and returns the plain
        /// Name with the same suffix. Example: path "Term1." and name "Status" with an empty list
        /// records "Term1.Status_1" and returns "Status_1".
        /// </summary>
        private string GenerateVariableName(List<string> newProcessVariableNames, EcEniSlaveVariables.Variable processVariable)
        {
            int i = 1;
            while (true)
            {
                string name = processVariable.Path + processVariable.Name;
                if (processVariable.CustomName != null)
                {
                    name = processVariable.CustomName;
                }

                name += string.Format("_{0}", i);

                if (!newProcessVariableNames.Any(newProcessVariableName => newProcessVariableName.Equals(name)))
                {
                    newProcessVariableNames.Add(name);
                    return string.Format("{0}_{1}", processVariable.Name, i);
                }
                i++;
            }
        }

        /// <summary>
        /// Reports only the first slave without valid ESI data, with its address and identity, and
        /// then stops.
        /// </summary>
        void VerifyInvalidSlaves()
        {
            foreach (var slave in Slaves)
            {
                if (slave.IsEsiInfoValid)
                {
                    continue;
                }
                AppInstance.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache, slave.SlaveConfig.Settings.PhysAddr, slave.SlaveConfig.Id.VendorId, slave.SlaveConfig.Information.ProductCode, slave.SlaveConfig.Information.RevisionNo);
                return;
            }
        }

        void VerifyNoEniEngineErrors()
        {
            var errorCount = 0;
            // Application-level errors come first: when any exist, only they are counted and then
            // cleared, and per-slave errors are not added. Otherwise the per-slave counts are
            // summed but not cleared.
            if (AppInstance.EniEngineErrors.Count > 0)
            {
                errorCount += AppInstance.EniEngineErrors.Count;
                AppInstance.EniEngineErrors.Clear();
            }
            else
            {
                foreach (var slave in Slaves)
                {
                    if (slave.EniEngineErrors.Count <= 0)
                    {
                        continue;
                    }
                    errorCount += slave.EniEngineErrors.Count;
                }
            }

            if (errorCount > 0)
            {
                AppInstance.EniEngine.Notify(EcEniEngineCode.EStatEniErrorsOccurred, errorCount);
            }
        }

        void OnUpdateDependency()
        {
            // Runs after each pass and once from the constructor. UpdateSettings reads Slaves and
            // the dependency result, so it has to follow BuildSlaveList and the config update.
            UpdateSettings();
            UpdateGroups();
            ConnectSlaves();

            CyclicTasksData.Read();
            SlaveToSlaveData.Read();
            TraceData.Read();

            // Recomputed from false each time; it becomes true when at least one slave in Slaves
            // is an imported safety slave.
            ContainsImportedSafetySlaves = false;
            foreach (var slave in Slaves)
            {
                if (slave.IsImportedSafetySlave)
                {
                    ContainsImportedSafetySlaves = true;
                    break;
                }
            }
        }

        public bool GenerateEni(string filename)
        {
            // A null or empty file name fails the assertion and returns false without touching the
            // disk.
            if (Logger.InternalError.Assert(String.IsNullOrEmpty(filename) == false, "EcEniDevice.GenerateEni: filename is null!"))
            {
                return false;
            }

            Stream outStream = null;

            try
            {
                // FileMode.Create overwrites an existing file. Any exception while opening or
                // writing is reported with its message and turns into false, and the finally block
                // closes the stream in every case.
                outStream = File.Open(filename, FileMode.Create, FileAccess.Write);
                return GenerateEni(outStream);
            }
            catch (Exception ex)
            {
                ConfigDevice.EniEngine.Notify(EcEniEngineCode.EErrFileNotFound, ex.Message);
                return false;
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }

        public bool GenerateEni(Stream outStream)
        {
            // rebuild for safety
            VerifyUpdateDependencies();

            // The pending pass runs only if a change has been marked. The ENI therefore reflects
            // every edit that set UpdateDependenciesNeeded; state that changed without setting the
            // flag is written as last computed.
            return _configDevice.WriteEni(outStream);
        }

        /// <summary>
        /// Replaces the contents of the slave's ESI PDO list (the Information list, not the
        /// configured Settings list) with the PDOs parsed from the imported ENI. Any type other
        /// than EInput is handled as output.
        /// </summary>
        void MergePdos(EcEniSlave slave, EcEniParserSlave eniParserSlave, EcPdoType pdoType)
        {
            EcConfigSlaveSettings configSlaveSettings = slave.SlaveConfig.Settings;
            EcInfoSlave infoSlave = slave.SlaveConfig.Information;
            List<EcInfoPdo> originalPdos;
            List<EcInfoPdo> currentPdos;
            List<EcInfoPdo> importPdos;
            switch (pdoType)
            {
                case EcPdoType.EInput:
                    originalPdos = infoSlave.InputPdos;
                    currentPdos = configSlaveSettings.InputPdos;
                    importPdos = eniParserSlave.InputPdoList;
                    break;

                case EcPdoType.EOutput:
                default:
                    originalPdos = infoSlave.OutputPdos;
                    currentPdos = configSlaveSettings.OutputPdos;
                    importPdos = eniParserSlave.OutputPdoList;
                    break;
            }

            List<EcInfoPdo> mergedPdos = new List<EcInfoPdo>();
            foreach (var pdo in importPdos)
            {
                // For MDP slaves, an imported PDO is dropped when the configured list already
                // holds an MDP-generated PDO with the same index.
                if (slave.SlaveConfig.Information.MdpSupported)
                {
                    if (currentPdos.FirstOrDefault(p => p.MdpGenerated && p.Index == pdo.Index) != null)
                    {
                        // skip in this case
                        continue;
                    }
                }
                mergedPdos.Add(pdo);
            }

            // Clearing and refilling keeps the same list object that infoSlave holds, so
            // everything that refers to that list sees the merged PDOs.
            originalPdos.Clear();
            originalPdos.AddRange(mergedPdos);
        }

        /// <summary>
        /// Imports in three steps: create one slave per parsed ENI slave; build the tree and run a
        /// forced pass; then lay PDOs, init commands, DC, Hot Connect and copy-link data over the
        /// computed configuration and rerun passes. Returns false on a parse failure or when any
        /// slave lacks ESI data, otherwise true.
        /// </summary>
        public bool ImportEni(string fileName)
        {
            // Schema validation is switched off for the imported file.
            EcEniParser eniParser = new EcEniParser(AppInstance) { NoSchemaCheck = true };
            if(!eniParser.Parse(fileName))
            {
                return false;
            }

            var slaveAddrList = new List<uint>();
            var createdSlaves = new List<EcEniSlave>();
            var dict = new Dictionary<EcEniParserSlave, EcEniSlave>();

            #region Create slaves and parse infos 

            foreach (var eniParserSlave in eniParser.SlaveList)
            {
                EcEniSlave slave = EcEniSlave.CreateSlave(this, eniParserSlave.VendorId, eniParserSlave.ProductCode, eniParserSlave.RevisionNo);
                // Import stops at the first slave with no ESI entry. The slaves created so far are
                // not attached to the tree, so the current topology stays as it was.
                if (!slave.IsEsiInfoValid)
                {
                    AppInstance.EniEngine.Notify(EcEniEngineCode.EErrNoEsiEntryFoundInCache, eniParserSlave.Name,
                        eniParserSlave.VendorId, eniParserSlave.ProductCode, eniParserSlave.RevisionNo);
                    return false;
                }

                EcConfigSlaveSettings configSlaveSettings = slave.SlaveConfig.Settings;
                EcInfoSlave infoSlave = slave.SlaveConfig.Information;
                configSlaveSettings.PhysAddr = eniParserSlave.PhysAddr;
                // Previous-port data is taken only when the ENI holds more than one slave, so a
                // single imported slave never gets a previous port.
                if (eniParserSlave.PreviousPort != null && eniParser.SlaveList.Count > 1)
                {
                    configSlaveSettings.HasPreviousPort = true;
                    configSlaveSettings.PreviousPort.PhysAddr = eniParserSlave.PreviousPort.PhysAddr;
                    configSlaveSettings.PreviousPort.Port = eniParserSlave.PreviousPort.Port;
                }

                configSlaveSettings.SafetyDeviceType = EcConfigSlaveSettings.ESafetyDeviceType.ENoSafetyDevice;
                // For slaves whose ESI has safety parameter mapping, the imported PDOs decide the
                // role: no input and no output PDOs means safety slave, and any PDO means safety
                // master.
                if (infoSlave.HasSafetyParaMapping)
                {
                    configSlaveSettings.SafetyDeviceType = eniParserSlave.InputPdoList.Count == 0 && eniParserSlave.OutputPdoList.Count == 0 ? EcConfigSlaveSettings.ESafetyDeviceType.ESlave : EcConfigSlaveSettings.ESafetyDeviceType.EMaster;
                }

                createdSlaves.Add(slave);

                // Maps each parsed slave to its created slave, so the later loop can find it
                // without relying on tree order.
                dict.Add(eniParserSlave, slave);
            }
            #endregion

            #region Sort slave and create topology

            // Tree order comes from the physical addresses and previous ports set above. The
            // forced pass then builds the config list and the dependencies that the following loop
            // reads.
            OpBuildTree(createdSlaves);

            VerifyUpdateDependencies(true);

            #endregion

            foreach (var eniParserSlave in eniParser.SlaveList)
            {
                EcEniSlave slave = dict[eniParserSlave];
                EcConfigSlaveSettings configSlaveSettings = slave.SlaveConfig.Settings;
                EcInfoSlave infoSlave = slave.SlaveConfig.Information;

                // Vendor-specific EL6 types are handled like safety and non-MDP slaves, and their
                // PDOs are copied from the ENI. Other MDP slaves keep their generated
                // configuration and only get a warning to check the MDP settings.
                bool isEl6AddonModule = slave.VendorId == EcEniSlave.VendorIdBeckhoff && slave.Type.StartsWith("EL6");

                if (configSlaveSettings.IsImportedSafetySlave || isEl6AddonModule || configSlaveSettings.IsMdpFeatureDisabled())
                {
                    // When MDP is not disabled, the slot/module pairs are cleared and a forced
                    // pass runs before the PDOs are merged; another forced pass follows the merge.
                    if (!configSlaveSettings.IsMdpFeatureDisabled())
                    {
                        configSlaveSettings.SlotModulePairs.Clear();
                        VerifyUpdateDependencies(true);
                    }

                    MergePdos(slave, eniParserSlave, EcPdoType.EInput);
                    MergePdos(slave, eniParserSlave, EcPdoType.EOutput);

                    VerifyUpdateDependencies(true);
                }
                else
                {
                    AppInstance.EniEngine.Notify(EcEniEngineCode.EWrnEniImportCheckSettings, "Modular Device Profile (MDP)", eniParserSlave.Name);
                }

                // ESI CoE init commands are replaced by the imported ones, except fixed commands
                // that the computed dependency already contains with the same index and subindex;
                // those are skipped.
                if (infoSlave.MailboxSupported)
                {
                    if (infoSlave.Mailbox.CoE != null)
                    {
                        infoSlave.Mailbox.CoE.CoEInitCommands.Clear();
                        foreach (var initCmd in eniParserSlave.CoEInitCommands)
                        {
                            var assignedInitCommand = initCmd.Fixed && slave.SlaveConfig.Dependency.Mailbox.CoE.CoEInitCommands.Any(c => c.Information.Index == initCmd.Index && c.Information.SubIndex == initCmd.SubIndex);
                            if (!assignedInitCommand)
                            {
                                infoSlave.Mailbox.CoE.CoEInitCommands.Add(initCmd); 
                            }
                        }
                    }

                    // SoE init commands follow the same rule, with fixed commands matched on Idn
                    // and Chn.
                    if (infoSlave.Mailbox.SoE != null)
                    {
                        infoSlave.Mailbox.SoE.SoEInitCommands.Clear();
                        foreach (var initCmd in eniParserSlave.SoEInitCommands)
                        {
                            var assignedCmd = initCmd.Fixed && (slave.SlaveConfig.Dependency.Mailbox.SoE.SoEInitCommands.Any(c => c.Information.Idn == initCmd.Idn && c.Information.Chn == initCmd.Chn));
                            if (!assignedCmd)
                            {
                                infoSlave.Mailbox.SoE.SoEInitCommands.Add(initCmd);
                            }
                        }
                    }
                }

                // DC mode choice: with DC enabled in the ENI, the first ESI operation mode with
                // SYNC0 or SYNC1 is selected; otherwise the first mode without sync output. If no
                // mode qualifies, the selection stays as it was. A warning to check DC is issued
                // for every DC-capable slave either way.
                if (infoSlave.DcSupported)
                {
                    if (eniParserSlave.HasDcEnabled)
                    {
                        // find an operation mode with SYNC0 enabled 
                        var dcOpMode = infoSlave.Dc.OpModes.FirstOrDefault(opMode => opMode.Sync0Enabled || opMode.Sync1Enabled);
                        if (dcOpMode != null)
                        {
                            infoSlave.Dc.SelectedOpMode = dcOpMode;
                        }
                    }
                    else
                    {
                        // find another operation mode which is not SYNCOUT enabled (which won't be supported by the EtherCAT Master)
                        var dcOpMode = infoSlave.Dc.OpModes.FirstOrDefault(opMode => !opMode.SyncOutEnabled);
                        if (dcOpMode != null)
                        {
                            infoSlave.Dc.SelectedOpMode = dcOpMode;
                        }
                    }
                    AppInstance.EniEngine.Notify(EcEniEngineCode.EWrnEniImportCheckSettings, "Distributed Clocks (DC)", eniParserSlave.Name);
                }

                // Hot Connect data from the ENI creates fresh Hot Connect settings on the slave's
                // group settings and copies the group name, member count and identification value,
                // plus IdentificationAdo into the ESI information.
                if(eniParserSlave.HotConnect != null)
                {
                    EcConfigSlaveGroupSettings groupSettings = configSlaveSettings.GroupSettings;
                    groupSettings.Name = eniParserSlave.HotConnect.GroupName;
                    groupSettings.HotConnectGroupSettings = new EcConfigHotConnectGroupSettings(configSlaveSettings.GroupSettings);
                    groupSettings.GroupMemberCnt = eniParserSlave.HotConnect.GroupMemberCnt;
                    groupSettings.HotConnectGroupSettings.IdentificationValue = eniParserSlave.HotConnect.IdentificationValue;

                    infoSlave.IdentificationAdo = eniParserSlave.HotConnect.IdentificationAdo;
                }
                // The name from the ENI becomes the slave's custom name.
                configSlaveSettings.CustomName = eniParserSlave.Name;


                // Only links with relocated copy information become configured copy links. The
                // destination address comes from the ENI, and the bit size and offsets come from
                // that relocated information.
                foreach (var eniSlaveLink in eniParserSlave.SlaveToSlaveCopyLinks)
                {
                    if (eniSlaveLink.RelocatedCopyInfo != null)
                    {
                        var configSlaveToSlaveCopyLink = new EcConfigSlaveToSlaveCopyLink(slave.SlaveConfig) { DstSlavePhysAddr = eniSlaveLink.Dst.PhysAddr, BitSize = eniSlaveLink.RelocatedCopyInfo.BitSize, SrcBitOffs = eniSlaveLink.RelocatedCopyInfo.SrcBitOffs, DstBitOffs = eniSlaveLink.RelocatedCopyInfo.DstBitOffs};
                        configSlaveSettings.SlaveToSlaveCopyLinks.Add(configSlaveToSlaveCopyLink);
                        if (slaveAddrList.All(a => a != slave.Address))
                        {
                            // Linked to this slave, hole copy connected
                            slaveAddrList.Add(slave.Address);
                        }

                        if (slaveAddrList.All(a => a != eniSlaveLink.Dst.PhysAddr))
                        {
                            // Linked to this slave, slave to slave connected
                            slaveAddrList.Add(eniSlaveLink.Dst.PhysAddr);
                        }
                    }
                }
            }

            // All slaves are configured at this point; UpdateDependencies only marks a pass, which
            // runs below.
            AppInstance.EniEngine.Notify(EcEniEngineCode.EWrnEniImportCheckSlaves);
            UpdateDependencies();

            // With auto-renaming on, a pass runs with errors hidden, so duplicate variable names
            // are not reported. Duplicates are then renamed (tryOnly false), and another pass is
            // marked.
            if (EcEniEngineDefaults.EnableAutoRenamingDuplicateVariables)
            {
                bool saveHideErrors = AppInstance.HideErrors;
                AppInstance.HideErrors = true;
                VerifyUpdateDependencies();
                AppInstance.HideErrors = saveHideErrors;
                VerifyUniqueVariableNames(Slaves, false);
                UpdateDependencies();
            }

            // The final pass picks up the renames, or the import changes when renaming is off, and
            // reports any remaining problems.
            VerifyUpdateDependencies();

            return true;
        }
        
        public void Cleanup()
        {

        }

        /// <summary>
        /// Orders inputs before outputs, then by ascending offset. Example: an output at offset 0
        /// sorts after an input at offset 64.
        /// </summary>
        static int VariableComparison(EcEniSlaveVariables.Variable var1, EcEniSlaveVariables.Variable var2)
        {
            var it1 = var1.IsInput;
            var it2 = var2.IsInput;
            if (it1 && !it2)
            {
                return -1;
            }
            if (!it1 && it2)
            {
                return 1;
            }
            var ofs1 = var1.Offset;
            var ofs2 = var2.Offset;
            if (ofs1 == ofs2)
            {
                return 0;
            }
            if (ofs1 <= ofs2)
            {
                return -1;
            }
            return 1;
        }

        public List<EcEniSlaveVariables.Variable> GetProcessVariables()
        {
            var sortedVars = new List<EcEniSlaveVariables.Variable>();

            foreach (var slave in GetSlavesInEniOrder())
            {
                sortedVars.AddRange(slave.VariablesData.Variables);
            }
            // List.Sort is not stable, so variables of the same direction and offset from
            // different slaves can come out in either order relative to each other.
            sortedVars.Sort(VariableComparison);
            return sortedVars;
        }

        /// <summary>
        /// Pre-order walk of the physical tree from startSlave, skipping the root slave. Without a
        /// start slave the walk begins at the root.
        /// </summary>
        public ReadOnlyCollection<EcEniSlave> GetSlavesInEniOrder(EcEniSlave startSlave = null)
        {
            if (startSlave == null)
            {
                startSlave = RootSlave;
            }
            var list = new List<EcEniSlave>();
            foreach (var slaveNode in startSlave.PhysicalTreeNode.PreOrderTraversalEnumerator)
            {
                if (slaveNode.Value.IsRootSlave)
                {
                    continue;
                }
                list.Add(slaveNode.Value);
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// Load settings
        /// </summary>
        Settings LoadSettings()
        {
            // Returns fresh, empty settings; UpdateSettings fills them from the config device on
            // every refresh.
            var settings = new Settings();
            return settings;
        }

        /// <summary>
        /// Update settings
        /// </summary>
        private void UpdateSettings()
        {
            // Copies config device settings into the SettingsData snapshot. SettingsUpdate
            // performs the reverse copy, so the two mappings have to be kept in step.
            SettingsData.CycleTimeUs = ConfigDevice.Settings.CycleTimeUs;
            SettingsData.InitCmdsRetries = ConfigDevice.Settings.InitCmdsRetries;
            SettingsData.ReferenceClock = DcGetReferenceClockSlave();
            // Any DC mode other than master shift or external sync is shown as bus shift.
            if (ConfigDevice.Settings.Dc.DcMode == EcConfigDeviceDcSettings.EDcMode.EDcModeMasterShift)
            {
                SettingsData.DcMode = SettingsDcMode.EDcModeMasterShift;
            }
            else if (ConfigDevice.Settings.Dc.DcMode == EcConfigDeviceDcSettings.EDcMode.EDcModeExternalSync)
            {
                SettingsData.DcMode = SettingsDcMode.EDcModeExternalSync;
            }
            else
            {
                SettingsData.DcMode = SettingsDcMode.EDcModeBusShift;
            }
            SettingsData.ContinuousRunTimeMeasuring = ConfigDevice.Settings.Dc.ContinuousRunTimeMeasuring;
            SettingsData.SyncWindowMonitoring = ConfigDevice.Settings.Dc.SyncWindowMonitoring;
            SettingsData.SystemTime64Bit = ConfigDevice.Settings.Dc.SystemTime64Bit;
            SettingsData.ExternalSyncSlaveAddress = ConfigDevice.Settings.Dc.ExternalSyncSlaveAddress;
            SettingsData.SourceMacAddress = ConfigDevice.SourceMacAddress;
            SettingsData.ByteAlignProcessImage = ConfigDevice.Settings.ByteAlignProcessImage;
            SettingsData.ProcessImageLayout = (SettingsProcessImageLayout)ConfigDevice.Settings.ProcessImageLayout;
            SettingsData.WordAlignEthercatDatagrams = ConfigDevice.Settings.WordAlignEthercatDatagrams;
            SettingsData.DcSupported = ConfigDevice.Settings.Dc.DcSupported;
            SettingsData.CyclicFrameLayout = (SettingsCyclicFrameLayoutMode)ConfigDevice.Settings.CyclicFrameLayout;
            SettingsData.EtherTypeUdp = ConfigDevice.Settings.EtherTypeUdp;

            // An absent properties object is created on the config device here, so refreshing the
            // snapshot can also change the configuration model.
            if (ConfigDevice.Settings.Properties == null)
            {
                ConfigDevice.Settings.Properties = new EcConfigMasterSettings();
            }
            // Master properties are copied as new name/value objects, so editing SettingsData does
            // not change the config device until SettingsUpdate writes them back.
            SettingsData.MasterProperties.Clear();
            foreach (var property in ConfigDevice.Settings.Properties.Properties)
            {
                SettingsData.MasterProperties.Add(new Settings.MasterProperty { Name = property.Name, Value = property.Value });
            }

            // The task list is copied before the default task may be added, so the default exists
            // only in the snapshot and is never stored in the config device.
            var cyclicTasks = new List<EcConfigDeviceCyclicTask>();
            cyclicTasks.AddRange(ConfigDevice.Settings.CyclicTasks);

            // add default track if not present
            if (cyclicTasks.Count == 0)
            {
                cyclicTasks.Add(new EcConfigDeviceCyclicTask
                {
                    TaskId = "0",
                    Comment = "Task 0"
                });
            }

            SettingsData.CyclicTasks.Clear();
            // For each task, sums the bit lengths of the PDO entries assigned to it across all
            // slaves, splitting inputs and outputs by PDO type.
            for (int i = 0; i < cyclicTasks.Count; i++)
            {
                EcConfigDeviceCyclicTask t = cyclicTasks[i];
                uint inputSize = 0, outputSize = 0;

                foreach (var slave in Slaves)
                {
                    if (slave.SlaveConfig.Information.SyncUnits == null)
                    {
                        continue;
                    }

                    foreach (var su in slave.SlaveConfig.Information.SyncUnits)
                    {
                        var targetedByDepCyclicTemp = su.DependencyCyclicTaskIdx;
                        // A sync unit's task index that lies beyond the task list falls back to
                        // task 0. Example: with two tasks, a sync unit targeting index 5 is
                        // counted for task 0.
                        uint targetedByDepCyclic = (cyclicTasks.Count > targetedByDepCyclicTemp) ? targetedByDepCyclicTemp : 0;
                        if (i != targetedByDepCyclic)
                        {
                            continue;
                        }

                        // A PDO belongs to this sync unit when its Su value equals the sync unit's
                        // position; a PDO without Su counts as sync unit 0. PDOs without a sync
                        // manager are skipped.
                        var suIndex = slave.SlaveConfig.Information.SyncUnits.IndexOf(su);
                        if (slave.SlaveConfig.Dependency.ProcessData.PdoList == null)
                        {
                            continue;
                        }

                        foreach (var pdo in slave.SlaveConfig.Dependency.ProcessData.PdoList)
                        {
                            if (pdo == null)
                            {
                                continue;
                            }

                            if (pdo.Information.Sm == null)
                            {
                                continue;
                            }

                            if (suIndex != (pdo.Information.Su != null ? (int)pdo.Information.Su.Value : 0))
                            {
                                continue;
                            }

                            foreach (var pdoEntry in pdo.PdoEntries)
                            {
                                if (pdoEntry == null)
                                {
                                    continue;
                                }

                                if (pdo.Information.Type == EcPdoType.EInput)
                                {
                                    inputSize += pdoEntry.Information.BitLen;
                                }
                                else
                                {
                                    outputSize += pdoEntry.Information.BitLen;
                                }
                            }
                        }
                    }
                }

                var configTask = ConfigDevice.Dependency;
                uint ethernetSize = 0;
                if (configTask.ProcessImage != null && configTask.ProcessImage.CyclicTasks.Count > i)
                {
                    // Ethernet size is 26 plus the total frame length of the task, but at least
                    // 72. Example: frames of 20 and 30 bytes give 76, while a single 10-byte frame
                    // gives 36, raised to 72. Tasks with no computed counterpart report 0.
                    ethernetSize = Math.Max(26u + (uint)configTask.ProcessImage.CyclicTasks[i].Frames.Sum(f => (long)f.Length), 72u);
                }

                // A task without its own cycle time shows the device cycle time.
                SettingsData.CyclicTasks.Add(new Settings.CyclicTask()
                {
                    Comment = t.Comment,
                    CycleTime = t.CycleTime ?? SettingsData.CycleTimeUs,
                    TaskId = t.TaskId,
                    InputPdoSize = CalculatePdoSize(inputSize),
                    OutputPdoSize = CalculatePdoSize(outputSize),
                    EthernetSize = ethernetSize
                });
            }
        }
        
        /// <summary>
        /// Converts a bit count to bytes: 1 to 7 bits round up to 1 byte and 0 stays 0, while
        /// larger counts are divided by 8 with truncation, so 12 bits give 1 and 17 bits give 2.
        /// </summary>
        uint CalculatePdoSize(uint pdoSize)
        {
            if (pdoSize > 0 && pdoSize < 8)
            {
                pdoSize = 1;
            }
            else
            {
                pdoSize /= 8;
            }

            return pdoSize;
        }

        /// <summary>
        /// Read the current reference clock slave.
        /// </summary>
        /// <returns>Reference clock slave or null.</returns>
        EcEniSlave DcGetReferenceClockSlave()
        {
            // The reference clock is the slave whose config object is the first DC-enabled slave
            // found by the last dependency pass. It is null if no pass has named one or no slave
            // in Slaves matches.
            if (ConfigDevice.Dependency == null || ConfigDevice.Dependency.FirstDcEnabledSlave == null)
            {
                return null;
            }
            return Slaves.FirstOrDefault(slave => slave.SlaveConfig == ConfigDevice.Dependency.FirstDcEnabledSlave.Configuration);
        }

        #region global settings

        /// <summary>
        /// Modify settings
        /// </summary>
        public bool SettingsUpdate(Settings settings, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(settings != null, "EcEniDevice.SettingsUpdate: settings is null!"))
            {
                return false;
            }

            // Writes a settings object back into the config device, the reverse of UpdateSettings.
            // ReferenceClock is derived by each pass and is not written back.
            ConfigDevice.Settings.CycleTimeUs = settings.CycleTimeUs;
            ConfigDevice.Settings.InitCmdsRetries = settings.InitCmdsRetries;

            // DC modes other than master shift or external sync are stored as bus shift.
            if (settings.DcMode == SettingsDcMode.EDcModeMasterShift)
            {
                ConfigDevice.Settings.Dc.DcMode = EcConfigDeviceDcSettings.EDcMode.EDcModeMasterShift;
            }
            else if (settings.DcMode == SettingsDcMode.EDcModeExternalSync)
            {
                ConfigDevice.Settings.Dc.DcMode = EcConfigDeviceDcSettings.EDcMode.EDcModeExternalSync;
            }
            else
            {
                ConfigDevice.Settings.Dc.DcMode = EcConfigDeviceDcSettings.EDcMode.EDcModeBusShift;
            }

            ConfigDevice.Settings.Dc.ContinuousRunTimeMeasuring = settings.ContinuousRunTimeMeasuring;
            ConfigDevice.Settings.Dc.SyncWindowMonitoring = settings.SyncWindowMonitoring;
            ConfigDevice.Settings.Dc.SystemTime64Bit = settings.SystemTime64Bit;
            ConfigDevice.Settings.Dc.ExternalSyncSlaveAddress = settings.ExternalSyncSlaveAddress;
            ConfigDevice.Settings.ByteAlignProcessImage = settings.ByteAlignProcessImage;
            ConfigDevice.Settings.ProcessImageLayout = (EcConfigDeviceSettings.EProcessImageLayout)settings.ProcessImageLayout;
            ConfigDevice.Settings.WordAlignEthercatDatagrams = settings.WordAlignEthercatDatagrams;
            ConfigDevice.Settings.Dc.DcSupported = settings.DcSupported;
            ConfigDevice.Settings.CyclicFrameLayout = (EcConfigDeviceSettings.ECyclicFrameLayoutMode)settings.CyclicFrameLayout;
            ConfigDevice.Settings.EtherTypeUdp = settings.EtherTypeUdp;

            ConfigDevice.SourceMacAddress = settings.SourceMacAddress;

            if (ConfigDevice.Settings.Properties == null)
            {
                ConfigDevice.Settings.Properties = new EcConfigMasterSettings();
            }
            // The property list is replaced as a whole by the given entries.
            ConfigDevice.Settings.Properties.Properties.Clear();
            foreach (var property in settings.MasterProperties)
            {
                _configDevice.Settings.Properties.Properties.Add(new EcMasterProperty { Name = property.Name, Value = property.Value });
            }

            // Tasks are stored only when more than one is given. A single task leaves the list
            // empty, which UpdateSettings then shows as TaskId "0" with comment "Task 0". The
            // first task's cycle time is stored as null, so it follows the device cycle time.
            ConfigDevice.Settings.CyclicTasks.Clear();
            if (settings.CyclicTasks.Count > 1)
            {
                foreach (var task in settings.CyclicTasks)
                {
                    ConfigDevice.Settings.CyclicTasks.Add(new EcConfigDeviceCyclicTask
                    {
                        Comment = task.Comment,
                        CycleTime = (settings.CyclicTasks.IndexOf(task) != 0 ? task.CycleTime : null),
                        TaskId = task.TaskId
                    });
                }
            }

            // Only marks a pass; the snapshot shows the change after the next
            // VerifyUpdateDependencies.
            if (!skipUpdateDependencies)
            {
                UpdateDependencies();
            }

            return true;
        }

        #endregion
        #region global group functions

        /// <summary>
        /// Rebuilds Groups from scratch from the config slaves, grouped by the group number that
        /// the last dependency pass assigned.
        /// </summary>
        private void UpdateGroups()
        {
            Groups.Clear();
            // For each group number, the group settings object of the first config slave
            // represents the group.
            var groupSettingsList =
                (from slaveGroup in ConfigDevice.Slaves.Cast<EcConfigSlave>().GroupBy(slave => new { slave.Dependency.GroupNo })
                let configSlave = slaveGroup.FirstOrDefault()
                where configSlave != null
                select
                    new
                    {
                        GroupSettings = configSlave.Settings.GroupSettings,
                        Slaves = slaveGroup.ToList()
                    }).ToList();

            foreach (var slave in Slaves)
            {
                EcConfigSlaveGroupSettings groupSettings;
                // A slave heads a group only when its member count is non-zero and its group
                // settings object is the very object chosen for a group above, compared by
                // reference.
                if (slave.SlaveConfig.Settings.GroupSettings.GroupMemberCnt == 0)
                {
                    continue;
                }

                groupSettings = slave.SlaveConfig.Settings.GroupSettings;
                var groupSettings1 = groupSettings;
                var group = groupSettingsList.FirstOrDefault(g => ReferenceEquals(g.GroupSettings, groupSettings1));
                if (group == null)
                {
                    continue;
                }

                var groupMember = new GroupMember();
                groupMember.HeadSlave = slave;
                groupMember.EcGroup = groupSettings;
                groupMember.GroupMemberCnt = groupSettings.GroupMemberCnt;
                groupMember.PinGroup = groupSettings.PinGroup;
                groupMember.UseSeparateInOutOffset = groupSettings.UseSeperateInOutOffset;
                groupMember.PdiOffset = groupSettings.PdiOffset;
                groupMember.PdiInOffset = groupSettings.PdiInOffset;
                groupMember.PdiOutOffset = groupSettings.PdiOutOffset;
                groupMember.MsuId = groupSettings.MsuId;
                groupMember.TaskId = groupSettings.TaskId;
                groupMember.Name = groupSettings.Name;
                // Members are the other slaves in Slaves whose config object is in the same group;
                // the head itself is left out of the member list.
                foreach (var baseSlaveGroup in group.Slaves)
                {
                    var slave1 = baseSlaveGroup;
                    var primarySlave = Slaves.FirstOrDefault(s => ReferenceEquals(s.SlaveConfig, slave1));
                    if (primarySlave != null && ReferenceEquals(primarySlave, slave) == false)
                    {
                        groupMember.Slaves.Add(primarySlave);
                    }
                }
                if (groupSettings.HotConnectGroupSettings != null)
                {
                    groupMember.HcIdentificationValue = groupSettings.HotConnectGroupSettings.IdentificationValue;
                }
                Groups.Add(groupMember);
            }
        }

        /// <summary>
        /// Adds a slave group to current ENI device.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupAdd(GroupMember group, bool skipUpdateDependencies = false)
        {
            // Default form that also updates the master sync units.
            return GroupAdd2(group, true, skipUpdateDependencies);
        }

        /// <summary>
        /// Adds a slave group to current ENI device.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="updateMsus"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupAdd2(GroupMember group, bool updateMsus, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(group != null, "EcEniDevice.GroupAdd2: group is null!"))
            {
                return false;
            }

            // Values are written into the head slave's own group settings; GroupMember.EcGroup is
            // neither read nor set here.
            var groupSettings = group.HeadSlave.SlaveConfig.Settings.GroupSettings;

            groupSettings.GroupMemberCnt = group.GroupMemberCnt;
            groupSettings.PinGroup = group.PinGroup;
            groupSettings.UseSeperateInOutOffset = group.UseSeparateInOutOffset;
            groupSettings.PdiOffset = group.PdiOffset;
            groupSettings.PdiInOffset = group.PdiInOffset;
            groupSettings.PdiOutOffset = group.PdiOutOffset;
            groupSettings.MsuId = group.MsuId;
            groupSettings.TaskId = group.TaskId;
            groupSettings.Name = group.Name;

            // A Hot Connect identification value creates Hot Connect settings on demand and sets
            // the value. A null value leaves existing Hot Connect settings untouched, unlike
            // GroupUpdate2, which removes them.
            if (group.HcIdentificationValue != null)
            {
                (groupSettings.HotConnectGroupSettings ?? (groupSettings.HotConnectGroupSettings = new EcConfigHotConnectGroupSettings(groupSettings))).IdentificationValue = group.HcIdentificationValue.Value;
            }
            if (updateMsus)
            {
                // The default name is stored only in the config settings, not in the group object,
                // and uses the current group count: with two groups already listed it becomes
                // "Group 2".
                if (String.IsNullOrEmpty(group.Name))
                {
                    groupSettings.Name = string.Format("Group {0}", Groups.Count);
                }

                // A new master sync unit id is generated only when none is set. The members'
                // sync-unit assignments are then removed, and every member sync unit is assigned
                // to the new id; a group that arrives with an id keeps its members' assignments as
                // they are.
                if (groupSettings.MsuId == 0)
                {
                    group.MsuId = CyclicTasksData.GenerateMsuId();
                    groupSettings.MsuId = group.MsuId;

                    ResetSyncUnitsOfGroup(group, skipUpdateDependencies);
                    UpdateMsusForGroups(group, skipUpdateDependencies);
                }
            }

            if (!skipUpdateDependencies)
            {
                UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Removes a slave group based from current ENI device.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupRemove(GroupMember group, bool skipUpdateDependencies = false)
        {
            return GroupRemove2(group, true, skipUpdateDependencies);
        }

        /// <summary>
        /// Removes a slave group based from current ENI device.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="updateMsus"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupRemove2(GroupMember group, bool updateMsus, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(group != null, "EcEniDevice.GroupRemove2: group is null!"))
            {
                return false;
            }

            // Group settings are reset before the Hot Connect group is removed. If that removal
            // fails, the method returns false with the settings already reset and the sync units
            // still assigned.
            group.HeadSlave.ResetGroupSettings();

            if (!group.HeadSlave.RemoveHcGroup(false))
            {
                return false;
            }

            if (updateMsus)
            {
                ResetSyncUnitsOfGroup(group, skipUpdateDependencies);
            }

            if (!skipUpdateDependencies)
            {
                UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Updates a group with new slave group settings.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupUpdate(GroupMember group, bool skipUpdateDependencies = false)
        {
            return GroupUpdate2(group, true, skipUpdateDependencies);
        }

        /// <summary>
        /// Updates a group with new slave group settings.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="updateMsus"></param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool GroupUpdate2(GroupMember group, bool updateMsus, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(group != null, "EcEniDevice.GroupUpdate2: group is null!"))
            {
                return false;
            }

            // Writes into the settings object that UpdateGroups stored in EcGroup, so the group
            // object has to come from Groups rather than be newly created.
            var groupSettings = group.EcGroup;
            groupSettings.GroupMemberCnt = group.GroupMemberCnt;
            groupSettings.PinGroup = group.PinGroup;
            groupSettings.UseSeperateInOutOffset = group.UseSeparateInOutOffset;
            groupSettings.PdiOffset = group.PdiOffset;
            groupSettings.PdiInOffset = group.PdiInOffset;
            groupSettings.PdiOutOffset = group.PdiOutOffset;
            groupSettings.MsuId = group.MsuId;
            groupSettings.TaskId = group.TaskId;
            groupSettings.Name = group.Name;

            // With separate input and output offsets, an unset input or output offset takes the
            // common offset. Example: PdiOffset 100 with both unset gives input 100 and output
            // 100.
            if (groupSettings.UseSeperateInOutOffset)
            {
                if (!groupSettings.PdiInOffset.HasValue)
                {
                    groupSettings.PdiInOffset = groupSettings.PdiOffset;
                }

                if (!groupSettings.PdiOutOffset.HasValue)
                {
                    groupSettings.PdiOutOffset = groupSettings.PdiOffset;
                }
            }

            // A null identification value removes the Hot Connect settings.
            if (group.HcIdentificationValue != null)
            {
                (groupSettings.HotConnectGroupSettings ?? (groupSettings.HotConnectGroupSettings = new EcConfigHotConnectGroupSettings(groupSettings))).IdentificationValue = group.HcIdentificationValue.Value;
            }
            else
            {
                groupSettings.HotConnectGroupSettings = null;
            }

            // Here the members are reassigned to group.MsuId as it is; no new id is generated.
            if (updateMsus)
            {
                ResetSyncUnitsOfGroup(group, skipUpdateDependencies);
                UpdateMsusForGroups(group, skipUpdateDependencies);
            }

            if (!skipUpdateDependencies)
            {
                UpdateDependencies();
            }
            return true;
        }

        private void ResetSyncUnitsOfGroup(GroupMember group, bool skipUpdateDependencies = false)
        {
            // Members are found in bus order from the head slave, so the group has to match the
            // current tree.
            var affectedSlaves = GetGroupMembers(group);
            ResetSyncUnitsOfSlaves(affectedSlaves, skipUpdateDependencies);
        }

        public void ResetSyncUnitsOfSlaves(List<EcEniSlave> slaves, bool skipUpdateDependencies = false)
        {
            // Pairs of the given slaves are collected into a separate list first and removed
            // afterwards, so SyncUnitPairs is not changed while it is being enumerated.
            var syncUnitPairsCopy = slaves.SelectMany(slave => CyclicTasksData.SyncUnitPairs, (slave, suPair) => new { slave, suPair }).Where(a => a.suPair.SlaveAddress == a.slave.Address).Select(a => a.suPair).ToList();

            foreach (var suPair in syncUnitPairsCopy)
            {
                CyclicTasksData.SyncUnitPairs.Remove(suPair);
            }

            // Writes the edited pairs back together with the unchanged master sync units, passing
            // skipUpdateDependencies on.
            CyclicTasksData.Write(CyclicTasksData.MasterSyncUnits, CyclicTasksData.SyncUnitPairs, skipUpdateDependencies);
        }

        private void UpdateMsusForGroups(GroupMember group, bool skipUpdateDependencies = false)
        {
            var affectedSlaves = GetGroupMembers(group);
            foreach (var slave in affectedSlaves)
            {
                // Every sync unit of every member is paired with the group's MsuId; SlaveSu is the
                // unit's position in the slave's list.
                foreach (var syncUnit in slave.PdosData.SyncUnits)
                {
                    var suPair = new EcEniDeviceCyclicTasks.SyncUnitPair
                    {
                        SlaveAddress = slave.Address,
                        SlaveSu = slave.PdosData.SyncUnits.IndexOf(syncUnit),
                        SyncUnit = group.MsuId
                    };
                    CyclicTasksData.SyncUnitPairs.Add(suPair);
                }
            }

            CyclicTasksData.Write(CyclicTasksData.MasterSyncUnits, CyclicTasksData.SyncUnitPairs, skipUpdateDependencies);
        }

        private List<EcEniSlave> GetGroupMembers(GroupMember group)
        {
            var ret = new List<EcEniSlave>();
            var slavesInBusOrder = SlavesInBusOrder;
            // Returns an empty list when the head is not in the tree. Otherwise it takes
            // GroupMemberCnt slaves in bus order starting at the head, cut off at the end: head at
            // index 3, count 4 and five slaves yield indices 3 and 4.
            int startIdx = slavesInBusOrder.IndexOf(group.HeadSlave);
            if (startIdx == -1)
            {
                return ret;
            }

            for (int i = startIdx; i < startIdx + group.GroupMemberCnt && i < slavesInBusOrder.Count; i++)
            {
                ret.Add(slavesInBusOrder[i]);
            }

            return ret;
        }

        #endregion

        #region global connection functions

        /// <summary>
        /// Connects all slaves of the topology list (SortSlave() sorting method is needed).
        /// </summary>
        private void ConnectSlaves()
        {
            // All port links are cleared first, on the root and on every slave, so no link from an
            // earlier topology remains.
            foreach (var connectedPort in RootSlave.Ports)
            {
                connectedPort.ConnectedSlave = null;
            }
            foreach (var connectedSlave in Slaves)
            {
                foreach (var connectedPort in connectedSlave.Ports)
                {
                    connectedPort.ConnectedSlave = null;
                }
            }

            foreach (var slave in Slaves)
            {
                // Slaves[0] is taken as the top-level slave, and its port A and the root's port B
                // are linked to each other. Inside this loop Slaves is non-empty, so the index is
                // valid.
                if (slave == Slaves[0])
                {
                    // link the top-level device
                    var slaveRoot = Slaves[0];
                    var portRootSlave1 = slaveRoot.Ports.FirstOrDefault(port => port.Name == EcEniSlave.SlavePort.PortName.EPortA);
                    if (portRootSlave1 != null)
                    {
                        portRootSlave1.ConnectedSlave = RootSlave;
                    }

                    var portConnected1 = RootSlave.Ports.FirstOrDefault(port => port.Name == EcEniSlave.SlavePort.PortName.EPortB);
                    if (portConnected1 != null)
                    {
                        portConnected1.ConnectedSlave = slaveRoot;
                    }
                }

                // link all other slaves
                for (int i = 0; i < 3; i++)
                {
                    // Child slots 0 to 2 of the tree node are mapped to output port names by
                    // ToOutName. Each existing child is linked to the parent's matching port, and
                    // the child's port A is linked back to the parent.
                    EcEniPort ecPort = EcEniPortInfo.ToOutName(i);
                    if (slave.PhysicalTreeNode.Children[i] == null)
                    {
                        continue;
                    }

                    var physSlave = slave.PhysicalTreeNode.Children[i].Value;
                    if (physSlave == null)
                    {
                        continue;
                    }

                    // A child is linked only when it is one of the slaves in Slaves; a tree child
                    // absent from that list stays unlinked.
                    foreach (var parsedSlave in Slaves)
                    {
                        if (physSlave != parsedSlave)
                        {
                            continue;
                        }

                        // A port value outside the listed ones leaves the name undefined, and then
                        // no parent port matches.
                        EcEniSlave.SlavePort.PortName portName1 = EcEniSlave.SlavePort.PortName.EPortUndef;
                        if (ecPort == EcEniPort.EPortA)
                        {
                            portName1 = EcEniSlave.SlavePort.PortName.EPortA;
                        }
                        else if (ecPort == EcEniPort.EPortB)
                        {
                            portName1 = EcEniSlave.SlavePort.PortName.EPortB;
                        }
                        else if (ecPort == EcEniPort.EPortC)
                        {
                            portName1 = EcEniSlave.SlavePort.PortName.EPortC;
                        }
                        else if (ecPort == EcEniPort.EPortD)
                        {
                            portName1 = EcEniSlave.SlavePort.PortName.EPortD;
                        }
                        else if (ecPort == EcEniPort.EPortBackplane)
                        {
                            portName1 = EcEniSlave.SlavePort.PortName.EPortBackplane;
                        }

                        var portConnected1 = slave.Ports.FirstOrDefault(port => port.Name == portName1);
                        if (portConnected1 != null)
                        {
                            portConnected1.ConnectedSlave = parsedSlave;
                        }


                        var portConnected2 = parsedSlave.Ports.FirstOrDefault(port => port.Name == EcEniSlave.SlavePort.PortName.EPortA);
                        if (portConnected2 == null)
                        {
                            break;
                        }
                        portConnected2.ConnectedSlave = slave;
                        break;
                    }
                }
            }
        }
        #endregion

        #region global service functions

        public void ResetEsiData(bool resetModulesCache)
        {
            // Optionally clears the application's modules cache, then reloads the ESI defaults of
            // every slave and marks a dependency pass.
            if (resetModulesCache)
            {
                AppInstance.ClearModulesCache();
            }

            foreach (var slave in Slaves)
            {
                slave.ReloadEsiDefaults();
            }

            UpdateDependencies();
        }
        #endregion

        #region device topology
        /// <summary>
        /// Find a compatible parent slave with free ports. First the TerminalBus in Ports will checked and then the ExtensionBus.
        /// </summary>
        /// <param name="parentSlaves">List with all slaves which should be searched</param>
        /// <param name="slave">Compatible slave</param>
        /// <param name="forInsert">True if the compatible connection needs an insert</param>
        /// <param name="compatibleSlave">For compatible connection, compatible Slave</param>
        /// <param name="compatiblePort">For compatible connection, compatible port</param>
        /// <returns>True if compatible connection exists, false if no compatible connection is possible</returns>
        public static bool FindCompatibleParentSlave(IEnumerable<EcEniSlave> parentSlaves, EcEniSlave slave, out bool forInsert, out EcEniSlave compatibleSlave, out EcEniSlave.SlavePort.PortName compatiblePort)
        {
            // Two passes over the candidates: first only free compatible ports, then any
            // compatible port. forInsert is true only when the second pass found the match.
            forInsert = false;
            compatibleSlave = null;
            compatiblePort = EcEniSlave.SlavePort.PortName.EPortUndef;

            if (Logger.InternalError.AssertArgument(parentSlaves != null, "FindCompatibleParentSlave: parentSlaves is null!"))
            {
                return false;
            }

            if (Logger.InternalError.AssertArgument(slave != null, "FindCompatibleParentSlave: slave is null!"))
            {
                return false;
            }

            if (FindCompatibleParentSlave(parentSlaves, slave, false, out compatibleSlave, out compatiblePort))
            {
                return true;
            }

            if (FindCompatibleParentSlave(parentSlaves, slave, true, out compatibleSlave, out compatiblePort))
            {
                forInsert = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find a compatible parent slave with free ports for insert option
        /// </summary>
        /// <param name="parentSlaves"></param>
        /// <param name="slave"></param>
        /// <param name="forInsert"></param>
        /// <param name="compatibleSlave"></param>
        /// <param name="compatiblePort"></param>
        /// <returns></returns>
        public static bool FindCompatibleParentSlave(IEnumerable<EcEniSlave> parentSlaves, EcEniSlave slave, bool forInsert, out EcEniSlave compatibleSlave, out EcEniSlave.SlavePort.PortName compatiblePort)
        {
            compatibleSlave = null;
            compatiblePort = EcEniSlave.SlavePort.PortName.EPortUndef;
            if (Logger.InternalError.AssertArgument(parentSlaves != null, "FindCompatibleParentSlave: parentSlaves is null!"))
            {
                return false;
            }

            if (Logger.InternalError.AssertArgument(slave != null, "FindCompatibleParentSlave: slave is null!"))
            {
                return false;
            }

            // Candidates are tried in the given order; the first parent with a matching port wins,
            // together with that parent's first matching port.
            foreach (var parentSlave in parentSlaves)
            {
                var compatiblePortCandiate = forInsert ? GetFirstCompatiblePort(parentSlave, slave) : GetFirstCompatibleAndFreePort(parentSlave, slave);
                if (compatiblePortCandiate != null)
                {
                    compatibleSlave = parentSlave;
                    compatiblePort = compatiblePortCandiate.Name;
                    return true;
                }
            }

            return false;
        }

        public static EcEniSlave.SlavePort GetFirstCompatibleAndFreePort(EcEniSlave parentSlave, EcEniSlave slave)
        {
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcEniDevice.GetFirstCompatibleAndFreePort: parentSlave is null!"))
            {
                return null;
            }

            if (Logger.InternalError.AssertArgument(slave != null, "EcEniDevice.GetFirstCompatibleAndFreePort: slave is null!"))
            {
                return null;
            }

            // ToArray evaluates the lazy port query now, so the free-port test uses the links as
            // they are at this moment.
            var ports = GetCompatiblePorts(parentSlave, slave, true).ToArray();
            if (Logger.InternalError.AssertListArgument(ports, "GetFirstCompatiblePort: ports is null!"))
            {
                return null;
            }

            if (ports.Length == 0)
            {
                return null;
            }

            return ports[0];
        }

        public static EcEniSlave.SlavePort GetFirstCompatiblePort(EcEniSlave parentSlave, EcEniSlave slave)
        {
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcEniDevice.GetFirstCompatiblePort: parentSlave is null!"))
            {
                return null;
            }

            if (Logger.InternalError.AssertArgument(slave != null, "EcEniDevice.GetFirstCompatiblePort: slave is null!"))
            {
                return null;
            }

            var ports = GetCompatiblePorts(parentSlave, slave, false).ToArray();
            if (Logger.InternalError.AssertListArgument(ports, "GetFirstCompatiblePort: ports is null!"))
            {
                return null;
            }

            if (ports.Length == 0)
            {
                return null;
            }

            return ports[0];
        }

        public static IEnumerable<EcEniSlave.SlavePort> GetCompatiblePorts(EcEniSlave parentSlave, EcEniSlave slave, bool freePortsOnly)
        {
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcEniDevice.GetFirstCompatiblePort: parentSlave is null!"))
            {
                return null;
            }

            if (Logger.InternalError.AssertArgument(slave != null, "EcEniDevice.GetFirstCompatiblePort: slave is null!"))
            {
                return null;
            }

            // Compatibility is decided by type: the parent's output ports whose type equals that
            // of the slave's first non-output port. A slave without such a port gets an empty
            // list. The result is a lazy query, so the connections are read when it is enumerated.
            var inputPort = slave.Ports.FirstOrDefault(port => port.IsOutput == false);
            if (inputPort == null)
            {
                return new List<EcEniSlave.SlavePort>();
            }

            return parentSlave.Ports.Where(port => port.IsOutput && port.Type == inputPort.Type && (freePortsOnly == false || port.ConnectedSlave == null));
        }

        /// <summary>
        /// cts device can create slaves (cts device function only)
        /// </summary>
        /// <param name="vendorId">Product vendor ID</param>
        /// <param name="productCode">Product code</param>
        /// <param name="revisionNo">Revision number</param>
        /// <param name="forTryOnly">Do not report errors</param>
        /// <returns>Created slave or null</returns>
        public EcEniSlave CreateSlave(uint vendorId, uint productCode, uint? revisionNo, bool forTryOnly = false)
        {
            // Creates a slave bound to this device; it is not added to the tree here.
            var slave = EcEniSlave.CreateSlave(this, vendorId, productCode, revisionNo, forTryOnly);

            return slave;
        }

        public EcEniSlave CopyAndResetSlave(EcEniSlave eniSlave)
        {
            EcEniSlave slave = CopySlave(eniSlave);
            slave.ResetCopySlave();
            return slave;
        }

        /// <summary>
        /// cts device can copy slaves (cts device function only, please create a new device for each local device instance). 
        /// </summary>
        /// <param name="eniSlave">Slave to copy</param>
        /// <returns>Copied slave or null</returns>
        public EcEniSlave CopySlave(EcEniSlave eniSlave)
        {
            if (Logger.InternalError.Assert(eniSlave != null, "EcEniDevice.CopySlave: eniSlave is null!"))
            {
                return null;
            }

            EcEniDevice eniSlaveDevice = null;
            // A slave from another device is moved to this device together with its whole subtree
            // for the copy, after the source application's modules cache is copied over, and is
            // moved back afterwards. The copy is thus bound to this device while the source stays
            // on its own device.
            if (ReferenceEquals(eniSlave.Device, this) == false)
            {
                AppInstance.CopyModulesCache(eniSlave.Device.AppInstance);
                eniSlaveDevice = eniSlave.Device;
                ChangeSlaveDevice(eniSlave, this);
            }

            EcEniSlave slave = eniSlave.Copy();

            if (eniSlaveDevice != null)
            {
                ChangeSlaveDevice(eniSlave, eniSlaveDevice);
            }

            return slave;
        }

        /// <summary>
        /// cts device can add slaves (cts device function only)
        /// </summary>
        /// <param name="slave">Slave to append</param>
        /// <param name="skipUpdateDependencies">Dependencies where not updated, use with caution!</param>
        /// <returns>True at success</returns>
        public bool AddSlave(EcEniSlave slave, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(slave != null, "EcEniDevice.AddSlave: slave is null!"))
            {
                return false;
            }

            // add the first compatible slave for "append"

            return RootSlave.AppendSlave(slave);
        }

        /// <summary>
        /// cts device can add slaves (cts device function only)
        /// </summary>
        /// <param name="parentSlave">Parent slave</param>
        /// <param name="parentSlavePort">Port of the parent slave, the first compatible and free port if null</param>
        /// <param name="slave">Slave to append</param>
        /// <param name="skipUpdateDependencies">Dependencies where not updated, use with caution!</param>
        /// <returns>True at success</returns>
        public bool AddSlave(EcEniSlave parentSlave, EcEniSlave.SlavePort parentSlavePort, EcEniSlave slave, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(parentSlave != null, "EcEniDevice.AddSlave: parentSlave is null!"))
            {
                return false;
            }

            if (Logger.InternalError.Assert(slave != null, "EcEniDevice.AddSlave: slave is null!"))
            {
                return false;
            }

            // Without a given port, the parent's first free compatible port is used; if none is
            // free, nothing is added and false is returned.
            if (parentSlavePort == null)
            {
                parentSlavePort = GetFirstCompatibleAndFreePort(parentSlave, slave);
                if (parentSlavePort == null)
                {
                    return false;
                }
            }

            parentSlave.AppendSlave(slave, parentSlavePort.Name);

            if (!skipUpdateDependencies)
            {
                UpdateDependencies();
            }

            return true;
        }

        /// <summary>
        /// cts device can remove slaves (cts device function only)
        /// </summary>
        /// <param name="slave">Slave to remove</param>
        /// <param name="skipUpdateDependencies">Dependencies where not updated, use with caution!</param>
        /// <returns>True at success</returns>
        public bool RemoveSlave(EcEniSlave slave, bool skipUpdateDependencies = false)
        {
            if (Logger.InternalError.Assert(slave != null, "EcEniDevice.RemoveSlave: slave is null!"))
            {
                return false;
            }

            // Returns what the slave's own removal reports; the skip flag is passed through.
            return slave.RemoveSlaves(skipUpdateDependencies);
        }

        public bool GetSubSlaves(EcEniSlave slave, bool insert, out List<EcEniSlave> subSlaves2, out List<EcEniSlave.SlavePort.PortName> subSlavePortNames, out List<int> subSlaveParents)
        {
            subSlavePortNames = null;
            List<int> subSlavePorts;
            if (!GetSubSlaves2(slave, insert, out subSlaves2, out subSlavePorts, out subSlaveParents))
            {
                return false;
            }

            subSlavePortNames = new List<EcEniSlave.SlavePort.PortName>();
            // Port indices from GetSubSlaves2 are turned into port names through the output-name
            // mapping; the list stays parallel to subSlaves2.
            foreach (var subSlavePort in subSlavePorts)
            {
                var portName = EcEniSlave.SlavePort.FromEcEniPort(EcEniPortInfo.ToOutName(subSlavePort));
                subSlavePortNames.Add(portName);
            }
            return true;
        }

        public bool GetSubSlaves(EcEniSlave slave, bool insert, out List<EcEniSlave> subSlaves2, out List<int> subSlavePorts)
        {
            List<int> subSlaveParents;
            return GetSubSlaves2(slave, insert, out subSlaves2, out subSlavePorts, out subSlaveParents);
        }

        /// <summary>
        /// Creates the sub-device slaves listed in the slave's ESI and hangs them below the slave
        /// or below each other in the physical tree. Outputs three parallel lists: the created
        /// slaves, the tree port index on their parent, and the parent's index, where 0 is the
        /// given slave and 1 onward are the created slaves.
        /// </summary>
        public bool GetSubSlaves2(EcEniSlave slave, bool insert, out List<EcEniSlave> subSlaves2, out List<int> subSlavePorts, out List<int> subSlaveParents)
        {
            subSlaves2 = null;
            subSlavePorts = null;
            subSlaveParents = null;

            if (Logger.InternalError.Assert(slave != null, "EcEniDevice.GetSubSlaves: slave is null!"))
            {
                return false;
            }

            // Returns false when the ESI data is invalid or lists no sub-devices; the out lists
            // then stay null.
            if (!slave.IsEsiInfoValid)
            {
                return false;
            }

            // check for subdevice
            var subDevices = slave.SlaveConfig.Information.SubDevices;
            if (subDevices.Count == 0)
            {
                return false;
            }

            // subdevice exists add it
            List<EcEniSlave> createdSlaves = new List<EcEniSlave>() { slave };
            foreach (var subDevice in subDevices)
            {
                EcEniSlave newSlave;
                // Only entries with both a product code and a revision are created, and only
                // created slaves with valid ESI data are kept.
                if (subDevice.ProductCode != null && subDevice.RevisionNo != null)
                {
                    // search slaves with full matching (productcode AND revisionno)
                    newSlave = EcEniSlave.CreateSlave(this, slave.VendorId, subDevice.ProductCode.Value, subDevice.RevisionNo.Value);
                    if (newSlave.IsEsiInfoValid)
                    {
                        createdSlaves.Add(newSlave);
                    }
                }
            }

            subSlaves2 = new List<EcEniSlave>();
            subSlavePorts = new List<int>();
            subSlaveParents = new List<int>();
            for (int i = 1; i < createdSlaves.Count; i++)
            {
                var newSlave = createdSlaves[i];
                var subDevices2 = newSlave.SlaveConfig.Information.SubDevices;
                var subDevice = subDevices2.FirstOrDefault();

                EcEniSlave slave2;
                int parentPortIdx;
                // Each created slave's own first sub-device entry decides the connection. With a
                // previous device and port given, the parent is that index in the created list (0
                // being the given slave) and the ESI port number is mapped to a tree port; an
                // index past the list or an unmappable port skips the slave. Example:
                // PreviousDevice 0 attaches to the given slave.
                if (subDevice != null && (subDevice.PreviousDevice != null && subDevice.PreviousPortNo != null))
                {
                    int parentSlaveIdx = (int)subDevice.PreviousDevice.Value;
                    if (parentSlaveIdx >= createdSlaves.Count)
                    {
                        continue;
                    }

                    // direct connection definition by SubDevice XML section
                    slave2 = createdSlaves[parentSlaveIdx];
                    parentPortIdx = EcEniPortUtility.MapPortIdxEsi2Node((int)subDevice.PreviousPortNo.Value);
                    if (parentPortIdx < 0)
                    {
                        continue;
                    }
                }
                else
                {
                    // no direct connection definition, so search from last parent slave
                    slave2 = createdSlaves[i - 1];
                    // Without that data, the slave hangs on the slave created just before it, at
                    // the first compatible port index found for the new slave's input physics.
                    parentPortIdx = slave2.PhysicalTreeNode.GetFirstCompatiblePortIdx(newSlave.Port.InPhysics, insert == false);
                }

                subSlaves2.Add(newSlave);
                subSlavePorts.Add(parentPortIdx);
                subSlaveParents.Add(createdSlaves.IndexOf(slave2));
                // Nodes are linked while the lists are built, so a later sub-device can use an
                // earlier one as its parent.
                slave2.PhysicalTreeNode.AppendChildNode(newSlave.PhysicalTreeNode, parentPortIdx);
            }

            return true;
        }

        public void AppendSubSlave(EcEniSlave parentSlave, EcEniSlave subSlave, int parentTreePortIdx)
        {
            if (Logger.InternalError.Assert(parentSlave != null, "EcEniDevice.AppendSubSlave: parentSlave is null!"))
            {
                return;
            }

            if (Logger.InternalError.Assert(subSlave != null, "EcEniDevice.AppendSubSlave: subSlave is null!"))
            {
                return;
            }
            // Attaches the sub-slave's node at the given tree port index of the parent.
            parentSlave.PhysicalTreeNode.AppendChildNode(subSlave.PhysicalTreeNode, parentTreePortIdx);
        }

        public static void ChangeSlaveDevice(EcEniSlave slave, EcEniDevice device)
        {
            // CollectSlavesByPhysicalTreeNode already rebinds the slave and its whole subtree
            // while collecting; this loop then sets the same values again for the descendants.
            var slaveList = CollectSlavesByPhysicalTreeNode(slave, device);

            foreach (var slave2 in slaveList)
            {
                slave2.Device = device;
                slave2.SlaveConfig.UpdateConfigDevice(device.ConfigDevice);
            }
        }

        public static List<EcEniSlave> CollectSlavesByPhysicalTreeNode(EcEniSlave slave, EcEniDevice device)
        {
            List<EcEniSlave> children = new List<EcEniSlave>();
            CollectSlavesByPhysicalTreeNode(slave, device, children);
            return children;
        }

        /// <summary>
        /// Rebinds the slave to the device, then recurses into every child node. The list receives
        /// descendants only, not the starting slave. A child that is already in the list ends the
        /// walk of the current node's remaining children, which keeps a cycle in the tree from
        /// looping forever.
        /// </summary>
        static void CollectSlavesByPhysicalTreeNode(EcEniSlave slave, EcEniDevice device, List<EcEniSlave> children)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "CollectSlavesByPhysicalTreeNode: slave is null"))
            {
                return;
            }
            if (Logger.InternalError.AssertArgument(device != null, "CollectSlavesByPhysicalTreeNode: device is null"))
            {
                return;
            }

            slave.Device = device;
            slave.SlaveConfig.UpdateConfigDevice(device.ConfigDevice);

            foreach (EcTreeNode<EcEniSlave> child in slave.PhysicalTreeNode.Children)
            {
                if (child == null)
                {
                    continue;
                }
                if (Logger.InternalError.Assert(children.All(c => ReferenceEquals(c, child.Value) == false), "EcEniDevice: CollectSlavesByPhysicalTreeNode() avoid possible endless loop"))
                {
                    return;
                }
                children.Add(child.Value);
                CollectSlavesByPhysicalTreeNode(child.Value, device, children);
            }
        }

        /// <summary>
        /// Rebuilds the physical tree from a flat description such as one made by
        /// EniDeviceTree.FromEcDevice; all nodes, the root included, are reset first.
        /// </summary>
        public bool RebuildTree(EniDeviceTree deviceTree)
        {
            RootSlave.ResetPhysicalTreeNode();

            foreach (var eniDeviceSlave in Slaves)
            {
                eniDeviceSlave.ResetPhysicalTreeNode();
            }

            foreach (var entry in deviceTree.Entries)
            {
                // Entries are matched to Slaves by address. An unknown slave, unknown parent or
                // unparsable port name ends the rebuild with false, leaving the tree partly built
                // and no pass marked.
                var deviceSlave = Slaves.FirstOrDefault(s => s.Address == entry.Slave);
                if (deviceSlave == null)
                {
                    return false;
                }

                if (entry.Type == EniDeviceTree.EntryType.EMaster)
                {
                    // A master entry puts the slave into child slot 1 of the root node; the parent
                    // link is set separately because the child is assigned directly.
                    RootSlave.PhysicalTreeNode.Children[1] = deviceSlave.PhysicalSlaveNode;
                    deviceSlave.PhysicalSlaveNode.Parent = RootSlave.PhysicalTreeNode;
                }
                else if (entry.Type == EniDeviceTree.EntryType.ESlave)
                {
                    var parentSlave = Slaves.FirstOrDefault(s => s.Address == entry.ParentSlave);
                    if (parentSlave == null)
                    {
                        return false;
                    }

                    var parentPortName = EcEniSlave.SlavePort.ParseShortName(entry.ParentPort);
                    if (parentPortName == EcEniSlave.SlavePort.PortName.EPortUndef)
                    {
                        return false;
                    }

                    parentSlave.PhysicalSlaveNode.Append(deviceSlave, EcEniSlave.SlavePort.ToEcEniPort(parentPortName));
                }
                else if (entry.Type == EniDeviceTree.EntryType.EHcSlave)
                {
                    // Hot Connect entries are added as detached nodes, not attached to any parent.
                    deviceSlave.AddAsDetachedHcNode();
                }
            }

            UpdateDependencies();

            return true;
        }

        #endregion
        /// <summary>
        /// Tests flags in the SettingsData snapshot, so a change made through SettingsUpdate shows
        /// here only after the next refresh. Passing EDefaultLayout (0) always yields false.
        /// </summary>
        public bool IsProcessImageLayoutFeatureSet(SettingsProcessImageLayout feature)
        {
            return (SettingsData.ProcessImageLayout & feature) != 0;
        }

        /// <summary>
        /// Same test against the cyclic frame layout in the snapshot.
        /// </summary>
        public bool IsCyclicFrameLayoutFeatureSet(SettingsCyclicFrameLayoutMode feature)
        {
            return (SettingsData.CyclicFrameLayout & feature) != 0;
        }


        /// <summary>
        /// Finds equal names by sorting: each name is paired with its index, the pairs are sorted,
        /// and neighbours with equal names are grouped. Objects and Names have to be parallel
        /// arrays of the same length.
        /// </summary>
        private class UniqueNameVerifier<T>
        {
            public class Elem
            {
                public List<T> Objects { get; set; }
                public string Name { get; set; }
            }

            // input
            public T[] Objects { private get; set; }
            public string[] Names { private get; set; }
            public bool StopOnFirst { private get; set; }

            // output
            public Elem[] FoundObjects { get; private set; }

            class SortElem
            {
                public string Name { get; set; }
                public int Index { get; set; }
            }

            private static int SortElemComparison(SortElem elem1, SortElem elem2)
            {
                return elem1.Name.CompareTo(elem2.Name);
            }

            public bool Verify()
            {
                var elems = new List<Elem>();

                // sort names with original index
                var list = Names.ToList().Select((t, i) => new SortElem { Name = t, Index = i }).ToList();
                // Example: the names "a", "b", "a" sort to a(0), a(2), b(1). The neighbours a(0)
                // and a(2) form one group with objects 0 and 2, and Verify returns false.
                list.Sort(SortElemComparison);

                for (int i = 1; i < list.Count; i++)
                {
                    if (!list[i - 1].Name.Equals(list[i].Name))
                    {
                        continue;
                    }

                    int idx1 = list[i - 1].Index;
                    int idx2 = list[i].Index;

                    if (idx1 == -1 || idx2 == -1)
                    {
                        continue;
                    }

                    // A third equal name extends the group already found for that name, and the
                    // reference checks keep an object from being listed twice.
                    var elem = elems.FirstOrDefault(f => f.Name.Equals(Names[idx1]));
                    if (elem != null)
                    {
                        // collect all equivalent slaves (Slave Name = idx)
                        if (elem.Objects.All(o => !ReferenceEquals(o, Objects[idx1])))
                        {
                            elem.Objects.Add(Objects[idx1]);
                        }
                        if (elem.Objects.All(o => !ReferenceEquals(o, Objects[idx2])))
                        {
                            elem.Objects.Add(Objects[idx2]);
                        }
                    }
                    else
                    {
                        elem = new Elem
                        {
                            Name = Names[idx1],
                            Objects = new List<T>()
                        };
                        elem.Objects.Add(Objects[idx1]);
                        elem.Objects.Add(Objects[idx2]);
                        elems.Add(elem);
                    }

                    // With StopOnFirst, the first duplicate pair ends the search, and FoundObjects
                    // then holds just that pair.
                    if (!StopOnFirst)
                    {
                        continue;
                    }

                    FoundObjects = elems.ToArray();
                    return false;
                }

                FoundObjects = elems.ToArray();
                // True means no duplicates, and FoundObjects is then empty.
                return elems.Count == 0;
            }
        }

        /// <summary>
        /// Editable description of one slave group. UpdateGroups builds it from the head slave's
        /// group settings, and GroupAdd2 and GroupUpdate2 write it back.
        /// </summary>
        public class GroupMember
        {
            /// <summary>
            /// Settings object that the group was read from. Only UpdateGroups sets it, and
            /// GroupUpdate2 writes into it.
            /// </summary>
            internal EcConfigSlaveGroupSettings EcGroup { get; set; }

            public EcEniSlave HeadSlave { get; set; }

            /// <summary>
            /// Other members found by UpdateGroups; the head slave is not in this list.
            /// </summary>
            public List<EcEniSlave> Slaves { get; set; }

            /// <summary>
            /// Number of slaves in the group (defines how many slaves are in the group)
            /// </summary>
            public uint GroupMemberCnt { get; set; }

            public bool PinGroup { get; set; }

            /// <summary>
            /// Use different offset for input and output
            /// </summary>
            public bool UseSeparateInOutOffset { get; set; }

            /// <summary>
            /// Process data offset of the group
            /// </summary>
            public uint PdiOffset { get; set; }

            /// <summary>
            /// For API processImageInOffset
            /// </summary>
            public uint? PdiInOffset { get; set; }

            /// <summary>
            /// For API processImageOutOffset
            /// </summary>
            public uint? PdiOutOffset { get; set; }

            /// <summary>
            /// Connection to a Hot Connect group
            /// </summary>
            public ushort? HcIdentificationValue { get; set; }

            /// <summary>
            /// Unique id (identifies a certain configured sync unit group)
            /// </summary>
            public ushort MsuId { get; set; }

            public ushort TaskId { get; set; }

            /// <summary>
            /// group member name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Default CT
            /// </summary>
            public GroupMember()
            {
                Slaves = new List<EcEniSlave>();
            }
        }

        #region class Settings

        /// <summary>
        /// Settings data
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// Cycle time in us
            /// </summary>
            public uint CycleTimeUs { get; set; }

            /// <summary>
            /// Retries for mailbox commands
            /// </summary>
            public uint InitCmdsRetries { get; set; }

            /// <summary>
            /// Local file name
            /// </summary>
            public string LocalEniFile { get; set; }

            /// <summary>
            /// Reference clock
            /// </summary>
            public EcEniSlave ReferenceClock { get; set; }

            /// <summary>
            /// DC mode
            /// </summary>
            public SettingsDcMode DcMode { get; set; }

            /// <summary>
            /// Continous runtime measurment
            /// </summary>
            public bool ContinuousRunTimeMeasuring { get; set; }

            /// <summary>
            /// Sync window monitoring
            /// </summary>
            public bool SyncWindowMonitoring { get; set; }

            /// <summary>
            /// 64 bit system time
            /// </summary>
            public bool SystemTime64Bit { get; set; }

            public bool DcSupported { get; set; }

            public uint ExternalSyncSlaveAddress { get; set; }

            public bool ByteAlignProcessImage { get; set; }

            public SettingsProcessImageLayout ProcessImageLayout { get; set; }

            public bool WordAlignEthercatDatagrams { get; set; }

            public SettingsCyclicFrameLayoutMode CyclicFrameLayout { get; set; }

            public bool EtherTypeUdp { get; set; }

            /// <summary>
            /// Filled by UpdateSettings and read back by SettingsUpdate, which replaces the config
            /// device's property list with these entries.
            /// </summary>
            public List<MasterProperty> MasterProperties { get; private set; }

            /// <summary>
            /// Built by UpdateSettings with computed PDO and Ethernet sizes; SettingsUpdate reads
            /// back only the comment, cycle time and task id.
            /// </summary>
            public List<CyclicTask> CyclicTasks { get; private set; }
            
            /// <summary>
            /// Copied to and from the config device's source MAC address; assigning the array
            /// shares the same array object.
            /// </summary>
            public byte[] SourceMacAddress { get; set; }

            public Settings()
            {
                MasterProperties = new List<MasterProperty>();
                CyclicTasks = new List<CyclicTask>();
            }

            public class MasterProperty
            {
                public string Name;

                public string Value;
            }

            public class CyclicTask
            {
                public string Comment { get; set; }

                public uint? CycleTime { get; set; }

                public string TaskId { get; set; }

                public uint InputPdoSize { get; set; }

                public uint OutputPdoSize { get; set; }

                public uint EthernetSize { get; set; }
            }
        }
        #endregion
        #region EniDeviceTree

        /// <summary>
        /// Flat, comparable description of the topology: one entry per slave, naming its parent and
        /// parent port, a master link or a detached Hot Connect slave. It is used to compare two
        /// topologies, to check that every slave is reachable and to rebuild the tree through
        /// RebuildTree.
        /// </summary>
        public class EniDeviceTree
        {
            public List<Entry> Entries { get; set; }

            public List<Entry> SortedEntries
            {
                get
                {
                    var list = new List<Entry>();
                    list.AddRange(Entries);
                    // Sorting uses each entry's text compared as strings, so "10 -> MASTER" sorts
                    // before "9 -> MASTER".
                    list.Sort();
                    return list;
                }
            }

            /// <summary>
            /// Numbers Hot Connect slaves in the order they are added, starting at 0, separately
            /// for each tree instance.
            /// </summary>
            uint _hcGroupId = 0;

            public EniDeviceTree()
            {
                Entries = new List<Entry>();
            }

            public void Add(EcEniSlave slave)
            {
                uint parentSlave = 0;
                string parentPort = "Undef";
                EntryType type;
                // A slave without a parent becomes a Hot Connect entry, and one whose parent is
                // the root becomes the master entry. Any other slave records its parent's address
                // and the short name of the parent port linked to it, or "Undef" if no parent port
                // points to it.
                if (slave.Parent != null)
                {
                    type = slave.Parent.IsRootSlave ? EntryType.EMaster : EntryType.ESlave;
                    parentSlave = slave.Parent.Address;

                    var parentConnectedPort = slave.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == slave);
                    if (parentConnectedPort != null)
                    {
                        parentPort = EcEniSlave.SlavePort.GetPortShortName(parentConnectedPort.Name);
                    }
                }
                else
                {
                    type = EntryType.EHcSlave;
                }

                Entries.Add(
                    new Entry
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
                Entries.Add(
                    new Entry
                    {
                        Slave = slave,
                        ParentSlave = parentSlave,
                        ParentPort = parentPort,
                        HcGroup = type == EntryType.EHcSlave ? _hcGroupId++ : 0,
                        Type = type
                    });
            }

            /// <summary>
            /// Compares the sorted entries of both trees.
            /// </summary>
            /// <param name="deviceTree"></param>
            /// <returns></returns>
            public bool Equals(EniDeviceTree deviceTree)
            {
                // Entries are compared by their text after sorting, so the order of adding does
                // not matter, but Hot Connect group numbers do: the same Hot Connect slaves added
                // in a different order get different numbers and compare unequal.
                if (Entries.Count != deviceTree.Entries.Count)
                {
                    return false;
                }

                var list1 = SortedEntries;
                var list2 = deviceTree.SortedEntries;
                for (int i = 0; i < list1.Count; i++)
                {
                    var entry1 = list1[i];
                    var entry2 = list2[i];

                    if (!entry1.ToString().Equals(entry2.ToString()))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Creates the tree of the slaves of a device.
            /// </summary>
            /// <param name="device"></param>
            /// <returns></returns>
            public static EniDeviceTree FromEcDevice(EcEniDevice device)
            {
                var deviceTree = new EniDeviceTree();

                foreach (var slave in device.Slaves)
                {
                    deviceTree.Add(slave);
                }

                return deviceTree;
            }

            public bool AreAllSlavesConnected(out uint unconnectedSlave)
            {
                unconnectedSlave = 0;
                var sortedEntries = SortedEntries;
                // Roots are all entries that are not slave entries, that is master and Hot Connect
                // entries. A slave entry counts as connected when a chain of ParentSlave links
                // leads from some root down to it. Example: entries 1 -> MASTER, 2 -> 1 and 3 ->
                // 7, with no entry 7, report 3 as unconnected.
                var rootNodes = sortedEntries.Where(e => e.Type != EntryType.ESlave).ToList();
                var slaves = sortedEntries.Where(e => e.Type == EntryType.ESlave).ToList();

                foreach (var slave in slaves)
                {
                    var isSlaveConnected = rootNodes.Any(rootNode => FindSlaveRecursively(slaves, rootNode, slave.Slave));

                    if (!isSlaveConnected)
                    {
                        unconnectedSlave = slave.Slave;
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Depth-first search from the given entry through the slave entries whose ParentSlave
            /// equals its address.
            /// </summary>
            private bool FindSlaveRecursively(List<Entry> slaves, Entry slave, uint search)
            {
                if (slave.Slave == search)
                {
                    return true;
                }

                foreach (var child in slaves.Where(e => e.ParentSlave == slave.Slave).ToList())
                {
                    if (FindSlaveRecursively(slaves, child, search))
                    {
                        return true;
                    }
                }

                return false;
            }

            public class Entry : IComparable
            {
                public uint Slave { get; set; }

                public uint ParentSlave { get; set; }

                public string ParentPort { get; set; }

                public EntryType Type { get; set; }

                public uint HcGroup { get; set; }

                /// <summary>
                /// This text is also the sort key and the equality test, so any change to the
                /// format changes sorting and tree comparison.
                /// </summary>
                public override string ToString()
                {
                    if (Type == EntryType.EMaster)
                    {
                        return string.Format("{0} -> MASTER", Slave);
                    }
                    else if (Type == EntryType.EHcSlave)
                    {
                        return string.Format("{0} -> HC{1}", Slave, HcGroup);
                    }
                    else
                    {
                        return string.Format("{0} -> {1} ({2}) - {3}", Slave, ParentSlave, ParentPort, Type);
                    }
                }

                /// <summary>
                /// Compares by text, so obj has to be non-null.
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
        }

        #endregion

        #region Enums

        /// <summary>
        /// Update dependency mode
        /// </summary>
        [Flags]
        public enum EUpdateDependencyMode
        {
            EDefault = 0x0000,

            /// <summary>
            /// Avoid error notification during update dependencies
            /// </summary>
            ENoVerifications = 0x0001,

            /// <summary>
            /// Avoid the creation of the process image layout
            /// </summary>
            ENoProcessImage = 0x0002,

            /// <summary>
            /// Names the callers use for the default mode: this engine always rebuilds the slave
            /// list and the tree when dependencies are verified.
            /// </summary>
            ENone = EDefault,
            EOff = EDefault,
            Auto = EDefault,
            Maximum = EDefault,
            ManualVerify = EDefault,
            ERebuildTree = EDefault,

            /// <summary>
            /// Requests of the project upgrade; stored with the mode, not acted on by this engine.
            /// </summary>
            ECreateAliasForDisabledDasSlavesFromEni = 0x0004,
            EGenerateNamesFromIdentity = 0x0008
        }

        /// <summary>
        /// Frame composition, command packing mode.
        /// </summary>
        [Flags]
        public enum SettingsCyclicFrameLayoutMode
        {
            /// <summary>
            /// Default, optimize frame size and number of frames
            /// </summary>
            EDefaultLayout = 0x0000,

            /// <summary>
            /// Triggers the generation of one cyclic frame for each logical cyclic command
            /// </summary>
            ESingleLogicalCommandPerFrame = 0x0001
        }

        public enum SettingsDcMode
        {
            /// <summary>
            /// Master shift mode
            /// </summary>
            EDcModeMasterShift,

            /// <summary>
            /// Bus shift mode
            /// </summary>
            EDcModeBusShift,

            /// <summary>
            /// Externa sync mode
            /// </summary>
            EDcModeExternalSync
        }

        /// <summary>
        /// Enum for the Process Image Layout
        /// </summary>
        [Flags]
        public enum SettingsProcessImageLayout
        {
            /// <summary>
            /// Layout values are single bits that can be combined; IsProcessImageLayoutFeatureSet
            /// tests them against SettingsData.
            /// </summary>
            EDefaultLayout = 0x0000,

            EWithProtocolHeaders = 0x0001,

            EWithVlanTag = 0x0002,

            ENoFrameAlignment = 0x0004,

            EAlphabeticEniOrder = 0x0008,

            ECompatibleToEniSpecV100 = 0x0010,

            EBrdAlStatusLastCmd = 0x0020,

            EDisableCommandSplitting = 0x0040,

            /// <summary>
            /// Master sync units take no fixed process image offsets.
            /// </summary>
            WithoutFixedOffsets = 0x0080
        }

        #endregion
    }
}
