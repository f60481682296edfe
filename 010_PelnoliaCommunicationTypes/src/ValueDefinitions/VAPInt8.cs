namespace Pelnolia.Communication.Types.ValueDefinitions
{
    #region Using Directives

    using System;
    using System.Linq;

    using Pelnolia.Communication.Core.Interfaces;
    using Pelnolia.VPSystem.VPTypes.Constants;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    #endregion

    /// <summary>
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPInt8" />.
    /// </summary>
    public class VAPInt8 : VAPValueContent<sbyte>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPInt8" /> Klasse.
        /// </summary>
        public VAPInt8()
            : base(0)
        {
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Untyped access for callers that only know the interface. A null input sets
        /// sbyte.MinValue (-128).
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
                    Value = sbyte.MinValue;
                }
                else
                {
                    Value = TryCast(value);
                }
            }
        }

        #endregion

        #region Interface Properties

        /// <summary>
        ///     Ruft das Wert-Objekt als Zeichenfolge ab.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                return Convert.ToString(Value);
            }
        }

        #endregion

        /// <summary>
        ///     Ruft die Länge des <see cref="VAPInt8" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPInt8" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                return sizeof(sbyte);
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
                // The unchecked cast keeps the bit pattern. For example, -1 is sent as FF and -128
                // as 80.
                return new[] { (byte)Value };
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
            // An input that is null or empty is ignored. Only the first byte is used.
            if ((arr == null) || (arr.Count() < sizeof(sbyte)))
            {
                return;
            }

            // The byte is reinterpreted as two's complement. For example, FF becomes -1 and 7F
            // becomes 127.
            Value = (sbyte)arr[0];
        }

        /// <summary>
        ///     Umwandlung des <see cref="VAPInt8" /> Object in den spezifischen Typen <see cref="sbyte" />.
        /// </summary>
        /// <param name="value">
        ///     Ausgangswert <see cref="T:System.Object" />.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="sbyte" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override sbyte TryCast(object value)
        {
                // The error from any earlier call is cleared, so VAPValueException only reflects
                // this conversion.
                VAPValueException = null;
            try
            {
                if (value != null)
                {
                    // The input is converted to a 16-bit value first. Values in -128..127 are kept
                    // and values in 128..255 are mapped to the signed range below. Values outside
                    // -128..255 throw OverflowException.
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.Int16);

                    if (convValue != null)
                    {
                        short x = (short)convValue;
                        // Values above 127 wrap around. For example, 200 becomes -(256-200) = -56,
                        // and 255 becomes -1.
                        return x > 127 ? Convert.ToSByte(Convert.ToByte(x) - 256) : Convert.ToSByte(x);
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
