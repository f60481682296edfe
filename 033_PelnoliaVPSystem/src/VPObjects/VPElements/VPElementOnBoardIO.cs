/*
 * Models an on-board input/output module element. On construction it registers its commands with
 * the binding manager's command manager, then reads its classification, sizes, channel counts,
 * visibility, slot and addresses from the item data's definitions and configurations. The bus
 * component type comes from the item type, and byte sizes are rounded up from bit sizes, which
 * gives the end addresses. Changing an address notifies observers and raises a property change.
 * Exchange writes the three addresses back to the configuration and saves any variables and
 * parameter sub-elements; a nested creator registered with the element factory builds this element
 * for two classifications.
 */
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPLabelPrinting;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{
  /// <summary>
  /// On Board Input/Output element
  /// </summary>  
  public class VPElementOnBoardIO : VPElement, IVPCommandExecuter, IVPExchangeable, IVPLabelPrintable, IVPOnboardElement, IVPElementIo
  {
    #region fields
    /// <summary>
    /// Backing fields for the three addresses; Load writes them directly, so loading raises no
    /// notifications, while the public setters do.
    /// </summary>
    private int _inputStartAdress;
    private int _outputStartAdress;
    private int _diagnosticAddress;

    #endregion


    public static bool RegisterCreator()
    {
      // Registers the nested creator so the element factory can build this type from matching item
      // data; returns whatever the factory's registration reports.
      return VPElementFactory.Instance.RegisterCreator(new VPElementOnBoardDIOCreator());
    }


    public IElemParameter ElemParameter
    {
      // Returns the first sub-item implementing IElemParameter, or null if there is none; Cast
      // throws if any sub-item is not a VPElement.
      get { return SubItems.Cast<VPElement>().FirstOrDefault(item => item as IElemParameter != null) as IElemParameter; }
    }

    public IElemVariables ElemVariables
    {
      // Same lookup for the variables sub-element: the first IElemVariables among the sub-items,
      // or null.
      get { return SubItems.Cast<VPElement>().FirstOrDefault(item => item as IElemVariables != null) as IElemVariables; }
    }

    /// <summary>
    /// Label printing information
    /// </summary>
    public VPLabelLayoutInfo LabelLayoutInfo { get; private set; }

    public string Category { get; set; }

    public string InterfaceDesignation { get; private set; } = string.Empty;


    public EVPBusComponentType BusComponentType { get; set; }

    public int ChildSlot { get; set; }

    public int VBusTypeCode { get; set; }

    public int VarClass { get; set; }

    public int BitSizeInput { get; set; }

    public int ByteSizeInput { get; set; }

    public int ByteSizeOutput { get; set; }

    public int BitSizeOutput { get; set; }

    public int ByteSizeChannel { get; set; }

    public int ChannelCountOutput { get; set; }

    public int ChannelCountInput { get; set; }

    public bool IsVisible { get; set; }

    public string InterfaceName
    {
      get { return string.Empty; }
    }

    public int InputStartAdress
    {
      get { return _inputStartAdress; }
      // Each assignment notifies observers with DataChanged and then raises PropertyChanged, even
      // when the value is unchanged.
      set
      {
        _inputStartAdress = value;
        UpdateObservers(EVPObjectAction.DataChanged);
        OnPropertyChanged("InputStartAdress");
      }
    }

    public int InputEndAdress
    {
      // Last input byte address: start 10 with ByteSizeInput 2 gives 10 + 2 - 1 = 11; with zero
      // input bytes the result is one below the start.
      get { return (InputStartAdress + ByteSizeInput) - 1; }
    }

    public int OutputStartAdress
    {
      get { return _outputStartAdress; }
      set
      {
        _outputStartAdress = value;
        UpdateObservers(EVPObjectAction.DataChanged);
        OnPropertyChanged("OutputStartAdress");
      }
    }

    public int OutputEndAdress
    {
      // Last output byte address, computed like InputEndAdress; with no output bytes it is one
      // below the start address.
      get { return (OutputStartAdress + ByteSizeOutput) - 1; }
    }

    public int DiagnosticAddress
    {
      get { return _diagnosticAddress; }
      set
      {
        _diagnosticAddress = value;
        UpdateObservers(EVPObjectAction.DataChanged);
        OnPropertyChanged("DiagnosticAddress");
      }
    }

    public string Caption
    {
      // The caption is the configuration's name, so it follows renames of the configuration data.
      get { return ItemData.Configurations.Name; }
    }

    public string ModuleOrderInfo
    {
      get { return string.Empty; }
    }


    /// <summary>
    /// Command registration is skipped when no model-view manager exists; Load then fills all
    /// properties from the item data before the icons are set.
    /// </summary>
    protected VPElementOnBoardIO(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      : base(owner, data, ownerProject)
    {
      // register at binding manager
      if (VPBindingManager.Instance.ModelViewManager != null)
        VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this);

      // load data
      Load();

      ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
      ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
    }

    protected override void OnDispose()
    {

      // unregister from binding manager
      if (VPBindingManager.Instance.ModelViewManager != null)
        VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);

      // The variables configuration belongs to the variables sub-element, found through SubItems,
      // and is disposed along with this element.
      if (ElemVariables != null && ElemVariables.VariablesConfiguration != null)
      {
        ElemVariables.VariablesConfiguration.Dispose();
      }

      base.OnDispose();
    }

    private void Load()
    {
      Category = ItemData.ItemCategory.Value;
      // Digital in/out is the default; only the item types elementAIO and elementAI switch to the
      // analog component types.
      BusComponentType = EVPBusComponentType.VBusDigitalInOutComponent;

      string itemType = ItemData.ItemType.Value;
      if (itemType == "elementAIO")
      {
        BusComponentType = EVPBusComponentType.VBusAnalogInOutComponent;
      }
      if (itemType == "elementAI")
      {
        BusComponentType = EVPBusComponentType.VBusAnalogInputComponent;
      }

      // Each definition is applied only if it parses as an integer, so a missing or malformed
      // value keeps the property's current value, which is zero on a new element.
      int intValue = 0;

      if (int.TryParse(ItemData.Definitions.GetValue("vbusTypeCode", "value"), out intValue))
        VBusTypeCode = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("varClass", "value"), out intValue))
        VarClass = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("bitSizeInput", "value"), out intValue))
        BitSizeInput = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("bitSizeOutput", "value"), out intValue))
        BitSizeOutput = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("channelCountInput", "value"), out intValue))
        ChannelCountInput = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("channelCountOutput", "value"), out intValue))
        ChannelCountOutput = intValue;

      if (int.TryParse(ItemData.Definitions.GetValue("byteSizeChannel", "value"), out intValue))
        ByteSizeChannel = intValue;

      IsVisible = true;
      // Stays visible unless isVisible parses to exactly 0; a missing or non-numeric value leaves
      // the element visible.
      if (int.TryParse(ItemData.Definitions.GetValue("isVisible", "value"), out intValue) && intValue == 0)
        IsVisible = false;

      // The child slot comes from the configurations, not from the definitions like the sizes
      // above.
      if (int.TryParse(ItemData.Configurations.GetValue("childModulNo", "value"), out intValue))
        ChildSlot = intValue;


      // Taken as returned by the definitions, with no parsing or default.
      InterfaceDesignation = ItemData.Definitions.GetValue("interfaceDesignation", "value");

      // set start address
      if (!int.TryParse(ItemData.Configurations.GetValue("inputStartAddress", "value"), out _inputStartAdress))
        _inputStartAdress = 0;

      // A failed parse leaves the address at 0, the same as for the input address above.
      if (!int.TryParse(ItemData.Configurations.GetValue("outputStartAddress", "value"), out _outputStartAdress))
        _outputStartAdress = 0;

      if (!int.TryParse(ItemData.Configurations.GetValue("diagnosticAddress", "value"), out _diagnosticAddress))
        _diagnosticAddress = 0;


      // bitsize -> bytesize
      if (BitSizeInput > 0)
      {
        // Bits are converted to bytes rounding up: 12 bits gives 12 / 8 = 1, and because 12 > 8
        // one byte is added, making 2; 16 bits gives exactly 2; any positive size below 8 bits
        // takes one byte.
        if (BitSizeInput >= 8)
        {
          ByteSizeInput = BitSizeInput / 8;
          if (BitSizeInput > (ByteSizeInput * 8))
            ByteSizeInput += 1;
        }
        if (BitSizeInput > 0 && BitSizeInput < 8)
          ByteSizeInput = 1;
      }

      // Same rounding for outputs; a bit size of zero or less leaves ByteSizeOutput at its current
      // value.
      if (BitSizeOutput > 0)
      {
        if (BitSizeOutput >= 8)
        {
          ByteSizeOutput = BitSizeOutput / 8;
          if (BitSizeOutput > (ByteSizeOutput * 8))
            ByteSizeOutput += 1;
        }
        if (BitSizeOutput > 0 && BitSizeOutput < 8)
          ByteSizeOutput = 1;
      }
      // label layout
      var labelLayout = ItemData.Definitions.GetValue("labelLayout", "x_value");
      // The layout is stored as an XML string; an absent or empty value gives a default layout,
      // otherwise the string is parsed, and XElement.Parse throws on malformed XML.
      LabelLayoutInfo = !string.IsNullOrEmpty(labelLayout) ? VPLabelLayoutInfo.Deserialize(System.Xml.Linq.XElement.Parse(labelLayout)) : new VPLabelLayoutInfo();
    }

    #region IVPCommandsProvider Members
    /// <summary>
    /// main command
    /// </summary>
    public IVPCommand MainCommand
    {
      get
      {
        // Returns the first command flagged as main, or null if none is.
        foreach (IVPCommand cmd in Commands)
        {
          if (cmd.Identifier.IsMainCommand)
            return cmd;
        }

        return null;
      }
    }

    public IVPCommands Commands
    {
      get
      {
        // Commands are generated by the command manager's factory on first access and cached in
        // _commands for later calls.
        if (_commands == null)
          _commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this);

        return _commands;
      }
    }

    #endregion

    #region IVPCommandExecutable Members
    public virtual bool CanExecuteCommand(IVPCommand command, object parameter)
    {
      // Every command may run; subclasses can override to restrict this.
      return true;
    }

    /// <summary>
    /// Execution is only forwarded to the event manager as an item action; without an event manager
    /// nothing happens.
    /// </summary>
    public virtual void ExecuteCommand(IVPCommand command, object parameter)
    {
      // pass on to global event manager
      if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
        VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
    }

    #endregion


    public bool Exchange()
    {
      // Writes the current addresses back to the configuration as unsigned values, so changes made
      // through the setters are persisted.
      ItemData.Configurations.SetValue("inputStartAddress", "value", (uint)_inputStartAdress);
      ItemData.Configurations.SetValue("outputStartAddress", "value", (uint)_outputStartAdress);
      ItemData.Configurations.SetValue("diagnosticAddress", "value", (uint)_diagnosticAddress);

      // save to element variable/parameter configuration if available
      if (ElemVariables != null && ElemVariables.VariablesConfiguration != null)
      {
        // Exchanging this element also saves its variables and parameter sub-element
        // configurations when they exist; the method reports true in every case.
        ElemVariables.VariablesConfiguration.Save();
      }

      if (ElemParameter != null && ElemParameter.ParameterConfiguration != null)
      {
        ElemParameter.ParameterConfiguration.Save();
      }

      return true;
    }

    #region commands
    private IVPCommands _commands;

    #endregion

    #region creator
    /// <summary>
    /// Digital In Output Module creator
    /// </summary>
    private class VPElementOnBoardDIOCreator : VPElementFactoryCreator
    {
      /// <summary>
      /// Create item
      /// </summary>
      public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
      {
        // create a new element
        if (data == null)
          return null;

        // Accepts item class element with base type elementSM in group IO, or base type elementFM
        // in group FM; anything else returns null.
        if (data.ItemClass.Value == "element" && data.ItemBaseType.Value == "elementSM" &&
            data.ItemGroup.Value == "IO")
        {
          return new VPElementOnBoardIO(ownerDevice, data, ownerProject);
        }

        if (data.ItemClass.Value == "element" && data.ItemBaseType.Value == "elementFM" &&
            data.ItemGroup.Value == "FM")
        {
          return new VPElementOnBoardIO(ownerDevice, data, ownerProject);
        }

        return null;
      }
    }

    #endregion
  }
}
