namespace Pelnolia.Communication.Types.ValueDefinitions
{
    #region Using Directives

    using System;
    using System.Linq;

    using Pelnolia.Communication.Core.Interfaces;
    using Pelnolia.VPSystem.VPFunctions;
    using Pelnolia.VPSystem.VPTypes.Constants;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    #endregion

    /// <summary>
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPInt16" />.
    /// </summary>
    public class VAPInt16 : VAPValueContent<short>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPInt16" /> Klasse.
        /// </summary>
        public VAPInt16()
            : base(0)
        {
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Untyped access for callers that only know the interface. Unlike VAPDWord, a null input
        /// sets short.MinValue rather than 0.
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
                    // short.MinValue (-32768) is what a null input produces here.
                    Value = short.MinValue;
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

        #region IVPValueContent Members

        /// <summary>
        ///     Ruft die Länge des <see cref="VAPInt16" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPInt16" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                return sizeof(short);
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
                // Two bytes go out high byte first. For example, 0x1234 gives 12 34, and -2 gives
                // FF FE.
                return new[] { ByteHelper.Instance.HiByte(Value), ByteHelper.Instance.LoByte(Value) };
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
            // An input that is null or shorter than two bytes is ignored and leaves the value
            // unchanged. Any further bytes are not read.
            if ((arr == null) || (arr.Count() < sizeof(short)))
            {
                return;
            }

            // The first array byte becomes the high byte. For example, 12 34 reads back as 0x1234.
            ByteHelper.Instance.Byte1 = arr[0];
            ByteHelper.Instance.Byte0 = arr[1];

            Value = ByteHelper.Instance.Short0;
        }

        #endregion

        /// <summary>
        ///     Umwandlung des Objektes <see cref="VAPInt16" /> in den spezifischen Typen <see cref="T:System.Int16" />.
        /// </summary>
        /// <param name="value">
        /// Ausgangswert <see cref="T:System.Object"/>.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="T:System.Int16" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override short TryCast(object value)
        {
                // The error from any earlier call is cleared, so VAPValueException only reflects
                // this conversion.
                VAPValueException = null;
            try
            {
                // Input outside -32768..32767 throws OverflowException here, and the catch blocks
                // below record it.
                if ((value != null) && (Convert.ChangeType(value, TypeCode.Int16) != null))
                {
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.Int16);

                    if (convValue != null)
                    {
                        return (short)convValue;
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
            get
            {
                return base.ValueSubTypeCode;
            }
            set
            {
                base.ValueSubTypeCode =  value;
            }
        }

        bool IVPValueBase.HasDataError
        {
            get { return base.HasDataError; }
        }

        #endregion
    }
}
