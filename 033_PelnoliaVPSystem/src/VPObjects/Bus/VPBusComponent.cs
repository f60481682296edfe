/*
 * Models one I/O module on a backplane bus: its input, output and diagnostic addresses, its bit
 * and byte sizes, and the commands a user can run on it. Construction registers the object with
 * the command manager and loads values from the item data. Sizes come from the Definitions section
 * and are scaled by channel count. Addresses, alarm OB and TPA number come from Configurations.
 * ExchangeData writes the editable values back into Configurations, and copy runs it before
 * putting the component on the clipboard. Address changes raise observer updates, change tracking,
 * property notifications and the ChangeAddress event, and deletion goes through the owning device.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.Bus
{
    public class VPBusComponent : VPComponent, IVPBusComponent, IVPCommandExecuter
    {
        #region fields

        /// <summary>
        /// Raised with this component whenever one of the three address setters changes its value,
        /// and by SetAddressChange with any sender.
        /// </summary>
        public event VPChangeComponentDelegate ChangeAddress;
        private int _inputStartAddress;
        private int _outputStartAddress;
        private int _diagnosticAddress;
        /// <summary>
        /// The two virtual DPR setters raise only PropertyChanged. They do not mark the object
        /// changed, notify observers or raise ChangeAddress, and ExchangeData does not save them.
        /// </summary>
        private int _virtuellDprOutputStartAddress;
        private int _virtuellDprInputStartAddress;
        private byte _tpaNumber;
        /// <summary>
        /// Zero means no explicit per-direction channel count, and the ChannelCount getters then
        /// fall back as described there.
        /// </summary>
        private int _channelCountOutput;
        private int _channelCountInput;
        /// <summary>
        /// Created on first access of Commands and then reused.
        /// </summary>
        private IVPCommands _commands;

        #endregion

        #region properties

        public int VarClass { get; set; }

        public virtual int ByteSizeInput { get; set; }

        public virtual int BitSizeInput { get; set; }

        public virtual int ByteSizeOutput { get; set; }

        public virtual int BitSizeOutput { get; set; }

        public int ByteSizeChannel { get; set; }

        public int BitSizeChannel { get; set; }

        public int ChannelCount { get; set; }

        /// <summary>
        /// An explicit nonzero input channel count wins. Otherwise a component with input bits uses
        /// ChannelCount, and one without input bits gets 0. Example: stored 0, BitSizeInput 1 and
        /// ChannelCount 8 give 8.
        /// </summary>
        public int ChannelCountInput
        {
            get
            {
                if (_channelCountInput == 0)
                {
                    if (BitSizeInput == 0)
                    {
                        return _channelCountInput;
                    }

                    return ChannelCount;
                }

                return _channelCountInput;
            }

            set => _channelCountInput = value;
        }

        /// <summary>
        /// Mirrors ChannelCountInput for the output side, keyed on BitSizeOutput instead.
        /// </summary>
        public int ChannelCountOutput
        {
            get
            {
                if (_channelCountOutput == 0)
                {
                    if (BitSizeOutput == 0)
                    {
                        return _channelCountOutput;
                    }

                    return ChannelCount;
                }

                return _channelCountOutput;
            }

            set => _channelCountOutput = value;
        }

        public virtual EVPBusComponentType BusComponentType
        {
            get
            {
                return EVPBusComponentType.Unknown;
            }
        }

        /// <summary>
        /// Derived from the item category string, and any category not listed here maps to Unknown.
        /// </summary>
        public virtual EVPBusType BusType
        {
            get
            {
                switch (ItemData.ItemCategory.Value)
                {
                    case "component300V":
                    case "component200V": return EVPBusType.Vbus;
                    case "componentSLIO":
                    case "componentSLIOCoating":
                    case "componentMicro": return EVPBusType.Sliobus;

                    default: return EVPBusType.Unknown;
                }
            }
        }

        /// <summary>
        /// A missing or unparseable value yields 0, because TryParse sets its out argument to 0 on
        /// failure.
        /// </summary>
        public int S7TypeCode
        {
            get
            {
                int result;
                int.TryParse(ItemData.Definitions.GetValue("s7TypeCode", "value"), out result);
                return result;
            }
        }

        /// <summary>
        /// Setting an equal value returns early and raises nothing. A change notifies observers,
        /// marks the object changed, raises PropertyChanged and then ChangeAddress, in that order.
        /// </summary>
        public virtual int InputStartAddress
        {
            get
            {
                return _inputStartAddress;
            }

            set
            {
                if (_inputStartAddress == value)
                {
                    return;
                }

                _inputStartAddress = value;
                UpdateObservers(EVPObjectAction.Update);
                this.SetObjectAsChanged();
                OnPropertyChanged("InputStartAddress");
                ChangeAddress?.Invoke(this);
            }
        }

        /// <summary>
        /// Last byte used by the inputs. Example: start 10 with 4 bytes gives 13. With no input
        /// bytes the result is one less than the start.
        /// </summary>
        public int InputEndAddress => InputStartAddress + ByteSizeInput - 1;

        public virtual int OutputStartAddress
        {
            get
            {
                return _outputStartAddress;
            }

            set
            {
                if (_outputStartAddress == value)
                {
                    return;
                }

                _outputStartAddress = value;
                UpdateObservers(EVPObjectAction.Update);
                this.SetObjectAsChanged();
                OnPropertyChanged("OutputStartAddress");
                ChangeAddress?.Invoke(this);
            }
        }

        public int OutputEndAddress => OutputStartAddress + ByteSizeOutput - 1;

        public virtual int DiagnosticAddress
        {
            get
            {
                return _diagnosticAddress;
            }

            set
            {
                if (_diagnosticAddress == value)
                {
                    return;
                }

                _diagnosticAddress = value;
                UpdateObservers(EVPObjectAction.Update);
                this.SetObjectAsChanged();
                OnPropertyChanged("DiagnosticAddress");
                ChangeAddress?.Invoke(this);
            }
        }

        /// <summary>
        /// Set from the "isDiagnosticAddress" definition during Load.
        /// </summary>
        public bool IsDiagnosticAddress { get; set; }

        public int VBusTypeCode
        {
            get
            {
                int result;
                int.TryParse(ItemData.Definitions.GetValue("vbusTypeCode", "value"), out result);
                return result;
            }
        }

        /// <summary>
        /// Same parsing rule as VBusTypeCode, so a failed parse gives 0.
        /// </summary>
        public int VBusSizeIdentifier
        {
            get
            {
                int result;
                int.TryParse(ItemData.Definitions.GetValue("vbusIdentifier", "value"), out result);
                return result;
            }
        }

        public int VirtuellDprOutputStartAddress
        {
            get
            {
                return _virtuellDprOutputStartAddress;
            }

            set
            {
                if (_virtuellDprOutputStartAddress == value)
                {
                    return;
                }

                _virtuellDprOutputStartAddress = value;
                OnPropertyChanged("VirtuellDprOutputStartAddress");
            }
        }

        public int VirtuellDprInputStartAddress
        {
            get
            {
                return _virtuellDprInputStartAddress;
            }

            set
            {
                if (_virtuellDprInputStartAddress == value)
                {
                    return;
                }

                _virtuellDprInputStartAddress = value;
                OnPropertyChanged("VirtuellDprInputStartAddress");
            }
        }

        /// <summary>
        /// Any nonzero integer counts as virtual, and a missing or non-numeric value gives false.
        /// </summary>
        public bool IsVirtuellComponent
        {
            get
            {
                int result;
                int.TryParse(ItemData.Configurations.GetValue("isVirtuell", "value"), out result);
                return result != 0;
            }
        }

        public virtual bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsMultiSlotExtension
        {
            get { return false; }
        }

        /// <summary>
        /// True only when the definition parses as a boolean true, such as "true" in any letter
        /// case. Anything else, including "1", gives false.
        /// </summary>
        public bool SupportedAlarming
        {
            get
            {
                bool result;
                return (bool.TryParse(ItemData.Definitions.GetValue("alarms", "value"), out result) && result);
            }
        }

        /// <summary>
        /// Falls back to 40 when the configuration value is missing or not an integer, and
        /// ExchangeData writes that resolved value back.
        /// </summary>
        public int AlarmingOb
        {
            get
            {
                int result;
                if (!int.TryParse(ItemData.Configurations.GetValue("alarmOb", "value"), out result))
                {
                    return 40;
                }

                return result;
            }
        }

        /// <summary>
        /// A change marks the object changed and raises PropertyChanged, but unlike the address
        /// setters it does not notify observers or raise ChangeAddress.
        /// </summary>
        public byte TpaNumber
        {
            get
            {
                return _tpaNumber;
            }

            set
            {
                if (_tpaNumber == value)
                {
                    return;
                }

                _tpaNumber = value;
                this.SetObjectAsChanged();
                OnPropertyChanged("TpaNumber");
            }
        }

        /// <summary>
        /// TPA is supported only for a component in a SLIO CPU device that is not a SLIO coupler.
        /// The device's main PLC must be a master CPU other than this component, with a parameter
        /// class above 20 and OB61 settings. At least one of its master elements must have a
        /// fieldbus configuration that can synchronize with OB6x.
        /// </summary>
        public bool SupportTpa
        {
            get
            {
                if (!(ItemOwner is IVPDevice dev))
                {
                    return false;
                }

                if (dev is IVPCouplerSlioDevice)
                {
                    return false;
                }

                if (!(dev is IVPCpuSlioDevice))
                {
                    return false;
                }

                // A device that implements IVPCpuSlioDevice but is not of the concrete
                // VPCpuSlioDevice type yields null here, so the result is false.
                if (!((dev as VPCpuSlioDevice)?.MainPlc is VPComponentCpuMaster plc) || plc == this)
                {
                    return false;
                }

                if (plc.CpuParameterClass <= 20)
                {
                    return false;
                }

                if (plc.Ob61Settings == null)
                {
                    return false;
                }

                return plc.MasterElements
                    .Select(me => me.FieldbusConfiguration)
                    .Any(fConf => fConf != null && fConf.SupportedSynchronizeWithOb6X);
            }
        }

        /// <summary>
        /// True when either input size is nonzero, so the sizes read from the definitions decide
        /// whether the recalculation touches this direction.
        /// </summary>
        public bool HasInput => BitSizeInput != 0 || ByteSizeInput != 0;

        public bool HasOutput => BitSizeOutput != 0 || ByteSizeOutput != 0;

        public bool IsAnalogComponent =>
            BusComponentType == EVPBusComponentType.VBusAnalogInputComponent
            || BusComponentType == EVPBusComponentType.VBusAnalogOutputComponent
            || BusComponentType == EVPBusComponentType.VBusAnalogInOutComponent;

        public bool IsDigitalComponent =>
            BusComponentType == 0
            || BusComponentType == EVPBusComponentType.VBusDigitalOutputComponent
            || BusComponentType == EVPBusComponentType.VBusDigitalInOutComponent;

        public virtual bool IsMandatory
        {
            get { return false; }
        }
        #endregion

        #region constructor/destructor
        /// <summary>
        /// Load runs from this base constructor, so values are read before any derived constructor
        /// body runs, and derived overrides of the virtual size properties are called at that
        /// point.
        /// </summary>
        protected VPBusComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Paired with UnregisterCommands in OnDispose.
            VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);
            // Zeroes the sizes and channel count, so any value missing from the definitions stays
            // 0 after Load.
            SetDefaultSettingsAndValues();
            Load();
        }

        private void SetDefaultSettingsAndValues()
        {
            _tpaNumber = 0;
            ByteSizeInput = 0;
            ByteSizeOutput = 0;
            BitSizeInput = 0;
            BitSizeOutput = 0;
            ChannelCount = 0;
        }

        protected override void OnDispose()
        {
            VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            base.OnDispose();
        }

        private void Load()
        {
            IsDiagnosticAddressRequired();
            ReadInformationFromDbComponents();
            // Addresses and the TPA number are written to the fields directly rather than through
            // the setters, so loading raises no ChangeAddress, observer or change-tracking
            // notifications.
            ReadStartAndDiagnosticAddressFromDb();
            ReadTpaNumberFromDb();
        }

        /// <summary>
        /// read the tpa number for alarming over tpa from db.
        /// </summary>
        private void ReadTpaNumberFromDb()
        {
            // byte.TryParse rejects non-numbers and values outside 0 to 255, which leaves the
            // current value, 0 after the defaults.
            if (byte.TryParse(ItemData.Configurations.GetValue("tpaNumber", "value"), out byte result))
            {
                _tpaNumber = result;
            }
        }

        /// <summary>
        /// calculate the size of the byte address for input and output.
        /// </summary>
        protected void CalculateSizeInputAndOutput()
        {
            // Analog V-bus components keep the sizes from their definitions. Non-analog components
            // and every SLIO component get sizes scaled by channel count.
            if (!IsAnalogComponent || BusType == EVPBusType.Sliobus)
            {
                if (HasInput)
                {
                    // The byte size must be computed before BitSizeInput is overwritten, because
                    // both calls take the original per-channel bit size.
                    ByteSizeInput = CalculateByteAddressSize(BitSizeInput, ChannelCountInput);
                    BitSizeInput = CalculateBitAddressSize(BitSizeInput, ChannelCountInput);
                }
            }

            if (!IsAnalogComponent || BusType == EVPBusType.Sliobus)
            {
                if (HasOutput)
                {
                    ByteSizeOutput = CalculateByteAddressSize(BitSizeOutput, ChannelCountOutput);
                    BitSizeOutput = CalculateBitAddressSize(BitSizeOutput, ChannelCountOutput);
                }
            }
        }

        private void ReadStartAndDiagnosticAddressFromDb()
        {
            // A missing or unparseable start address leaves its field at the current value.
            if (int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out int value))
            {
                _inputStartAddress = value;
            }

            if (int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out value))
            {
                _outputStartAddress = value;
            }

            // When no diagnostic address parses, the current value is kept but is never left
            // negative.
            if (!int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out value))
            {
                if (_diagnosticAddress < 0)
                {
                    _diagnosticAddress = 0;
                }
            }
            else
            {
                _diagnosticAddress = value;
            }
        }

        /// <summary>
        /// Calculate the byte address size.
        /// </summary>
        /// <param name="bitSize">The bit size.</param>
        /// <param name="channelCountAdditional">The additional channel count.</param>
        /// <returns>The new size</returns>
        private int CalculateByteAddressSize(int bitSize, int channelCountAdditional)
        {
            // Rounds a per-channel bit size to bytes and then scales it by channel count. Under 8
            // bits takes one byte, and 8 or more uses integer division, so 12 bits give 1 byte.
            // Example: 16 bits with ChannelCount 4 give 2 × 4 = 8 bytes.
            int byteAddressSize = 0;

            if (bitSize <= 0)
            {
                return byteAddressSize;
            }

            if (bitSize >= 8)
            {
                byteAddressSize = bitSize / 8;
            }

            if ((bitSize > 0) && (bitSize < 8))
            {
                byteAddressSize = 1;
            }

            // ChannelCount takes priority, and the direction-specific count is used only when
            // ChannelCount is 0. When both are 0 the unscaled size is returned.
            if (ChannelCount != 0)
            {
                byteAddressSize = byteAddressSize * ChannelCount;
            }
            else if (channelCountAdditional > 0)
            {
                byteAddressSize = byteAddressSize * channelCountAdditional;
            }

            return byteAddressSize;
        }

        /// <summary>
        /// Calculate the bit address size.
        /// </summary>
        /// <param name="bitSize">The bit size.</param>
        /// <param name="channelCountAdditional">The additional channel count.</param>
        /// <returns>The new size</returns>
        private int CalculateBitAddressSize(int bitSize, int channelCountAdditional)
        {
            // Uses the same scaling rule as the byte calculation but without rounding. Example: 1
            // bit with ChannelCount 0 and a channel count of 16 for the direction gives 16 bits.
            int bitAddressSize = bitSize;

            if (ChannelCount != 0)
            {
                bitAddressSize = bitSize * ChannelCount;
            }
            else if (channelCountAdditional > 0)
            {
                bitAddressSize = bitSize * channelCountAdditional;
            }

            return bitAddressSize;
        }

        protected void ReadInformationFromDbComponents()
        {
            // Each value replaces the default only when it is present and numeric. The
            // per-direction channel counts must be set before CalculateSizeInputAndOutput reads
            // them below.
            if (int.TryParse(ItemData.Definitions.GetValue("bitSizeInput", "value"), out int value))
            {
                BitSizeInput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeInput", "value"), out value))
            {
                ByteSizeInput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("bitSizeOutput", "value"), out value))
            {
                BitSizeOutput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeOutput", "value"), out value))
            {
                ByteSizeOutput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("bitSizeChannel", "value"), out value))
            {
                BitSizeChannel = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("byteSizeChannel", "value"), out value))
            {
                ByteSizeChannel = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("channelCount", "value"), out value))
            {
                ChannelCount = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("channelCountInput", "value"), out value))
            {
                ChannelCountInput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("channelCountOutput", "value"), out value))
            {
                ChannelCountOutput = value;
            }

            if (int.TryParse(ItemData.Definitions.GetValue("varClass", "value"), out value))
            {
                VarClass = value;
            }

            // Overwrites the byte and bit sizes just read with channel-scaled values, treating the
            // bit sizes as per-channel values.
            CalculateSizeInputAndOutput();
        }

        /// <summary>This function check whether the diagnostic address is required for this component or not.
        /// In the xml the value 1 means required. </summary>
        private void IsDiagnosticAddressRequired()
        {
            // Only a parsed 1 marks the address as required, and other numbers set false. A
            // missing or non-numeric value leaves the property untouched.
            if (int.TryParse(ItemData.Definitions.GetValue("isDiagnosticAddress", "value"), out int value))
            {
                IsDiagnosticAddress = value == 1;
            }
        }

        /// <summary> The type attribute of the item.
        /// For gsd, esi and gsdml modules the value is the gsd module type from the definitions.
        /// </summary>
        /// <returns>The item type or the gsd module type.</returns>
        protected string GetTypeAttribute()
        {
            // Only the three GSD-style module types are redirected to the definition value, and
            // every other type is returned as it is.
            string itemType = ItemData.ItemType.Value;

            if (itemType == "moduleGsd" || itemType == "moduleEsi" || itemType == "moduleGsdml")
            {
                itemType = ItemData.Definitions.GetValue("gsdModuleType", "value");
            }

            return itemType;
        }

        /// <inheritdoc />
        /// <summary>This function extended the VPItem function and saves the rack, slot, start and diagnostic addresses, alarm OB and TPA number.</summary>
        public override bool ExchangeData()
        {
            // The base exchange runs first, and its result is returned unchanged regardless of the
            // writes below.
            bool result = base.ExchangeData();

            ItemData.Configurations.SetValue("rackNo", "value", (uint)RackNumber);
            ItemData.Configurations.SetValue("slotNo", "value", (uint)SlotNumber);
            ItemData.Configurations.SetValue("inputStartAddress", "value", (uint)InputStartAddress);
            ItemData.Configurations.SetValue("outputStartAddress", "value", (uint)OutputStartAddress);
            ItemData.Configurations.SetValue("diagnosticAddress", "value", (uint)DiagnosticAddress);
            // AlarmingOb is written in its resolved form, so a missing value is persisted as 40.
            ItemData.Configurations.SetValue("alarmOb", "value", AlarmingOb);
            ItemData.Configurations.SetValue("tpaNumber", "value", TpaNumber);
            return result;
        }

        /// <summary>
        /// Lets another component raise this component's ChangeAddress event with itself as the
        /// sender.
        /// </summary>
        public void SetAddressChange(IVPComponent sender)
        {
            ChangeAddress?.Invoke(sender);
        }

        #endregion

        #region Implementation of IVPCommandExecuter

        /// <summary>
        /// Null when no generated command is flagged as the main command.
        /// </summary>
        public IVPCommand MainCommand
        {
            get
            {
                return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand);
            }
        }

        public virtual IVPCommands Commands
        {
            get
            {
                // The factory runs once, and later calls return the cached collection.
                return _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this));
            }
        }

        /// <summary>
        /// A null command and the export and label-printing commands are never executable, and any
        /// unlisted command defaults to executable.
        /// </summary>
        public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            bool result = false;

            if (command == null)
            {
                return false;
            }

            switch (command.Identifier.Name)
            {
                case VPComponent.EXPORT_CP_HW_WLD:
                case "labelPrinting":
                    break;

                case VPComponent.CUT_COMPONENT_COMMAND_PARAMETER:
                case VPComponent.COPY_COMPONENT_COMMAND_PARAMETER:
                    // Cut and copy also exclude slot 500.
                    result = CheckDeleteComponentCommand() && (SlotNumber != 500);
                    break;

                case VPComponent.DELETE_COMPONENT_COMMAND_PARAMETER:
                case VPComponent.DELETE_COMPONENT_SILENTLY_COMMAND_PARAMETER:
                    result = CheckDeleteComponentCommand();
                    break;

                case VPComponent.SM_DIAGNOSTIC_COMMAND_PARAMETER:
                    result = CheckSmDiagnosticCommand();
                    break;

                default:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Unknown command names are forwarded to the event manager's OnItemAction, and nothing
        /// happens when no event manager exists.
        /// </summary>
        public virtual void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
            {
                return;
            }

            switch (command.Identifier.Name)
            {
                case VPComponent.CUT_COMPONENT_COMMAND_PARAMETER:
                    ExecuteCutComponentCommand();
                    break;

                case VPComponent.COPY_COMPONENT_COMMAND_PARAMETER:
                    ExecuteCopyComponentCommand();
                    break;

                case VPComponent.DELETE_COMPONENT_COMMAND_PARAMETER:
                    // Deletion runs only if the component is deletable and the handler registered
                    // under this identifier returns true. The handler is invoked with this
                    // component and false.
                    if (CheckDeleteComponentCommand() && VPDynamicEventManager.Instance.InvokeHandler<bool>(VPBindingManager.Instance, "{05FB7B86-7EB0-42F8-9911-97D921E7DD6C}", new object[] { new List<IVPItem> { this }, false }))
                    {
                        ExecuteDeleteComponentCommand(false);
                    }

                    break;

                case VPComponent.DELETE_COMPONENT_SILENTLY_COMMAND_PARAMETER:
                    // Skips both the deletability check and the handler call.
                    ExecuteDeleteComponentCommand(false);
                    break;

                default:
                    VPBindingManager.Instance.ModelViewManager.EventManager?.OnItemAction(this, command);
                    break;
            }
        }

        internal void ExecuteCutComponentCommand()
        {
            // Copy runs first, which also writes the current values into the configuration. The
            // delete then depends on the same handler as the delete command, this time invoked
            // with true.
            this.ExecuteCopyComponentCommand();
            if (VPDynamicEventManager.Instance.InvokeHandler<bool>
                (VPBindingManager.Instance,
                    "{05FB7B86-7EB0-42F8-9911-97D921E7DD6C}", new object[] { new List<IVPItem> { this }, true }))
            {
                this.ExecuteDeleteComponentCommand(false);
            }
        }

        internal void ExecuteCopyComponentCommand()
        {
            // Writes the current addresses and settings into the configuration so the clipboard
            // copy reflects them. The filter leaves the "variables" configuration out of the copy.
            ExchangeData();
            VPBindingManager.Instance.Clipboard.Copy(new VPComponentCopyPasteWrapper(this), (configName) => configName != "variables");
        }

        private bool CheckDeleteComponentCommand()
        {
            // A CPU, a component in slot 0 or a mandatory component cannot be deleted, cut or
            // copied.
            return !(this is ICmpCpu)
                   && SlotNumber != 0
                   && !IsMandatory;
        }

        private bool CheckSmDiagnosticCommand()
        {
            // SM diagnostics are offered only for a non-CPU component outside slot 0 whose owner
            // is a communication manager owner.
            if ((this is ICmpCpu) || SlotNumber == 0)
            {
                return false;
            }

            return ItemOwner is IVPCommunicationManagerOwner;
        }

        protected void ExecuteDeleteComponentCommand(bool withQuestion)
        {
            // A component not owned by a device is left untouched.
            if (!(ItemOwner is IVPDevice dev))
            {
                return;
            }

            try
            {
                // Observers are told of the delete only when the device reports a successful
                // removal.
                bool result = dev.RemoveComponent(this, true, withQuestion);
                if (result)
                {
                    IVPIElemFieldbusMaster elem = this.Elements.OfType<IVPIElemFieldbusMaster>().FirstOrDefault();
                    // If the element has no fieldbus configuration, nothing is deregistered.
                    elem?.FieldbusConfiguration?.DeregisterSdbManager();
                    UpdateObservers(EVPObjectAction.Delete);
                }
            }
            catch (Pelnolia.VPSystem.VPException.VPSystemException sysex)
            {
                // Only VPSystemException is handled here, by logging and showing it, and other
                // exceptions propagate to the caller.
                VPLoggingFunctions.Error(this, sysex.Message);
                sysex.ShowError();
            }
        }

        #endregion
    }
}
