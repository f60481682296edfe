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
    ///     Implementierung von <see cref="VAPValueContent{T}" /> für den <see cref="VAPObject" />.
    /// </summary>
    public class VAPObject : VAPValueContent<object>, IVPValueContent
    {
        #region Constructors

        /// <summary>
        ///     Initialisiert eine neue Instanz der <see cref="VAPObject" /> Klasse.
        /// </summary>
        public VAPObject()
            : base(null)
        {
        }

        #endregion

        #region Explicit Interface Properties

        /// <summary>
        /// No conversion and no error tracking take place here. Any object, including null, is
        /// stored as given.
        /// </summary>
        object IVPValueBase.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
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
        ///     Ruft die Länge des <see cref="VAPObject" /> ab.
        /// </summary>
        /// <value>
        ///     Die Länge des <see cref="VAPObject" />
        /// </value>
        public ushort ByteLength
        {
            get
            {
                // Only a byte array has a length. Any other stored object, or null, reports 0
                // bytes.
                var val = Value as byte[];
                return val == null ? (ushort)0 : (ushort)val.Length;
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
                // A stored value that is not a byte array yields an empty array rather than null.
                return Value as byte[] ?? new byte[0];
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
            // The array is stored as the same reference without a copy, and null is accepted.
            Value = arr;
        }

        #endregion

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
