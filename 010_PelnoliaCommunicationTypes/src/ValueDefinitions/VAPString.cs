namespace Pelnolia.Communication.Types.ValueDefinitions
{
    #region Using Directives

    using System;

    using Pelnolia.Communication.Core.Interfaces;
    using Pelnolia.VPSystem.VPTypes.Constants;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    #endregion

    /// <summary>
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPString" />.
    /// </summary>
    public class VAPString : VAPValueContent<string>, IVPValueContentString
    {
        #region Fields

        /// <summary>
        ///     String Länge
        /// </summary>
        private ushort _stringLength;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPString" /> Klasse.
        /// </summary>
        public VAPString()
            : base(string.Empty)
        {
        }

        #endregion

        #region Interface Properties

        /// <summary>
        ///     Ruft die Länge des <see cref="VAPString" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPString" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                // Two header bytes come before the characters. For example, "ABC" needs 5 bytes,
                // and a null value needs 0.
                return (ushort)(Value == null ? 0 : Value.Length + 2);
            }
        }

        /// <summary>
        ///     Ruft die Raw-Länge des <see cref="VAPString" /> ab oder legt diese fest.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPString" />
        /// </value>
        public ushort RawLength
        {
            get
            {
                // The value is never smaller than the current text length. A preset length that is
                // larger than the text is kept, which means a buffer size above the used length
                // can be reported.
                return _stringLength < ByteLength - 2 ? (byte)(ByteLength - 2) : _stringLength;
            }

            set
            {
                _stringLength = value;
            }
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Untyped access for callers that only know the interface. A null input becomes an empty
        /// string, so the value set through here is never null.
        /// </summary>
        object IVPValueBase.Value
        {
            get
            {
                return Value;
            }
            set
            {
                if (value == null)
                {
                    Value = string.Empty;
                }
                else
                {
                    Value = TryCast(value);
                }
            }
        }

        #endregion

        #region IVPValueContent Members

        /// <summary>
        ///     Ruft das Wert-Objekt als Zeichenfolge ab.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                return Value;
            }
        }

        /// <summary>
        ///     Gibt eine Byte-Array-Konvertierung des Wert-Objekts zurück.
        /// </summary>
        /// <value>
        ///     Das konvertierte Byte-Array.
        /// </value>
        public byte[] ValueAsByteArray
        {
            get
            {
                if (Value == null)
                {
                    return new byte[0];
                }

                // The layout is byte 0 = RawLength, byte 1 = text length, then the encoded
                // characters. For example, "AB" with RawLength 10 gives 0A 02 41 42 when the
                // encoding uses one byte per character.
                var rtn = new byte[Value.Length + 2];
                rtn[0] = (byte)RawLength;
                rtn[1] = (byte)Value.Length;
                VPEncodings.CompilerEncoding.GetBytes(Value).CopyTo(rtn, 2);
                return rtn;
            }
        }

        /// <summary>
        ///     Wandelt ein Byte-Array in das entsprechende Objekt um.
        /// </summary>
        /// <param name="arr">
        ///     Das konvertierende Array.
        /// </param>
        public void ValueFromByteArray(byte[] arr)
        {
            // An input needs at least the two header bytes. Shorter input is
            // ignored and leaves the value unchanged.
            if ((arr == null) || (arr.Length < 2))
            {
                return;
            }

            // first byte = max length
            var length = arr[1];

            // Byte 1 holds the used length, and byte 0 (the maximum length) is not read back.
            var chars = new byte[length];

            // If the array is shorter than the length it declares, the buffer stays zero-filled
            // and the string is decoded from zeros.
            if (arr.Length >= 2 + chars.Length)
            {
                Array.Copy(arr, 2, chars, 0, length);
            }

            Value = new string(VPEncodings.CompilerEncoding.GetChars(chars));
        }

        #endregion

        /// <summary>
        ///     Umwandlung des <see cref="VAPString" /> Object in den spezifischen Typen <see cref="T:System.String" />.
        /// </summary>
        /// <param name="value">
        ///     Ausgangswert <see cref="T:System.Object" />.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="string" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override string TryCast(object value)
        {
                // The error from any earlier call is cleared, so VAPValueException only reflects
                // this conversion.
                VAPValueException = null;
            try
            {
                if (value != null)
                {
                    // Any IConvertible converts to its text form. Other objects throw
                    // InvalidCastException, which is caught below.
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.String);

                    if (convValue != null)
                    {
                        return convValue.ToString();
                    }
                }
            }
            catch (InvalidCastException ex)
            {
                // Each exception is recreated with only the original message, and the original
                // stack trace is dropped.
                VAPValueException = new InvalidCastException(ex.Message);
            }
            catch (FormatException ex)
            {
                VAPValueException = new FormatException(ex.Message);
            }
            catch (OverflowException ex)
            {
                VAPValueException = new OverflowException(ex.Message);
            }
            catch (ArgumentException ex)
            {
                VAPValueException = new ArgumentException(ex.Message);
            }

            // This is reached on a null input or after any caught error, and it returns the last
            // valid value.
            return Value;
        }

        #region IVPValueBase Members

        TypeCode IVPValueBase.ValueTypeCode
        {
            get { return base.ValueTypeCode; }
        }

        EVPValueBaseSubTypes IVPValueBase.ValueSubTypeCode
        {
            get { return base.ValueSubTypeCode; }
            set { base.ValueSubTypeCode = value; }
        }

        bool IVPValueBase.HasDataError
        {
            get { return base.HasDataError; }
        }

        #endregion
    }
}
