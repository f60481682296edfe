using System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implements value holder for any datatype (like: P# P 0.0 VOID 0)
    /// </summary>
    /// <seealso cref="VPS7Value{System.String}" />
    /// <seealso cref="IVPS7VariableValue" />
    public class VPS7VariableValueAny : VPS7Value<string>, IVPS7VariableValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueAny"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValueAny(IVPS7Variable owner)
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
                // An empty value reads as the null ANY pointer P#P 0.0 VOID 0; otherwise the text
                // is normalised through VerifyValue on every read.
                return string.IsNullOrEmpty(this.Value) ? "P#P 0.0 VOID 0" : this.VerifyValue();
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
                // Input whose type code does not match is dropped without notice, and the old
                // value stays.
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
            // Upper-cases the text and turns line breaks into spaces so that pasted multi-line
            // text stays on one line.
            string result = this.Value.ToUpper();
            result = result.Replace(Environment.NewLine, " ");
            result = string.IsNullOrEmpty(result) ? string.Empty : result;

            // Default P# Data typespec
            if (!string.IsNullOrEmpty(result) && !result.ToUpper().StartsWith("P#"))
            {
                result = "P#P 0.0 VOID 0";
            }

            return result;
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
