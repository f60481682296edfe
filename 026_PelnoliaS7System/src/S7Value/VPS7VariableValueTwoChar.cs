using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implements a two character value holder (Zwei Zeichen)
    /// </summary>
    /// <seealso cref="VPS7Value{T}" />
    /// <seealso cref="IVPS7VariableValue" />
    public class VPS7VariableValueTwoChar : VPS7Value<ushort>, IVPS7VariableValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueTwoChar"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValueTwoChar(IVPS7Variable owner)
            : base(owner, 0)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has control symbol.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has control symbol; otherwise, <c>false</c>.
        /// </value>
        internal bool HasControlSymbol
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hexadecimal format.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hexadecimal format; otherwise, <c>false</c>.
        /// </value>
        internal bool IsHexFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the value as string.
        /// </summary>
        /// <value>
        /// The value as string.
        /// </value>
        public string ValueAsString
        {
            // Reads the stored word back as the characters it holds; the conversion is done by the
            // shared value extension, not here.
            get
            {
                return Extension.VPS7ValueExtension.CastWordToCharString(this, Value);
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
                // Wraps the text in single quotes, the controller notation for a character
                // literal, so a value holding AB comes out as 'AB'.
                return "'" + this.ValueAsString + "'";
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
                // Any display format not listed below falls back to the quoted source notation.
                switch (this.ValueDisplayFormat)
                {
                    case Enumeration.EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return Extension.VPS7ValueExtension.FormatValueToBinary(this, System.Convert.ToInt64(this.Value));
                    case Enumeration.EVPS7VariableValueDisplayFormat.DecimalFormat:
                        // Decimal mode shows the word cast to a char rather than as a number.
                        return string.Format("{0}", Extension.VPS7ValueExtension.CastTo<char>(this, this.Value));
                    case Enumeration.EVPS7VariableValueDisplayFormat.HexFormat:
                        // Hex mode always pads to four lower-case digits behind the W#16# prefix,
                        // so a value of 65 shows as W#16#0041.
                        return string.Format("W#16#{0:x4}", Extension.VPS7ValueExtension.CastTo<ushort>(this, this.Value));
                    default:
                        return this.ValueAsS7Format;
                }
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
                // The default call value is fixed and does not depend on the stored word.
                return "'$00'";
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
                // A null value resets the word to zero and returns early, so no change
                // notification is raised for it.
                if (value == null)
                {
                    this.Value = 0;
                    return;
                }

                // The three derived text properties are announced after the store because each is
                // computed from Value on read.
                this.Value = this.TryCast(value);
                this.OnPropertyChanged("ValueAsString");
                this.OnPropertyChanged("ValueAsS7Format");
                this.OnPropertyChanged("ValueAsDisplayFormat");
            }
        }

        /// <summary>
        /// Tries to cast.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>ushort.</returns>
        public override ushort TryCast(object value)
        {
            // Null maps to zero here as well, matching the setter's reset.
            if (value == null)
            {
                return 0;
            }

            // Clears any earlier conversion error before a new attempt, so an error left over from
            // an older input does not stay on the instance.
            this.S7ValueException = null;
            // In binary mode a string is read as binary digits, so this check must come before the
            // general string case below, which would read it as characters.
            if (this.ValueDisplayFormat == Enumeration.EVPS7VariableValueDisplayFormat.BinaryFormat && value is string)
            {
                value = Extension.VPS7ValueExtension.FormatBinaryToValue(this, value.ToString().Trim());
                return Extension.VPS7ValueExtension.CastTo<ushort>(this, value);
            }

            if (value is string)
            {
                // Outside binary mode a string is taken as the characters of the word.
                return Extension.VPS7ValueExtension.CastCharStringToWord(this, value.ToString());
            }

            // Anything that is not a string goes through the general numeric cast.
            return Extension.VPS7ValueExtension.CastTo<ushort>(this, value);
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
