/*
 * Keeps an EtherCAT ELM slave model in step with the I/O components of the device that owns this
 * element. The constructor subscribes to that device, and OnNext sends each inserted, removed or
 * moved component to the ELM model, then queues a consistency check. Work only happens when
 * FieldbusConfiguration is an IVPS7SEthercatConfiguration. Its IsFromFramework flag is set while
 * this element changes the ELM model, and the removal path ignores notifications that arrive while
 * that flag or IsFromSync is set. Two kinds of slave are handled: MDP slaves, where a module fills
 * a slot-module pair of the same slave, and other slaves, where each module is a separate E-bus
 * slave chained behind the coupler. A nested creator lets the element factory build this element
 * from item data whose class, category and type match.
 */
using System;
using System.Linq;
using Pelnolia.Fieldbus.Base.ConsistencyCheck;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Drives;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using EcCore;
using EcEniEngine;
using static EcEniEngine.EcEsiCacheDb;
using EcResources.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    /// <summary>
    /// Acts as an observer of its owner device: OnNext reads Item1 as the affected object, Item2 as
    /// the action and Item3 as the event arguments.
    /// </summary>
    public class VPEthercatSlaveElement : VPElement, IElemFieldbusSlave, IObserver<Tuple<object, EVPObjectAction, EventArgs>>, IVPConsistencyMember, IVPFieldbusProperties
    {
        /// <summary>
        /// Backing value that SlaveId returns only while no EcSlave is attached; Initialize resets
        /// it to 0.
        /// </summary>
        int _slaveId;
         /// <summary>
        /// Registers the VPEtherCAT slave element factory creator.
        /// </summary>
        /// <returns>True if the register operation was successful otherwise false.</returns>
        public static bool RegisterCreator()
        {
            // Passes the element factory's registration result straight through to the caller.
            return VPElementFactory.Instance.RegisterCreator(
                new VPEthercatSlaveElementCreator());
        }

        /// <summary>
        /// Gets or sets the owner device of the Ethercat Slave Element.
        /// </summary>
        public IVPDevice OwnerDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Gets true if any module exists otherwise false.
        /// </summary>
        public bool HasModules
        {
            get
            {
                // Counts as a module any I/O component of the owner device except the slave
                // component itself; OwnerDevice must be set, or this throws.
                return OwnerDevice.SubItems.Any(item => item is ICmpIo && !(item is IVPEthercatSlaveComponent));
            }
        }

        /// <summary>
        /// Gets or sets the hardware configuration manager of the Ethercat Slave Element.
        /// </summary>
        public IVPFieldbusConfiguration FieldbusConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the slave id of the Ethercat Slave Element.
        /// </summary>
        public int SlaveId
        {
            get
            {
                // Once an ELM slave is attached, its physical address from the ENI settings wins,
                // so a value set through the setter is hidden until EcSlave is cleared again.
                if (EcSlave != null)
                {
                    return (int)EcSlave.EniSlave.SlaveConfig.Settings.PhysAddr;
                }

                return _slaveId;
            }
            set
            {
                // Only stores the backing value; this does not change the ELM slave's physical
                // address.
                _slaveId = value;
            }
        }

        /// <summary>
        /// Gets or sets the VendorId of the Ethercat slave element.
        /// </summary>
        public UInt32 VendorId { get; set; }

        /// <summary>
        /// Gets or sets the Product Code of the Ethercat slave element.
        /// </summary>
        public UInt32 ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the Revisions Number of the Ethercat slave element.
        /// </summary>
        public UInt32 RevisionsNumber { get; set; }

        #region IEcInstanceGetter Members
        /// <summary>
        /// Gets or sets the ELM slave of the Ethercat slave.
        /// </summary>
        public EcSlave EcSlave
        {
            get;
            set;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the VPEthercatSlaveElement class based on the specified owner 
        /// object, the reference to the item data object and the reference to the owner project object.
        /// </summary>
        /// <param name="owner">The owner object of the Ethercat Slave Element.</param>
        /// <param name="data">The reference to the item data object.</param>
        /// <param name="ownerProject">The reference to the owner project object.</param>
        protected VPEthercatSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // The direct owner of this element is an intermediate item, and its owner is the
            // device; if that is not an IVPDevice, OwnerDevice is null and no notifications are
            // received.
            OwnerDevice = base.ItemOwner.ItemOwner as IVPDevice;
            // The subscription handle is kept so OnDispose can end the subscription.
            DeviceObserver = OwnerDevice?.Subscribe(this);
            // The IsDprAddressDevice flag is only set when the owner is the concrete VPDevice
            // class.
            if (OwnerDevice is VPDevice device) device.IsDprAddressDevice = true;
            Initialize();
            // The consistency provider is created last and gets the same device lookup as
            // OwnerDevice.
            ConsistencyProvider = new VPFieldbusConsistencyProvider(this, base.ItemOwner.ItemOwner as IVPDevice);
        }

        /// <summary>
        /// Initials the Ethercat Slave Element.
        /// </summary>
        internal void Initialize()
        {
            if (ItemData != null)
            {
                ItemData.Data.GetValue("type");
            }
            // Goes through the SlaveId setter, so it only resets the stored value and never
            // touches an attached ELM slave.
            SlaveId = 0;
        }
        #endregion //Constructors
        #region IVPItem Members
        /// <summary>
        /// Initializes this VPelement.
        /// </summary>
        public override void Init()
        {
        }
        #endregion
        #region IVPElement Members
        /// <summary>
        /// Adds an inserted component to the ELM model: into a slot of an MDP slave, or as a new
        /// E-bus slave behind an ESI coupler. On a sync, it only refreshes the GUID and the drive
        /// addresses. It fails by throwing a VPSystemException with a localized text.
        /// </summary>
        public void AppendComponent(object component)
        {
            var s7Config = FieldbusConfiguration as IVPS7SEthercatConfiguration;

            // Without an S7 EtherCAT configuration the component is ignored; this return comes
            // before the try, so the flag is left untouched.
            if (s7Config == null)
            {
                return;
            }

            try
            {
                // The flag stays set for the whole body, and the finally block clears it on every
                // exit, including throws and early returns.
                s7Config.IsFromFramework = true;
                var newCmp = component as VPComponent;

                if (newCmp == null)
                {
                    return;
                }

                // Without an attached ELM slave there is nothing to add the module to, so the
                // error names the owner of the component.
                if (EcSlave == null)
                {
                    var sm = new VPSystemException(
                    this,
                    "VPEtherCATSlaveElement::AppendComponent",
                    string.Format(EcLanguageManager.Instance.GetText(29132), newCmp.ItemOwner.Name))
                    {
                        HeaderCaption = EcLanguageManager.Instance.GetText(29131)
                    };
                    throw sm;
                }

                var moduleInfo = newCmp.ModulOrderInfo;
                // Outside a sync, the ELM model itself is changed. In the sync branch below, no
                // slave or module is created; only the GUID and drive addresses are refreshed.
                if (!s7Config.IsFromSync)
                {
                    //prüfe ob zu Slave das entsprechenden Module Appenden kann
                    if (EcSlave.EniSlave.SlaveConfig.Information.MdpSupported)
                    {
                        // The order info is tried first and the short info second; the error is
                        // raised only when both are rejected.
                        if (
                        !s7Config.EthercatModelInstance.EcMainDialogViewModel.AppendModule(EcSlave, (uint)newCmp.SlotNumber, moduleInfo) &&
                        !s7Config.EthercatModelInstance.EcMainDialogViewModel.AppendModule(EcSlave, (uint)newCmp.SlotNumber, newCmp.ModulShortInfo))
                        {
                            // The error details default to 0, 0 and an empty vendor name when no
                            // ESI definition is found for the component.
                            uint productCode = 0;
                            uint revisionNo = 0;
                            var vendor = string.Empty;
                            var esiSlave = VPEsiFileManager.Instance.GetEsiDefinitionForComponent(newCmp);
                            if (esiSlave != null)
                            {
                                productCode = esiSlave.DeviceRow.ProductCode;
                                revisionNo = esiSlave.DeviceRow.RevisionNo;
                                vendor = esiSlave.DeviceRow.VendorRow.VendorName;
                            }

                            // SLIO components (category "componentSLIO") use a different error
                            // text id, which serves as both the message and the caption.
                            int errorTextId = newCmp.ItemData.ItemCategory.Value == "componentSLIO" ?
                                29178 : 29131;
                            var sm = new VPSystemException(
                                this,
                                "VPEtherCATSlaveElement::AppendComponent",
                                string.Format(EcLanguageManager.Instance.GetText(errorTextId), vendor, moduleInfo, productCode, revisionNo))
                            {
                                HeaderCaption = EcLanguageManager.Instance.GetText(errorTextId)
                            };
                            throw sm;
                        }

                        // Configure Parameters
                        var paramElement = newCmp.Elements.OfType<IElemParameter>().FirstOrDefault();
                        if (paramElement != null)
                        {
                            // The matching pair is the one whose UsedSlotNumber equals the
                            // component's slot; if none matches, null is passed to the parameter
                            // factory.
                            var slotModulePair = EcSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs.FirstOrDefault(m => m.UsedSlotNumber == newCmp.SlotNumber);
                            paramElement.ParameterConfiguration = VPParameterModelFactory.GetParameterConfiguration(EcSlave, slotModulePair);
                        }

                        // Drive axes in an MDP slave also need their address range rebuilt after
                        // the module is added.
                        if (newCmp is VPEthercatDriveAxis axisComponent)
                        {
                            UpdateMdpDriveAxisAddressRange(axisComponent);
                        }
                    }
                    else
                    {
                        VPEthercatEsiDevice parentDevice = OwnerDevice as VPEthercatEsiDevice;
                        VPEthercatEsiModule esiModule = newCmp as VPEthercatEsiModule;
                        // The non-MDP path needs an ESI device that has an ELM slave as owner and
                        // an ESI module as component; otherwise it throws, using the module
                        // caption when one exists.
                        if (parentDevice?.EcSlave == null || esiModule == null)
                        {
                            var sm = new VPSystemException(
                              this,
                              "VPEtherCATSlaveElement::AppendComponent",
                              string.Format(EcLanguageManager.Instance.GetText(29131), esiModule == null ? string.Empty : esiModule.Caption, moduleInfo, 0, 0))
                            {
                                HeaderCaption = EcLanguageManager.Instance.GetText(29131)
                            };
                            throw sm;
                        }

                        // Takes the ESI definition from, in order: the module's own definition,
                        // the file manager lookup, or a minimal one built from the vendorId,
                        // productCode and revisionNumber "value" entries of the item definitions.
                        var esiSlave = esiModule.EsiSlave ?? VPEsiFileManager.Instance.GetEsiDefinitionForComponent(newCmp) ?? new VPEsiSlave
                        {
                            DeviceRow = new DeviceRow
                            {
                                VendorId = newCmp.ItemData.Definitions.GetValue<uint>("vendorId", "value"),
                                ProductCode = newCmp.ItemData.Definitions.GetValue<uint>("productCode", "value"),
                                RevisionNo = newCmp.ItemData.Definitions.GetValue<uint>("revisionNumber", "value"),
                                Name = newCmp.Caption,
                            }
                        };

                        EcSlave appendedSlave = null;
                        var hardware = s7Config.EthercatModelInstance.EthercatDevice;

                        // Finds the owner device's ELM slave among the hardware's slaves; if it is
                        // not there, appendedSlave stays null and the error below is raised.
                        var esiParentSlave = hardware.Slaves.FirstOrDefault(node => node == parentDevice.EcSlave);
                        // Starts true so that a coupler with no occupied E-bus output gets the new
                        // slave appended directly behind itself.
                        bool isCARACK = true;
                        if (esiParentSlave != null)
                        {
                            var lastSlave = esiParentSlave;
                            // Only the first E-bus output that has a slave connected matters. The
                            // chain is then walked to its end, and appending is allowed only if
                            // that last slave exists and has an E-bus output port. Example:
                            // coupler→A→B where B has an E-bus output appends behind B; if B has
                            // none, isCARACK becomes false.
                            foreach (var parentEbusPort in esiParentSlave.Ports.Where(p => p.IsOutput && p.Type == EcCore.EcSlave.SlavePort.PortType.EEbus))
                            {
                                var slaveConnectedWithEParentPort = esiParentSlave.GetConnectedSlave(parentEbusPort.Name);
                                if (slaveConnectedWithEParentPort != null)
                                {
                                    lastSlave = FindLastEbusSlaveOfCoupler(esiParentSlave);
                                    isCARACK = lastSlave != null && lastSlave.Ports.Any(p => p.IsOutput && p.Type == EcCore.EcSlave.SlavePort.PortType.EEbus);
                                    break;
                                }
                            }

                            if (isCARACK)
                            {
                                s7Config.IsFromFramework = true;
                                // The new ELM slave is identified only by vendor id, product code
                                // and revision number from the chosen ESI row.
                                appendedSlave = hardware.CreateSlave(esiSlave.DeviceRow.VendorId, esiSlave.DeviceRow.ProductCode, esiSlave.DeviceRow.RevisionNo);
                                lastSlave.AppendSlave3(appendedSlave, EcCore.EcSlave.SlavePort.PortName.EPortUndef, false);
                            }
                        }

                        if (appendedSlave == null)
                        {
                            // Chooses the error text: 29137 when the end of the chain cannot take
                            // another slave, 29131 otherwise. The caption always uses 29131.
                            int errorId = isCARACK ? 29131 : 29137;
                            var sm = new VPSystemException(
                              this,
                              "VPEtherCATSlaveElement::AppendComponent",
                              string.Format(EcLanguageManager.Instance.GetText(errorId), newCmp.Caption, moduleInfo, esiSlave.DeviceRow.ProductCode,
                              esiSlave.DeviceRow.RevisionNo))
                            {
                                HeaderCaption = EcLanguageManager.Instance.GetText(29131)
                            };
                            throw sm;
                        }

                        esiModule.Name = appendedSlave.DisplayName;
                        // The module keeps a reference to its ELM slave; the removal path in
                        // OnNext uses it to remove exactly this slave.
                        esiModule.EBusSlave = appendedSlave;

                        //Neuen Slave bekommt eine GUID
                        var guid = Guid.NewGuid();
                        string slaveGuid = guid.ToString();
                        newCmp.ItemData.Definitions.SetValue("templ_name", "value", appendedSlave.DisplayName);
                        esiModule.ItemData.Configurations.SetValue("slaveGuid", "value", slaveGuid, EVPValueType.String);
                        esiModule.EBusSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] = slaveGuid;
                    }

                    // Addresses are recalculated after each successful non-sync append, on both
                    // the MDP path and the ESI path.
                    s7Config.AdressManager.CalcAddress();
                }
                else
                {
                    // On a sync, only ESI modules that already have an E-bus slave get a GUID, and
                    // it is a new one on each call.
                    if (component is VPEthercatEsiModule esiSlaveNode && esiSlaveNode.EBusSlave != null)
                    {
                        var guid = Guid.NewGuid();
                        string slaveGuid = guid.ToString();
                        esiSlaveNode.ItemData.Configurations.SetValue("slaveGuid", "value", slaveGuid, EVPValueType.String);
                        esiSlaveNode.EBusSlave.CustomProperties[VPEcCustomProperties.SLAVE_GUID] = slaveGuid;
                    }

                    if (component is VPEthercatDriveAxis axisComponent)
                    {
                        UpdateMdpDriveAxisAddressRange(axisComponent);
                    }
                }
            }
            finally
            {
                // Clears the flag set above, so later removal notifications are no longer ignored
                // because of it.
                s7Config.IsFromFramework = false;
            }
        }

        /// <summary>
        /// Rebuilds a drive axis's addresses through the first S7 hardware configuration under this
        /// element's owner; First throws if there is none. The old addresses are removed before
        /// InitAddressValues resets the axis, and the new ones are calculated last.
        /// </summary>
        private void UpdateMdpDriveAxisAddressRange(VPEthercatDriveAxis axisComponent)
        {
            var s7Hardware = ItemOwner.SubItems.OfType<IVPIElemS7HardwareConfiguration>().First();
            s7Hardware.AddressManager.RemoveAddresses(axisComponent, null, true);
            axisComponent.InitAddressValues();
            s7Hardware.AddressManager.CalcAddresses(axisComponent);
        }

        protected override void OnDispose()
        {
            // The subscription ends before base disposal, so no device notification reaches a
            // half-disposed element; the references are cleared afterwards.
            DeviceObserver?.Dispose();
            base.OnDispose();
            EcSlave = null;
            FieldbusConfiguration = null;
        }

        /// <summary>
        /// Recursive function: findet rekursiv innerhalb des Feldbus-Slaves ESI-Slaves, die hinter anderen E-Bus-Slaves angeschlossen sind
        /// und die nicht direkt an einem E-Bus-Port angeschlossen sind. (Fall: CARACK)
        /// </summary>
        /// <param name="rootSlave">das Stammelement, das den Ausgangspunkt der Suche darstellt</param>
        /// <returns>den letzten ESI-Slave der Kette oder null falls der rootSlave keinen ESI-Slave enthaelt</returns>
        private EcSlave FindLastEbusSlaveOfCoupler(EcSlave rootSlave)
        {
            // Follows each slave's first E-bus output to the next slave and stops at a slave that
            // has no such port or has nothing connected to it. It returns the root itself when the
            // root has no E-bus output, and null when the root's first E-bus output has nothing
            // connected.
            var connectedEbusPort = rootSlave.Ports.FirstOrDefault(port => port.IsOutput && port.Type == EcCore.EcSlave.SlavePort.PortType.EEbus);
            var esiSlave = rootSlave;
            if (connectedEbusPort != null)
            {
                esiSlave = esiSlave.GetConnectedSlave(connectedEbusPort.Name);
                while (esiSlave != null)
                {
                    var nextEbusPort = esiSlave.Ports.FirstOrDefault(port => port.IsOutput && port.Type == EcCore.EcSlave.SlavePort.PortType.EEbus);
                    if (nextEbusPort == null)
                    {
                        break;
                    }
                    var nextEsiSlave = esiSlave.GetConnectedSlave(nextEbusPort.Name);
                    if (nextEsiSlave == null)
                    {
                        break;
                    }
                    // Example: root→A→B, where B's E-bus output has nothing connected, returns B.
                    esiSlave = nextEsiSlave;
                }
            }
            return esiSlave;
        }
        #endregion //IVPElement Members

        #region IVPConsistencyMember implementation
        public string MemberName => VPGlobalLanguageManager.Instance.GetText(64500050,
                                                                       "@Konsistenzprüfung - Feldbus");

        /// <summary>
        /// Set only in the constructor and used to queue consistency checks for this element.
        /// </summary>
        public IVPConsistencyProvider ConsistencyProvider { get; }

        public bool HasError { get; set; }

        public bool HasWarning { get; set; }

        public bool IsFriendlyCall { get; set; }

        /// <summary>
        /// Null when the owner is not an IVPDevice; in that case OnDispose has nothing to dispose.
        /// </summary>
        private IDisposable DeviceObserver { get; }

        public void OnNext(Tuple<object, EVPObjectAction, EventArgs> value)
        {
            // Notifications about anything other than a VPComponent are ignored.
            if (!(value.Item1 is VPComponent component))
            {
                return;
            }

            switch (value.Item2)
            {
                case EVPObjectAction.Inserted:
                    // If AppendComponent throws, the exception leaves OnNext and no consistency
                    // check is queued.
                    AppendComponent(component);
                    ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);
                    break;


                case EVPObjectAction.Removed:
                    {
                        if (!(FieldbusConfiguration is IVPS7SEthercatConfiguration s7Config))
                        {
                            return;
                        }

                        // Removals during a sync, or while this element is itself changing the ELM
                        // model, are not mirrored back.
                        if (s7Config.IsFromSync || s7Config.IsFromFramework)
                        {
                            return;
                        }

                        if (EcSlave == null)
                        {
                            return;
                        }

                        EcConfigSlotModulePair slotModule = null;
                        // A slave with an E-bus output is treated as an ESI coupler, where each
                        // module is its own E-bus slave; any other slave holds its modules in
                        // slot-module pairs.
                        if (EcSlave.Ports.Any(p => p.Type == EcCore.EcSlave.SlavePort.PortType.EEbus && p.IsOutput))
                        {
                            // ESI-Slave
                            if (!(OwnerDevice is VPEthercatEsiDevice parentEsiSlave) || !(component is VPEthercatEsiModule esiModule) || esiModule.EBusSlave == null)
                            {
                                return;
                            }

                            // The module's E-bus slave is removed, the remaining E-bus components
                            // of the device get new slot numbers, and the device's local module
                            // count drops by one.
                            s7Config.EthercatModelInstance.EcMainDialogViewModel.RemoveSlave(esiModule.EBusSlave);
                            s7Config.UpdateEbusSlaveComponentSlotNumberForDevice(parentEsiSlave);
                            OwnerDevice.CountOfLocalModuls--;
                        }
                        else
                        {
                            // Takes the first pair whose UsedSlotNumber equals the removed
                            // component's slot; if none matches, nothing is removed, but a check
                            // is still queued.
                            foreach (var slots in EcSlave.EniSlave.SlaveConfig.Settings.SlotModulePairs)
                            {
                                if (slots.UsedSlotNumber == component.SlotNumber)
                                {
                                    slotModule = slots;
                                    break;
                                }
                            }

                            if (slotModule != null)
                            {
                                // The flag covers only the dialog view model's removal; the
                                // parameter model is updated afterwards for the same slot.
                                s7Config.IsFromFramework = true;
                                s7Config.EthercatModelInstance.EcMainDialogViewModel.RemoveModule(EcSlave, slotModule.UsedSlotNumber);
                                s7Config.IsFromFramework = false;
                                VPParameterModelFactory.RemoveModule(EcSlave, slotModule.UsedSlotNumber, false);
                            }
                        }

                        // Queued for every removal that passes the checks above, on both the ESI
                        // path and the slot path.
                        ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);
                    }
                    break;

                case EVPObjectAction.Moved:
                    {
                        var args = value.Item3 as VPComponentMovedEventArgs;
                        // Without VPComponentMovedEventArgs, the move is ignored and not even a
                        // consistency check is queued.
                        if (args == null)
                        {
                            break;
                        }

                        var s7Config = FieldbusConfiguration as IVPS7SEthercatConfiguration;
                        // Unlike the removal path, IsFromFramework is not checked here.
                        if (s7Config == null || s7Config.IsFromSync || EcSlave == null)
                        {
                            break;
                        }
                        // Only MDP slaves have movable slot-module pairs; for other slaves a move
                        // only queues the consistency check. A move is skipped when no EcSlave is
                        // attached, as in the removal path.
                        if (EcSlave.EniSlave.SlaveConfig.Information.MdpSupported)
                        {
                            try
                            {
                                s7Config.IsFromFramework = true;
                                // If there is no MDP pair at the old slot, the return skips both
                                // the move and the consistency check; the finally block still
                                // clears the flag.
                                var slotModule = EcSlave.MdpData.SlotModulePairs.FirstOrDefault(mdpSlot => mdpSlot.Slot.Nr == args.OldSlotNumber);
                                if (slotModule == null)
                                {
                                    return;
                                }
                                EcSlaveCfgMdp md = EcSlave.MdpData;
                                // Example: moving a module from slot 2 to slot 4 moves it from
                                // FindSlot(2) to FindSlot(4); the parameter model then gets the
                                // same 2→4 move, and addresses are recalculated last.
                                md.MoveModule(md.FindSlot((uint)args.OldSlotNumber), md.FindSlot((uint)args.NewSlotNumber));

                                VPParameterModelFactory.ModuleMoved(EcSlave, (uint)args.OldSlotNumber, (uint)args.NewSlotNumber);
                                s7Config.AdressManager.CalcAddress();
                            }
                            finally
                            {
                                s7Config.IsFromFramework = false;
                            }
                        }

                        ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Errors from the device are ignored.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Completion from the device needs no action.
        /// </summary>
        public void OnCompleted()
        {
        }

        /// <summary>
        /// Uses the same module filter as HasModules and reports a gap when the highest slot number
        /// is greater than the number of modules. Example: slots 1, 2 and 4 give 4 &gt; 3, so true;
        /// slots 1, 2 and 3 give false; with no modules it returns false.
        /// </summary>
        public bool HasEmptyBetweenSlot()
        {
            var modules = OwnerDevice.SubItems.Where(item => item is ICmpIo && !(item is IVPEthercatSlaveComponent)).ToList();
            if (modules.Any())
            {
                if (modules.OfType<IVPComponent>().Max(module => module.SlotNumber) > modules.Count)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// This method is used to send a custom message to all sub items which are refering to this 
        /// VPElement.
        /// </summary>
        /// <param name="messageId">The parameter is used to identify the message type. The id instance 
        /// is an between 0-100 underlying unsigned number.</param>
        public override void SendMessageToAllSubItems(uint messageId)
        {
            // Only message ids 3 and 6 queue a consistency check; every other id is ignored.
            switch (messageId)
            {
                case 3:
                case 6:
                    ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);
                    break;
            }
        }

        #region VPElementFactoryCreator class
        /// <summary>
        /// The VPEthercatSlaveElementCreator class is used factory class for the VPEthercatSlaveElement class.
        /// </summary>
        private class VPEthercatSlaveElementCreator : VPElementFactoryCreator
        {
            /// <summary>
            /// Gets the caption of the VPEtherCAT slave element creator group.
            /// </summary>
            public override string CreatorGroup
            {
                get
                {
                    return "ETHERCAT";
                }
            }

            /// <summary>
            /// Represents the create method for the create operations of the VPEthercatSlaveElementCreator instance.
            /// </summary>
            /// <param name="ownerDevice">The owner object of the element for the create operation.</param>
            /// <param name="data">The data that is contained in the xml description of the element.</param>
            /// <param name="ownerDeviceProject">The project instance of the element.</param>
            /// <returns>VPEthercatSlaveElement</returns>
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerDeviceProject)
            {
                // Returning null tells the factory that this creator does not handle the data.
                if (data == null)
                {
                    return null;
                }

                // The item class must equal "element" exactly, while the category and type are
                // compared case-insensitively using the current culture, so "EtherCATSlaveElement"
                // also matches.
                if (data.ItemClass.Value == "element" &&
                    string.Equals(data.ItemCategory.Value, "slaveElement", StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(data.ItemType.Value, "ethercatSlaveElement", StringComparison.CurrentCultureIgnoreCase))
                {
                    return new VPEthercatSlaveElement(ownerDevice, data, ownerDeviceProject);
                }

                return null;
            }
        }
        #endregion //VPElementFactoryCreator class
    }
}
