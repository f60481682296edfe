using System;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPObjects.VPData.Values
{
    /// <summary>
    /// Bietet einer Wrapper Wert Typen.
    /// </summary>
    /// <typeparam name="TType">Entspricht dem verkapselnden Typen.</typeparam>
    public abstract class VPContentValueBase<TType> : VPValueBase<TType>
    {
        /// <summary>
        /// Gibt den verkapselten Wert zurück oder legt in fest.
        /// </summary>
        public override TType Value { get; set; }

        /// <summary>
        /// Gibt die Pelnolia Typ-Nummer des Wertes zurück.
        /// </summary>
        public VPDataConvertFunction.EVPValueType ValueType { get; private set; }

        /// <summary>
        /// Initialisiert eine neue Instanz des Typs VPContentValueBase{TType}.
        /// </summary>
        protected VPContentValueBase(TType value, VPDataConvertFunction.EVPValueType valueType)
            : base(value)
        {
            // The base is already given value, and it is set again here along with ValueType.
            Initialize(value, valueType);
        }

        private void Initialize(TType value, VPDataConvertFunction.EVPValueType valueType)
        {
            ValueType = valueType;
            Value = value;
        }

        /// <summary>
        /// Gibt an ob der Typ des Wertes mit den className Typ übreinstimmt.
        /// </summary>
        /// <param name="target">
        /// Prüft ob der Typ des Wertes mit den Typ übereinstimmt.
        /// </param>
        /// <returns></returns>
        public override bool EqualsType(TypeCode target)
        {
            return ValueTypeCode.Equals(target);
        }

        /// <summary>
        /// Gibt an, ob das angegebene Objekt denselben Pelnolia-Wert aufweist wie das aktuelle Objekt.
        /// </summary>
        public bool EqualsPelnoliaType(object value)
        {
            // The value is first cast to this wrapper's type, so the type found is that of the
            // converted value. A value of an unrelated type that cannot be converted keeps its own
            // type.
            var targetType = VPDataConvertFunction.GetValueType(value == null || value is TType || value is IConvertible ? TryCast(value) : value);
            var returnValue = ValueType == targetType;
            if (returnValue) 
                return true;
            switch (ValueType)
            {
                case VPDataConvertFunction.EVPValueType.INT8:
                case VPDataConvertFunction.EVPValueType.BYTE:
                    returnValue = targetType == VPDataConvertFunction.EVPValueType.BYTE || targetType == VPDataConvertFunction.EVPValueType.INT8;
                    break;
                case VPDataConvertFunction.EVPValueType.UINT16:
                case VPDataConvertFunction.EVPValueType.WORD:
                    returnValue = targetType == VPDataConvertFunction.EVPValueType.WORD || targetType == VPDataConvertFunction.EVPValueType.UINT16;
                    break;
                case VPDataConvertFunction.EVPValueType.UINT32:
                case VPDataConvertFunction.EVPValueType.DWORD:
                    returnValue = targetType == VPDataConvertFunction.EVPValueType.DWORD || targetType == VPDataConvertFunction.EVPValueType.UINT32;
                    break;
                case VPDataConvertFunction.EVPValueType.DATETIME:
                    returnValue = targetType == VPDataConvertFunction.EVPValueType.STRING || targetType == VPDataConvertFunction.EVPValueType.DATETIME;
                    break;
                case VPDataConvertFunction.EVPValueType.XML:
                    // Only null counts as matching for XML.
                    returnValue = value == null;
                    break;
                default:
                    // Falls back to the type of the raw value, not the cast one.
                    returnValue = Equals(ValueType, VPDataConvertFunction.GetValueType(value));
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// <see cref="VPValueBase{TType}.TryCast"/>
        /// </summary>
        public override TType TryCast(object value)
        {
            try
            {
                // A failed conversion gives default(TType), for example 0, instead of an
                // exception.
                return (TType)Convert.ChangeType(value, typeof(TType));
            }
            catch (Exception exp)
            {
                
            }
            return default(TType);
        }

        /// <summary>
        /// Listet den verkapselten Wert.
        /// </summary>
        public override TType VerifyValue()
        {
            return Value;
        }
    }
}
