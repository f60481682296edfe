namespace Pelnolia.S7System.S7Value
{
  using System;

  using Enumeration;
  using Interfaces;

  using VPSystem.VPTypes.Interfaces;
  using Interface;
  using Base;


  /// <summary>
  /// The VP S7 variable value object.
  /// </summary>
  public class VPS7VariableValueObject : VPS7Value<object>, IVPS7VariableValue
  {
    #region constructors
    /// <summary>
    /// Initializes a new instance of the VPS7VariableValueObject class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    public VPS7VariableValueObject(IVPS7Variable owner)
      : base(owner, null)
    {
    }
    #endregion

    #region public properties

    #region interface IVPBaseXmlValue

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsString
    {
      get
      {
        // The object value never has a text form. All string views return empty text.
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsS7Format
    {
      get
      {
        return ValueAsString;
      }
    }

    /// <summary>
    /// Gets the value as S7 format string.
    /// </summary>
    public string ValueAsDisplayFormat
    {
      get
      {
        return ValueAsString;
      }
    }

    /// <summary>
    /// Gets the value as string.
    /// </summary>
    public string ValueAsDefaultCall
    {
      get
      {
        return ValueAsS7Format;
      }
    }

    #region IVPValueBase

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    object IVPValueBase.Value
    {
      get
      {
        return Value;
      }

      set
      {
        // The value is stored as given, with no cast or check, and null is allowed.
        Value = value;

        OnPropertyChanged("ValueAsString");
        OnPropertyChanged("ValueAsS7Format");
        OnPropertyChanged("ValueAsDisplayFormat");
      }
    }
    #endregion
    #endregion
    #endregion

    #region IVPValueBase

    /// <summary>
    /// Gets the value type code.
    /// </summary>
    TypeCode IVPValueBase.ValueTypeCode
    {
      get { return base.ValueTypeCode; }
    }

    /// <summary>
    /// Gets or sets the data type code.
    /// </summary>
    VPSystem.VPTypes.Enumeration.EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
    {
      get
      {
        return base.ValueSubTypeCode;
      }

      set
      {
        base.ValueSubTypeCode = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether has data error.
    /// </summary>
    bool IVPValueBase.HasDataError
    {
      get { return base.HasDataError; }
    }
    #endregion
  }
}
