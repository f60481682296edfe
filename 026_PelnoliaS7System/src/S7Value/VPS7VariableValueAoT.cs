using System;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Factory;
using Pelnolia.S7System.S7Value.Interface;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implements value holder for array of types expressions
    /// </summary>
    /// <seealso cref="VPS7Value{System.String}" />
    /// <seealso cref="IVPS7VariableValue" />
    public class VPS7VariableValueAoT : VPS7Value<string>, IVPS7VariableValue
    {
        /// <summary>
        /// The sub value instance
        /// </summary>
        private IVPS7VariableValue _subValueInstance;

        /// <summary>
        /// The last type
        /// </summary>
        private S7DataTypeBaseDefinition.EVPS7DataTypes _lastType = S7DataTypeBaseDefinition.EVPS7DataTypes.None;

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueAoT"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValueAoT(IVPS7Variable owner)
            : base(owner, string.Empty)
        {
        }

        /// <summary>
        /// Gets the value as string.
        /// </summary>
        /// <value>
        /// The value as string.
        /// </value>
        public string ValueAsString
        {
            get
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        /// <value>
        /// The value as s7 format.
        /// </value>
        public string ValueAsS7Format
        {
            get
            {
                // Text containing a parenthesis, such as a repeat form like 3(1), is passed
                // through as it is. Only a single plain value gets quoted.
                if (this.ValueAsString.IndexOf('(') < 0)
                {
                    if (((IVPAddressOwner)this.Owner)?.DataType?.OfType != null)
                    {
                        if ((((IVPAddressOwner)this.Owner).DataType.OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRING) ||
                            (((IVPAddressOwner)this.Owner).DataType.OfType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR))
                        {
                            // For STRING or CHAR elements the value is put in quotes, and an empty
                            // value becomes '$00'.
                            return "'" + (string.IsNullOrEmpty(this.ValueAsString) ? "$00" : this.ValueAsString) + "'";
                        }
                    }
                }

                return this.ValueAsString;
            }
        }

        /// <summary>
        /// Gets the value as display format.
        /// </summary>
        /// <value>
        /// The value as display format.
        /// </value>
        public string ValueAsDisplayFormat
        {
            get
            {
                return this.ValueAsS7Format;
            }
        }

        /// <summary>
        /// Gets the value as default call.
        /// </summary>
        /// <value>
        /// The value as default call.
        /// </value>
        public string ValueAsDefaultCall
        {
            get
            {
                return this.ValueAsS7Format;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        object VPSystem.VPTypes.Interfaces.IVPValueBase.Value
        {
            get
            {
                return this.Value;
            }
            set
            {
                if (EqualsType(System.Convert.GetTypeCode(value)))
                {
                    this.Value = (string)System.Convert.ChangeType(value, System.TypeCode.String);
                    this.OnPropertyChanged("ValueAsString");
                    this.OnPropertyChanged("ValueAsS7Format");
                    this.OnPropertyChanged("ValueAsDisplayFormat");
                }
            }
        }

        /// <summary>
        /// Verifies the value.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string VerifyValue()
        {
            // Only a single plain value, with no parenthesis and no comma, is converted by the
            // element type. Lists and repeat forms are left untouched.
            if ((((IVPAddressOwner)this.Owner)?.DataType.OfType != null) &&
                (this.Value.IndexOf('(') < 0) &&
                (this.Value.IndexOf(',') < 0))
            {
                // The element value holder is cached and is only rebuilt when the owner's element
                // type changes.
                if (this._lastType != ((IVPAddressOwner)this.Owner).DataType.OfType.DataTypeSpecification.Type)
                {
                    this._lastType = ((IVPAddressOwner)this.Owner).DataType.OfType.DataTypeSpecification.Type;
                    this._subValueInstance = VPS7VariableValueFactory.Instance.CreateS7Value(this.Owner, ((IVPAddressOwner)this.Owner).DataType.OfType.DataTypeSpecification.Type, null);
                }

                if (this._subValueInstance != null)
                {
                    // The element holder converts the text, and its display form, with quotes
                    // removed, is written back to InternalValue. The method still returns the
                    // Value it started with.
                    this._subValueInstance.Value = this.Value;
                    this.InternalValue = this._subValueInstance.ValueAsDisplayFormat.Replace("'", "");
                }
            }

            return this.Value;
        }

        #region IVPValueBase implementation

        /// <summary>
        /// Gets the value type code.
        /// </summary>
        System.TypeCode VPSystem.VPTypes.Interfaces.IVPValueBase.ValueTypeCode
        {
            get
            {
                return base.ValueTypeCode;
            }
        }

        /// <summary>
        /// Gets or sets the value sub type code.
        /// </summary>
        VPSystem.VPTypes.Enumeration.EVPValueBaseSubTypes VPSystem.VPTypes.Interfaces.IVPValueBase.ValueSubTypeCode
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
        /// Gets a value indicating whether this instance has data error.
        /// </summary>
        bool VPSystem.VPTypes.Interfaces.IVPValueBase.HasDataError
        {
            get { return base.HasDataError; }
        }

        #endregion IVPValueBase implementation
    }
}
