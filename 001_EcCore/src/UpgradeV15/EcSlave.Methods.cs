/*
 * Represents one slave of a device: it wraps an ENI slave, mirrors its ports and per-feature
 * configuration objects, and turns each edit into an entry on the owning device's task list,
 * usually followed by Device.UpdateDependencies. Construction stores the collections, then
 * UpdateEniSlave runs Init, which rebuilds Ports and the configuration objects and, for any slave
 * but the root, reads them through OnUpdateDependency. Most topology operations take a tryOnly
 * flag; with it set they only ask the ENI slave or device whether the change is possible and queue
 * nothing. Copying runs CopySlave, then CopySlaves, then CopySlavesInt: it picks a source subtree,
 * maps it to slaves and queues append or insert tasks per child. In new mode it also clones that
 * child's own tasks and the group and copy-link tasks that lie wholly inside the copied set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcCore.UpgradeV15
{
    public partial class EcSlave : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Protected, so instances come from the static CreateSlave methods or from derived
        /// classes.
        /// </summary>
        protected EcSlave(EcDevice device, EcEniEngine.EcEniSlave eniSlave, uint? uniqueSlaveId)
        {
            // When the device check reports a failure the constructor returns before any property
            // is set, leaving Ports, Features and EniSlave null.
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcSlave: device is null."))
                return;

            this.CustomProperties = new EcCustomPropertyList();
            this.Device = device;
            // An explicit id is kept as given (used when restoring or copying); otherwise the
            // device hands out its next id.
            this.UniqueSlaveId = uniqueSlaveId.HasValue ? uniqueSlaveId.Value : device.NextUniqueSlaveId;
            // Features and Ports must exist before UpdateEniSlave, because Init clears and refills
            // Ports.
            this.Features = new List<EFeature>();
            this.Ports = new List<SlavePort>();
            this.UpdateEniSlave(eniSlave);
        }

        #endregion Constructors

        #region Methods

        #region Protected Methods

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops the Device reference; every member that goes through Device (tasks, names,
        /// addresses) no longer works after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Device = null;
            }
        }

        #endregion IDisposable Support

        #endregion Protected Methods

        #region Public Methods

        # region Static Methods

        /// <summary>
        /// Builds an ENI slave for the given identity in the device's ENI file and wraps it; no
        /// unique id is passed, so the constructor draws the device's next id.
        /// </summary>
        public static EcSlave CreateSlave(EcDevice device, uint vendorId, uint productCode, uint? revisionNo)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "CreateSlave: device is null!"))
                return null;

            EcEniEngine.EcEniSlave eniSlave = device.EniFile.CreateEsiSlave(vendorId, productCode, revisionNo);
            return CreateSlave(device, eniSlave);
        }

        /// <summary>
        /// Returns null without creating anything when the device check reports a failure.
        /// </summary>
        public static EcSlave CreateSlave(EcDevice device, EcEniEngine.EcEniSlave eniSlave, uint? uniqueSlaveId = null)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "CreateSlave: device is null!"))
                return null;

            return new EcSlave(device, eniSlave, uniqueSlaveId);
        }

        # endregion Static Methods

        # region Methods

        /// <summary>
        /// Three formats are possible: without valid ESI info "vendor:product:revision" in decimal,
        /// for example "2:4:0"; with the type flag "Slave_005 [Type]"; otherwise "Slave_005". D3
        /// pads to at least three digits, so address 1234 gives "Slave_1234".
        /// </summary>
        internal static string CreateDefaultSlaveName(EcEniEngine.EcEniSlave eniSlave, bool exportSlaveNamesWithType)
        {
            if (!eniSlave.IsEsiInfoValid)
                return String.Format("{0}:{1}:{2}", eniSlave.VendorId, eniSlave.ProductCode, eniSlave.RevisionNo);

            if (exportSlaveNamesWithType)
                return String.Format("Slave_{0:D3} [{1}]", eniSlave.Address, eniSlave.Type);

            return String.Format("Slave_{0:D3}", eniSlave.Address);
        }

        public bool HasDefaultSlaveName()
        {
            bool exportSlaveNameWithType = false;
            // An empty or missing ExportSlaveNameWithType value leaves the flag false, so the
            // shorter default format is the one compared against.
            if (!String.IsNullOrEmpty(Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].Value))
                exportSlaveNameWithType = Device.Emi.FeaturesGrp["ExportSlaveNameWithType"].GetAsBoolean(EcEmiProperty.EObject.EValue);

            return HasDefaultSlaveName(this.EniSlave, exportSlaveNameWithType);
        }

        public static bool HasDefaultSlaveName(EcEniEngine.EcEniSlave eniSlave, bool exportSlaveNamesWithType)
        {
            if (EcResources.Logger.InternalError.AssertArgument(eniSlave != null, "EcSlave.HasDefaultSlaveName(): eniSlave is null!"))
                return false;

            // Exact, case-sensitive string comparison: a renamed slave, or one whose address
            // changed after naming, no longer counts as default.
            return eniSlave.Name.Equals(CreateDefaultSlaveName(eniSlave, exportSlaveNamesWithType));
        }

        /// <summary>
        /// The ENI slave parses the text first; Init then rebuilds Ports and every configuration
        /// object, so they reflect the new port physics.
        /// </summary>
        public void ParsePortPhysics(string physicsString)
        {
            EniSlave.ParsePortPhysics(physicsString);
            Init();
        }

        /// <summary>
        /// Unlike the Name setter, this only queues the rename and does not call UpdateDependencies
        /// itself.
        /// </summary>
        internal void SetName(string name)
        {
            Device.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { UniqueSlaveId, name });
        }

        public override string ToString()
        {
            // For example a slave of type "T" at address 5 prints as "T [5]".
            return Type + " [" + Address + "]";
        }

        # endregion Methods

        # region Instance Methods

        /// <summary>
        /// Rebuilds local state from EniSlave in a fixed order: ports, then every configuration
        /// object, then (for non-root slaves) reading them.
        /// </summary>
        public void Init()
        {
            Ports.Clear();
            foreach (var port in EniSlave.Ports)
            {
                // Port name and type are converted by numeric value, so this relies on the ENI
                // enums sharing the values of SlavePort.PortName and PortType. ConnectedSlave is
                // left unset here.
                Ports.Add(new SlavePort()
                {
                    Index = port.Index,
                    IsOutput = port.IsOutput,
                    Name = (SlavePort.PortName)port.Name,
                    Type = (SlavePort.PortType)port.Type
                });
            }

            this.SettingsData = EcSlaveCfgSettings.Create(this);
            this.DcData = EcSlaveCfgDc.Create(this);
            this.MdpData = EcSlaveCfgMdp.Create(this);
            this.CoeData = EcSlaveCfgCoe.Create(this);
            this.EoeData = EcSlaveCfgEoe.Create(this);
            this.SoeData = EcSlaveCfgSoe.Create(this);
            this.AoeData = EcSlaveCfgAoe.Create(this);
            this.PdosData = EcSlaveCfgPdo.Create(this);
            this.VariablesData = EcSlaveCfgVariables.Create(this);

            // XmlSlaveData is created only under this flag, and OnUpdateDependency checks the same
            // flag before reading it.
            if (EcEniEngine.EcEniEngineDefaults.EnableXmlSlaveSupport)
                this.XmlSlaveData = EcSlaveCfgXml.Create(this);

            // The root slave gets its configuration objects but never reads them here.
            if (this.IsRootSlave)
                return;

            OnUpdateDependency();
        }

        public void UpdateEniSlave(EcEniEngine.EcEniSlave eniSlave)
        {
            EniSlave = eniSlave;
            Init();
        }

        /// <summary>
        /// Requires Init to have created the objects. Settings, PDO and variable data are always
        /// read; the protocol-specific objects are read only when the ENI slave declares that
        /// feature.
        /// </summary>
        public void OnUpdateDependency()
        {
            SettingsData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EDc)) DcData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMdp)) MdpData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ECoe)) CoeData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EEoe)) EoeData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.ESoe)) SoeData.Read();
            if (IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EAoe)) AoeData.Read();
            PdosData.Read();
            VariablesData.Read();

            if (EcEniEngine.EcEniEngineDefaults.EnableXmlSlaveSupport)
                XmlSlaveData.Read();
        }

        // slave SUPPORTS (in fact, the running device)
        public bool IsSupported(EFeature feature)
        {
            // Features holds runtime features recorded through SetSupported, unlike
            // IsSupportedByEniSlave, which asks the ENI description.
            return this.Features.Any(f => f == feature);
        }

        public void SetSupported(EFeature feature)
        {
            // Duplicates are appended without a check; IsSupported uses Any, so they do not change
            // its answer.
            this.Features.Add(feature);
        }

        // slave SUPPORTS STATIC (e.g. according to ENI - tree views)
        public bool IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature feature)
        {
            // A slave without an ENI slave reports no static feature.
            if (EniSlave == null)
                return false;

            return EniSlave.IsSupported(feature);
        }

        #region Parent Link

        /// <summary>
        /// The queued data is this slave's id, the address of the slave in the link and the port
        /// name as uint; the dependency update then applies it.
        /// </summary>
        public void OpChangeParentLink(EcEniEngine.EcEniSlave.ParentLink parentLink)
        {
            Device.TaskList.Add(EcTaskList.EType.EChangeParentLink, new object[] 
            {
                this.UniqueSlaveId,
                parentLink.Slave.Address,
                (uint) parentLink.PortName
            });
            Device.UpdateDependencies();
        }

        /// <summary>
        /// Queues the same task type as OpChangeParentLink but takes the new parent and port from
        /// EcSlave objects instead of an ENI parent link.
        /// </summary>
        public void OpChangePreviousSlave(EcSlave parentSlave, EcSlave.SlavePort parentPort)
        {
            Device.TaskList.Add(EcTaskList.EType.EChangeParentLink, new object[] 
            {
                this.UniqueSlaveId,
                parentSlave.Address,
                (uint) parentPort.Name
            });
            Device.UpdateDependencies();
        }

        # endregion Parent Link

        #region Ports

        public bool IsInputPortTypeEthernet()
        {
            return this.EniSlave.IsInputPortTypeEthernet();
        }

        public bool IsInputPortTypeEbus()
        {
            return this.EniSlave.IsInputPortTypeEbus();
        }

        public bool IsInputPortTypeFastHotConnect()
        {
            return this.EniSlave.IsInputPortTypeFastHotConnect();
        }

        public EcEniEngine.EcEniSlave.SlavePort.PortType GetPortPhysics(SlavePort.PortName name)
        {
            // Looks only in the local Ports list; a name not present yields EUnused rather than an
            // error.
            SlavePort port = this.Ports.FirstOrDefault(p => p.Name == name);
            if (port == null)
                return EcEniEngine.EcEniSlave.SlavePort.PortType.EUnused;

            // Converted from the local PortType to the ENI PortType by numeric value.
            return (EcEniEngine.EcEniSlave.SlavePort.PortType)port.Type;
        }

        #endregion Ports

        #region tasks publics

        /// <summary>
        /// With tryOnly the ENI slave only checks whether appending is possible with an undefined
        /// port. Otherwise the task-queuing overload runs with EPortUndef and returns true.
        /// </summary>
        public bool AppendSlave(EcSlave slave, bool tryOnly = false)
        {
            var selectedChildPort = EcEniEngine.EcEniSlave.SlavePort.PortName.EPortUndef;
            if (tryOnly)
                return EniSlave.AppendSlave(slave.EniSlave, selectedChildPort, true);

            return AppendSlave(slave, EcSlave.SlavePort.PortName.EPortUndef);
        }

        public bool InsertSlaveBefore(EcSlave slave, bool tryOnly = false)
        {
            // The ENI check does not touch the task list.
            if (tryOnly)
                return EniSlave.InsertSlaveBefore(slave.EniSlave, true);

            // Payload: this slave's id, the new slave's id, then its vendor id, product code and
            // revision.
            Device.TaskList.Add(EcTaskList.EType.EInsertSlaveBefore, new object[]
            {
                this.UniqueSlaveId,
                slave.UniqueSlaveId,
                slave.EniSlave.VendorId,
                slave.EniSlave.ProductCode,
                slave.EniSlave.RevisionNo
            });

            Device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// With tryOnly, true needs two conditions: some other slave has a port compatible with
        /// this slave, and this slave is the head of an entry in DisabledSlaves.
        /// </summary>
        public bool EnableSlave(bool tryOnly = false)
        {
            if (tryOnly)
            {
                EcSlave anyCompatibleSlave = Device.Slaves.FirstOrDefault(s => (s != this) && (EcEniEngine.EcEniDevice.GetFirstCompatiblePort(s.EniSlave, this.EniSlave) != null));
                if (anyCompatibleSlave == null)
                    return false;

                return Device.DisabledSlaves.FirstOrDefault(d => d.Head == this) != null;
            }

            Device.TaskList.Add(EcTaskList.EType.EEnableSlave, new object[] { this.UniqueSlaveId });
            Device.UpdateDependencies();
            return true;
        }

        public bool DisableSlave(bool tryOnly = false)
        {
            if (tryOnly)
            {
                // A slave that is already in a disabled group cannot be disabled again.
                if (Device.DisabledSlaves.Any(disabledSlave => disabledSlave.Members.Contains(this)))
                    return false;

                // test if at least one slave remains active
                var slavesToRemove = EniSlave.GetSlaveToRemove().ToList();
                // Example: with 4 slaves and 4 slaves to remove the result is 0, so disabling is
                // refused.
                if (Device.Slaves.Count - slavesToRemove.Count <= 0)
                    return false;

                if (this.EniSlave.IsHeadOfFloatingHcGroup())
                    return false;

                EcEniEngine.EcEniDevice.GroupMember memberData = this.EniSlave.GetGroupMemberData();
                // Allowed when the slave is in no group, in a group of one, or when the removal
                // covers the whole group. A group of 3 with 3 slaves to remove passes; with 2 it
                // fails.
                if ((memberData == null) || (memberData.GroupMemberCnt == 1) || (memberData.GroupMemberCnt == slavesToRemove.Count))
                    return true;

                return false;
            }

            // 0 stands for "no parent" when port A has no connected slave.
            uint parentSlaveId = this.Parent != null ? this.Parent.UniqueSlaveId : 0;

            Device.TaskList.Add(EcTaskList.EType.EDisableSlave, new object[] { this.UniqueSlaveId, parentSlaveId });
            Device.UpdateDependencies();

            return true;
        }

        /// <summary>
        /// Queues the cut with this slave's id, the target id and the insert flag, then applies it
        /// at once.
        /// </summary>
        public bool CutSlave(uint slaveId, bool insert)
        {
            Device.TaskList.Add(EcTaskList.EType.ECutSlave, new object[] { this.UniqueSlaveId, slaveId, insert });
            Device.UpdateDependencies();
            return true;
        }

        #endregion tasks public

        #region Copy

        /// <summary>
        /// Turns the chosen operation into a source ENI subtree, collects its slaves in the source
        /// device and hands the first slaveCount of them to CopySlaves.
        /// </summary>
        public static bool CopySlave(EcSlave parentSlave, EcSlave slave, int deviceNr, uint slaveId, int slaveCount, EOperation operation, bool insert, byte[] configFile, EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef)
        {
            if (EcResources.Logger.InternalError.AssertArgument(parentSlave != null, "EcSlave.CopySlave(): parentSlave is null"))
                return false;

            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlave.CopySlave(): slave is null"))
                return false;

            if (EcResources.Logger.InternalError.AssertArgument(slave.EniSlave != null, "EcSlave.CopySlave(): slave.EniSlave is null"))
                return false;

            EcEniEngine.EcEniSlave srcEniSlave;
            // ECut cuts until a compatible own child, ECopySingle copies one slave, ECopyEbus uses
            // the E-Bus copy, and every other value (ECopySubTree, EUnknown) uses SlaveOpCopy.
            if (operation == EOperation.ECut)
            {
                srcEniSlave = slave.EniSlave.CutUntilCompatibleOwnChild();
            }
            else if (operation == EOperation.ECopySingle)
            {
                srcEniSlave = slave.EniSlave.Copy();
            }
            else if (operation == EOperation.ECopyEbus)
            {
                srcEniSlave = slave.EniSlave.SlaveOpCopyEbus();
            }
            else
            {
                srcEniSlave = slave.EniSlave.SlaveOpCopy();
            }

            int child = 0;
            List<EcSlave> children = new List<EcSlave>();
            foreach (var childSlave in CollectChildren(slave.Device, srcEniSlave))
            {
                children.Add(childSlave);
                // The count is checked after adding, so slaveCount 2 takes two slaves, and 0 or
                // less still takes the first one.
                if (++child >= slaveCount)
                    break;
            }

            return CopySlaves(parentSlave, slave.Device, children, deviceNr, insert, configFile, parentPort);
        }

        public static bool CopySlaves(EcSlave parentSlave, EcDevice device, List<EcSlave> children, int deviceNr, bool insert, byte[] configFile, EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef)
        {
            if (EcResources.Logger.InternalError.AssertArgument(parentSlave != null, "EcSlave.CopySlaves(): parentSlave is null"))
                return false;

            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcSlave.CopySlaves(): device is null"))
                return false;

            // Collects the copy tasks already on the source device's list, in either the plain or
            // the ECC-cache form.
            List<EcTaskList.EcTask> copyTasks = children[0].Device.TaskList.Items.Where(t => (t.Type == EcTaskList.EType.ECopySlave) || (t.Type == EcTaskList.EType.ECopySlaveWithEccCache)).ToList();
            // If any child is itself the subject of an earlier copy task, the copy runs in old
            // mode (one ECopySlaveWithEccCache task per child); otherwise it runs in new mode.
            if (children.Any(child => copyTasks.Any(t => child.Device.TaskList.GetSlaveId(t) == child.UniqueSlaveId)))
                return CopySlavesInt(parentSlave, device, children, deviceNr, insert, configFile, false, parentPort);

            return CopySlavesInt(parentSlave, device, children, deviceNr, insert, configFile, true, parentPort);
        }

        /// <summary>
        /// Queues one copy per child under parentSlave's device, in list order. HideErrors on the
        /// destination ENI file is forced on for the whole run and restored on both the failure and
        /// the success path.
        /// </summary>
        internal static bool CopySlavesInt(EcSlave parentSlave, EcDevice device, List<EcSlave> children, int deviceNr, bool insert, byte[] configFile, bool newMode, EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef)
        {
            EcDevice dstDevice = parentSlave.Device;

            bool hideErrors = dstDevice.EniFile.HideErrors;

            dstDevice.EniFile.HideErrors = true;

            // parentId carries from one child to the next unless it is replaced below, so a child
            // whose parent was not copied attaches to the most recent parent id.
            uint parentId = parentSlave.UniqueSlaveId;

            Dictionary<EcSlave, uint> newSlaveIds = new Dictionary<EcSlave, uint>();

            foreach (EcSlave child in children)
            {
                bool insertChild = insert;
                bool resetParentId = true;
                // In insert mode only children with an E-Bus input port reset their parent. The
                // others keep the current parentId and are inserted at that same point.
                if (insert)
                {
                    if (!child.IsInputPortTypeEbus())
                        resetParentId = false;

                    if (children[0].IsInputPortTypeEthernet() || children[0].IsInputPortTypeEthernet())
                    {
                        // When the first child has an Ethernet input, later E-Bus children are
                        // appended under their copied parent instead of being inserted.
                        if ((children.IndexOf(child) > 0) && child.IsInputPortTypeEbus())
                        {
                            insertChild = false;
                            resetParentId = true;
                        }
                    }

                }


                // Rebuilds the subtree shape. Example: A (parent outside the set) gets id 50; B,
                // whose parent is A, then finds A in newSlaveIds and is placed under 50.
                if (resetParentId && (child.Parent != null) && newSlaveIds.ContainsKey(child.Parent))
                    parentId = newSlaveIds[child.Parent];

                SlavePort.PortName oldParentPortName = SlavePort.PortName.EPortUndef;
                // The old port on the parent is remembered only when the caller gave no explicit
                // parentPort; it travels in the old-mode task.
                if ((parentPort == SlavePort.PortName.EPortUndef) && (child.Parent != null))
                {
                    SlavePort oldParentPort = child.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == child);
                    if (oldParentPort != null)
                        oldParentPortName = oldParentPort.Name;
                }

                uint configFileId = 0;
                // Copies from another device register the given configuration bytes in the
                // destination's ECC cache. Id 0 means same device, and AddCopySlave then looks the
                // source up in the destination itself.
                if (device != dstDevice)
                    configFileId = dstDevice.EccCache.Add(configFile);

                uint slaveId = dstDevice.NextUniqueSlaveId;
                if (newMode)
                {
                    // On failure HideErrors is restored and both ECC caches are cleaned before
                    // returning false.
                    if (!AddCopySlave(dstDevice, parentId, child.UniqueSlaveId, slaveId, insertChild, deviceNr, configFileId))
                    {
                        dstDevice.EniFile.HideErrors = hideErrors;
                        EcDevice.EccFileCache.Cleanup(dstDevice);
                        EcConfigurationUpgrade.CleanupEccCache(dstDevice);
                        return false;
                    }

                    // Clones the source slave's own tasks onto the new id without a dependency
                    // update; the update happens later.
                    CopySlaveTasks(child, dstDevice, slaveId, true);
                }
                else
                {
                    dstDevice.TaskList.Add(
                        EcTaskList.EType.ECopySlaveWithEccCache,
                        new object[] { parentId, child.UniqueSlaveId, slaveId, insertChild, deviceNr, configFileId, (uint)oldParentPortName });
                }

                bool hasNewDefaultName = false;
                // Keeps the source address if no slave in the destination uses it; if the address
                // is taken, a default name would not fit the new address, so it is not carried
                // over.
                if (dstDevice.Slaves.All(s => s.Address != child.Address))
                {
                    dstDevice.TaskList.Add(EcTaskList.EType.EChangeSlaveAddress, new object[] { slaveId, child.Address });
                }
                else
                {
                    hasNewDefaultName = child.HasDefaultSlaveName();
                }

                // The name is copied only when it is not a default name and no destination slave
                // already has it.
                if (!hasNewDefaultName && dstDevice.Slaves.All(s => !s.Name.Equals(child.Name)))
                {
                    dstDevice.TaskList.Add(EcTaskList.EType.EChangeSlaveName, new object[] { slaveId, child.Name });
                }

                // An explicit parent port applies only to the first child; the rest keep the links
                // from their copy.
                if (parentPort != SlavePort.PortName.EPortUndef)
                {
                    if (children.IndexOf(child) == 0)
                    {
                        dstDevice.TaskList.Add(EcTaskList.EType.EChangeParentLink,
                            new object[] { slaveId, parentSlave.Address, (uint)parentPort });
                    }
                }

                // Custom properties are stored under the new id in the generator's pending list.
                child.CustomProperties.SerializeToXml(slaveId, dstDevice.EniGenerator.PendingCustomProperties);

                // Append mode updates after every child; insert mode waits until the last child.
                if (!insert || (children.IndexOf(child) == children.Count - 1))
                    dstDevice.UpdateDependencies();

                newSlaveIds[child] = slaveId;
            }

            if (newMode)
            {
                // Group and copy-link tasks need every new id, so they are added only after the
                // loop.
                CopyDeviceTasks(dstDevice, children, newSlaveIds, true);
            }

            dstDevice.EniFile.HideErrors = hideErrors;
            dstDevice.UpdateDependencies(true);
            dstDevice.EniFile.HideErrors = hideErrors;

            EcDevice.EccFileCache.Cleanup(dstDevice);
            EcConfigurationUpgrade.CleanupEccCache(dstDevice);
            return true;
        }

        /// <summary>
        /// Resolves the ENI slave to copy and queues the matching append or insert task. Returns
        /// false when the cached configuration, the source slave or the parent cannot be found.
        /// </summary>
        private static bool AddCopySlave(EcDevice device, uint parentId, uint slaveId, uint newSlaveId, bool insert, int deviceNr, uint configFileId)
        {
            EcEniEngine.EcEniSlave dstEniSlave;
            EcSlave srcSlave;

            EcSlave.SlavePort.PortName oldPortName = EcSlave.SlavePort.PortName.EPortUndef;

            if (configFileId != 0)
            {
                EcConfiguration configuration = device.EccCache.Get(configFileId);
                if (configuration == null)
                    return false;

                // deviceNr selects the device inside the cached configuration.
                EcDevice srcDevice = configuration.Devices[deviceNr];
                srcSlave = srcDevice.Slaves.FirstOrDefault(slave => slave.UniqueSlaveId == slaveId);
                if (srcSlave == null)
                    return false;

                if (srcSlave.Parent != null)
                {
                    var oldPort = srcSlave.Parent.Ports.FirstOrDefault(p => p.ConnectedSlave == srcSlave);
                    if (oldPort != null)
                        oldPortName = oldPort.Name;
                }

                // Module data from the source ENI file is copied into the destination before ESI
                // lookups.
                device.EniFile.CopyModulesCache(srcSlave.Device.EniFile);

                EcEniEngine.EcEniSlave orgEsiSlave = srcSlave.Device.EniFile.EsiSlaveCache.FindOrgEsiSlave(srcSlave.EniSlave);
                // An original ESI slave with UniqueId 0 is looked up by vendor id, product code
                // and revision in the destination cache before the content lookup.
                if (orgEsiSlave.UniqueId == 0)
                    device.EniFile.EsiSlaveCache.FindEsiSlaveOnly(orgEsiSlave.VendorId, orgEsiSlave.ProductCode, orgEsiSlave.RevisionNo, true);

                // Reuses an ESI slave with the same content. Otherwise a copy with reset copy
                // links is added under the cache's next unique id.
                dstEniSlave = device.EniFile.EsiSlaveCache.FindEsiSlaveByContent(orgEsiSlave);
                if (dstEniSlave == null)
                {
                    uint uniqueSlaveId = device.EniFile.EsiSlaveCache.NextUniqueId;
                    EcEniEngine.EcEniSlave newEniSlave = orgEsiSlave.Copy();
                    newEniSlave.ResetCopyLinks();
                    dstEniSlave = device.EniFile.EsiSlaveCache.Add(uniqueSlaveId, newEniSlave);
                }
            }
            else
            {
                EcSlave slave = device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == slaveId);
                if (slave == null)
                    return false;

                // Same-device copy: the existing slave's ENI slave serves as the template.
                dstEniSlave = slave.EniSlave;
            }

            // Parent id 0 stands for the root slave.
            EcSlave parentSlave = (parentId == 0) ? device.RootSlave : device.Slaves.FirstOrDefault(s => s.UniqueSlaveId == parentId);
            if (parentSlave == null)
                return false;

            if (insert)
            {
                // Insert-before is tried first as a check only. If it is not possible, the copy
                // goes after the parent on its first compatible port. If no port fits, nothing is
                // queued, yet the method still returns true.
                if (parentSlave.EniSlave.InsertSlaveBefore(dstEniSlave, true))
                {
                    AddCopySlave(device, dstEniSlave, EcTaskList.EType.EInsertSlaveBefore, new object[]
                    {
                        parentSlave.IsRootSlave ? 0 : parentSlave.UniqueSlaveId,
                        newSlaveId,
                        dstEniSlave.VendorId,
                        dstEniSlave.ProductCode,
                        dstEniSlave.RevisionNo
                    });
                }
                else
                {
                    EcEniEngine.EcEniSlave.SlavePort freePort = EcEniEngine.EcEniDevice.GetFirstCompatiblePort(parentSlave.EniSlave, dstEniSlave);
                    if (freePort != null)
                    {
                        AddCopySlave(device, dstEniSlave, EcTaskList.EType.EInsertAfterSlave, new object[]
                        {
                            parentSlave.IsRootSlave ? 0 : parentSlave.UniqueSlaveId,
                            (uint)freePort.Name,
                            newSlaveId,
                            dstEniSlave.VendorId,
                            dstEniSlave.ProductCode,
                            dstEniSlave.RevisionNo
                        });
                    }
                }
            }
            else
            {
                EcSlave.SlavePort.PortName selectedChildPort = EcSlave.SlavePort.PortName.EPortUndef;
                if (oldPortName != EcSlave.SlavePort.PortName.EPortUndef)
                {
                    // The old port is reused only if it is among the parent's compatible ports,
                    // compared by numeric value across the two port enums; otherwise EPortUndef is
                    // sent.
                    if (EcEniEngine.EcEniDevice.GetCompatiblePorts(parentSlave.EniSlave, dstEniSlave, true).Any(p => (int)p.Name == (int)oldPortName))
                        selectedChildPort = oldPortName;
                }

                AddCopySlave(device, dstEniSlave, EcTaskList.EType.EAppendSlave, new object[]
                {
                    parentSlave.IsRootSlave ? 0 : parentSlave.UniqueSlaveId,
                    (uint) selectedChildPort,
                    newSlaveId,
                    dstEniSlave.VendorId,
                    dstEniSlave.ProductCode,
                    dstEniSlave.RevisionNo
                });
            }

            device.UpdateDependencies();

            return true;

        }

        /// <summary>
        /// Plain task for ESI slaves with UniqueId 0. Otherwise the ById variant, with the ESI
        /// unique id appended; for example the six-item append payload becomes a seven-item
        /// EAppendSlaveById payload.
        /// </summary>
        private static void AddCopySlave(EcDevice device, EcEniEngine.EcEniSlave eniSlave, EcTaskList.EType type, object[] data)
        {
            if (eniSlave.UniqueId == 0)
            {
                device.TaskList.Add(type, data);
                return;
            }

            // Holds only the three types the copy code passes in.
            Dictionary<EcTaskList.EType, EcTaskList.EType> idTasks = new Dictionary<EcTaskList.EType, EcTaskList.EType>
            {
                { EcTaskList.EType.EAppendSlave, EcTaskList.EType.EAppendSlaveById },
                { EcTaskList.EType.EInsertAfterSlave, EcTaskList.EType.EInsertAfterSlaveById },
                { EcTaskList.EType.EInsertSlaveBefore, EcTaskList.EType.EInsertSlaveBeforeById },
            };

            List<object> newData = data.ToList();
            newData.Add(eniSlave.UniqueId);
            device.TaskList.Add(idTasks[type], newData.ToArray());
        }

        /// <summary>
        /// Works on a copy of the task list and writes it back only if something was added, so no
        /// change leaves the list untouched.
        /// </summary>
        private static void CopyDeviceTasks(EcDevice dstDevice, List<EcSlave> newSlaves, Dictionary<EcSlave, uint> newSlaveIds, bool skipUpdateDependencies = false)
        {
            List<EcTaskList.EcTask> items = dstDevice.TaskList.Items.ToList();
            bool hasItems = false;

            // copy groups
            foreach (var slave in newSlaves)
            {
                // A group is copied only from its head and only when every member is among the
                // copied slaves; partial groups are skipped.
                if (!slave.EniSlave.IsHeadOfGroup())
                    continue;

                EcEniEngine.EcEniDevice.GroupMember groupMemberData = slave.EniSlave.GetGroupMemberData();

                if (groupMemberData == null)
                    continue;

                EcDeviceCfgGroups.Group group = EcDeviceCfgGroups.ConvertEniGroup(slave.Device, groupMemberData);

                if (group.Members.Count(member => newSlaves.Any(s => s.UniqueSlaveId == member)) != group.Members.Count)
                    continue;

                uint[] oldMembers = group.Members.ToArray();
                // Member ids are replaced by position with their new ids.
                for (int i = 0; i < oldMembers.Length; ++i)
                {
                    EcSlave groupMember = newSlaves.FirstOrDefault(s => s.UniqueSlaveId == oldMembers[i]);
                    if (groupMember != null)
                        group.Members[i] = newSlaveIds[groupMember];
                }

                // Added through EcTaskList.Create to the local list, not through TaskList.Add.
                items.Add(EcTaskList.Create(EcTaskList.EType.EGroupAdd, group));

                hasItems = true;
            }

            // copy bit sized links
            foreach (var slave in newSlaves)
            {
                // A copy link is cloned when its source address is this slave and its destination
                // address is another copied slave. Bit offsets, size and read-only flag are kept;
                // only the two ids change.
                foreach (EcDeviceCfgSlaveToSlave.CopyLink copyLink in slave.Device.SlaveToSlaveData.CopyLinks)
                {
                    if (copyLink.Src.PhysAddress != slave.Address)
                        continue;

                    EcSlave newSlaveOutput = newSlaves.FirstOrDefault(s => s.Address == copyLink.Dst.PhysAddress);
                    if (newSlaveOutput == null)
                        continue;

                    uint srcId = newSlaveIds[slave];
                    uint dstId = newSlaveIds[newSlaveOutput];
                    uint srcBO = copyLink.Src.BitOffset;
                    uint dstBO = copyLink.Dst.BitOffset;
                    uint bitSize = copyLink.BitSize;
                    bool isReadOnly = copyLink.IsReadOnly;

                    items.Add(EcTaskList.Create(EcTaskList.EType.EApplySlaveLink3,
                        new object[] { srcId, dstId, srcBO, dstBO, bitSize, isReadOnly }));

                    hasItems = true;
                }
            }

            if (!hasItems)
                return;

            dstDevice.TaskList.Items = items;
            if (!skipUpdateDependencies)
                dstDevice.UpdateDependencies();
        }

        /// <summary>
        /// Clones onto newSlaveId each task of the source device that names srcSlave, except tasks
        /// of numeric type 101 or lower and those naming, addressing, relinking or removing.
        /// </summary>
        private static void CopySlaveTasks(EcSlave srcSlave, EcDevice dstDevice, uint newSlaveId, bool skipUpdateDependencies = false)
        {
            List<EcTaskList.EcTask> items = dstDevice.TaskList.Items.ToList();

            List<EcTaskList.EcTask> tasksToCopy = new List<EcTaskList.EcTask>();
            foreach (EcTaskList.EcTask task in srcSlave.Device.TaskList.Items)
            {
                if ((int)task.Type <= 101)
                    continue;

                switch (task.Type)
                {
                    // These are skipped because CopySlavesInt queues its own name, address and
                    // link tasks for the copy.
                    case EcTaskList.EType.EChangeParentLink:
                    case EcTaskList.EType.EChangeSlaveName:
                    case EcTaskList.EType.EChangeSlaveAddress:
                    case EcTaskList.EType.ERemoveSlave:
                        continue;
                }

                if (srcSlave.Device.TaskList.GetSlaveId(task) != srcSlave.UniqueSlaveId)
                    continue;

                tasksToCopy.Add(task);
            }

            // Nothing to clone leaves the destination list unchanged.
            if (tasksToCopy.Count <= 0)
                return;

            foreach (EcTaskList.EcTask task in tasksToCopy)
            {
                object[] taskData = srcSlave.Device.TaskList.Get(task);
                if (taskData.Length < 1)
                    continue;

                object[] newTaskData = new object[taskData.Length];
                for (int i = 0; i < taskData.Length; i++)
                    newTaskData[i] = taskData[i];
                // The slave id sits in element 0 of the payload; for example [7, a, b] for slave 7
                // becomes [newSlaveId, a, b].
                newTaskData[0] = newSlaveId;
                items.Add(EcTaskList.Create(task.Type, newTaskData));
            }

            dstDevice.TaskList.Items = items;
            if (!skipUpdateDependencies)
                dstDevice.UpdateDependencies();
        }

        # endregion Copy

        #region overrides for eni slave

        /// <summary>
        /// Returns null when an argument check reports a failure. Otherwise the ENI slave fills a
        /// list of children, which is mapped to slaves of the device by address.
        /// </summary>
        public static IEnumerable<EcSlave> CollectChildren(EcDevice device, EcEniEngine.EcEniSlave eniSlave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcSlave.CollectChildren(): device is null!"))
                return null;

            if (EcResources.Logger.InternalError.AssertArgument(eniSlave != null, "EcSlave.CollectChildren(): eniSlave is null!"))
                return null;

            List<EcEniEngine.EcEniSlave> children = new List<EcEniEngine.EcEniSlave>();
            eniSlave.CollectChildren(children);

            return EniSlaveListToSlaveList(device, children);
        }


        public bool CanAppendSlaves()
        {
            return this.EniSlave.CanAppendSlaves();
        }

        /// <summary>
        /// The root slave is written as parent id 0; the new slave's identity travels with its id
        /// so the task can be replayed.
        /// </summary>
        public bool AppendSlave(EcSlave slave, SlavePort.PortName childPort)
        {
            Device.TaskList.Add(EcTaskList.EType.EAppendSlave, new object[]
            {
                this.IsRootSlave ? 0 : this.UniqueSlaveId  /* ParentId */,
                (uint) childPort,
                slave.UniqueSlaveId, slave.EniSlave.VendorId, slave.EniSlave.ProductCode, slave.EniSlave.RevisionNo
            });
            Device.UpdateDependencies();
            return true;
        }

        public bool AppendSlave(EcEniEngine.EcEniSlave eniSlave, SlavePort.PortName childPort, bool skipUpdateDependencies = false)
        {
            return AppendSlaves(new List<EcEniEngine.EcEniSlave>() { eniSlave }, childPort, skipUpdateDependencies);
        }

        public bool AppendSlaves(List<EcEniEngine.EcEniSlave> eniSlaves, SlavePort.PortName childPort, bool skipUpdateDependencies = false)
        {
            return AppendSlaves(eniSlaves, childPort, null, skipUpdateDependencies);
        }

        /// <summary>
        /// Appends the ENI slaves as a chain: each one hangs off the previous, and after its
        /// sub-slaves the chain continues from the last sub-slave. Example: appending X and Y to P
        /// on port B puts X under P and Y under X's last sub-slave, or under X if it has none.
        /// </summary>
        public bool AppendSlaves(List<EcEniEngine.EcEniSlave> eniSlaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate, bool skipUpdateDependencies = false)
        {
            List<uint> uniqueSlaveIds = new List<uint>();

            EcEniEngine.EcEniSlave srcSlave = this.EniSlave;
            uint parentSlaveId = this.IsRootSlave ? 0 : this.UniqueSlaveId;

            foreach (EcEniEngine.EcEniSlave newSlave in eniSlaves)
            {
                uint uniqueSlaveId = Device.NextUniqueSlaveId;

                EcEniEngine.EcEniSlave.SlavePort newFirstPort = newSlave.Ports.FirstOrDefault(p => p.Name == EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA);
                EcEniEngine.EcEniSlave.SlavePort srcFirstPort = srcSlave.Ports.FirstOrDefault(p => (int)p.Name == (int)childPort);

                // If the new slave's port A type differs from the chosen parent port's type, the
                // first compatible free port is used instead. The changed port carries over to
                // later slaves.
                if ((newFirstPort != null) && (srcFirstPort != null) && (newFirstPort.Type != srcFirstPort.Type))
                {
                    var freePort = EcEniEngine.EcEniDevice.GetFirstCompatibleAndFreePort(srcSlave, newSlave);
                    if (freePort != null)
                        childPort = (SlavePort.PortName)freePort.Name;
                }

                uniqueSlaveIds.Add(uniqueSlaveId);
                Device.TaskList.Add(EcTaskList.EType.EAppendSlave, new object[]
                    {
                        parentSlaveId,
                        (uint) childPort,
                        uniqueSlaveId,
                        newSlave.VendorId, newSlave.ProductCode, newSlave.RevisionNo
                    });

                // srcSlave moves to the new slave, so the next port check compares against it
                // rather than against its sub-slaves.
                parentSlaveId = uniqueSlaveId;
                srcSlave = newSlave;

                List<EcEniEngine.EcEniSlave> subSlaves;
                List<int> subPorts;
                // Sub-slaves are appended one after another with the port numbers returned for
                // each.
                if (Device.EniDevice.GetSubSlaves(newSlave, false, out subSlaves, out subPorts))
                {
                    for (int i = 0; i < subSlaves.Count; i++)
                    {
                        uint subSlaveUniqueSlaveId = Device.NextUniqueSlaveId;

                        uniqueSlaveIds.Add(subSlaveUniqueSlaveId);
                        Device.TaskList.Add(EcTaskList.EType.EAppendSubSlave, new object[]
                        {
                            parentSlaveId,
                            subPorts[i],
                            subSlaveUniqueSlaveId,
                            subSlaves[i].VendorId, subSlaves[i].ProductCode, subSlaves[i].RevisionNo
                        });

                        parentSlaveId = subSlaveUniqueSlaveId;
                    }
                }
            }

            // Callers that append in bulk can skip the update and run it once themselves.
            if (!skipUpdateDependencies)
                Device.UpdateDependencies();

            return true;
        }

        public bool CanInsertAfterSlaves()
        {
            return this.EniSlave.CanInsertAfterSlaves();
        }

        public bool InsertAfterSlave(EcSlave slave, SlavePort.PortName childPort)
        {
            Device.TaskList.Add(EcTaskList.EType.EInsertAfterSlave, new object[]
            {
                this.IsRootSlave ? 0 : this.UniqueSlaveId, /* ParentId */
                (uint) childPort,
                slave.UniqueSlaveId, slave.EniSlave.VendorId, slave.EniSlave.ProductCode, slave.EniSlave.RevisionNo
            });
            Device.UpdateDependencies();
            return true;
        }

        public bool InsertAfterSlave(EcEniEngine.EcEniSlave eniSlave, SlavePort.PortName childPort)
        {
            return InsertAfterSlaves(new List<EcEniEngine.EcEniSlave> { eniSlave }, childPort);
        }

        /// <summary>
        /// Inserts a chain after this slave. Only the first slave gets childPort; later ones use
        /// EPortUndef.
        /// </summary>
        public bool InsertAfterSlaves(List<EcEniEngine.EcEniSlave> eniSlaves, SlavePort.PortName childPort, EcDevice.ProjectTemplate projectTemplate = null)
        {
            List<uint> uniqueIds = new List<uint>();
            uint parentSlaveId = this.IsRootSlave ? 0 : this.UniqueSlaveId;
            for (int i = 0; i < eniSlaves.Count; i++)
            {
                EcEniEngine.EcEniSlave slave = eniSlaves[i];

                var port = (i == 0) ? childPort : EcSlave.SlavePort.PortName.EPortUndef;

                var uniqueSlaveId = Device.NextUniqueSlaveId;
                uniqueIds.Add(uniqueSlaveId);

                Device.TaskList.Add(EcTaskList.EType.EInsertAfterSlave, new object[]
                {
                    parentSlaveId,
                    (uint) port,
                    uniqueSlaveId,
                    slave.VendorId, slave.ProductCode, slave.RevisionNo
                });

                // Unlike AppendSlaves, the chain advances only to each top-level slave; its
                // sub-slaves form a side chain and the next top-level slave follows the previous
                // top-level one.
                parentSlaveId = uniqueSlaveId;

                List<EcEniEngine.EcEniSlave> slaves; List<int> ports;
                if (Device.EniDevice.GetSubSlaves(slave, true, out slaves, out ports))
                {
                    uint prevUniqueSlaveId = uniqueSlaveId;
                    for (int j = 0; j < slaves.Count; j++)
                    {
                        var child = slaves[j];

                        var subUniqueSlaveId = Device.NextUniqueSlaveId;
                        uniqueIds.Add(subUniqueSlaveId);

                        Device.TaskList.Add(EcTaskList.EType.EAppendSubSlave, new object[]
                        {
                            prevUniqueSlaveId, ports[j],
                            subUniqueSlaveId,
                            child.VendorId,
                            child.ProductCode,
                            child.RevisionNo
                        });
                        prevUniqueSlaveId = subUniqueSlaveId;
                    }
                }
            }

            Device.UpdateDependencies();
            return true;
        }

        public IEnumerable<EcSlave> GetSlaveToRemove()
        {
            return EniSlaveListToSlaveList(Device, EniSlave.GetSlaveToRemove());
        }

        /// <summary>
        /// Null input gives null. Each ENI slave maps to the first device slave with the same
        /// address, and those without a match are dropped, so the result can be shorter.
        /// </summary>
        private static IEnumerable<EcSlave> EniSlaveListToSlaveList(EcDevice device, IEnumerable<EcEniEngine.EcEniSlave> eniSlaves)
        {
            if (eniSlaves == null)
                return null;

            List<EcSlave> slaves = new List<EcSlave>();
            foreach (var eniSlave in eniSlaves)
            {
                EcSlave slave = device.Slaves.FirstOrDefault(s => s.EniSlave.Address == eniSlave.Address);
                if (slave != null)
                    slaves.Add(slave);
            }

            return slaves;
        }

        public EcSlave CutUntilCompatibleOwnChild()
        {
            EcEniEngine.EcEniSlave eniSlave = EniSlave.CutUntilCompatibleOwnChild();
            // Matches by ENI slave instance, not address; yields null when no device slave wraps
            // the cut result.
            return Device.Slaves.FirstOrDefault(s => s.EniSlave == eniSlave);
        }

        public bool IsCopyEbusAllowed()
        {
            return EniSlave.IsCopyEbusAllowed();
        }

        public bool IsHcRemovalAllowed()
        {
            return EniSlave.IsHcRemovalAllowed();
        }

        public IEnumerable<EcSlave> SelectUntilNextGroup()
        {
            return EniSlaveListToSlaveList(Device, EniSlave.SelectUntilNextGroup());
        }

        public bool IsHcGroupAllowed()
        {
            return EniSlave.IsHcGroupAllowed();
        }

        public int EnumerateChildren()
        {
            return EniSlave.EnumerateChildren();
        }

        #endregion overrides for eni slave

        # endregion Instance Methods

        #endregion Public Methods

        #endregion Methods
    }
}
