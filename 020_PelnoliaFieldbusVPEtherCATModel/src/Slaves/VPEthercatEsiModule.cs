/*
 * Models one EtherCAT module as a bus component owned by a VPEthercatEsiDevice, and builds it
 * through a private creator registered with the shared component factory. The creator looks at the
 * item data's owner object, which may be an ESI catalog item, an ENI module entry, an EcSlave or
 * an MDP module entry. It passes the item data through one of two CloneAndSetAttributes overloads,
 * which write order number, template name, module type and input/output bit sizes. A module stands
 * either for an E-Bus slave (EBusSlave set) or for a module of the parent's MDP slave (MdpSlave,
 * possibly with MdpModuleEntry); Slave and the command checks choose by which is set. Identity and
 * motion-axis members delegate to the owning device's first component when it is a coupler
 * component, and cut/copy put the slave's serialized XML on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using EcCore;
using EcEniEngine;
using EcResources.Language;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Drives;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves
{
    public class VPEthercatEsiModule : VPBusComponent, ICmpIo, IVPEthercatEbusComponent, IVPEthercatSlaveLocalBusComponent, IVPEthercatMdpComponent, IVPPhysicalMotionControlAxis
    {
        /// <summary>
        /// Command list built on the first read of Commands and reused after that.
        /// </summary>
        private IVPCommands _commands;

        /// <summary>
        /// Adds the nested creator to the shared component factory and returns the factory's own
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPEthercatEsiModuleCreator());
        }

        public IElemParameter ElemParameter
        {
            get { return null; }
        }

        /// <summary>
        /// The first element that implements IElemVariables, or null when there is none.
        /// </summary>
        public IElemVariables ElemVariables
        {
            get { return Elements.OfType<IElemVariables>().FirstOrDefault(); }
        }

        public bool HasExternalVariablesDefinition
        {
            get { return true; }
        }

        /// <summary>
        /// Set only by the creator on the catalog-item path; cleared on dispose.
        /// </summary>
        public VPEsiSlave EsiSlave
        {
            get; 
            private set;
        }

        /// <summary>
        /// When non-null, the module stands for its own E-Bus slave; this drives IsEbusSlave,
        /// Caption, Slave, ExchangeData and the cut/copy/delete checks.
        /// </summary>
        public EcSlave EBusSlave
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by the constructor from the parent device's EcSlave; stays null when the owner is
        /// not a VPEthercatEsiDevice.
        /// </summary>
        public EcSlave MdpSlave
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the creator; non-null marks a module of an MDP slave, which may always be
        /// deleted.
        /// </summary>
        public EcSlaveCfgMdp.ModuleEntry MdpModuleEntry
        {
            get;
            private set;
        }

        public bool IsMdpSlaveModule
        {
            get { return MdpModuleEntry != null; }
        }

        public bool IsEbusSlave
        {
            get { return EBusSlave != null; }
        }

        /// <summary>
        /// Prefers the E-Bus slave; otherwise MdpSlave, which may be null.
        /// </summary>
        public EcSlave Slave
        {
            get { return IsEbusSlave ? EBusSlave : MdpSlave; }
        }

        /// <summary>
        /// Generated once, then every command whose group is not "EtherCAT" is removed; the ToList
        /// snapshot keeps the removal from changing the collection being enumerated.
        /// </summary>
        public override IVPCommands Commands
        {
            get
            {
                if (_commands == null)
                {
                    var commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);

                    foreach (var command in commands.Where(c => c.Identifier.Group != "EtherCAT").ToList())
                    {
                        commands.Remove(command);
                    }

                    _commands = commands;
                }

                return _commands;
            }
        }

        /// <summary>
        /// Priority: E-Bus display name, then a non-empty configured name, then the base caption.
        /// </summary>
        public override string Caption
        {
            get
            {
                if (IsEbusSlave)
                {
                    return EBusSlave.DisplayName;
                }
                if (!string.IsNullOrEmpty(ItemData.Configurations.Name))
                {
                    return ItemData.Configurations.Name;
                }
                return base.Caption;
            }
        }

        public bool IsSubModule { get; set; } = true;

        /// <summary>
        /// Forces the item group to "EtherCAT" whatever value the data carried, then takes MdpSlave
        /// from the parent device if the owner is one.
        /// </summary>
        protected VPEthercatEsiModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            if (data.ItemGroup.Value != "EtherCAT")
            {
                data.ItemGroup.Value = "EtherCAT";
            }

            var parent = owner as VPEthercatEsiDevice;
            if (parent != null)
            {
                MdpSlave = parent.EcSlave;
            }
        }

        /// <summary>
        /// Returns the passed data untouched unless the owner is a VPEthercatEsiDevice with an
        /// EcSlave; otherwise works on data.Clone(). Module type follows which PDO lists are
        /// non-empty: Rx and Tx gives componentDIO, Rx only componentDO, Tx only componentDI,
        /// neither componentIM with both sizes 0. With a null ModuleType, only the three text
        /// values are written.
        /// </summary>
        internal static IVPItemDataObject CloneAndSetAttributes(IVPItemOwner owner, IVPItemDataObject data, EcEniModuleEntry esiObject)
        {
            var parent = owner as VPEthercatEsiDevice;
            if (parent == null || parent.EcSlave == null)
            {
                return data;
            }

            data = data.Clone();
            data.Tag = data.Tag;
            data.Definitions.SetValue("orderNo", "value", esiObject.Description);
            data.Definitions.SetValue("templ_name", "value", esiObject.Description);
            data.Definitions.SetValue("shortInfo", "value", esiObject.Name);
            if (esiObject.ModuleType != null)
            {
                // RxPdo bits count as output size and TxPdo bits as input size.
                if (esiObject.ModuleType.RxPdo.Count > 0 && esiObject.ModuleType.TxPdo.Count > 0)
                {
                    // Only PDOs assigned to a sync manager count; for RxPdo lengths 16 (with Sm)
                    // and 8 (Sm null), bitSizeOutput is 16.
                    var outputBitSize = esiObject.ModuleType.RxPdo.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                    data.Definitions.SetValue("gsdModuleType", "value", "componentDIO");
                    data.Definitions.SetValue("bitSizeOutput", "value", outputBitSize);
                    var inputBitSize = esiObject.ModuleType.TxPdo.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                    data.Definitions.SetValue("bitSizeInput", "value", inputBitSize);
                }
                else if (esiObject.ModuleType.RxPdo.Count > 0)
                {
                    var outputBitSize = esiObject.ModuleType.RxPdo.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                    data.Definitions.SetValue("gsdModuleType", "value", "componentDO");
                    data.Definitions.SetValue("bitSizeOutput", "value", outputBitSize);
                }
                else if (esiObject.ModuleType.TxPdo.Count > 0)
                {
                    var inputBitSize = esiObject.ModuleType.TxPdo.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                    data.Definitions.SetValue("gsdModuleType", "value", "componentDI");
                    data.Definitions.SetValue("bitSizeInput", "value", inputBitSize);
                }
                else
                {
                    data.Definitions.SetValue("gsdModuleType", "value", "componentIM");
                    data.Definitions.SetValue("bitSizeOutput", "value", 0);
                    data.Definitions.SetValue("bitSizeInput", "value", 0);
                }
            }
            return data;
        }

        /// <summary>
        /// Checks only the owner type, not the parent's EcSlave. Reads type, name and PDO lists
        /// from the slave's ENI configuration; a null PDO list is treated like an empty one, and
        /// the same four-way classification as the other overload applies. No order number is
        /// written here, so callers set it afterwards.
        /// </summary>
        internal static IVPItemDataObject CloneAndSetAttributes(IVPItemOwner owner, IVPItemDataObject data, EcSlave esiObject)
        {
            if (!(owner is VPEthercatEsiDevice))
            {
                return data;
            }
            data = data.Clone();
            data.Definitions.SetValue("templ_name", "value", esiObject.EniSlave.SlaveConfig.Information.Type);
            data.Definitions.SetValue("shortInfo", "value", esiObject.EniSlave.SlaveConfig.Information.Name);
            var inputPdos = esiObject.EniSlave.SlaveConfig.Information.InputPdos;
            var outputPdos = esiObject.EniSlave.SlaveConfig.Information.OutputPdos;
            if (inputPdos != null && inputPdos.Count > 0 && outputPdos != null && outputPdos.Count > 0)
            {
                var outputBitSize = outputPdos.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                data.Definitions.SetValue("gsdModuleType", "value", "componentDIO");
                data.Definitions.SetValue("bitSizeOutput", "value", outputBitSize);
                var inputBitSize = inputPdos.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                data.Definitions.SetValue("bitSizeInput", "value", inputBitSize);
            }
            else if (outputPdos != null && outputPdos.Count > 0)
            {
                var outputBitSize = outputPdos.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                data.Definitions.SetValue("gsdModuleType", "value", "componentDO");
                data.Definitions.SetValue("bitSizeOutput", "value", outputBitSize);
            }
            else if (inputPdos != null && inputPdos.Count > 0)
            {
                var inputBitSize = inputPdos.Where(pdo => pdo.Sm != null).Sum(pdo => (int)pdo.BitLen);
                data.Definitions.SetValue("gsdModuleType", "value", "componentDI");
                data.Definitions.SetValue("bitSizeInput", "value", inputBitSize);
            }
            else
            {
                data.Definitions.SetValue("gsdModuleType", "value", "componentIM");
                data.Definitions.SetValue("bitSizeOutput", "value", 0);
                data.Definitions.SetValue("bitSizeInput", "value", 0);
            }
            return data;
        }

        /// <summary>
        /// Base cleanup runs first, then the slave references are dropped.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            EsiSlave = null;
            EBusSlave = null;
        }

        /// <summary>
        /// ProductCode and VendorId fall back to 0 when the owning device has no coupler component
        /// first.
        /// </summary>
        public uint ProductCode
        {
            get { return FirstComponentOfDevice!=null ? FirstComponentOfDevice.ProductCode : 0; }
        }

        public uint VendorId
        {
            get { return FirstComponentOfDevice != null ? FirstComponentOfDevice.VendorId : 0; }
        }

        /// <summary>
        /// The setter ignores its value; the type always comes from the coupler component, or
        /// Invalid without one.
        /// </summary>
        public EVPMcAxisPhysicalType PhysicalMotionControlAxisType
        {
            get
            {
                return FirstComponentOfDevice != null
                    ? FirstComponentOfDevice.PhysicalMotionControlAxisType
                    : EVPMcAxisPhysicalType.Invalid;
            }
            set { }
        }

        public IVPDevice AxisDevice
        {
            get
            {
                return FirstComponentOfDevice != null ? FirstComponentOfDevice.AxisDevice : null;
            }
        }

        /// <summary>
        /// Reports SlotNumber as uint; assignments are ignored.
        /// </summary>
        public uint SubModuleSlot
        {
            get { return (uint)SlotNumber; }
            set { }
        }

        public IVPMcDeviceDefinition DeviceDefinition
        {
            get
            {
                return (FirstComponentOfDevice != null) ? FirstComponentOfDevice.DeviceDefinition : null;
            }
        }

        /// <summary>
        /// Builds a new mapping on each read, passing null as the second argument.
        /// </summary>
        public IVPElemS7MotionControlMapping MotionControlMapping
        {
            get { return VPEthercatMotionAxis.Instance.GenerateMotionControlMapping(this, null); }
        }

        public bool CheckMotionControlMapping()
        {
            return VPEthercatMotionAxis.Instance.CheckMotionControlMapping(this, null);
        }

        /// <summary>
        /// False when there is no coupler component; otherwise the coupler's own result.
        /// </summary>
        public bool MapMotionControlDefaultMapping()
        {
            var component = FirstComponentOfDevice;
            return component!= null && component.MapMotionControlDefaultMapping();
        }

        /// <summary>
        /// Null when the owner is not an IVPDevice, has no components, or its first component is of
        /// another type.
        /// </summary>
        private VPEthercatSlaveExternalCouplerComponent FirstComponentOfDevice
        {
            get
            {
                var device = ItemOwner as IVPDevice;
                return device?.Components.FirstOrDefault() as VPEthercatSlaveExternalCouplerComponent;
            }
        }

        /// <summary>
        /// After a successful base exchange, an E-Bus module writes its display name into the
        /// configured "name"; a failed base exchange returns false without writing.
        /// </summary>
        public override bool ExchangeData()
        {
            if (base.ExchangeData())
            {
                if (IsEbusSlave)
                {
                    ItemData.Configurations.SetValue("name", "value", EBusSlave.DisplayName);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete is always allowed for an MDP module; cut and copy are allowed only for an E-Bus
        /// slave and are decided by the parent of Slave, which is then the E-Bus slave itself.
        /// </summary>
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            switch (command.Identifier.Name)
            {
                case "deleteComponent":
                    if (IsMdpSlaveModule)
                    {
                        return true;
                    }
                    break;
                case "cutComponent":
                    return EBusSlave != null && Slave.GetParentSlave().CanCutSlaves3(new List<EcSlave> { EBusSlave });
                case "copyComponent":
                    return EBusSlave != null && Slave.GetParentSlave().CanCopySlaves3(new List<EcSlave> { EBusSlave });
                default:
                    return base.CanExecuteCommand(command, parameter);
            }
            // Reached only for "deleteComponent" on a module that is not an MDP module; removal is
            // then decided by the device for the E-Bus slave, or by the base rules without one.
            return EBusSlave == null ? base.CanExecuteCommand(command, parameter) : Slave.Device.CanRemoveSlaves3(new List<EcSlave> {EBusSlave});
        }

        /// <summary>
        /// Cut is copy followed by delete, and the delete runs only if the clipboard accepted the
        /// content; every other command, delete included, goes to the base class.
        /// </summary>
        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            switch (command.Identifier.Name)
            {
                case "cutComponent":
                    if (CopyToClipboard())
                    {
                        ExecuteDeleteComponentCommand(false);
                    }
                    break;
                case "copyComponent":
                    CopyToClipboard();
                    break;
                default:
                    base.ExecuteCommand(command, parameter);
                    break;
            }
        }

        /// <summary>
        /// Maps the type attribute string to a component type; an unrecognized value falls back to
        /// the byte sizes.
        /// </summary>
        public override EVPBusComponentType BusComponentType
        {
            get
            {
                switch (GetTypeAttribute())
                {
                    case "componentIM":
                        return EVPBusComponentType.VBusImComponent;
                    case "componentDI":
                        return EVPBusComponentType.DigitalInput;
                    case "componentDO":
                        return EVPBusComponentType.DigitalOutput;
                    case "componentDIO":
                        return EVPBusComponentType.DigitalInputOutput;
                    case "componentAI":
                        return EVPBusComponentType.AnalogInput;
                    case "componentAO":
                        return EVPBusComponentType.AnalogOutput;
                    case "componentAIO":
                        return EVPBusComponentType.AnalogInputOutput;
                    case "componentFM":
                        return EVPBusComponentType.FmTechProcessor;
                    case "componentMotion":
                        return EVPBusComponentType.FmMotionControl;
                    default:
                        // Later checks overwrite earlier ones: input 2 and output 0 bytes gives
                        // DigitalInput, 2 and 4 gives DigitalInputOutput, and 0 and 0 gives
                        // VBusImComponent.
                        var retVal = EVPBusComponentType.Unknown;
                        if (ByteSizeInput == 0 && ByteSizeOutput == 0)
                        {
                            retVal = EVPBusComponentType.VBusImComponent;
                        }
                        if (ByteSizeInput > 0)
                        {
                            retVal = EVPBusComponentType.DigitalInput;
                        }
                        if (ByteSizeOutput > 0)
                        {
                            retVal = EVPBusComponentType.DigitalOutput;
                        }
                        if (ByteSizeInput > 0 && ByteSizeOutput > 0)
                        {
                            retVal = EVPBusComponentType.DigitalInputOutput;
                        }
                        return retVal;
                }
            }
        }

        /// <summary>
        /// Sets ISCOPY in the configuration before serializing, and the flag stays set even if a
        /// later step fails. Slave is cast to EcTreeDevice and its config is serialized as
        /// EcSlave.ConfigSlave XML, then stored as UTF-8 text. Any exception is swallowed and
        /// reported as false.
        /// </summary>
        private bool CopyToClipboard()
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    ItemData.Configurations.SetValue("ISCOPY", "value", true);
                    var serializer = new XmlSerializer(typeof(EcSlave.ConfigSlave));
                    serializer.Serialize(ms, ((EcTreeDevice)Slave).Serialize());
                    ms.Seek(0, SeekOrigin.Begin);
                    return
                        VPBindingManager.Instance.Clipboard.SetContent(Encoding.UTF8.GetString(ms.ToArray()), EVPClipboardFormat.XmlBmElementList, true);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds modules only for component/moduleEsi item data and returns null for null data or
        /// any other class/type pair.
        /// </summary>
        private class VPEthercatEsiModuleCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }
                var obj = data.OwnerItem;
                var type = data.ItemClass.Value;
                var itemType = data.ItemType.Value;
                // Slot count is the sum of MaxInstances over the ESI slots, with 0 counted as 1:
                // MaxInstances 0, 4, 2 gives 1 + 4 + 2 = 7. Without slot information it is the
                // local module count plus 1, or null when the owner is not a VPEthercatEsiDevice.
                var slotNumber = (owner as VPEthercatEsiDevice)?.EcSlave?.EniSlave.SlaveConfig.Information.Slots?.Sum(
                       item => item.MaxInstances == 0 ? 1 : item.MaxInstances) ??
                   ((owner as VPEthercatEsiDevice)?.CountOfLocalModuls + 1);

                // With MDP slots present, the local module counter grows by one per created module
                // but never past the slot count; a null slot count fails the comparison and leaves
                // it unchanged.
                if ((owner as VPEthercatEsiDevice)?.EcSlave?.MdpData?.Slots != null)
                {
                    if ((owner as VPEthercatEsiDevice)?.CountOfLocalModuls < slotNumber)
                    {
                        var device = owner as VPEthercatEsiDevice;
                        device.CountOfLocalModuls = device.CountOfLocalModuls + 1;
                    }
                }

                if (type == "component" && itemType == "moduleEsi")
                {
                    // A catalog item's module entry takes precedence over its device source.
                    var ecatCatalogItem = obj as VPEsiCatalogItem;
                    if (ecatCatalogItem != null)
                    {
                        var ecatModuleEntry = ecatCatalogItem.EcObject;
                        var ecatSlave = ecatCatalogItem.DeviceSource;
                        if (ecatModuleEntry != null)
                        {
                            data = CloneAndSetAttributes(owner, data, ecatModuleEntry.EcModuleEntry.EcEniModuleEntry);                         
                        }
                        else if (ecatSlave != null)
                        {
                            var parent = owner as VPEthercatEsiDevice;
                            if (parent != null)
                            {
                                // Builds a temporary EcSlave on the parent's device and fills its
                                // identity from ESI manager lookups by file id and device index.
                                // It then loads ESI defaults in the active language key, formatted
                                // with invariant culture, and derives the attributes from it. The
                                // catalog's order number then replaces the one
                                // CloneAndSetAttributes wrote.
                                var ecSlave = new EcSlave(parent.EcSlave.Device, 0, 0, 0);
                                var id = ecSlave.EniSlave.SlaveConfig.Id;
                                var esiMgr = EcEsiManager.Create(parent.EcSlave.Device.EniFile.EniEngine);
                                id.EsiFileName = esiMgr.FindEsiFileNameByFileId(ecatSlave.DeviceRow.FileId);
                                id.DeviceData = esiMgr.HitDevice(id.EsiFileName, ecatSlave.DeviceRow.DeviceIdx);
                                id.VendorId = ecatSlave.DeviceRow.VendorId;
                                id.VendorName = ecatSlave.DeviceRow.VendorRow.VendorName;
                                ecSlave.EniSlave.SlaveConfig.LoadEsiDefaults(EcLanguageManager.Instance.ActiveLanguageKey.Key.ToString(System.Globalization.CultureInfo.InvariantCulture), false);                          
                                data = CloneAndSetAttributes(owner, data, ecSlave);
                                data.Definitions.SetValue("orderNo", "value", ecatCatalogItem.OrderNumber);
                            }
                        }
                        // EsiSlave and MdpModuleEntry may both be null when the catalog item had
                        // neither source.
                        return new VPEthercatEsiModule(owner, data, ownerProject)
                        {
                            EsiSlave = ecatSlave,
                            MdpModuleEntry = ecatModuleEntry
                        };
                    }
                    // A bare ENI module entry yields a module with no E-Bus slave and no MDP
                    // entry.
                    var esiSource = obj as EcEniModuleEntry;
                    if (esiSource != null)
                    {
                        data = CloneAndSetAttributes(owner, data, esiSource);
                        return new VPEthercatEsiModule(owner, data, ownerProject);
                    }
                    // An EcSlave becomes an E-Bus module; order number and template name are
                    // overwritten with the slave's configured name and display name.
                    var ethercatSlave = obj as EcSlave;
                    if (ethercatSlave != null)
                    {
                        var slave = ethercatSlave;
                        data = CloneAndSetAttributes(owner, data, ethercatSlave);
                        data.Definitions.SetValue("orderNo", "value", slave.EniSlave.SlaveConfig.Information.Name);
                        data.Definitions.SetValue("templ_name", "value", slave.DisplayName);
                        return new VPEthercatEsiModule(owner, data, ownerProject)
                        {
                            EBusSlave = slave
                        };
                    }
                    // Last case: an MDP module entry, or any other owner object, in which case the
                    // data is not cloned and MdpModuleEntry stays null. OwnerItem is reassigned on
                    // the data that is finally used.
                    var ethercatModuleContainer = obj as EcSlaveCfgMdp.ModuleEntry;
                    if (ethercatModuleContainer != null)
                    {
                        data = CloneAndSetAttributes(owner, data, ethercatModuleContainer.EcModuleEntry.EcEniModuleEntry);
                    }
                    data.OwnerItem = obj;
                    return new VPEthercatEsiModule(owner, data, ownerProject)
                    {
                        MdpModuleEntry = ethercatModuleContainer
                    };
                }
                return null;
            }
        }
    }
}
