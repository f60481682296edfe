/*
 * Keeps a generated EcEniDevice description in step with the owning EcDevice, and maps slaves
 * between the two sides. Rebuild builds a fresh EcEniDevice from the device's ENI file and copies
 * settings, trace variables, groups, slave-to-slave links and sync units into it. It creates or
 * reuses one EcEniSlave per enabled, connected child EcSlave, cached in _piSlaves, and links them
 * by walking the device tree. Only when every step succeeds does it swap in the new mapping and
 * EniDevice and clear IsDirty. MarkPiSlaveAsDirty sets the flag, and several lookups call
 * AutoRebuild first so they read a current description. RebuildDeviceTree works the other way,
 * rebuilding the EcDevice tree from the ENI tree, and most cross-lookups match slaves by Address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EcEniEngine;

namespace EcCore
{
    /// <summary>
    /// This component holds and maintains all EtherCAT network structures.
    /// </summary>
    /// <remarks>
    /// The EcProcessImage is designed and exclusively used by EcDevice.
    /// Do not use EcProcessImage for other purposes.
    /// </remarks>
    public class EcProcessImage
    {
        /// <summary>
        /// Owning device; supplies the slaves, tree, ENI file and configuration data that Rebuild
        /// reads.
        /// </summary>
        private readonly EcDevice _device;
        /// <summary>
        /// Maps each EcEniSlave of the current EniDevice to its EcSlave, root included. It is not
        /// readonly because Rebuild replaces it as a whole on success, so its keys always belong to
        /// the EniDevice committed at the same moment.
        /// </summary>
        private Dictionary<EcEniSlave, EcSlave> _slaveMapping;
        /// <summary>
        /// Per-slave cache of the generated EcEniSlave and its dirty flag. GetPiSlave adds entries
        /// on demand; this class never removes them, so a reused ENI slave keeps its configuration
        /// from one rebuild to the next.
        /// </summary>
        private readonly Dictionary<EcSlave, PiSlave> _piSlaves;

        /// <summary>
        /// Stays null until the first successful Rebuild, which is the only place that assigns it;
        /// every method that checks it for null returns early before that point.
        /// </summary>
        private EcEniDevice EniDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Auto rebuild flag. Set this flag to enable or disable node tree auto rebuild function.
        /// </summary>
        public bool AutoRebuildEnabled
        {
            // When false, AutoRebuild does nothing, so lookups keep using the last committed
            // description even while IsDirty is true. GenerateEni calls Rebuild directly and is
            // not affected by this flag.
            get;
            set;
        }

        /// <summary>
        /// Property indicates that the device node tree is dirty.
        /// </summary>
        public bool IsDirty
        {
            // Set by MarkPiSlaveAsDirty and by a failed Rebuild, and cleared only by a successful
            // Rebuild; AutoRebuild rebuilds only while it is true.
            private set;
            get;
        }

        /// <summary>
        /// Creates a new instance of the EcProcessImage component.
        /// </summary>
        /// <param name="device">device instance</param>
        public EcProcessImage(EcDevice device)
        {
            // In this class a true result from the assert helpers means the checked condition did
            // not hold, so this throws on a null device.
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcProcessImage.EcProcessImage(): device is null!"))
                throw new ArgumentNullException("device");

            this._device = device;

            this._slaveMapping = new Dictionary<EcEniSlave, EcSlave>();
            this._piSlaves = new Dictionary<EcSlave, PiSlave>();

            // Auto rebuild starts enabled, so the first lookup after a slave is marked dirty
            // triggers a rebuild.
            AutoRebuildEnabled = true;
        }

        /// <summary>
        /// Copies master-group EMI values into the new description's settings. A property with an
        /// empty value is skipped and keeps the ENI default; for example, an empty
        /// ByteAlignProcessImage leaves that setting untouched. DcSupported is always overwritten
        /// from the DC group's visibility. Rebuild calls this before converting the device
        /// configuration settings, so those are applied on top of these values.
        /// </summary>
        private void SetDeviceEmiDefaults(EcEniDevice eniDevice)
        {
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["ByteAlignProcessImage"].Value))
                eniDevice.SettingsData.ByteAlignProcessImage = _device.Emi.MasterGrp["ByteAlignProcessImage"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["ProcessImageWithHeaders"].Value))
                eniDevice.SettingsData.ProcessImageLayout = (EcEniDevice.SettingsProcessImageLayout)_device.Emi.MasterGrp["ProcessImageWithHeaders"].GetAsUint32(EcEmiProperty.EObject.EValue);
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["CyclicFrameLayout"].Value))
                eniDevice.SettingsData.CyclicFrameLayout = (EcEniDevice.SettingsCyclicFrameLayoutMode)_device.Emi.MasterGrp["CyclicFrameLayout"].GetAsUint32(EcEmiProperty.EObject.EValue);
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["WordAlignEthercatDatagrams"].Value))
                eniDevice.SettingsData.WordAlignEthercatDatagrams = _device.Emi.MasterGrp["WordAlignEthercatDatagrams"].GetAsBoolean(EcEmiProperty.EObject.EValue);
            if (!string.IsNullOrEmpty(_device.Emi.MasterGrp["EtherTypeUdp"].Value))
                eniDevice.SettingsData.EtherTypeUdp = _device.Emi.MasterGrp["EtherTypeUdp"].GetAsBoolean(EcEmiProperty.EObject.EValue);

            // Unlike the properties above, this one is not guarded and is set on every call.
            eniDevice.SettingsData.DcSupported = _device.Emi.DcGrp.Visible;

            eniDevice.SettingsUpdate(eniDevice.SettingsData, false);
        }

        /// <summary>
        /// Returns the EcSlave instance for a given EcEniSlave instance.
        /// </summary>
        /// <param name="eniSlave">EcEniSlave instance (obtained from EcEniDevice)</param>
        public EcSlave GetSlave(EcEniSlave eniSlave)
        {
            // A null argument is logged and yields null rather than throwing.
            if (EcResources.Logger.InternalError.Assert(eniSlave != null, "EcProcessImage.GetSlave: eniSlave is null!"))
                return (null);

            // A rebuild replaces every key in the mapping with new EcEniSlave instances, so the
            // caller's instance may belong to an older description. It is therefore re-resolved
            // against the new keys: the root by its flag, any other slave by its address.
            if (IsDirty)
            {
                AutoRebuild();

                // The address is captured before eniSlave is reassigned, so the error message can
                // still name the slave that was not found.
                uint slaveAddr = eniSlave.Address;
                List<EcEniSlave> slaves = _slaveMapping.Select(s => s.Key).ToList();

                if (eniSlave.IsRootSlave)
                    eniSlave = slaves.FirstOrDefault(s => s.IsRootSlave);
                else
                    eniSlave = slaves.FirstOrDefault(s => s.Address == eniSlave.Address);

                // No match after the rebuild, for instance a slave that Rebuild skipped as
                // disabled, is logged and returns null.
                if (EcResources.Logger.InternalError.Assert(eniSlave != null, string.Format("EcProcessImage.GetSlave({0})", slaveAddr)))
                    return (null);
            }

            // The root is looked up by flag rather than as a key, so a root instance from an older
            // description still resolves to the current root EcSlave.
            if (eniSlave.IsRootSlave)
                return _slaveMapping.FirstOrDefault(s => s.Key.IsRootSlave).Value;

            // A slave Rebuild left out of the mapping, such as a disabled or disconnected one,
            // gives null instead of a KeyNotFoundException.
            if (!_slaveMapping.ContainsKey(eniSlave))
                return null;
            return _slaveMapping[eniSlave];
        }

        /// <summary>
        /// Obtains the parent EcSlave device instance.
        /// </summary>
        /// <param name="slave">slave instance</param>
        /// <returns>EcSlave instance</returns>
        public static EcSlave GetParentSlave(EcSlave slave)
        {
            // Goes through the process image of the slave's own device. It maps the slave to its
            // ENI slave, takes the ENI parent and maps that back to an EcSlave. The root slave,
            // which has no ENI parent, and unmatched slaves give null.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcProcessImage.GetParentSlave(): slave is null!"))
                return null;

            EcEniSlave eniSlave = slave.Device.ProcessImage.GetSlave(slave);

            if (eniSlave == null || eniSlave.Parent == null)
                return null;

            return slave.Device.ProcessImage.GetSlave(eniSlave.Parent);
        }

        /// <summary>
        /// Checks if the given slave is the first slave behind the master.
        /// </summary>
        /// <param name="slave">slave instance</param>
        /// <returns>true if the given slave is the first slave</returns>
        public static bool IsFirstSlave(EcSlave slave)
        {
            // Example: a slave whose ENI parent is the root slave gives true. A slave wired behind
            // another slave gives false, and so does a null slave, because GetParentSlave returns
            // null for it.
            EcSlave parent = GetParentSlave(slave);

            return (parent != null && parent.IsRootSlave);
        }

        /// <summary>
        /// Obtains the reference clock.
        /// </summary>
        /// <returns>slave instance</returns>
        public EcSlave GetReferenceClock()
        {
            // The assert is negated here, so the body runs only when a description already exists;
            // before the first successful Rebuild this returns null.
            if (!EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.GetReferenceClock(): EniDevice is null!"))
            {
                // AutoRebuild may replace EniDevice, so the reference-clock settings are read only
                // after it has run.
                AutoRebuild();

                if (EniDevice.SettingsData.ReferenceClock == null)
                    return null;

                // The reference clock is returned as the device's own EcSlave, matched by address.
                return _device.Slaves.FirstOrDefault(s => s.Address == EniDevice.SettingsData.ReferenceClock.Address);
            }
            return (null);
        }

        /// <summary>
        /// Returns the EcEniDevice instance.
        /// </summary>
        /// <remarks>
        /// Method has side-effects and may replace the eni slave instance!
        /// </remarks>
        public EcEniDevice GetDevice()
        {
            // May rebuild before returning. It still returns null if no Rebuild has ever
            // succeeded, or if the rebuild fails before any description exists.
            AutoRebuild();

            return (EniDevice);
        }

        /// <summary>
        /// Returns the EcEniSlave instance for a given unique id.
        /// </summary>
        /// <param name="uniqueId">unique id which distinguishes all ethercat slaves on different devices</param>
        /// <returns>EcEniSlave instance</returns>
        public EcEniSlave GetSlave(uint uniqueId)
        {
            // The null check comes before AutoRebuild, so this method only refreshes an existing
            // description and never builds the first one.
            if (EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.GetSlave(): EniDevice is null!"))
                return null;

            AutoRebuild();

            // UniqueId selects the device slave, and its Address then selects the ENI slave. For
            // example, UniqueId 7 on a slave at address 1002 returns the ENI slave at 1002, or
            // null if either step finds nothing.
            EcSlave slave = _device.Slaves.FirstOrDefault(c => c.UniqueId == uniqueId);

            if (slave == null)
                return null;

            return EniDevice.Slaves.FirstOrDefault(s => s.Address == slave.Address);
        }

        /// <summary>
        /// Returns the EcEniSlave instance for a given EcSlave instance.
        /// </summary>
        /// <returns>EcEniSlave instance</returns>
        public EcEniSlave GetSlave(EcSlave slave)
        {
            // Null slaves and a missing description both give null. Otherwise the ENI slave is
            // found after a possible AutoRebuild: the root maps to the description's root, and
            // every other slave is matched by address.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcProcessImage.GetSlave(): slave is null!"))
                return null;

            if (!EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.GetSlave(): EniDevice is null!"))
            {
                AutoRebuild();

                if (slave.IsRootSlave)
                    return EniDevice.RootSlave;

                return EniDevice.Slaves.FirstOrDefault(s => s.Address == slave.Address);
            }
            return (null);
        }

        /// <summary>
        /// Returns all slaves in bus order.
        /// </summary>
        /// <returns>list of slave instances</returns>
        public List<EcSlave> GetSlavesInBusOrder()
        {
            // Does not call AutoRebuild, so the order comes from the last committed description.
            // Slaves are matched by the address of their own EniSlave, and device slaves that do
            // not appear in the bus-order list are left out of the result.
            if (EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.GetSlavesInBusOrder(): EniDevice is null!"))
                return (null);

            ReadOnlyCollection<EcSlave> deviceSlaves = _device.Slaves;
            List<EcSlave> slaves = new List<EcSlave>();

            foreach (EcEniSlave eniSlave in EniDevice.SlavesInBusOrder)
            {
                EcSlave slave = deviceSlaves.FirstOrDefault(s => s.EniSlave.Address == eniSlave.Address);

                if (slave != null)
                    slaves.Add(slave);
            }
            return (slaves);
        }

        /// <summary>
        /// Sorts the list of EcSlave objects in bus order.
        /// </summary>
        /// <param name="slaves">list of slave instances</param>
        public void SortSlavesInBusOrder(List<EcSlave> slaves)
        {
            // Sorts the list in place: first the slaves found in bus order, then any leftovers in
            // their original order. Example: input [C, A, X] with bus order A, B, C and X absent
            // from the description gives [A, C, X].
            if (EcResources.Logger.InternalError.AssertListArgument(slaves, "EcProcessImage.SortSlavesInBusOrder(): slaves is null!"))
                return;

            if (EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.SortSlavesInBusOrder(): EniDevice is null!"))
                return;

            // A snapshot is taken before clearing, because both passes below read the original
            // entries while refilling the same list.
            EcSlave[] slavesArray = slaves.ToArray();
            slaves.Clear();

            foreach (EcEniSlave eniSlave in EniDevice.SlavesInBusOrder)
            {
                EcSlave slave = slavesArray.FirstOrDefault(s => s.EniSlave.Address == eniSlave.Address);

                if (slave != null)
                    slaves.Add(slave);
            }

            // An entry is appended only when no slave with the same address is already in the
            // list, so an entry whose address was already placed by the first pass is not added
            // again.
            foreach (EcSlave eniSlave in slavesArray)
            {
                bool exists = slaves.Any(s => s.EniSlave.Address == eniSlave.Address);

                if (!exists)
                    slaves.Add(eniSlave);
            }
        }

        /// <summary>
        /// Creates a copy of the EcEniSlave instance.
        /// </summary>
        /// <remarks>
        /// Copies a EcEniSlave instance from another ENI.
        /// </remarks>
        /// <param name="slave">slave instance whose EcEniSlave instance shall be copied</param>
        public EcEniSlave CreateSlave(EcSlave slave)
        {
            // Produces a copy of the slave's ENI slave made within this description, while leaving
            // the source slave attached to its own device.
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcProcessImage.CreateSlave(): slave is null!"))
                return (null);

            // The source's modules cache is copied into this description's app instance before the
            // copy is made.
            EniDevice.AppInstance.CopyModulesCache(slave.EniSlave.Device.AppInstance);

            EcEniDevice device = slave.EniSlave.Device;

            // The slave is moved into this description only for the Copy call and then moved back,
            // so the order of these three lines matters and the source keeps its original device
            // afterwards.
            EcEniDevice.ChangeSlaveDevice(slave.EniSlave, EniDevice);
            EcEniSlave newSlave = slave.EniSlave.Copy();
            EcEniDevice.ChangeSlaveDevice(slave.EniSlave, device);

            return (newSlave);
        }

        /// <summary>
        /// Returns a list of EcSlaves that match the given list of EcEniSlaves.
        /// </summary>
        /// <param name="eniSlaves">list of EcEniSlave instances to look for with EcSlaves instances</param>
        /// <returns>list of EcSlaves</returns>
        public IEnumerable<EcSlave> ConvertEniSlaves(IEnumerable<EcEniSlave> eniSlaves)
        {
            // Maps ENI slaves to device slaves by address, keeping the input order. ENI slaves
            // with no device slave at the same address are dropped, and a null input gives null.
            if (EcResources.Logger.InternalError.AssertListArgument(eniSlaves, "EcProcessImage.ConvertEniSlaves(): eniSlaves is null!"))
                return (null);

            if (eniSlaves == null)
                return null;

            EcDevice device = _device;
            List<EcSlave> slaves = new List<EcSlave>();

            foreach (EcEniSlave eniSlave in eniSlaves)
            {
                EcSlave slave = device.Slaves.FirstOrDefault(s => s.Address == eniSlave.Address);

                if (slave != null)
                    slaves.Add(slave);
            }
            return (slaves);
        }

        /// <summary>
        /// Returns a list of EcEniSlaves that match the given list of EcSlaves.
        /// </summary>
        /// <param name="slaves">list of EcSlave instances to look for with EcEniSlaves instances</param>
        /// <returns>list of EcEniSlave</returns>
        public IEnumerable<EcEniSlave> ConvertSlaves(IEnumerable<EcSlave> slaves)
        {
            // Each element goes through GetSlave(EcSlave), which can run AutoRebuild, so the first
            // element may trigger a rebuild. Unmatched slaves are dropped.
            if (slaves == null)
                return null;

            List<EcEniSlave> eniSlaves = new List<EcEniSlave>();

            foreach (EcSlave slave in slaves)
            {
                EcEniSlave eniSlave = GetSlave(slave);
                if (eniSlave != null)
                    eniSlaves.Add(eniSlave);
            }
            return (eniSlaves);
        }

        /// <summary>
        /// Writes the device as a ENI file to the specified stream.
        /// </summary>
        /// <remarks>
        /// Method has side-effects and may replace the eni slave instance!
        /// </remarks>
        /// <param name="outStream">output stream for the XML data (must support write access)</param>
        /// <returns>true if the method call succeeded</returns>
        public bool GenerateEni(Stream outStream)
        {
            // Requires a description from an earlier successful Rebuild; without one, or with a
            // null stream, this returns false before writing anything.
            if (EcResources.Logger.InternalError.AssertArgument(outStream != null, "EcProcessImage.GenerateEni(): outStream is null"))
                return false;

            if (EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.GenerateEni(): EniDevice is null"))
                return (false);

            // Rebuilds unconditionally, ignoring IsDirty and AutoRebuildEnabled. Rebuild keeps the
            // previous EniDevice when it fails, and that previous description is what is then
            // written.
            Rebuild(false);

            return (EniDevice.GenerateEni(outStream));
        }

        /// <summary>
        /// Rebuilds the EcDevice node tree from the ECAT device native node tree.
        /// </summary>
        /// <remarks>
        /// Method has side-effects and may replace the eni slave instance!
        /// </remarks>
        /// <returns>true if the tree was rebuilt</returns>
        public bool RebuildDeviceTree()
        {
            // Refreshes the description's dependencies, then extracts its native node tree and
            // hands it to the overload below.
            if (EcResources.Logger.InternalError.AssertArgument(EniDevice != null, "EcProcessImage.RebuildDeviceTree(): EniDevice is null!"))
                return false;

            EniDevice.VerifyUpdateDependencies();

            EcEniDevice.EniDeviceTree eniTree = EcEniDevice.EniDeviceTree.FromEcDevice(EniDevice);

            return RebuildDeviceTree(eniTree);
        }
        
        /// <summary>
        /// Rebuilds the EcDevice node tree from the given ECAT device native node tree.
        /// </summary>
        /// <remarks>
        /// Method has side-effects and may replace the eni slave instance!
        /// </remarks>
        /// <returns>true if the tree was rebuilt</returns>
        public bool RebuildDeviceTree(EcEniDevice.EniDeviceTree eniTree)
        {
            // Builds a completely new EcTree from the ENI tree and installs it on the device. Any
            // entry whose slave or port cannot be resolved is dropped rather than failing the
            // whole call.
            if (EcResources.Logger.InternalError.AssertArgument(eniTree != null, "EcProcessImage.RebuildDeviceTree(): eniTree is null!"))
                return (false);

            EcTree tree = new EcTree();

            foreach (EcEniDevice.EniDeviceTree.Entry entry in eniTree.SortedEntries)
            {
                EcTreeDevice parent = null;

                // Master entries hang directly under the device. For slave entries, the parent is
                // found by address, first in the description and then among the device slaves.
                if (entry.Type == EcEniDevice.EniDeviceTree.EntryType.EMaster)
                    parent = _device;
                else if (entry.Type == EcEniDevice.EniDeviceTree.EntryType.ESlave)
                {
                    EcEniSlave parentSlave = EniDevice.Slaves.FirstOrDefault(s => s.Address == entry.ParentSlave);

                    // A slave entry whose parent address is not in the description is skipped
                    // entirely.
                    if (parentSlave == null)
                        continue;

                    parent = _device.Slaves.FirstOrDefault(s => s.Address == parentSlave.Address);
                }

                // The child is found by its address among the device slaves; an entry whose child
                // address has no matching device slave adds nothing.
                EcSlave slave = _device.Slaves.FirstOrDefault(s => s.Address == entry.Slave);

                if (slave != null)
                {
                    // A hot-connect slave becomes a detached entry under the device, with a group
                    // id freshly generated by the new tree rather than a port.
                    if (entry.Type == EcEniDevice.EniDeviceTree.EntryType.EHcSlave)
                    {
                        tree.Add(new EcTree.Entry
                        {
                            Dst = _device,
                            Src = slave,
                            Type = EcTree.EntryType.EHcSlave,
                            TypeDataAsUint = tree.GenNextGroupId(EcTree.EntryType.EHcSlave)
                        });
                    }
                    else
                    {
                        // uint.MaxValue marks a port name that could not be converted, and such an
                        // entry is not added.
                        uint port = EcTree.PortNameToPort(entry.ParentPort);

                        if (port != uint.MaxValue)
                            tree.Add(parent, slave, port);
                    }
                }
            }

            // The device's tree is replaced as a whole before its dependencies are updated.
            _device.Tree = tree;
            _device.UpdateDependencies();

            return (true);
        }

        /// <summary>
        /// Automatically rebuilds the device tree if required.
        /// </summary>
        public void AutoRebuild()
        {
            // Both checks must pass before a rebuild runs: auto rebuild must be enabled and
            // something must be marked dirty.
            if (!AutoRebuildEnabled)
                return;

            if (!IsDirty)
                return;

            Rebuild();
        }

        /// <summary>
        /// Wraps the description's root ENI slave in a new EcSlave with UniqueId 0 and points the
        /// device's RootSlave at it. Each Rebuild therefore creates a new root EcSlave.
        /// </summary>
        private EcSlave CreateRootSlave(EcEniDevice eniDevice)
        {
            _device.RootSlave = eniDevice.RootSlave;
            EcSlave rootSlave = EcSlave.CreateSlave(_device, eniDevice.RootSlave);

            rootSlave.IsRootSlave = true;
            rootSlave.UniqueId = 0;

            // A fixed port physics string is parsed before Init is called on the root slave.
            rootSlave.EniSlave.ParsePortPhysics("YY");
            rootSlave.Init();

            // The root ENI slave carries the device name from the new description.
            rootSlave.EniSlave.Name = eniDevice.Name;

            return rootSlave;
        }

        /// <summary>
        /// Rebuilds an internal ENI device tree from the device nodes.
        /// </summary>
        /// <remarks>
        /// This function does not reconstruct the EcSlave hierarchy!
        /// Method has side-effects and may replace the eni slave instance!
        /// </remarks>
        /// <returns>true if the rebuild succeeded</returns>
        public bool Rebuild(bool force = false)
        {
            // On the wrong thread this returns false at once, without notifying anything or
            // changing any state.
            if (!EcDevice.CheckThreadAccess())
                return false;

            // Marks the start of the dependency update; the matching stop notification is sent
            // only on the successful path near the end of this method.
            _device.AppInstance.Notify(EcCoreCode.EStatUpdateDependenciesStarted, _device);

            // Forcing marks every slave dirty, so each one gets a fresh ESI-based ENI slave below;
            // this also sets IsDirty.
            if (force)
            {
                foreach (EcSlave slave in _device.Slaves)
                {
                    MarkPiSlaveAsDirty(slave);
                }
            }
            // A new description is created from the device's ENI file on each rebuild. If creation
            // fails, nothing is committed and IsDirty keeps its value.
            EcEniDevice device = EcEniDevice.CreateDevice(_device.EniFile);

            if (device == null)
                return (false);

            // progressMapping maps EcSlave to EcEniSlave and drives the linking steps;
            // newSlaveMapping is its reverse and becomes _slaveMapping only on success.
            Dictionary<EcSlave, EcEniSlave> progressMapping = new Dictionary<EcSlave, EcEniSlave>();
            Dictionary<EcEniSlave, EcSlave> newSlaveMapping = new Dictionary<EcEniSlave, EcSlave>();
            
            try
            {
                // The order matters: EMI defaults come first, then the device configuration
                // settings are converted and applied on top of them.
                SetDeviceEmiDefaults(device);
                device.Name = _device.Name;

                EcDeviceCfgSettings.ConvertSettings(_device.SettingsData.Settings, device.SettingsData);
                device.SettingsUpdate(device.SettingsData, false);

                // Trace variables are cleared and then rebuilt from the device's configuration, so
                // the description holds exactly the configured set.
                device.TraceData.ClearVariables();
                foreach (EcDeviceCfgTraceData.Variable traceVariable in _device.TraceData.Variables)
                {
                    device.TraceData.AddVariable(EcDeviceCfgTraceData.CreateEniVariable(traceVariable));
                }

                // create root slave
                EcSlave rootSlave = CreateRootSlave(device);

                // The new root is entered in both maps, so later lookups can find it in either
                // direction.
                progressMapping.Add(rootSlave, device.RootSlave);
                newSlaveMapping.Add(device.RootSlave, rootSlave);

                // create slaves
                Dictionary<EcSlave, EcEniSlave> newSlaves = new Dictionary<EcSlave, EcEniSlave>();

                // Only direct children of the device that are EcSlaves are turned into ENI slaves.
                foreach (EcTreeDevice child in _device.Children)
                {
                    EcSlave slave = child as EcSlave;

                    if (slave != null)
                    {
                        // A slave inside a disabled or disconnected subtree gets no ENI slave and
                        // is left out of both maps; disconnected slaves are collected separately
                        // further below.
                        if (_device.Tree.IsSubTreeMember(child, EcTree.EntryType.EDisabled) ||
                            _device.Tree.IsSubTreeMember(child, EcTree.EntryType.EDisconnected))
                            continue;

                        device.AppInstance.CopyModulesCache(slave.EniSlave.Device.AppInstance);

                        // Refreshes the dependencies of the slave's current source description
                        // before its data is copied.
                        slave.EniSlave.Device.VerifyUpdateDependencies();

                        PiSlave slaveInfo = GetPiSlave(slave);

                        // A dirty slave, or one never built, gets a new ENI slave from the ESI
                        // cache, carrying the EcSlave's name and address. It is also listed in
                        // newSlaves so ConfigureEsiSlave can later transfer its configuration. Its
                        // flag is cleared here, while the catch block marks everything dirty again
                        // if the rebuild then fails.
                        if (slaveInfo.IsDirty || slaveInfo.Slave == null)
                        {
                            slaveInfo.Slave = CreateEsiSlave(device, slave);
                            slaveInfo.Slave.Name = slave.Name;
                            slaveInfo.Slave.Address = slave.Address;
                            newSlaves.Add(slave, slaveInfo.Slave);
                            slaveInfo.IsDirty = false;
                        }
                        else
                        {
                            // An unchanged slave reuses its earlier ENI slave, moved into the new
                            // description. Its group settings and physical tree node are reset so
                            // that grouping and linking below start from scratch, while the rest
                            // of its configuration is kept.
                            EcEniDevice.ChangeSlaveDevice(slaveInfo.Slave, device);
                            slaveInfo.Slave.ResetGroupSettings();
                            slaveInfo.Slave.ResetPhysicalTreeNode();
                        }
                        progressMapping.Add(slave, slaveInfo.Slave);
                        newSlaveMapping.Add(slaveInfo.Slave, slave);
                    }
                }

                // The tree walk below turns each master, slave and hot-connect entry into an ENI
                // link.
                if (progressMapping.Count > 0)
                {
                    // The walk ends at the first entry whose type is not master, slave or
                    // hot-connect slave; any entries of those three types sorted after it are not
                    // processed.
                    foreach (EcTree.Entry entry in _device.Tree.SortedEntries)
                    {
                        if (entry.Type != EcTree.EntryType.EMaster && entry.Type != EcTree.EntryType.ESlave &&
                            entry.Type != EcTree.EntryType.EHcSlave)
                            break;

                        EcSlave srcSlave = entry.Src as EcSlave;

                        if (srcSlave != null)
                        {
                            // An entry that points at the device itself is added as a top-level
                            // slave, or as a detached hot-connect node when its type is
                            // hot-connect.
                            if (entry.Dst == _device && entry.Type != EcTree.EntryType.EHcSlave)
                            {
                                device.AddSlave(progressMapping[srcSlave]);
                            }
                            else if (entry.Dst == _device && entry.Type == EcTree.EntryType.EHcSlave)
                            {
                                progressMapping[srcSlave].AddAsDetachedHcNode();
                            }
                            else if (entry.Dst is EcSlave)
                            {
                                EcSlave dstSlave = entry.Dst as EcSlave;

                                // Any destination flagged as root is swapped for the root created
                                // in this rebuild, because that is the root EcSlave that has a key
                                // in progressMapping.
                                if (dstSlave.IsRootSlave)
                                    dstSlave = rootSlave;

                                // The port name comes from the entry's type data, and the call
                                // with false runs only when the call with true returns true.
                                if (progressMapping[dstSlave].AppendSlave(progressMapping[srcSlave],
                                    EcTree.PortNameFromPort(entry.TypeDataAsUint), true))
                                {
                                    progressMapping[dstSlave].AppendSlave(progressMapping[srcSlave],
                                        EcTree.PortNameFromPort(entry.TypeDataAsUint), false);
                                }
                            }
                        }
                    }
                }

                // Errors are hidden while the new slaves are verified and configured. The previous
                // HideErrors and UpdateDependencyMode values are restored afterwards, whatever the
                // calls in between set them to.
                bool hideErrors = device.AppInstance.HideErrors;
                EcEniDevice.EUpdateDependencyMode mode = device.UpdateDependencyMode;
                device.AppInstance.HideErrors = true;

                // Dependencies are verified once before configuring the newly created slaves and
                // once after, so configuration starts from, and ends in, a verified state.
                device.VerifyUpdateDependencies();

                // Only newly created ENI slaves receive the EcSlave configuration; reused ones
                // keep what they already hold.
                foreach (KeyValuePair<EcSlave, EcEniSlave> pair in newSlaves)
                {
                    ConfigureEsiSlave(pair.Key, pair.Value);
                }

                device.VerifyUpdateDependencies();
                device.AppInstance.HideErrors = hideErrors;
                device.UpdateDependencyMode = mode;

                // create groups
                List<EcSlave> slaves = progressMapping.Select(k => k.Key).ToList();

                // Each group's head is the slave whose UniqueId equals the group's first member. A
                // group whose head has no ENI slave, for example because it is disabled, is not
                // added.
                foreach (EcDeviceCfgGroups.Group group in _device.GroupsData.Groups)
                {
                    EcSlave headSlave = slaves.FirstOrDefault(c => c.UniqueId == group.Members[0]);

                    if (headSlave != null)
                    {
                        // Separate in/out offsets are used only when the two offsets differ, and
                        // PdiOffset always takes the input offset. Example: PdiInOffset 0x100 and
                        // PdiOutOffset 0x200 give UseSeparateInOutOffset true and PdiOffset 0x100.
                        EcEniDevice.GroupMember entry = new EcEniDevice.GroupMember
                        {
                            HeadSlave = progressMapping[headSlave],
                            GroupMemberCnt = (uint)group.Members.Count,
                            PinGroup = group.PinGroup,
                            UseSeparateInOutOffset = !group.PdiInOffset.Equals(group.PdiOutOffset),
                            PdiOffset = group.PdiInOffset,
                            PdiInOffset = group.PdiInOffset,
                            PdiOutOffset = group.PdiOutOffset,
                            HcIdentificationValue = group.HcIdentificationValue,
                            Name = group.Name,
                            MsuId = group.MsuId,
                            TaskId = group.TaskId
                        };
                        device.GroupAdd(entry);
                    }
                }

                // copy slave to slave configuration
                device.SlaveToSlaveData.ClearLinks();

                // Each link end is resolved from UniqueId to device slave, then by address to an
                // ENI slave of the new description. If either end fails to resolve at either step,
                // the link is dropped.
                foreach (EcDeviceCfgSlaveToSlave.CopyLink ecCopyLink in _device.SlaveToSlaveData.CopyLinks)
                {
                    EcSlave srcSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == ecCopyLink.Src.UniqueId);
                    EcSlave dstSlave = _device.Slaves.FirstOrDefault(s => s.UniqueId == ecCopyLink.Dst.UniqueId);

                    if (srcSlave != null && dstSlave != null)
                    {
                        EcEniSlave srcEniSlave = device.Slaves.FirstOrDefault(s => s.Address == srcSlave.Address);
                        EcEniSlave dstEniSlave = device.Slaves.FirstOrDefault(s => s.Address == dstSlave.Address);

                        if (srcEniSlave != null && dstEniSlave != null)
                        {
                            device.SlaveToSlaveData.ApplyLinkWithRelativeOffsets(srcEniSlave, dstEniSlave, ecCopyLink.Src.BitOffset, ecCopyLink.Dst.BitOffset, ecCopyLink.BitSize, ecCopyLink.IsReadOnly, false);
                        }
                    }
                }

                // copy master and slave sync unit definitions
                device.CyclicTasksData.MasterSyncUnits.Clear();

                // Master sync units and sync unit pairs are cleared, converted one by one from the
                // device configuration, and then written back together through Write.
                foreach (EcDeviceCfgCyclicTasks.MasterSyncUnit masterSyncUnit in _device.CyclicTasksData.MasterSyncUnits)
                {
                    device.CyclicTasksData.MasterSyncUnits.Add(EcDeviceCfgCyclicTasks.ConvertMasterSyncUnit(masterSyncUnit));
                }
                device.CyclicTasksData.SyncUnitPairs.Clear();

                foreach (EcDeviceCfgCyclicTasks.SyncUnitPair syncUnitPair in _device.CyclicTasksData.SyncUnitPairs)
                {
                    device.CyclicTasksData.SyncUnitPairs.Add(EcDeviceCfgCyclicTasks.ConvertSyncUnitPair(syncUnitPair));
                }
                device.CyclicTasksData.Write(device.CyclicTasksData.MasterSyncUnits, device.CyclicTasksData.SyncUnitPairs);

                // save list of disabled slaves
                if (_device.Tree.Entries.Count > 0)
                {
                    // The disabled list is rebuilt only when the tree has entries; with an empty
                    // tree the previous list stays in place.
                    _device.DisabledSlaves2.Clear();

                    // Every source in the subtree of each disabled entry is listed. The ToList
                    // snapshot fixes the set of disabled entries before BuildSubTree runs.
                    foreach (EcTree.Entry treeEntry in _device.Tree.Entries.Where(e => e.Type == EcTree.EntryType.EDisabled).ToList())
                    {
                        EcTree subTree = _device.Tree.BuildSubTree(treeEntry);

                        foreach (EcTree.Entry subTreeEntry in subTree.Entries)
                        {
                            _device.DisabledSlaves2.Add(subTreeEntry.Src as EcSlave);
                        }
                    }
                }

                //
                // Build list of unconnected ECAT slaves
                //
                if (newSlaveMapping.Count > 1)
                {
                    // This list is rebuilt only when more than the root was mapped; otherwise the
                    // previous list is kept.
                    _device.UnconnectedSlaves.Clear();

                    foreach (KeyValuePair<EcEniSlave, EcSlave> map in newSlaveMapping)
                    {
                        // A mapped, non-root, non-disabled slave whose ENI slave never became part
                        // of the description's slave list counts as unconnected. Example: a slave
                        // in the mapping whose ENI slave no tree entry added.
                        if (!map.Key.IsRootSlave && !map.Value.IsDisabled && !device.Slaves.Any(s => s == map.Key))
                        {
                            _device.UnconnectedSlaves.Add(map.Value);
                        }
                    }

                    // Slaves in disconnected subtrees were skipped at the start and are absent
                    // from the mapping, so they are added to the unconnected list here.
                    foreach (EcTreeDevice child in _device.Children)
                    {
                        EcSlave slave = child as EcSlave;

                        if (slave != null)
                        {
                            if (_device.Tree.IsSubTreeMember(child, EcTree.EntryType.EDisconnected))
                            {
                                _device.UnconnectedSlaves.Add(slave);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the previous description and mapping stay in place, and every slave
                // is marked dirty, so AutoRebuild retries with freshly generated slaves.
                _device.AppInstance.Notify(EcCoreCode.EErrInternal, ex.Message);
                // The exception is both reported through the app instance and logged globally
                // before the slaves are marked dirty again.
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcProcessImage.Rebuild()", ex);
                foreach (EcSlave dirtySlave in _device.Slaves)
                    MarkPiSlaveAsDirty(dirtySlave);
                IsDirty = true;
                return false;
            }

            // The mapping and the description are swapped together, so GetSlave(EcEniSlave) can
            // re-resolve ENI slave instances that callers still hold from the old description.
            _slaveMapping = newSlaveMapping;
            EniDevice = device;
            IsDirty = false;

            // Success notifications are sent only after the new state is committed.
            _device.VerifyDependencies();
            _device.AppInstance.Notify(EcCoreCode.EStatOnVerifyDependencies, _device);
            _device.AppInstance.Notify(EcCoreCode.EStatUpdateDependenciesStopped, _device);

            // Unless the configuration is loading, one more dependency verification runs with
            // IsFinalRebuild set, and the flag is cleared again afterwards; at this point device
            // and EniDevice are the same object.
            if (!_device.Configuration.Loading)
                EniDevice.IsFinalRebuild = true;

            device.VerifyUpdateDependencies();

            if (!_device.Configuration.Loading)
                EniDevice.IsFinalRebuild = false;

            // let outside know that my tree might have changed...
            _device.OnUpdateDependency();
            // Station addresses are updated last, after listeners have been told the tree may have
            // changed.
            _device.UpdateStationAddress();
            return true;
        }

        /// <summary>
        /// Creates the cache entry on first use. A new entry has IsDirty false and a null Slave,
        /// which Rebuild treats as needing a freshly created ENI slave.
        /// </summary>
        private PiSlave GetPiSlave(EcSlave slave)
        {
            if (!_piSlaves.ContainsKey(slave))
                _piSlaves[slave] = new PiSlave();

            return _piSlaves[slave];
        }

        /// <summary>
        /// Looks up the ESI description by vendor id, product code and revision in the slave's
        /// app-instance cache. It copies that description into the target description and returns
        /// the copy, leaving the cached entry in place.
        /// </summary>
        private EcEniSlave CreateEsiSlave(EcEniDevice eniDevice, EcSlave slave)
        {
            EcEniSlave eniSlave = slave.EniSlave.Device.AppInstance.EsiSlaveCache.FindEsiSlave(slave.VendorId,
                slave.ProductCode, slave.RevisionNo, true, true);

            // The cached slave's device is remembered so it can be moved back after the copy,
            // which keeps the cache entry attached to its own description.
            EcEniDevice device = eniSlave.Device;

            EcEniDevice.ChangeSlaveDevice(eniSlave, eniDevice);
            EcEniSlave newSlave = eniSlave.Copy();

            // When the ESI data has no port physics, the new slave takes the port physics of the
            // EcSlave's existing ENI slave instead.
            if (newSlave.PortPhysics.Length == 0)
            {
                //
                // Fake a valid new slave port physics if ESI does not contain any port physics information
                //
                newSlave.ParsePortPhysics(slave.EniSlave.PortPhysics);
            }
            EcEniDevice.ChangeSlaveDevice(eniSlave, device);

            return newSlave;
        }

        /// <summary>
        /// Configures a newly created EcEniSlave instance as needed.
        /// </summary>
        /// <param name="slave">matching EcSlave instance</param>
        /// <param name="newSlave">newly created EcEniSlave instance</param>
        private static void ConfigureEsiSlave(EcSlave slave, EcEniSlave newSlave)
        {
            // Returns at once when the ESI info is invalid, leaving the ESI defaults. Otherwise it
            // transfers configuration from the EcSlave section by section and verifies
            // dependencies after changes. Because of that, each later section is compared against
            // a new slave already updated by the earlier ones.
            if (!newSlave.IsEsiInfoValid)
                return;

            // Settings derived from the new slave are compared with the EcSlave's settings. When
            // they differ, the settings held by the slave's own ENI slave are written.
            if (EcSlaveCfgSettings.SettingsChanged(slave.SettingsData.Settings, EcSlaveCfgSettings.CreateSettings(newSlave)))
            {
                newSlave.SettingsData.Write(slave.EniSlave.SettingsData.Settings);
                newSlave.Device.VerifyUpdateDependencies();
            }

            // XML slave values are copied only when the engine option is on, both sides carry XML
            // data, the new slave supports it, and the values actually differ.
            if (EcEniEngine.EcEniEngineDefaults.EnableXmlSlaveSupport &&
                slave.XmlSlaveData != null && newSlave.XmlSlaveData != null && newSlave.XmlSlaveData.IsSupported &&
                EcListHelper.StringDictionaryChanged(slave.XmlSlaveData.Values, newSlave.XmlSlaveData.Values))
            {
                EcListHelper.CopyStringDictionary(slave.XmlSlaveData.Values, newSlave.XmlSlaveData.Values);
                newSlave.Device.VerifyUpdateDependencies(true);
            }

            // DC settings are transferred only for slaves whose ENI slave supports DC, and only
            // when they differ.
            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EDc))
            {
                if (EcSlaveCfgDc.SettingsChanged(slave.DcData.Settings2, EcSlaveCfgDc.CreateSettings2(newSlave)))
                {
                    newSlave.DcData.Write2(slave.EniSlave.DcData.Settings2);
                    newSlave.Device.VerifyUpdateDependencies();
                }
            }

            // For modular slaves, the download slot configuration is copied when the settings
            // differ, and the slot/module pairs are always synchronised and then verified.
            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EMdp))
            {
                if (EcSlaveCfgMdp.SettingsChanged(slave.MdpData.Settings, EcSlaveCfgMdp.CreateSettings(newSlave)))
                {
                    newSlave.MdpData.SetDownloadSlotConfiguration(slave.EniSlave.MdpData.DownloadSlotConfiguration);
                }

                EcListHelper.Update(
                    new EcSlaveCfgMdp.Modifier(slave, newSlave),
                    new EcSlaveCfgMdp.ItemListSlotModule(slave.MdpData.SlotModulePairs),
                    new EcEniSlaveMdp.ItemListSlotModule(newSlave.MdpData.SlotModulePairs));

                newSlave.Device.VerifyUpdateDependencies();
            }

            bool pdoListChanged;
            EcSlaveCfgPdo.Modifier modifier = new EcSlaveCfgPdo.Modifier(slave, newSlave);

            // Update reports whether anything changed and, separately, whether the PDO list itself
            // changed. A changed list gets a second pass after verification, so it is matched
            // against the re-verified state of the new slave.
            if (EcListHelper.Update(modifier, new EcSlaveCfgPdo.ItemListPdo(slave.PdosData.Pdos),
                    new EcEniSlavePdo.ItemListPdo(newSlave.PdosData.Pdos), out pdoListChanged))
            {
                newSlave.Device.VerifyUpdateDependencies();

                if (pdoListChanged)
                {
                    EcListHelper.Update(modifier, new EcSlaveCfgPdo.ItemListPdo(slave.PdosData.Pdos),
                        new EcEniSlavePdo.ItemListPdo(newSlave.PdosData.Pdos));
                }
            }
            // Verification runs whether or not the PDO update changed anything, before sync units
            // are synchronised.
            newSlave.Device.VerifyUpdateDependencies();

            EcListHelper.Update(
                new EcSlaveCfgPdo.ModifierSu(slave, newSlave),
                new EcSlaveCfgPdo.ItemListSyncUnit(slave.PdosData.SyncUnits),
                new EcEniSlavePdo.ItemListSyncUnit(newSlave.PdosData.SyncUnits));

            newSlave.Device.VerifyUpdateDependencies();

            // CoE, SoE and AoE init commands are each synchronised only when the ENI slave
            // supports that protocol, with verification after each.
            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ECoe))
            {
                EcListHelper.Update(
                    new EcSlaveCfgCoe.Modifier(slave, newSlave),
                    new EcSlaveCfgCoe.ItemListInitCmd(slave.CoeData.InitCmds),
                    new EcEniSlaveCoe.ItemListInitCmd(newSlave.CoeData.InitCmds));

                newSlave.Device.VerifyUpdateDependencies();
            }

            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.ESoe))
            {
                EcListHelper.Update(
                    new EcSlaveCfgSoe.Modifier(slave, newSlave),
                    new EcSlaveCfgSoe.ItemListInitCmd(slave.SoeData.InitCmds),
                    new EcEniSlaveSoe.ItemListInitCmd(newSlave.SoeData.InitCmds));

                newSlave.Device.VerifyUpdateDependencies();
            }

            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EAoe))
            {
                // AoE settings are written only when they differ, while the AoE init command list
                // is always synchronised.
                if (EcSlaveCfgAoe.SettingsChanged(slave.AoeData.Settings, EcSlaveCfgAoe.CreateSettings(newSlave)))
                {
                    newSlave.AoeData.Write(slave.EniSlave.AoeData.Settings);
                }

                EcListHelper.Update(
                    new EcSlaveCfgAoe.Modifier(slave, newSlave),
                    new EcSlaveCfgAoe.ItemListInitCmd(slave.AoeData.InitCmds),
                    new EcEniSlaveAoe.ItemListInitCmd(newSlave.AoeData.InitCmds));

                newSlave.Device.VerifyUpdateDependencies();
            }

            if (slave.IsSupportedByEniSlave(EcEniSlave.EFeature.EEoe))
            {
                // EoE settings are derived from both the EcSlave and the new slave, and written
                // only when they differ.
                if (EcSlaveCfgEoe.SettingsChanged(slave.EoeData.Settings, EcSlaveCfgEoe.CreateSettings(slave, newSlave)))
                {
                    newSlave.EoeData.Write(slave.EniSlave.EoeData.Settings);
                    newSlave.Device.VerifyUpdateDependencies();
                }
            }

            // Variables and alias lists are synchronised last, without a verification after them.
            EcListHelper.Update(
                new EcSlaveCfgVariables.Modifier(slave, newSlave),
                new EcSlaveCfgVariables.ItemListVariable(slave.VariablesData.ConfigVariables),
                new EcEniSlaveVariables.ItemListVariable(newSlave.VariablesData.Variables));

            EcListHelper.Update(
                new EcSlaveCfgVariables.ModifierAliasList(slave, newSlave),
                new EcSlaveCfgVariables.ItemListAliasVariable(slave.VariablesData.ConfigAliasList),
                new EcEniSlaveVariables.ItemListAliasVariable(newSlave.VariablesData.AliasList));
        }

        /// <summary>
        /// Creates the cache entry if needed, flags it for regeneration and marks the whole image
        /// dirty, so the next AutoRebuild regenerates this slave's ENI slave from ESI data.
        /// </summary>
        internal void MarkPiSlaveAsDirty(EcSlave slave)
        {
            GetPiSlave(slave).IsDirty = true;
            IsDirty = true;
        }

        /// <summary>
        /// Per-slave record that Rebuild uses to decide between reusing the previous ENI slave and
        /// building a new one.
        /// </summary>
        private sealed class PiSlave
        {
            /// <summary>
            /// True means the next Rebuild replaces Slave with a new copy from the ESI cache and
            /// reconfigures it.
            /// </summary>
            public bool IsDirty
            {
                get;
                set;
            }

            /// <summary>
            /// ENI slave generated for this EcSlave; reused across rebuilds by moving it into each
            /// new description.
            /// </summary>
            public EcEniSlave Slave
            {
                get;
                set;
            }

            public PiSlave()
            {
            }
        }
    }
}
