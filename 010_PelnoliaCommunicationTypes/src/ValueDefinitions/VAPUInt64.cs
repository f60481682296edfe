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
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPUInt64" />.
    /// </summary>
    public class VAPUInt64 : VAPValueContent<ulong>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPUInt64" /> Klasse.
        /// </summary>
        public VAPUInt64()
            : base(0)
        {
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// Untyped access for callers that only know the interface. A null input resets the value
        /// to 0.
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
                    Value = 0;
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
        ///     Ruft die Länge des <see cref="VAPUInt64" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPUInt64" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                return sizeof(ulong);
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
                // The unchecked cast to long keeps all 64 bits, so values above long.MaxValue
                // still split correctly. All eight bytes go out high byte first. For example,
                // ulong.MaxValue gives FF repeated eight times.
                return new[]
                           {
                               ByteHelper.Instance.HiByte(
                                   ByteHelper.Instance.HiWord(ByteHelper.Instance.HiInt32((long)Value))), 
                               ByteHelper.Instance.LoByte(
                                   ByteHelper.Instance.HiWord(ByteHelper.Instance.HiInt32((long)Value))), 
                               ByteHelper.Instance.HiByte(
                                   ByteHelper.Instance.LoWord(ByteHelper.Instance.HiInt32((long)Value))), 
                               ByteHelper.Instance.LoByte(
                                   ByteHelper.Instance.LoWord(ByteHelper.Instance.HiInt32((long)Value))), 
                               ByteHelper.Instance.HiByte(
                                   ByteHelper.Instance.HiWord(ByteHelper.Instance.LoInt32((long)Value))), 
                               ByteHelper.Instance.LoByte(
                                   ByteHelper.Instance.HiWord(ByteHelper.Instance.LoInt32((long)Value))), 
                               ByteHelper.Instance.HiByte(
                                   ByteHelper.Instance.LoWord(ByteHelper.Instance.LoInt32((long)Value))), 
                               ByteHelper.Instance.LoByte(
                                   ByteHelper.Instance.LoWord(ByteHelper.Instance.LoInt32((long)Value)))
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
            // An input that is null or shorter than eight bytes is ignored and leaves the value
            // unchanged. Bytes after the eighth are not read.
            if ((arr == null) || (arr.Count() < sizeof(ulong)))
            {
                return;
            }

            // The first array byte goes into the most significant slot Byte7, which mirrors
            // ValueAsByteArray.
            ByteHelper.Instance.Byte7 = arr[0];
            ByteHelper.Instance.Byte6 = arr[1];
            ByteHelper.Instance.Byte5 = arr[2];
            ByteHelper.Instance.Byte4 = arr[3];
            ByteHelper.Instance.Byte3 = arr[4];
            ByteHelper.Instance.Byte2 = arr[5];
            ByteHelper.Instance.Byte1 = arr[6];
            ByteHelper.Instance.Byte0 = arr[7];

            // This read is only correct once all eight byte slots of the shared helper have been
            // written.
            Value = ByteHelper.Instance.ULong0;
        }

        #endregion

        /// <summary>
        ///     Umwandlung des <see cref="VAPUInt64" /> Object in den spezifischen Typen <see cref="T:System.UInt64" />.
        /// </summary>
        /// <param name="value">
        ///     Ausgangswert <see cref="T:System.Object" />.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="T:System.UInt64" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override ulong TryCast(object value)
        {
                // The error from any earlier call is cleared, so VAPValueException only reflects
                // this conversion.
                VAPValueException = null;
            try
            {
                if (value != null)
                {
                    // Negative numbers and values above 18446744073709551615 throw
                    // OverflowException, which is caught below.
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.UInt64);

                    if (convValue != null)
                    {
                        return (ulong)convValue;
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
