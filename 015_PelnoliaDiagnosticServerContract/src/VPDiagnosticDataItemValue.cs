/*
 * Holds one typed telegram value: the boxed Value, plus a TypeCode and a sub-type that steer how
 * GetValue<T> converts it back.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    /// <summary>
    /// Value is declared as object, so if one of these enums is stored in it, the serializer needs
    /// the enum listed as a known type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TypeCode))]
    [KnownType(typeof(EVPDataValueSubTypeCodeEnum))]
    public class VPDiagnosticDataItemValue
    {
        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public TypeCode ValueType { get; set; }

        [DataMember]
        public EVPDataValueSubTypeCodeEnum ValueSubType { get; set; } = EVPDataValueSubTypeCodeEnum.Scalar;

        public void SetValue<TVal>(TVal value)
        {
            this.Value = value;
        }

        public TVal GetValue<TVal>()
        {
            if (Value != null)
            {
                // When the codes match, Convert.ChangeType converts Value to ValueType, and any
                // conversion error propagates to the caller. For example, an int 0 stored under
                // UInt32 and read as uint returns 0u.
                if (Type.GetTypeCode(typeof(TVal)) == this.ValueType)
                {
                    return (TVal)Convert.ChangeType(Value, this.ValueType);
                }
                else
                {
                    return this.TryChangeType<TVal>();
                }
            }
            else
            {
                return default(TVal);
            }
        }

        /// <summary>
        /// Any exception here is caught and becomes default(TVal). Array sub-types are cast as they
        /// are; all others are converted to ValueType first.
        /// </summary>
        private TVal TryChangeType<TVal>()
        {
            try
            {
                if (this.ValueSubType == EVPDataValueSubTypeCodeEnum.Array)
                {
                    return (TVal)this.Value;
                }
                else
                {
                    return (TVal)Convert.ChangeType(Value, this.ValueType);
                }
            }
            catch
            {
                return default(TVal);
            }
        }
    }
}
