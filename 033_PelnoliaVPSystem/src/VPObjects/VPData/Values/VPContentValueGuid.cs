/*
 * Wraps a Guid value for the IVPContentValue interface. Writes through the interface are filtered
 * by EqualsPelnoliaType, and reads can convert the Guid to itself, to its text or to its bytes.
 */
using System;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Bietet einen Wrapper Werte Typen für Guid Werte
    /// </summary>
    public class VPContentValueGuid : VPContentValueBase<Guid>, IVPContentValue
    {
        public VPContentValueGuid(Guid value, VPDataConvertFunction.EVPValueType valueType) : base(value, valueType)
        {

        }

        /// <summary>
        /// <see cref="VPContentValueBase{TType}.TryCast"/>
        /// </summary>
        public override Guid TryCast(object value)
        {
            if (value != null)
            {
                // A boxed Guid is returned directly. Other objects are tried as Guid text.
                if (typeof (Guid).IsInstanceOfType(value))
                    return (Guid) value;
                Guid returnValue;
                if (Guid.TryParse(value.ToString(), out returnValue))
                    return returnValue;
            }
            // Null or text that does not parse gives Guid.Empty, never an exception.
            return Guid.Empty;
        }

        /// <summary>
        /// Erzeugt eine tiefe Kopie des Wertes.
        /// </summary>
        public IVPContentValue Clone()
        {
            // Guid is a value type, so the copy shares no state with this instance.
            return new VPContentValueGuid(Value, ValueType);
        }

        object IVPContentValue.Value
        {
            get { return Value; }
            set
            {
                // A value that fails the type check is ignored without an error, and the old Guid
                // stays.
                if (!EqualsPelnoliaType(value))
                    return;
                Value = (Guid) value;
            }
        }

        /// <summary>
        /// Wandelt den Wert in einen Pelnolia-Datentyp.
        /// </summary>
        public TValue GetValueAsType<TValue>()
        {
            object returnValue = default(TValue);
            Type targetType = typeof (TValue);
            if (targetType == typeof (Guid))
                returnValue = Value;
            else if (targetType == typeof (string))
                returnValue = Value.ToString();
            else if (targetType == typeof (byte[]))
                returnValue = Value.ToByteArray();
            // Any other target type gives default(TValue), for example 0 for int and null for a
            // reference type.
            return (TValue) returnValue;
        }

    }
}
