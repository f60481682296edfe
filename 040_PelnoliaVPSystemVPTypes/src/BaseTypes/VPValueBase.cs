using System;
using System.Globalization;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// Base of the typed value wrappers: the value, its type code and an error code.
    /// </summary>
    /// <typeparam name="T">Type of the wrapped value.</typeparam>
    public abstract class VPValueBase<T>
    {
        protected VPValueBase(T initValue)
        {
            Value = initValue;
        }

        public abstract T Value { get; set; }

        /// <summary>
        /// Gets the type code of <typeparamref name="T"/>.
        /// </summary>
        public TypeCode ValueTypeCode => Type.GetTypeCode(typeof(T));

        public EVPValueBaseSubTypes ValueSubTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the error of the last change; 0 means no error.
        /// </summary>
        public int ErrorCode { get; set; }

        public bool HasDataError => ErrorCode != 0;

        /// <summary>
        /// Gets the error text; empty without an error.
        /// </summary>
        public virtual string DataError => HasDataError ? ErrorCode.ToString(CultureInfo.InvariantCulture) : string.Empty;

        /// <summary>
        /// Tells whether the value has the given type code.
        /// </summary>
        public abstract bool EqualsType(TypeCode target);

        /// <summary>
        /// Converts the given object to the type of the value.
        /// </summary>
        public abstract T TryCast(object value);

        /// <summary>
        /// Checks the stored value and returns it, corrected where it is out of range.
        /// </summary>
        public abstract T VerifyValue();
    }
}
