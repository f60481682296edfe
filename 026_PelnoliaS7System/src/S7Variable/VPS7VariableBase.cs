using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Extension.Notification;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Notification;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Factory;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions.Xml;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
  /// <summary>
  /// This class represent the basic structure of all s7 variables within the
  /// VDProject-Platform.
  /// The class has some virtual functions so that we don´t need to override every
  /// function when creating a new variables class.
  /// Inside the overrides we can call the virtual function in the base class to keep
  /// the original implementation.
  /// </summary>
  public class VPS7VariableBase : VPObject, IVPS7Variable, IVPAddressOwner, IVPS7VariableProperties, IVPVariable, IVPObject, IVPGlobalEventCacheOwner, IDataErrorInfo, IVPProjectVariableNameOwner
  {
    #region Public Static Field

    /// <summary>Value for the default base value of the variable</summary>
    public const int BaseValueIndex = -1;

    #endregion

    #region Protected Fields

    /// <summary>
    /// The actual value and its containing values for the simulation
    /// </summary>
    protected readonly ConcurrentDictionary<int, IVPS7VariableValue> ActualValueCollection = new ConcurrentDictionary<int, IVPS7VariableValue>();

    /// <summary>Is the variable in diposing flow</summary>
    protected bool IsDiposing;
    #endregion

    #region Private Fields

    private bool _allowAddressEditing;
    private bool _removeable;
    private bool _isDataTypeEditable;
    private string _varType;
    private string _comment;
    private string _name;
    private IVPS7AddressInfo _addressInfo;
    private EVPS7VariableOperandType _operandType;
    private bool _isEmptyVariable;
    private EVPItemStatus _status;
    private EVPS7VariableValueDisplayFormat _displayFormat;
    private Guid _id;
    private VPS7DataType _dataType;
    private string _error;
    private bool _availabilityVisu;
    private EVPOpcUaOpcUaAvailability _availabilityOpcUa;
    private string _opcUaNodeId;

    private IVPS7VariableOwner _ownerTableReference;

    #endregion

    #region Construction and Destruction

    public VPS7VariableBase()
    {
      // Construction runs Init, so every new variable starts with an owned data type, a fresh Id,
      // Clean status and the ObjectChanged subscription that OnDispose removes again.
      Init();
    }

    /// <summary>
    /// Executes the event if some requirements are true
    /// </summary>
    protected virtual void OnObjectChangedEventHandler(object sender, EVPStatusChangeType message)
    {
      // No status bookkeeping happens while the variable is detached from an owner or the owner
      // has notifications switched off, so changes made during loading or copying leave Status
      // untouched.
      if (Owner == null || !Owner.NotificationActive)
        return;

      switch (message)
      {
        case EVPStatusChangeType.NameChanged:
        case EVPStatusChangeType.CommentChanged:
          // A variable that is already New only marks its owner as changed; its status stays New.
          if (Status == EVPItemStatus.New)
          {
            Owner.IsChanged = true;
            return;
          }
          // Name or comment changes raised by one of the variable's own value objects are ignored,
          // so only changes to the variable itself move it to New.
          if (ActualValueCollection.Values.Contains(sender as IVPS7VariableValue))
            return;

          Status = EVPItemStatus.New;
          break;
        case EVPStatusChangeType.PathChanged:
          if (Status == EVPItemStatus.New)
            Status = EVPItemStatus.New;

          break;
        case EVPStatusChangeType.ClassicChanged:
          if (Status != EVPItemStatus.New)
            Status = EVPItemStatus.ClassicChanged;
          break;
      }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets whether the specified VPS7Variable have availability for visu. <c>true</c> if [availability visu]; otherwise, <c>false</c>.
    /// </summary>
    public virtual bool AvailabilityVisu
    {
      get
      {
        // Visualization is refused for missing data types, data types whose Capacity is above 4096
        // or whose RankCount is above 1, structures and DATE_AND_TIME. The stored flag is kept, so
        // it shows again once the data type becomes eligible.
        if (DataType == null || DataType.Capacity > 4096 || DataType.RankCount > 1)
          return false;

        if (DataType?.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE)
          return false;

        if (DataType?.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME)
          return false;

        return _availabilityVisu;
      }
      set
      {
        // Setting the same value returns early, so no property change or owner event is raised for
        // a no-op assignment.
        if (_availabilityVisu.Equals(value))
          return;

        _availabilityVisu = value;
        OnPropertyChanged(nameof(AvailabilityVisu));
        OnPropertyChanged(nameof(IsAvailabilityVisuVisible));
        // The owner is told that availability changed. IsAvailabilityVisuVisible is raised as well
        // because its getter can reset the flag.
        VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Availability);
      }
    }

    /// <summary>
    /// Gets whether the specified VPS7Variable have availability for OPC-UA. <c>true</c> if [availability OpcUa]; otherwise, <c>false</c>.
    /// </summary>
    public virtual EVPOpcUaOpcUaAvailability AvailabilityOpcUa
    {
      get => _availabilityOpcUa;
      set
      {
        if (_availabilityOpcUa.Equals(value))
          return;

        _availabilityOpcUa = value;
        OnPropertyChanged(nameof(AvailabilityOpcUa));
        OnPropertyChanged(nameof(IsAvailabilityOpcUaVisible));
        VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Availability);
        // The project owner gets an extra notification only when the variable sits in an owner
        // that belongs to a project.
        if (Owner?.ProjectOwner != null)
          VPDynamicEventManager.Instance.InvokeHandler(Owner.ProjectOwner, "{91610C9A-BEB7-4EC1-BF6C-0F4073D963F0}");
      }
    }

    /// <summary>
    /// Gets or sets the OpcUa NodeId.
    /// </summary>
    /// <remarks>User defined OpcUa NodeId</remarks>
    public virtual string OpcUaNodeId
    {
      get => _opcUaNodeId;
      set
      {
        // This compares by value and also catches the case where both the old and the new value
        // are null, so null to null raises no events.
        if ((_opcUaNodeId != null && _opcUaNodeId.Equals(value)) || _opcUaNodeId == value)
          return;

        _opcUaNodeId = value;
        OnPropertyChanged(nameof(OpcUaNodeId));
        VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.OpcUaNodeId);
        if (Owner?.ProjectOwner != null)
          VPDynamicEventManager.Instance.InvokeHandler(Owner.ProjectOwner, "{303E4706-897C-43F8-9312-AF43FAC433E4}");
      }
    }

    /// <summary>
    /// Gets whether the specified VPS7Variable have visu availability capability. <c>true</c> if [availability visu is visible]; otherwise, <c>false</c>.
    /// </summary>
    public virtual Visibility IsAvailabilityVisuVisible
    {
      get
      {
        if (this.CanSynchronizeDataType())
          return Visibility.Visible;

        // Reading this getter has a side effect: when the data type cannot be synchronized, the
        // visualization flag is forced to false through the setter, which raises the owner event.
        AvailabilityVisu = false;
        return Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Gets whether the specified VPS7Variable have Opc-Ua availability capability. <c>true</c> if [availability OpcUa is visible]; otherwise, <c>false</c>.
    /// </summary>
    public virtual Visibility IsAvailabilityOpcUaVisible
    {
      get
      {
        if (this.CanSynchronizeOpcUaDataType())
          return Visibility.Visible;

        // As with visualization, a data type that cannot be synchronized forces OPC UA
        // availability to NotAvailable when the visibility is read.
        AvailabilityOpcUa = EVPOpcUaOpcUaAvailability.None;
        return Visibility.Collapsed;
      }
    }

    /// <summary>Initializes the specified XML stream</summary>
    void IVPS7Variable.Inititalize(XElement data)
    {
      Initialize(data);
    }

    /// <summary>
    /// Virtual method to encapsulate variable initialization
    /// </summary>
    /// <param name="data">The data.</param>
    protected virtual void Initialize(XElement data)
    {
      // Values are applied through the public setters, so each restored attribute raises the same
      // notifications as a user edit would.
      AvailabilityVisu = data.Attribute("visu").GetBool();
      // An opcua attribute that is missing or unparsable leaves the current OPC UA availability
      // unchanged.
      if (Enum.TryParse(data.Attribute("opcua").GetString(), out EVPOpcUaOpcUaAvailability availabilityOpcUa))
      {
        AvailabilityOpcUa = availabilityOpcUa;
      }
      OpcUaNodeId = data.Attribute("opcuaNodeId").GetString();
    }

    /// <summary>
    /// Releases the IEC datatype.
    /// </summary>
    protected void ReleaseDataType()
    {
      // The variable owns its data type: the old one is disposed and the field is cleared, so a
      // later release does nothing.
      if (_dataType != null)
      {
        _dataType.Dispose();
        _dataType = null;
      }
    }
    
    protected override void OnDispose()
    {
      // IsDiposing is set first so that IVPObject.IsObjectChangeNotificationSuspended reports true
      // while the variable is being torn down.
      IsDiposing = true;
      try
      {
        ObjectChanged -= OnObjectChangedEventHandler;
        VPDynamicEventManager.Instance.UnregisterAll(this);
        ReleaseDataType();
        if (ActualValueCollection != null)
        {
          // Every cached value, the base value and all indexed instance values, is disposed before
          // the collection is emptied.
          foreach (IVPS7VariableValue item in ActualValueCollection.Values)
            item.Dispose();

          ActualValueCollection.Clear();
        }
        // Clearing Owner empties DataContext, so InterfaceType falls back to UserDefined and owner
        // events are no longer raised after disposal.
        Owner = null;
        PdoInfo = null;
        OwnerTableReference = null;
      }
      catch (System.Exception exception)
      {
        // Failures during cleanup are only reported, so the finally block still runs the base
        // disposal.
        VPDebugProvider.Fail(exception.Message);
      }
      finally
      {
        base.OnDispose();
      }
    }
    #endregion

    #region Referenced Properties

    /// <summary>
    /// Gets the VPS7VariableLanguageLoader
    /// </summary>
    protected static IVPLanguageManager LangLoader => VPS7SystemLanguageManager.Instance;

    protected internal bool IsInitializing { get; set; }

    /// <summary>Restricted IEC-name policy</summary>
    /// <remarks>default is Strong</remarks>
    protected EVPRestrictLevel IecNameRestriction { get; set; }
    #endregion

    #region ISSVariable Member
    /// <summary>
    /// Gets or sets a bypass reference to the owner of the variable. That one is used in case of canceled editing mode.
    /// </summary>
    /// <remarks>The owner of the variable or null</remarks>
    public IVPS7VariableOwner OwnerTableReference
    {
      // A reference set explicitly takes precedence; without one, this returns the live owner.
      get => _ownerTableReference ?? Owner;
      set => _ownerTableReference = value;
    }

    /// <summary>
    /// Gets or sets the data context.
    /// It should normally the owner pou or interface.
    /// </summary>
    public virtual IVPS7VariableOwner Owner
    {
      get => DataContext as IVPS7VariableOwner;
      set => DataContext = value;
    }

    /// <summary>The variable in an not extracted xml strem</summary>
    public virtual XElement XData { get; set; }
    /// <summary>
    /// Gets or sets the datatype tag.
    /// </summary>
    public virtual string DataTypeTag
    {
      get => DataType?.TagName;

      set
      {
        // DataType must be non-null here. Comparing before the null check means a null value with
        // an existing tag returns early, and an existing null tag would throw.
        string dataTypeTag = DataType.TagName;
        if (dataTypeTag.Equals(value))
          return;

        if (value == null)
          return;

        // The tag is written into the existing data type instance, so the DataType setter and its
        // release of the old instance are not involved.
        DataType.TagName = value;

        OnPropertyChanged(nameof(DataTypeTag));
        OnPropertyChanged(nameof(DataType));
        // Visibility is raised again because a new tag can change whether visualization is
        // allowed.
        OnPropertyChanged(nameof(IsAvailabilityVisuVisible));
        if (Owner != null)
          VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.DataTypeTag);
      }
    }

    /// <summary>
    /// Gets or sets the datatype as IEC definition
    /// </summary>
    public virtual VPS7DataType DataType
    {
      get => _dataType;
      set
      {
        if (Equals(_dataType, value))
          return;

        // The previous data type is disposed before it is replaced. A caller must not keep using
        // an instance after assigning a different one.
        ReleaseDataType();
        _dataType = value;
      }
    }

    public virtual string Comment
    {
      get => _comment;
      set
      {
        if (Equals(_comment, value))
          return;

        _comment = value;
        OnPropertyChanged(nameof(Comment));
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public virtual string Name
    {
      get => _name;
      set
      {
        if (Equals(_name, value))
          return;

        // PreviousName keeps the untrimmed old name. The new value is trimmed, so a null name
        // throws here. Validation runs before the change notification so that the error properties
        // are current.
        PreviousName = _name;
        _name = value.Trim();
        ValidateVariableName();
        OnPropertyChanged(nameof(Name));
      }
    }

    /// <summary>
    /// Gets or sets the address.
    /// </summary>
    public virtual string Address
    {
      // AddressInfo creates a default address object when none exists, so the address is never
      // null-dereferenced here.
      get => AddressInfo.ToString();
      set
      {
        if (string.Equals(AddressInfo.RawAddress, value))
          return;

        // The raw address text is stored as given; Address reads back the AddressInfo's formatted
        // ToString, which may differ from the raw text.
        AddressInfo.RawAddress = value;

        OnPropertyChanged(nameof(Address));
        OnPropertyChanged(nameof(AddressInfo));
      }
    }

    /// <summary>
    /// Gets the name of the variable table as IEC 61131-3 data type-group.
    /// (VAR, VAR_LOCAL, VAR_INPUT, VAR_OUTPUT,)
    /// </summary>
    public virtual string GroupName
    {
      get => _varType;
      set
      {
        if (Equals(_varType, value))
          return;

        _varType = value;
        OnPropertyChanged(nameof(GroupName));
      }
    }

    /// <summary>
    /// Gets the sequence to make it sortable in visible mode.
    /// </summary>
    public virtual int Sequence { get; set; }

    /// <summary>
    /// Gets the total sum off all assigned datatypes in bytes
    /// </summary>
    public virtual double TotalSizeInByte => DataType.TotalSizeInByte;

    /// <summary>
    /// Gets the actual value of the owner active instance.
    /// </summary>
    public virtual IVPS7VariableValue ActualValue
    {
      get
      {
        // The base value is created on demand from the data type on first read. Without a data
        // type, the result is null.
        IVPS7VariableValue retVal = ActualValueCollection.ContainsKey(BaseValueIndex) ? ActualValueCollection[BaseValueIndex] : null;
        if (retVal == null && DataType != null)
        {
          ActualValueCollection[BaseValueIndex] = VPS7VariableValueFactory.Instance.CreateS7Value(this, DataType.DataTypeSpecification.Type);
          retVal = ActualValueCollection[BaseValueIndex];
        }
        return retVal;
      }
      set
      {
        // Assignment is ignored when no base value can exist, which happens when DataType is null.
        IVPS7VariableValue oldVal = ActualValue;
        if (oldVal == null)
          return;

        if (Equals(oldVal, value))
          return;

        ActualValueCollection[BaseValueIndex] = value;
        OnPropertyChanged(nameof(ActualValue));
      }
    }

    /// <summary>
    /// Indexed instance values are stored under their index; BaseValueIndex (-1) addresses the same
    /// slot that ActualValue uses.
    /// </summary>
    public virtual IVPS7VariableValue this[int actualValueIndex]
    {
      get => ActualValueCollection.ContainsKey(actualValueIndex) ? ActualValueCollection[actualValueIndex] : null;

      set
      {
        // Existing entries are overwritten. The notification names ActualValue for any index,
        // including indexes other than the base value.
        ActualValueCollection.AddOrUpdate(actualValueIndex, value, (index, newValue) => value);
        OnPropertyChanged(nameof(ActualValue));
      }
    }
    /// <summary>
    /// Gets or sets the operand type.
    /// </summary>
    public virtual EVPS7VariableOperandType OperandType
    {
      get => _operandType;
      set
      {
        if (Equals(_operandType, value))
          return;

        _operandType = value;

        OnPropertyChanged(nameof(OperandType));
      }
    }

    public virtual EVPS7VariableValueDisplayFormat DisplayFormat
    {
      get => _displayFormat;
      set
      {
        if (Equals(_displayFormat, value))
          return;

        _displayFormat = value;
        OnPropertyChanged(nameof(DisplayFormat));
      }
    }

    /// <summary>
    /// Gets or sets the PDO information.
    /// </summary>
    public IVPS7VariablePdoInfo PdoInfo { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance has validation errors.
    /// </summary>
    /// <value><c>true</c> if this instance has errors; otherwise, <c>false</c>.</value>
    public virtual bool HasError => !string.IsNullOrEmpty(Error);

    /// <summary>
    /// Gets a value indicating whether this instance has name error.
    /// </summary>
    /// <value><c>true</c> if this instance has name error; otherwise, <c>false</c>.</value>
    public virtual bool IsNameError => !string.IsNullOrEmpty(InValidNameError);

    /// <summary>
    /// Gets a value indicating whether this instance has address error.
    /// </summary>
    /// <value><c>true</c> if this instance has address error; otherwise, <c>false</c>.</value>
    public bool IsAddressError => !string.IsNullOrEmpty(InValidAddressError);

    public virtual bool IsEmptyVariable
    {
      get => _isEmptyVariable;
      set
      {
        // Marking the variable as empty also clears its address. Clearing the flag does not
        // restore the address.
        _isEmptyVariable = value;
        if (_isEmptyVariable)
          Address = string.Empty;

        OnPropertyChanged(nameof(IsEmptyVariable));
      }
    }

    /// <summary>
    /// Gets the unique identifier.
    /// </summary>
    public Guid Id
    {
      // An empty Guid is never exposed: reading a missing Id creates a new one and stores it.
      get => !Equals(_id, Guid.Empty) ? _id : (_id = Guid.NewGuid());
      protected set
      {
        if (Equals(_id, value))
          return;

        _id = value;
        if (Equals(_id, Guid.Empty))
          _id = Guid.NewGuid();
      }
    }

    /// <summary>
    /// Gets or sets the address information.
    /// </summary>
    public IVPS7AddressInfo AddressInfo
    {
      // Created on first access with a zero offset, so callers can use AddressInfo without a null
      // check.
      get => _addressInfo ?? (_addressInfo = new VPS7AddressInfoBase(0d));
      set
      {
        if (Equals(_addressInfo, value))
          return;

        _addressInfo = value;
        OnPropertyChanged(nameof(AddressInfo));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is removeable.
    /// </summary>
    public bool IsRemoveable
    {
      get => _removeable;
      set
      {
        if (Equals(_removeable, value))
          return;

        _removeable = value;

        OnPropertyChanged(nameof(IsRemoveable));
      }
    }

    /// <summary>
    /// Gets a value indicating whether [has address field].
    /// </summary>
    /// <value><c>true</c> if [has address field]; otherwise, <c>false</c>.</value>
    public bool HasAddressField
    {
      get
      {
        // Requires an owner; a detached variable throws here.
        S7VariableGroup<VPS7VariableBase> group = Owner.GetVariableGroupOrDefault<VPS7VariableBase>(this);
        return group.HasAddress;
      }
    }

    /// <summary>
    /// Gets or sets the address offset.
    /// </summary>
    /// <value>The address offset.</value>
    public double AddressOffset
    {
      get => AddressInfo.Offset;
      set
      {
        if (Equals(AddressInfo.Offset, value))
          return;

        AddressInfo.Offset = value;
        OnPropertyChanged(nameof(AddressInfo));
        OnPropertyChanged(nameof(Address));
      }
    }

    /// <inheritdoc cref="IVPS7VariableProperties" />
    public object TagVariant { get; set; }

    public bool AllowAddressEdit
    {
      get => _allowAddressEditing;
      set
      {
        // No equality check: each assignment raises a property change, even when the value is the
        // same.
        _allowAddressEditing = value;
        OnPropertyChanged(nameof(AllowAddressEdit));
      }
    }

    public bool IsDataTypeEditable
    {
      get => _isDataTypeEditable;
      set
      {
        _isDataTypeEditable = value;
        OnPropertyChanged(nameof(IsDataTypeEditable));
      }
    }

    #region IVDErrorDescriptionProvider Member
    /// <summary>
    /// Gets the name of the in valid.
    /// </summary>
    /// <value>The name of the in valid.</value>
    public string InValidNameError => Errors[EVPVariableErrorType.NameError].Aggregate(string.Empty, (current, err) => current + ((!string.IsNullOrWhiteSpace(current) ? "\n" : "") + LangLoader.GetText(err)));

    /// <summary>
    /// Gets the in valid address error.
    /// </summary>
    public string InValidAddressError
    {
      get
      {
        string retVal = string.Empty;

        foreach (int err in Errors[EVPVariableErrorType.AddressError])
        {
          if (!string.IsNullOrWhiteSpace(retVal))
            retVal += "\n";

          string text = LangLoader.GetText(err);
          // Error 20010012 is formatted with the raw address and the variable name. Other codes
          // use their plain language text.
          if (err == 20010012)
            text = string.Format(LangLoader.GetText(err, @"@Ungültige Angabe der Adresse '{0}' für die Variablendefinition '{1}'"), AddressInfo?.RawAddress, Name);

          retVal += text;
        }
        return retVal;
      }
    }
    #endregion

    #region IVPS7Variable Member
    /// <summary>The Status of the variable definition item.</summary>
    public EVPItemStatus Status
    {
      get => _status;
      protected set
      {
        if (Equals(_status, value))
          return;

        _status = value;
        OnPropertyChanged(nameof(Status));
      }
    }

    /// <summary>
    /// The explicit interface implementation gives callers of IVPS7VariableProperties write access
    /// to Status, which the class keeps protected.
    /// </summary>
    EVPItemStatus IVPS7VariableProperties.Status
    {
      get => Status;
      set => Status = value;
    }
    #endregion

    #region IVPS7Variable and IVDRevertable Member

    public string PreviousName { get; set; }

    /// <summary>
    /// Gets or sets the original name of the variable.
    /// </summary>
    public virtual string OrignalName { get; set; }
    public string PreviousAddress { get; set; }

    /// <summary>
    /// Gets the interface type.
    /// </summary>
    /// <value>The interface type.</value>
    public EVDViewModelInterfaceType InterfaceType => Owner?.InterfaceType ?? EVDViewModelInterfaceType.UserDefined;
    #endregion

    #region IVDSearchTarget Member
    /// <summary>
    /// A small string that will be shown in Search-Result view.
    /// </summary>
    /// <value>The source.</value>
    public String Source
    {
      get
      {
        // Only owners that are DB interfaces produce a block. For any other owner, the text is "
        // [DB]" with empty parts.
        IVPConsistencyMemberBlock block = ((IVPCodeUnitInterface)(Owner as IVPCodeUnitDBInterface))?.BlockOwner;
        return block?.Name + " [DB" + block?.BlockNumber + "]";
      }
    }

    /// <summary>
    /// Gets or sets a context info for the searched item. This string can be used to show
    /// additional information or a small image for the given item.
    /// </summary>
    /// <value>The source context.</value>
    public string SourceContext { get; set; }
    #endregion

    /// <summary>
    /// Helper to have on/off fields instead of marked instanced fields.
    /// </summary>
    /// <value>The type of the operand.</value>
    public string OperandTypeAsString => Owner?.InterfaceType.ToString().Replace("ProgrammInterface", string.Empty);
    #endregion

    /// <summary>
    /// Exposes the data type through the address interface without a separate field.
    /// </summary>
    IVPS7DataType IVPAddressOwner.DataType => DataType;

    /// <summary>
    /// Gets a value indicating whether this
    /// <see cref="IVPObject" /> is pause state.
    /// </summary>
    /// <value><c>true</c> if this instance is pause stop; otherwise, <c>false</c>.</value>
    bool IVPObject.IsObjectChangeNotificationSuspended => base.IsObjectChangeNotificationSuspended || IsDiposing ||
                                                          (IsProjectChildren && VPBindingManager.Instance.IsNotifyProjectTreeSuspended) ||
                                                          !(Owner?.NotificationActive ?? false);

    #region Methode
    /// <summary>Set availability flag directly</summary>
    /// <param name="flag"></param>
    /// <param name="withEvent"></param>
    public virtual void SetAvailability(bool flag, bool withEvent = true)
    {
      // Unlike the AvailabilityVisu setter, this writes the field directly and skips the data-type
      // checks. withEvent false suppresses the owner event but still raises property changes.
      if (_availabilityVisu.Equals(flag))
        return;

      _availabilityVisu = flag;
      OnPropertyChanged(nameof(AvailabilityVisu));
      OnPropertyChanged(nameof(IsAvailabilityVisuVisible));
      if (withEvent)
        VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Availability);
    }

    /// <summary>Set availability Opc-Ua flag directly</summary>
    public virtual void SetAvailabilityOpcUa(EVPOpcUaOpcUaAvailability flag, bool withEvent = true)
    {
      // This bypasses the property setter, so the project-owner notification that the setter sends
      // is never raised here.
      if (_availabilityOpcUa.Equals(flag))
        return;

      _availabilityOpcUa = flag;
      OnPropertyChanged(nameof(AvailabilityOpcUa));
      OnPropertyChanged(nameof(IsAvailabilityOpcUaVisible));
      if (withEvent)
        VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, EVPVariableChangeContext.Availability);
    }


    /// <summary>
    /// Initilizes basic propeties.
    /// </summary>
    protected void Init()
    {
      // IecNameRestriction must be set before any Name assignment, because the setter validates
      // against it.
      IecNameRestriction = EVPRestrictLevel.Strong;
      Error = string.Empty;
      DataType = new VPS7DataType(this);
      _id = Guid.NewGuid();
      _status = EVPItemStatus.Clean;
      _displayFormat = EVPS7VariableValueDisplayFormat.DisplayBaseFormat;
      ObjectChanged += OnObjectChangedEventHandler;
    }

    /// <summary>
    /// Notificates the about changes.
    /// </summary>
    protected void NotificateVariableChange(EVPVariableChangeContext changedContext)
    {
      // The owner is only notified once it is active and its variables are extracted, which avoids
      // events while a table is loading.
      if (Owner == null || !Owner.NotificationActive || !Owner.IsVariablesExtracted)
        return;

      VPDynamicEventManager.Instance.InvokeHandler(Owner, "{02948E1A-ED10-4446-9556-3E45540CA667}", this, changedContext);
    }

    /// <summary>
    /// Casts the s7 variable into any other inherited implementation
    /// </summary>
    /// <typeparam name="TCastTo">The type of the cast to.</typeparam>
    /// <param name="target">The target owner.</param>
    public virtual TCastTo CastTo<TCastTo>(IVPS7VariableOwner target)
        where TCastTo : VPS7VariableBase, new()
    {
      // Properties are assigned in declaration order. DataTypeTag runs against the new instance's
      // own data type created in Init, and Name is validated before Owner is set.
      return new TCastTo
      {
        DataTypeTag = DataTypeTag,
        Address = Address,
        Name = Name,
        GroupName = string.IsNullOrEmpty(GroupName) ? string.Empty : GroupName,
        OperandType = OperandType,
        Comment = Comment,
        Owner = target,
        DisplayFormat = EVPS7VariableValueDisplayFormat.DisplayBaseFormat
      };
    }

    /// <summary>
    /// Casts to the specified interface target type.
    /// </summary>
    /// <param name="target">The target interface owner.</param>
    public virtual IVPS7Variable CastTo(IVPS7VariableOwner target)
    {
      IVPS7Variable retVal = null;
      try
      {
        // Only symbolic owners produce a copy. Any other interface type, or a null target, returns
        // null.
        switch (target?.InterfaceType)
        {
          case EVDViewModelInterfaceType.HardwareSymbolicInterface:
            retVal = CreateNewSymbolVariable(target);
            if (retVal is VPS7SymbolVariable s7Symbol)
              s7Symbol.HwVariableReference = this as IVPS7ProjectVariable;
            break;
          case EVDViewModelInterfaceType.ProjectSymbolicInterface:
          case EVDViewModelInterfaceType.AllVariablesSymbolicInterface:
            retVal = CreateNewSymbolVariable(target);
            break;
        }
      }
      finally
      {
        // IsInitializing was set during creation to suppress panel notifications. It is cleared
        // here even when assigning the back reference throws.
        if (retVal != null)
          ((VPS7ProjectVariableBase)retVal).IsInitializing = false;
      }
      return retVal;
    }

    /// <summary>
    /// Creates the new symbol variable.
    /// </summary>
    /// <param name="target">The target.</param>
    private IVPS7Variable CreateNewSymbolVariable(IVPS7VariableOwner target)
    {
      // The Id is copied, so the symbol shares identity with its source.
      return new VPS7SymbolVariable
      {
        IsInitializing = true,
        Id = Id,
        DataTypeTag = DataTypeTag,
        Address = Address,
        Name = Name,
        GroupName = string.IsNullOrEmpty(GroupName) ? string.Empty : GroupName,
        OperandType = OperandType,
        Comment = Comment,
        Owner = target,
        IsRemoveable = IsRemoveable,
      };
    }

    /// <summary>
    /// Creates the XML representation formatted as S7-12 variable list entry.
    /// </summary>
    public virtual XElement CreateXmlStream()
    {
      return CreateXmlStream(false);
    }

    public virtual XElement CreateXmlStream(bool createNewGuid)
    {
      try
      {
        XElement retVal = XElement.Parse(Resource.S7VariableDefinitionTemplate);
        // When createNewGuid is false, the stored Id is written, which keeps references stable
        // across saves.
        retVal.SetAttributeValue("guid", createNewGuid ? Guid.NewGuid() : Id);
        
        retVal.SetAttributeValue("name", Name);
        retVal.SetAttributeValue("varType", GroupName);
        // The attribute names, including "adress", form the stored XML format; renaming them would
        // break existing files.
        retVal.SetAttributeValue("adress", Address);
        if (AddressInfo != null)
        {
          retVal.SetAttributeValue("operandPrefix", AddressInfo.PreFix);
          retVal.SetAttributeValue("operandPrefixId", (int) AddressInfo.PrefixTokenId);
          retVal.SetAttributeValue("adressOffset", AddressInfo.OffsetAsS7Format);
        }
        retVal.SetAttributeValue("isRemoveable", IsRemoveable.ToString(CultureInfo.InvariantCulture));

        retVal.SetAttributeValue("operandType", OperandType);
        retVal.SetAttributeValue("visu", AvailabilityVisu);
        retVal.SetAttributeValue("opcua", AvailabilityOpcUa.ToString());
        retVal.SetAttributeValue("opcuaNodeId", OpcUaNodeId);
        retVal.SetAttributeValue("comment", Comment);
        // Saving fixes OrignalName to the current name the first time it is empty. This is a side
        // effect of serialization.
        if (string.IsNullOrWhiteSpace(OrignalName))
          OrignalName = Name;

        retVal.SetAttributeValue("orgname", OrignalName);
        if (PdoInfo != null)
        {
          retVal.SetAttributeValue("pdoIndex", PdoInfo.PdoIndex);
          retVal.SetAttributeValue("pdoSubIndex", PdoInfo.PdoSubIndex);
        }

        retVal.Add(DataType.CreateXmlStream());
        return retVal;
      }
      catch (System.Exception ex)
      {
        // Errors are flushed as a system exception and null is returned; callers must handle a
        // missing element.
        new VPSystemException(this, "::CreateXmlStream", ex).Flush();
      }
      return null;
    }

    /// <summary>
    /// Checks the relation.
    /// </summary>
    /// <param name="source">The source.</param>
    public virtual bool CheckRelation(IList<IVPS7Variable> source)
    {
      return true;
    }

    /// <summary>
    /// Validates the name of the variable regarding all internal and external constraints.
    /// </summary>
    /// <param name="withStructureCheck">if set to <c>true</c> [with structure check].</param>
    /// <returns></returns>
    public virtual bool ValidateVariableName(bool withStructureCheck = false)
    {
      // The error state is captured before validation so that panel notifications fire only when
      // the state flips and initialization is not in progress.
      bool refreshPanelFlag = IsNameError;
      try
      {
        return VPProjectVariableHelper.ValidateVariableName(this, IecNameRestriction, withStructureCheck);
      }
      finally
      {
        if (!IsInitializing && refreshPanelFlag != IsNameError)
        {
          OnPropertyChanged(nameof(IsNameError));
          OnPropertyChanged(nameof(InValidNameError));
        }
      }
    }

    /// <summary>
    /// Recalcs the physical address based on cross-tool address syncronizsation.
    /// </summary>
    public virtual void RecalcAddress()
    {
      Owner?.Mark4Syncronize();
    }

    /// <summary>
    /// Sets the display format.
    /// </summary>
    /// <param name="value">The value.</param>
    public virtual void SetDisplayFormat(EVPS7VariableValueDisplayFormat value)
    {
      DisplayFormat = value;
    }

    public void SetError(EVPVariableErrorType type, bool clearErrors, int error)
    {
      // clearErrors empties only the list of the given type. Codes of zero or below only clear and
      // add nothing; duplicate codes are skipped.
      if (clearErrors)
        Errors[type].Clear();

      if (error > 0)
        Errors[type].AddIfNotExists(error);
    }

    /// <summary>
    /// Dictionary of all possible errors regarding the variable
    /// </summary>
    public Dictionary<EVPVariableErrorType, VPConcurrentList<int>> Errors { get; } = new Dictionary<EVPVariableErrorType, VPConcurrentList<int>>
    {
      { EVPVariableErrorType.NameError, new VPConcurrentList<int>() },
      { EVPVariableErrorType.AddressError, new VPConcurrentList<int>() }
    };

    /// <summary>
    /// Gets the error message for the property with the given name.
    /// </summary>
    /// <value>The error.</value>
    public virtual string Error
    {
      get => _error;
      set
      {
        _error = value;
        OnPropertyChanged(nameof(Error));
      }
    }

    /// <summary>
    /// This is the IDataErrorInfo column validation. Name errors take priority, and data-type
    /// errors are shown only when no name error exists.
    /// </summary>
    public virtual string this[string columnName]
    {
      get
      {
        // do the validation for name and address which is Real-Time relevant.
        if (columnName == nameof(Name))
          Error = ValidateVariableName() ? null : InValidNameError;
        else
          Error = null;

        // clear the string if there is no error regarding the data type. Set the error otherwise.
        if (string.IsNullOrEmpty(Error))
          ExtractDatatypeError();

        OnPropertyChanged(nameof(HasError));
        OnPropertyChanged(nameof(Error));
        return Error;
      }
    }

    internal virtual void ExtractDatatypeError()
    {
      // The data type's own error wins. The element type error (OfType) is checked only when that
      // is empty.
      Error = DataType.Error;
      if (!string.IsNullOrEmpty(DataType.Error))
        return;

      // When OfType is null, Error keeps the data type's empty or null value, which clears the
      // message.
      if (DataType.OfType != null)
        Error = DataType.OfType.Error;

      OnPropertyChanged(nameof(HasError));
      OnPropertyChanged(nameof(Error));
    }
    #endregion

    #region Overrides of Object

    /// <summary>The name for the object as debug info</summary>
    public override string DiagnosticObjectName => Name;
    #endregion
  }
}
