using System;
using System.ComponentModel;
using System.Globalization;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Exception;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPLogging;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Value.Base
  {
  /// <summary>
  /// Representation of a concrete value of a S7Variable or a address.
  /// It contains all methods for handling notification and type validation.
  /// </summary>
  public class VPS7Value<T> : VPValueBase<T>, INotifyPropertyChanged, IDisposable
    {

    #region attributes

    /// <summary>
    /// Value for decideding the decimaly precission to compare two values.
    /// </summary>
    protected const double Epsilon = 0.00001;

    /// <summary>
    /// Value representation.
    /// </summary>
    protected T InternalValue;

    #endregion

    #region Events
    /// <summary>
    /// Occours if a propertie changes their value
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Invokes, if a property has been changed.
    /// </summary>
    public void OnPropertyChanged(String property)
      {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
      }
    #endregion


    #region Deklaracion

    /// <summary>
    /// Gets or sets the value. A new value is verified, the owner is notified
    /// unless notification is suspended, and PropertyChanged is raised.
    /// </summary>
    public override T Value
      {
      get
        {
        return InternalValue;
        }
      set
        {
        // Equal values return before verification, so setting the same value raises no owner
        // notification and no PropertyChanged.
        if (Equals(value, this.InternalValue))
          return;

        this.InternalValue = value;
        // The raw value is stored first because VerifyValue reads InternalValue, not the incoming
        // value; the verified result then replaces it.
        this.InternalValue = this.VerifyValue();

        // SuspendChangedNotification only silences the owner; PropertyChanged below is raised in
        // either case so bindings still refresh.
        if (!this.SuspendChangedNotification)
          {
          this.Owner?.OnObjectChanged(this, EVPStatusChangeType.Changed);
          }
        OnPropertyChanged("Value");
        }
      }

    /// <summary>
    /// Stores the last exception that occours during value modifiing or validating.
    /// </summary>
    public VPS7ValueException S7ValueException { get; set; }

    /// <summary>
    /// Display format of the owner, or the base format if there is no owner.
    /// </summary>
    public EVPS7VariableValueDisplayFormat ValueDisplayFormat
      {
      get
        {
        if (Owner != null)
          return Owner.DisplayFormat;

        return EVPS7VariableValueDisplayFormat.DisplayBaseFormat;
        }
      }

    /// <summary>
    /// Gets or sets the owner of this instance.
    /// </summary>
    public IVPS7Variable Owner { get; private set; }

    /// <summary>
    /// Supported property error
    /// </summary>
    public override string DataError
      {
      get
        {
        if (this.HasDataError)
          {
          // The error code is cast through UInt32 to map the base error code onto the S7 value
          // exception codes.
          VPS7ValueException eEx = new VPS7ValueException(this, "::Error", (EVPS7ValueExceptionCode)(UInt32)this.ErrorCode);
          // Falls back to a generic localized prompt when the exception code yields no message
          // text.
          if (String.IsNullOrEmpty(eEx.Message))
            eEx.Message = VPS7SystemLanguageManager.Instance.GetText(20010025, "@Bitte geben Sie einen gültigen Wert ein!");
          return eEx.ToNormalizedString(true);
          }

        return String.Empty;
        }
      }

    /// <summary>
    /// Is called by an S7 variable with no defined datatype in syntax deklaration.
    /// It means the variable must fill with the datatype define in symboltable
    /// </summary>
    public S7DataTypeBaseDefinition.EVPS7DataTypes S7DataTypeSubstituation
      {
      get;
      set;
      }

    /// <summary>
    /// Indicates whether default value notification should be suppressed or not.
    /// </summary>
    public Boolean SuspendChangedNotification { get; set; }

    /// <summary>
    /// Gets a value indicating whether we have a the default value or a different one.
    /// </summary>
    public virtual Boolean HasValueDefaultContent
      {
      // For reference types this is true only while Value is null; for numeric types it is true at
      // zero.
      get { return Equals(default(T), Value); }
      }

    #region added v.3.0
    /// <summary>
    /// Must be set from toplevel view to subordinate View so that
    /// i.e. a 32-bit float must be displayed as a 32-bit unsigned integer value.
    /// Special value request
    /// </summary>
    public Single ValueAsRealFormat
      {
      get;
      protected set;
      }
    #endregion
    #endregion


    #region konstruktor
    /// <summary>
    /// Constructor. Initializes a new concrete type of value object.
    /// </summary>
    public VPS7Value(IVPS7Variable owner, T initValue) : base(initValue)
      {
      Initialize(initValue, owner);
      }

    /// <summary>
    /// Initialize this object.
    /// </summary>
    private void Initialize(T initValue, IVPS7Variable owner)
      {
      this.Owner = owner;

      this.InternalValue = initValue;
      }
    #endregion

    #region Methoden

    /// <summary>
    /// Verify, whether the given TypeCode is related with the Value-TypeCode. Otherwise
    /// a exception were attached with EqualsType to the SValueException property.
    /// </summary>
    public override Boolean EqualsType(TypeCode target)
      {
      // On mismatch the result is only recorded in S7ValueException; no exception is thrown, so
      // callers must check the return value.
      Boolean RetVal = ValueTypeCode.Equals(target);
      if (!RetVal)
        {
        this.S7ValueException = null;
        this.S7ValueException = new VPS7ValueException(this, "::EqualsType", EVPS7ValueExceptionCode.SourceTypeNotEquals, Convert.GetTypeCode(this.Value), target);
        }

      return RetVal;
      }

    /// <summary>
    /// In real display format, stores the given value as real in ValueAsRealFormat.
    /// Returns the current value.
    /// </summary>
    /// <param name="value">new property value </param>
    public override T TryCast(Object value)
      {
      // Outside real display format the argument is ignored and the value is returned unchanged.
      if (this.ValueDisplayFormat == EVPS7VariableValueDisplayFormat.RealFormat)
        {
        if (value is Single)
          {
          this.ValueAsRealFormat = (Single)value;
          }
        else
          {
          Single result;
          // A string is tried first as a real in invariant culture, so "1.5e3" gives 1500
          // regardless of the user's locale.
          if (value is String && Single.TryParse(value.ToString(), NumberStyles.Number | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out result))
            this.ValueAsRealFormat = result;
          else if (UInt32.TryParse(value.ToString(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out UInt32 val))
            {
            // If the driver cannot convert the pattern, ValueAsRealFormat keeps its previous
            // value.
            if (VPBindingManager.Instance.S7ComDriverHelper.GetS7RealFromUint(val, out Single s7Real))
              this.ValueAsRealFormat = s7Real;
            }
          }
        }
      // Value itself is never changed here; only ValueAsRealFormat is updated.
      return this.Value;
      }

    /// <summary>
    /// Verify the value. If the owner's data type specification has minimum and maximum
    /// not both near zero and the value is numeric, the value is limited to that range.
    /// </summary>
    public override T VerifyValue()
      {
      Double val;
      if (this.Owner != null)
        {
        Boolean verifySpecMinMax = !((Math.Abs(this.Owner.DataType.DataTypeSpecification.MinValue) < Epsilon) && (Math.Abs(this.Owner.DataType.DataTypeSpecification.MaxValue) < Epsilon));
        // Parsing uses the current culture and only numeric text succeeds; non-numeric values fall
        // through unchanged.
        if (verifySpecMinMax && Double.TryParse(this.InternalValue.ToString(), out val))
          {
          if (val < this.Owner.DataType.DataTypeSpecification.MinValue)
            val = this.Owner.DataType.DataTypeSpecification.MinValue;
          else if (val > this.Owner.DataType.DataTypeSpecification.MaxValue)
            val = this.Owner.DataType.DataTypeSpecification.MaxValue;

          // The clamped double is converted back to the value's own type code, so a fractional
          // limit is rounded for integer types.
          return (T)Convert.ChangeType(val, this.ValueTypeCode);
          }
        }
      // Without an owner there is no data type specification, so the value is returned as stored.
      return this.InternalValue;
      }

    #region IDisposable strategy

    /// <summary>
    /// Gets a value indicating whether this object is in IDisposing process or not.
    /// </summary>
    protected virtual Boolean IsDisposed { get; set; }

    /// <summary>
    /// Dispose the instance of this object.
    /// </summary>
    public void Dispose()
      {
      // Repeated calls return early, so OnDispose runs at most once.
      if (IsDisposed)
        return;

      OnDispose();
      IsDisposed = true;
      }

    /// <summary>
    /// Implements the contracts for disposing a instance of this type.
    /// </summary>
    protected virtual void OnDispose()
      {
      // Releasing the owner also stops further owner notifications from the Value setter.
      Owner = null;
      S7ValueException = null;
      }
    #endregion
    #endregion

    }
  }
