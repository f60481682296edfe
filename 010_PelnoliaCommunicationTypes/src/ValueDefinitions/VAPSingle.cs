namespace Pelnolia.Communication.Types.ValueDefinitions
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using Pelnolia.Communication.Core.Interfaces;
    using Pelnolia.VPSystem.VPTypes.Constants;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    #endregion

    /// <summary>
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPSingle" />.
    /// </summary>
    [SuppressMessage("Style", "IDE0041:Reference equality instead of using Equals"), SuppressMessage(
        "Style", 
        "IDE0041:Reference equality instead of using Equals")]
    public class VAPSingle : VAPValueContent<float>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPSingle" /> Klasse.
        /// </summary>
        public VAPSingle()
            : base(0F)
        {
        }

        #endregion

        #region Explicit Interface Properties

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
                    Value = float.MinValue;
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
                // The invariant culture keeps the decimal point as '.' regardless of the machine's
                // locale settings.
                return Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region IVPValueContent Members

        /// <summary>
        ///     Ruft die Länge des <see cref="VAPSingle" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPSingle" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                // This is derived from the serialized form, which BitConverter always produces as
                // 4 bytes for a float.
                return (ushort)ValueAsByteArray.Length;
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
                // The byte order follows the host's BitConverter, not the explicit high-byte-first
                // order used by the integer types.
                return BitConverter.GetBytes(Value);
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
            // An input that is null or shorter than four bytes is ignored. Only bytes 0..3 are
            // read, in the host's BitConverter order.
            if ((arr == null) || (arr.Length < sizeof(float)))
            {
                return;
            }

            Value = BitConverter.ToSingle(arr, 0);
        }

        #endregion

        /// <summary>
        ///     Umwandlung des <see cref="VAPSingle" /> Object in den spezifischen Typen <see cref="T:System.Single" />.
        /// </summary>
        /// <param name="value">
        ///     Ausgangswert <see cref="T:System.Object" />.
        /// </param>
        /// <returns>
        ///     TypeCast Ergbnis des Wertes als <see cref="float" />. Wenn ein anderer Typ als angefordert
        ///     übergeben wurde oder eine Formatsfehler besteht, wird der letze gültige Wert zurück gegeben.
        ///     Bei einem Fehler wird die Eigenschaften <see cref="P:VAPValueContent{T}.VAPValueException" /> gesetzt.
        /// </returns>
        public override float TryCast(object value)
        {
            // The error from any earlier call is cleared, so VAPValueException only reflects this
            // conversion.
            VAPValueException = null;
            try
            {
                if (value != null)
                {
                    // Strings are parsed using the invariant culture, matching
                    // ValueAsString, which formats with the invariant culture.
                    var convValue = Convert.ChangeType(
                        value, 
                        TypeCode.Single,
                        CultureInfo.InvariantCulture);

                    if (convValue != null)
                    {
                        return (float)convValue;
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
