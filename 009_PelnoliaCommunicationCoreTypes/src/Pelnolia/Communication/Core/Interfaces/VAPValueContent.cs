using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Base of the typed value contents (VAP types): holds the typed value and the error of the
    /// last conversion. The derived types add the untyped access and the byte conversion.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public abstract class VAPValueContent<T>
    {
        protected VAPValueContent(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        /// <summary>
        /// Type code of <typeparamref name="T"/>; arrays and lists give Object.
        /// </summary>
        public TypeCode ValueTypeCode => Type.GetTypeCode(typeof(T));

        public EVPValueBaseSubTypes ValueSubTypeCode { get; set; }

        /// <summary>
        /// Error of the last <see cref="TryCast"/>, null when it succeeded.
        /// </summary>
        public Exception VAPValueException { get; set; }

        public int ErrorCode { get; set; }

        public bool HasDataError => VAPValueException != null || ErrorCode != 0;

        public string DataError => VAPValueException?.Message ?? string.Empty;

        public bool EqualsType(TypeCode target)
        {
            return ValueTypeCode == target;
        }

        /// <summary>
        /// Converts the value to <typeparamref name="T"/>. On a failure the error is kept in
        /// <see cref="VAPValueException"/> and the current value is returned.
        /// </summary>
        public virtual T TryCast(object value)
        {
            VAPValueException = null;
            try
            {
                if (value is T typed)
                {
                    return typed;
                }

                if (value != null)
                {
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }
            catch (InvalidCastException ex)
            {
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

            return Value;
        }
    }
}
