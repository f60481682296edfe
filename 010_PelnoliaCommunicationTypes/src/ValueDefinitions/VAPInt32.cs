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
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPInt32" />.
    /// </summary>
    public class VAPInt32 : VAPValueContent<int>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPInt32" /> Klasse.
        /// </summary>
        public VAPInt32()
            : base(0)
        {
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Untyped access for callers that only know the interface. A null input sets int.MinValue.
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
                    // int.MinValue (-2147483648) is what a null input produces here.
                    Value = int.MinValue;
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
        ///     Ruft die Länge des <see cref="VAPInt32" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPInt32" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                return sizeof(int);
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
                // The bytes go out high byte first. For example, 0x12345678 gives 12 34 56 78, and
                // -1 gives FF FF FF FF.
                return new[]
                           {
                               ByteHelper.Instance.HiByte(ByteHelper.Instance.HiWord(Value)), 
                               ByteHelper.Instance.LoByte(ByteHelper.Instance.HiWord(Value)), 
                               ByteHelper.Instance.HiByte(ByteHelper.Instance.LoWord(Value)), 
                               ByteHelper.Instance.LoByte(ByteHelper.Instance.LoWord(Value))
                           };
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
            // An input that is null or shorter than four bytes is ignored and leaves the value
            // unchanged. Bytes after the fourth are not read.
            if ((arr == null) || (arr.Count() < sizeof(int)))
            {
                return;
            }

            // The first array byte goes into the most significant slot, which mirrors
            // ValueAsByteArray.
            ByteHelper.Instance.Byte3 = arr[0];
            ByteHelper.Instance.Byte2 = arr[1];
            ByteHelper.Instance.Byte1 = arr[2];
            ByteHelper.Instance.Byte0 = arr[3];

            // This read depends on all four byte slots of the shared helper having just been
            // written.
            Value = ByteHelper.Instance.Integer0;
        }

        #endregion

        /// <summary>
        ///     Umwandlung des <see cref="VAPInt32" /> Object in den spezifischen Typen <see cref="T:System.Int32" />.
        /// </summary>
        /// <param name="value">
        ///     Ausgangswert <see cref="T:System.Object" />.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="T:System.Int32" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override int TryCast(object value)
        {
                // The error from any earlier call is cleared, so VAPValueException only reflects
                // this conversion.
                VAPValueException = null;
            try
            {
                // Values outside the Int32 range and strings that cannot be parsed throw here, and
                // the exception is caught below.
                if ((value != null) && (Convert.ChangeType(value, TypeCode.Int32) != null))
                {
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.Int32);

                    if (convValue != null)
                    {
                        return (int)convValue;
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
