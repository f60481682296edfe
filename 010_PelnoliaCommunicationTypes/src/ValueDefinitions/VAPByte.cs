/*
 * Holds one byte, default 0, and exposes it through IVPValueBase as an object and through
 * IVPValueContent as text and as a one-byte array. Object writes go through TryCast, which
 * converts with Convert.ChangeType. On a conversion error it records a fresh exception in
 * VAPValueException and returns the unchanged value. The remaining interface members forward to
 * the base class.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    public class VAPByte : VAPValueContent<byte>, IVPValueContent, IVPValueBase
    {
        public VAPByte() : base(0)
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null write resets the value to 0 instead of keeping it.
                if (value == null)
                {
                    Value = 0;
                    return;
                }
                Value = TryCast(value);
            }
        }

        #endregion

        #region IVPValueContent Member

        public string ValueAsString
        {
            get { return Convert.ToString(Value); }
        }

        public ushort ByteLength
        {
            get { return 1; }
        }

        public byte[] ValueAsByteArray
        {
            get { return new[] {Value}; }
        }

        public void ValueFromByteArray(byte[] arr)
        {
            // Null or empty input leaves Value unchanged; only the first byte is taken.
            if (arr == null || arr.Length < 1) return;
            Value = arr[0];
        }

        #region IVPValueBase Member

        public override byte TryCast(object value)
        {
            // Cleared first so that a successful cast leaves no error from an earlier call.
            VAPValueException = null;
            try
            {
                if (value == null) return Value;
                // Numbers outside 0 to 255, such as 300 or -1, throw OverflowException. Fractions
                // round to the nearest even number, so 2.6 gives 3 and 2.5 gives 2. A string such
                // as "12" parses, and "x" throws FormatException.
                var returnValue = Convert.ChangeType(value, TypeCode.Byte);
                if (returnValue != null) return (Byte) returnValue;
            }
            catch (InvalidCastException exception)
            {
                VAPValueException = new InvalidCastException(exception.Message);
            }
            catch (FormatException exception)
            {
                VAPValueException = new FormatException(exception.Message);
            }
            catch (OverflowException exception)
            {
                VAPValueException = new OverflowException(exception.Message);
            }
            catch (ArgumentException exception)
            {
                VAPValueException = new ArgumentException(exception.Message);
            }
            return Value;
        }

        /// <summary>
        /// These explicit interface members only forward to the base class.
        /// </summary>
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

        #endregion
    }
}
