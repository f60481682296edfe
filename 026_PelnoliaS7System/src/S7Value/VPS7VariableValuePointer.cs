using System;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implements valiue holder for pointer datatype (like: P#M0.0)
    /// </summary>
    /// <seealso cref="VPS7Value{System.String}" />
    /// <seealso cref="IVPS7VariableValue" />
    public class VPS7VariableValuePointer : VPS7Value<string>, IVPS7VariableValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValuePointer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValuePointer(IVPS7Variable owner)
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
                // An empty value is shown as P#P0.0. Unlike the ANY type, this getter does not
                // pass the text through VerifyValue.
                return string.IsNullOrEmpty(this.Value) ? "P#P0.0" : this.Value;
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
            // The text is trimmed before the P# check, so leading spaces do not turn a valid
            // pointer into the default.
            string result = this.Value.ToUpper().Trim();
            result = result.Replace(Environment.NewLine, " ");

            // Default P# Data typespec
            if (!result.StartsWith("P#"))
            {
                result = "P#P0.0";
            }

            // The final form is built by the pointer helper, which is told whether the active
            // mnemonic id is 1033.
            return VPS7PointerHelper.GetValidPointerStream(result, VPMnemonicManager.ActiveMnemonicId == 1033);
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
