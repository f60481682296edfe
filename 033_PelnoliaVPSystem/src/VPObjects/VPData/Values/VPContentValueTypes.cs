using System;
using System.Data.Linq;
using System.Globalization;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Bietet einen Wrapper Wert Typen für Boolscher Werte.
    /// </summary>
    public class VPContentValueBool : VPContentValueBase<bool>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz des Typs VPContentValueBool.
        /// </summary>
        public VPContentValueBool(bool value, VPDataConvertFunction.EVPValueType valueType)
            : base(value, valueType)
        {
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override bool TryCast(object value)
        {
            // This returns the bool value itself, so false or a non-bool gives false.
            return value != null && typeof (bool).IsInstanceOfType(value) && (bool) value;
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            return new VPContentValueBool(Value, ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                // The type check runs TryCast, which maps false to false, so the cast below only
                // runs for a real bool.
                if (!EqualsPelnoliaType(value))
                    return;
                Value = (bool) value;
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            // short/ushort and int/uint get a signed 1 or 0. Convert.ChangeType then turns it into
            // the requested type, so ushort receives 1 or 0 as well.
            object returnValue = default(TValue);
            Type targetType = typeof (TValue);
            if (targetType == typeof (bool))
                returnValue = Value;
            else if (targetType == typeof (string))
                returnValue = Value.ToString();
            else if (targetType == typeof (byte))
                returnValue = Value ? (byte) 1 : (byte) 0;
            else if (targetType == typeof (short) || targetType == typeof (ushort))
                returnValue = Value ? (short) 1 : (short) 0;
            else if (targetType == typeof (int) || targetType == typeof (uint))
                returnValue = Value ? 1 : 0;
            // Types not listed keep default(TValue), which is null for reference types. ChangeType
            // then throws, except for strings.
            return (TValue) Convert.ChangeType(returnValue, typeof (TValue));
        }
    }

    /// <summary>
    /// Bietet einen Wrapper Werte Typen für DataTime.
    /// </summary>
    public class VPContentValueDateTime : VPContentValueBase<DateTime>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueDateTime.
        /// </summary>
        public VPContentValueDateTime(DateTime value, VPDataConvertFunction.EVPValueType valueType)
            : base(value, valueType)
        {
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override DateTime TryCast(object value)
        {
            // Accepts a DateTime, an int timestamp converted to local time, or any text that
            // DateTime.TryParse reads. Anything else gives the current time.
            if (value != null)
            {
                if (value is DateTime)
                    return (DateTime) value;
                if (value is int)
                    return VPDataConvertFunction.GetLocalTime(Convert.ToInt64(value));
                try
                {
                    DateTime returnValue;
                    if (DateTime.TryParse(value.ToString(), out returnValue))
                        return returnValue;
                }
                catch (Exception exp)
                {

                }
            }
            // A fallback to DateTime.Now means a bad input gives a changing value rather than a
            // fixed default.
            return DateTime.Now;
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            return new VPContentValueDateTime(Value, ValueType);
        }

        object IVPContentValue.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // The check lets STRING pass for DATETIME, which is why string input is parsed
                // below.
                if (!EqualsPelnoliaType(value))
                    return;
                if (value is DateTime)
                    Value = (DateTime)value;
                if (value is int)
                    Value = VPDataConvertFunction.GetLocalTime(Convert.ToInt64(value));
                // DateTime and int inputs return here. Strings go on to parsing, and unreadable
                // strings keep the old value.
                if (!(value is string))
                    return;
                DateTime returnValue;
                if (DateTime.TryParse(value.ToString(), out returnValue))
                    Value = returnValue;
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            object returnValue = default(TValue);
            Type targetType = typeof (TValue);
            if (targetType == typeof (DateTime))
                returnValue = Value;
            else if (targetType == typeof (string))
                returnValue = Value.ToString(CultureInfo.CurrentCulture);
            else if (targetType == typeof (Int64))
                returnValue = Value.ToBinary();
            else if (targetType == typeof(int))
                returnValue = VPDataConvertFunction.GetUtcTimeStamp(Value); 
            return (TValue)returnValue;
        }
    }

    /// <summary>
    /// Bietet einen Wrapper Wert Typen für Byte Arrays.
    /// </summary>
    public class VPContentValueBinary : VPContentValueBase<byte[]>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueBinary.
        /// </summary>
        public VPContentValueBinary(byte[] value, VPDataConvertFunction.EVPValueType valueType) : base(value, valueType)
        {
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override byte[] TryCast(object value)
        {
            // Any array passes this check, but the cast throws for arrays that are not byte[].
            if (value != null && value.GetType().IsArray)
                return (byte[]) value;
            return null;
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            // Null becomes an empty array in the copy, so a clone never carries null.
            return Value == null ? new VPContentValueBinary(new byte[0], ValueType) : new VPContentValueBinary(Value.Clone() as byte[], ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                // Null clears the value before the type check, which would otherwise reject it.
                if (value == null)
                {
                    Value = null;
                    return;
                }
                if (!EqualsPelnoliaType(value))
                    return;
                var valueType = value.GetType();
                if (valueType == typeof (byte[]))
                    Value = (byte[]) value;
                else if (valueType == typeof (Binary))
                    Value = ((Binary) value).ToArray();
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            object retValue = default(TValue);
            if (typeof (TValue) == typeof (byte[]))
                retValue = Value;
            return (TValue) retValue;
        }
    }

    /// <summary>
    /// Bietet einen Wrapper Werte Typen für die von Pelnolia unterstützten einfachen und großen Textvariable Typen.
    /// </summary>
    public class VPContentValueString : VPContentValueBase<String>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueString.
        /// </summary>
        public VPContentValueString(string value, VPDataConvertFunction.EVPValueType valueType) : base(value, valueType)
        {
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override string TryCast(object value)
        {
            // Null becomes the empty string, so the wrapped string is never set to null through
            // the interface.
            if (value == null)
                return string.Empty;
            return value.ToString();
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            return new VPContentValueString(Value, ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                if (value == null)
                {
                    Value = string.Empty;
                    return;
                }
                // Any object is accepted without a type check and stored as its ToString text.
                Value = value.ToString();
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            object retValue = default(TValue);
            if (typeof(TValue) == typeof(string))
                retValue = Value;
            return (TValue)retValue;
        }
    }

    /// <summary>
    /// Bietet einen Wrapper Werte Typen für numerische Werte.
    /// </summary>
    /// <typeparam name="TType">Entspricht dem verkapselnden Typen.</typeparam>
    public class VPContentValueNumeric<TType> : VPContentValueBase<TType>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueNumeric.
        /// </summary>
        public VPContentValueNumeric(TType value, VPDataConvertFunction.EVPValueType valueType)
            : base(value, valueType)
        {
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            return new VPContentValueNumeric<TType>(Value, ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                if (!EqualsPelnoliaType(value))
                    return;
                Value = TryCast(value);
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            Type targetType = typeof (TValue);
            // Enum targets are converted through their underlying type. ChangeType to an enum type would throw.
            if (typeof (TValue).IsEnum)
                return (TValue) Enum.ToObject(typeof (TValue), Convert.ChangeType(Value, Enum.GetUnderlyingType(typeof (TValue))));
            // Throws on overflow or when there is no conversion, for example uint 300 asked for as
            // byte.
            return (TValue) Convert.ChangeType(Value, targetType);
        }
    }

    /// <summary>
    /// Bietet einen Wrapper Werte Typen für XML Werte.
    /// </summary>
    public class VPContentValueXml : VPContentValueBase<XElement>, IVPContentValue
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse VPContentValueXml.
        /// </summary>
        public VPContentValueXml(XElement value, VPDataConvertFunction.EVPValueType valueType) : base(value, valueType)
        {
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override XElement TryCast(object value)
        {
            if (value != null)
            {
                if (typeof (XElement).IsInstanceOfType(value))
                    return (XElement) value;
                try
                {
                    // Text that is not XML gives null, because the parse error is swallowed.
                    return XElement.Parse(value.ToString());
                }
                catch (Exception exp)
                {

                }
            }
            return null;
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            // The copy gets its own XElement instance, like the byte[] clone.
            return new VPContentValueXml(Value == null ? null : new XElement(Value), ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                // For XML the check only lets null through, so the value can be cleared but not
                // replaced here.
                if (!EqualsPelnoliaType(value))
                    return;
                Value = (XElement) value;
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            object returnValue = default(TValue);
            Type targetType = typeof (TValue);
            if (targetType == typeof (XElement))
                returnValue = Value;
            else if (targetType == typeof (string))
                returnValue = Value.ToString();
            return (TValue) returnValue;
        }
    }
}
