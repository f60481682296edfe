using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPLabelPrinting;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// Class: VPElementBasicIo.
    /// </summary>
    /// <seealso cref="VPSystem.VPObjects.VPElement" />
    /// <seealso cref="VPSystem.VPObjects.VPElements.IVPElementIo" />
    public class VPElementBasicIo : VPElement, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IVPExchangeable, IVPElementIo
    {
        /// <summary>
        /// Factory creator that builds this element only for data whose type, base type and group
        /// match exactly. Anything else, including null data, returns null so other creators can
        /// handle it.
        /// </summary>
        private class VPElementBasicIoCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                {
                    return null;
                }

                // All three values must match, and the comparisons are case-sensitive.
                if (data.ItemType.Value == "elementIo" && data.ItemBaseType.Value == "elementIo" && data.ItemGroup.Value == "IO")
                {
                    return new VPElementBasicIo(ownerDevice, data, ownerProject);
                }

                return null;
            }
        }

        #region Fields

        /// <summary>
        ///     The input startAdress
        /// </summary>
        private int _inputStartAdress;

        /// <summary>
        ///     The output startAdress
        /// </summary>
        private int _outputStartAdress;

        private int _diagnosticAddress;

        private IVPCommands _commands;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Registers the <see cref="VPElementBasicIo.VPElementBasicIoCreator"/>.
        /// </summary>
        /// <returns>The result form <see cref="VPElementFactory.RegisterCreator(VPElementFactoryCreator)"/>.</returns>
        public static bool RegisterCreator() => VPElementFactory.Instance.RegisterCreator(new VPElementBasicIoCreator());

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the Element parameter.
        /// </summary>
        /// <value>
        /// Element parameter.
        /// </value>
        public IElemParameter ElemParameter => SubItems.Cast<VPElement>().FirstOrDefault(item => item is IElemParameter) as IElemParameter;


        /// <summary>
        /// Gets the first sub item that implements IElemVariables, or null if there is none.
        /// </summary>
        public IElemVariables ElemVariables => SubItems.Cast<VPElement>().FirstOrDefault(item => item is IElemVariables) as IElemVariables;

        /// <summary>
        /// Gets the label layout.
        /// </summary>
        /// <value>
        /// The label layout.
        /// </value>
        public VPLabelLayoutInfo LabelLayoutInfo { get; private set; }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>The category.</value>
        public string Category { get; set; }

        /// <summary>
        /// Gets the bus component code.
        /// </summary>
        /// <value>The bus component code.</value>
        public EVPBusComponentType BusComponentType { get; set; }

        /// <summary>
        /// Gets the child slot.
        /// </summary>
        /// <value>The child slot.</value>
        public int ChildSlot { get; set; }

        /// <summary>
        /// Gets the type code od vbus.
        /// </summary>
        /// <value>The type code od vbus.</value>
        public int VBusTypeCode { get; set; }

        /// <summary>
        /// Gets the var class.
        /// </summary>
        /// <value>The var class.</value>
        public int VarClass { get; set; }

        /// <summary>
        ///     Gets or sets the bit size input.
        /// </summary>
        /// <value>
        ///     The bit size input.
        /// </value>
        public int BitSizeInput { get; set; }

        /// <summary>
        ///     Gets or sets the byte size input.
        /// </summary>
        /// <value>
        ///     The byte size input.
        /// </value>
        public int ByteSizeInput { get; set; }

        /// <summary>
        ///     Gets or sets the byte size output.
        /// </summary>
        /// <value>
        ///     The byte size output.
        /// </value>
        public int ByteSizeOutput { get; set; }


        /// <summary>
        ///     Gets or sets the bit size output.
        /// </summary>
        /// <value>
        ///     The bit size output.
        /// </value>
        public int BitSizeOutput { get; set; }

        /// <summary>
        ///     Gets or sets the ByteSize of channel.
        /// </summary>
        /// <value>
        ///     The size of byte of channel.
        /// </value>
        public int ByteSizeChannel { get; set; }

        /// <summary>
        ///     Gets or sets the ChannelCountOutput.
        /// </summary>
        /// <value>
        ///     The number of output channels.
        /// </value>
        public int ChannelCountOutput { get; set; }

        /// <summary>
        ///     Gets or sets the ChannelCountInput.
        /// </summary>
        /// <value>
        ///     The number of input channels.
        /// </value>
        public int ChannelCountInput { get; set; }

        /// <summary>
        /// Gets the boolean value if this item is visible
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets the interface name.
        /// </summary>
        /// <value>The interface name.</value>
        public string InterfaceName
        {
            get { return string.Empty; }
        }

        /// <summary>
        ///     Gets or sets the input startAdress.
        /// </summary>
        /// <value>
        ///     The input startAdress.
        /// </value>
        public int InputStartAdress
        {
            get { return _inputStartAdress; }
            set
            {
                _inputStartAdress = value;
                OnPropertyChanged("InputStartAdress");
            }
        }

        /// <summary>
        ///     Gets the input end adress.
        /// </summary>
        /// <value>
        ///     The input end adress.
        /// </value>
        public int InputEndAdress
        {
            // Inclusive end address. For example, start 10 with 4 bytes gives 13. With zero bytes
            // the end is one below the start.
            get { return InputStartAdress + ByteSizeInput - 1; }
        }

        /// <summary>
        ///     Gets or sets the output startAdress.
        /// </summary>
        /// <value>
        ///     The output startAdress.
        /// </value>
        public int OutputStartAdress
        {
            get { return _outputStartAdress; }
            set
            {
                _outputStartAdress = value;
                OnPropertyChanged("OutputStartAdress");
            }
        }

        /// <summary>
        ///     Gets the output end adress.
        /// </summary>
        /// <value>
        ///     The output end adress.
        /// </value>
        public int OutputEndAdress
        {
            // Inclusive end address. For example, start 20 with 2 bytes gives 21.
            get { return OutputStartAdress + ByteSizeOutput - 1; }
        }

        public int DiagnosticAddress
        {
            get
            {
                return _diagnosticAddress;
            }
            set
            {
                _diagnosticAddress = value;
                OnPropertyChanged("DiagnosticAddress");
            }
        }

        /// <summary>
        /// Gets the display caption.
        /// </summary>
        /// <value>
        /// The display caption.
        /// </value>
        public string Caption
        {
            get { return ItemData.Configurations.Name; }
        }

        /// <summary>
        /// Gets/privately sets the interface designation
        /// </summary>
        public string InterfaceDesignation { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the module order information.
        /// </summary>
        public string ModuleOrderInfo { get; } = string.Empty;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Commands are registered before Load runs, so the registration sees the object before its
        /// sizes and addresses are read.
        /// </summary>
        protected VPElementBasicIo(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
        {
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);
            }
            // Load must run in the constructor so that sizes and addresses are set before any
            // binding reads them.
            this.Load();
        }

        #endregion Constructors

        /// <summary>
        /// Unregisters commands and disposes the variables configuration before the base dispose
        /// runs.
        /// </summary>
        protected override void OnDispose()
        {
            if (VPBindingManager.Instance.ModelViewManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            }
            if (this.ElemVariables != null && this.ElemVariables.VariablesConfiguration != null)
            {
                this.ElemVariables.VariablesConfiguration.Dispose();
            }
            base.OnDispose();
        }

        #region Methods

        /// <summary>
        /// Loads this instance.
        /// </summary>
        private void Load()
        {
            // Reused as the parse target for each value. A failed parse leaves the matching
            // property unchanged, at its default of zero.
            int sizeValue = 0;

            this.Category = this.ItemData.ItemCategory.Value;

            if (int.TryParse(this.ItemData.Definitions.GetValue("vbusTypeCode", "value"), out sizeValue))
            {
                this.VBusTypeCode = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("varClass", "value"), out sizeValue))
            {
                this.VarClass = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("bitSizeInput", "value"), out sizeValue))
            {
                this.BitSizeInput = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("bitSizeOutput", "value"), out sizeValue))
            {
                this.BitSizeOutput = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("channelCountInput", "value"), out sizeValue))
            {
                this.ChannelCountInput = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("channelCountOutput", "value"), out sizeValue))
            {
                this.ChannelCountOutput = sizeValue;
            }

            if (int.TryParse(this.ItemData.Definitions.GetValue("byteSizeChannel", "value"), out sizeValue))
            {
                this.ByteSizeChannel = sizeValue;
            }

            // Defaults to visible when "isVisible" is missing or not numeric. Any nonzero number
            // means visible.
            this.IsVisible = true;
            if (int.TryParse(this.ItemData.Definitions.GetValue("isVisible", "value"), out sizeValue))
            {
                this.IsVisible = (sizeValue != 0);
            }

            if (int.TryParse(this.ItemData.Configurations.GetValue("childModulNo", "value"), out sizeValue))
            {
                this.ChildSlot = sizeValue;
            }

            // Taken from Definitions here, but Exchange writes it to Configurations.
            this.InterfaceDesignation = this.ItemData.Definitions.GetValue("interfaceDesignation", "value");

            // The backing fields are written directly so that no property change notifications are
            // raised during loading.
            if (!int.TryParse(this.ItemData.Configurations.GetValue("inputStartAddress", "value"),
                out this._inputStartAdress))
            {
                this._inputStartAdress = 0;
            }

            if (!int.TryParse(this.ItemData.Configurations.GetValue("outputStartAddress", "value"),
                out this._outputStartAdress))
            {
                this._outputStartAdress = 0;
            }

            if (!int.TryParse(this.ItemData.Configurations.GetValue("diagnosticAddress", "value"), out this._diagnosticAddress))
            {
                this._diagnosticAddress = 0;
            }

            // Input bytes are rounded up. For example, 12 bits gives 2 bytes, while 1 to 7 bits
            // gives 1 byte.
            if (this.BitSizeInput > 0)
            {
                if (this.BitSizeInput >= 8)
                {
                    this.ByteSizeInput = this.BitSizeInput/8;
                    if (this.BitSizeInput > (this.ByteSizeInput*8))
                    {
                        this.ByteSizeInput += 1;
                    }
                }

                if (this.BitSizeInput > 0 && this.BitSizeInput < 8)
                {
                    this.ByteSizeInput = 1;
                }
            }

            // Output bytes are rounded up. For example, 12 bits gives 1 and then 2 bytes, 16 bits
            // gives 2, and 3 bits gives 1.
            if (this.BitSizeOutput > 0)
            {
                if (this.BitSizeOutput >= 8)
                {
                    this.ByteSizeOutput = this.BitSizeOutput/8;
                    if (this.BitSizeOutput > (this.ByteSizeOutput*8))
                    {
                        this.ByteSizeOutput += 1;
                    }
                }

                if (this.BitSizeOutput > 0 && this.BitSizeOutput < 8)
                {
                    this.ByteSizeOutput = 1;
                }
            }

            // Extract layout info
            string labelLayout = this.ItemData.Definitions.GetValue("labelLayout", "x_value");
            // XElement.Parse throws on malformed XML, so a bad labelLayout value stops loading.
            this.LabelLayoutInfo = !string.IsNullOrEmpty(labelLayout)
                ? VPLabelLayoutInfo.Deserialize(XElement.Parse(labelLayout))
                : new VPLabelLayoutInfo();
        }

        /// <summary>
        /// Returns the first command marked as the main command, or null if none is marked.
        /// </summary>
        public IVPCommand MainCommand
        {
            get
            {
                foreach (IVPCommand command in this.Commands)
                {
                    if (command.Identifier.IsMainCommand)
                    {
                        return command;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The command list is created lazily once and then cached. This requires ModelViewManager
        /// to be set at the time of first access.
        /// </summary>
        public IVPCommands Commands
        {
            get
            {
                if (_commands == null)
                {
                    _commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);
                }

                return _commands;
            }
        }

        /// <summary>
        /// Every command is reported as executable.
        /// </summary>
        public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execution is handed off to the event manager. When there is no event manager, nothing
        /// happens.
        /// </summary>
        public virtual void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
            {
                VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
            }
        }

        /// <summary>
        /// Exchanges this instance.
        /// </summary>
        /// <returns>Exchange succeeded.</returns>
        public virtual bool Exchange()
        {
            // Writes the computed byte sizes back as well, so the stored sizes reflect the
            // rounding done in Load.
            this.ItemData.Definitions.SetValue("bitSizeInput", "value", this.BitSizeInput);
            this.ItemData.Definitions.SetValue("byteSizeInput", "value", this.ByteSizeInput);
            this.ItemData.Configurations.SetValue("inputStartAddress", "value", this.InputStartAdress);

            this.ItemData.Definitions.SetValue("bitSizeOutput", "value", this.BitSizeOutput);
            this.ItemData.Definitions.SetValue("byteSizeOutput", "value", this.ByteSizeOutput);
            this.ItemData.Configurations.SetValue("outputStartAddress", "value", this.OutputStartAdress);
            this.ItemData.Configurations.SetValue("childModulNo", "value", this.ChildSlot);
            this.ItemData.Configurations.SetValue("diagnosticAddress", "value", this.DiagnosticAddress);
            this.ItemData.Configurations.SetValue("interfaceDesignation", "value", this.InterfaceDesignation);

            if (this.ElemVariables != null && this.ElemVariables.VariablesConfiguration != null)
            {
                this.ElemVariables.VariablesConfiguration.Save();
            }

            if (this.ElemParameter != null && this.ElemParameter.ParameterConfiguration != null)
            {
                this.ElemParameter.ParameterConfiguration.Save();
            }

            // Always reports success, because no step here returns a result.
            return true;
        }

        #endregion
    }
}
