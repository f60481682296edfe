/*
 * Holds a double, default 0, and moves it through IVPValueBase and IVPValueContent. The eight-byte
 * form is not the IEEE bit pattern. The value is cast to long, so the fraction is dropped, and the
 * long is split into bytes through the shared ByteHelper.Instance. Reading rebuilds the value from
 * that same helper's Byte0 to Byte7 and ULong0. A byte round trip of 2.75 therefore yields 2.0.
 * Object writes convert with Convert.ChangeType, and failures are kept in VAPValueException.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    public class VAPDouble : VAPValueContent<double>, IVPValueContent, IVPValueBase
    {
        public VAPDouble() : base(0)
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null write sets double.MinValue, not the 0 the constructor starts with.
                if (value == null) Value = double.MinValue;
                else Value = TryCast(value);
            }
        }

        #endregion

        #region IVPValueContent Member

        public string ValueAsString
        {
            // Formats with the current culture, so 2.5 may appear as "2.5" or "2,5".
            get { return Value.ToString(); }
        }

        public ushort ByteLength
        {
            // Always eight bytes, the size of the long the value is packed into.
            get { return sizeof (ulong); }
        }

        public byte[] ValueAsByteArray
        {
            get
            {
                // Each element recomputes (long)Value, which truncates toward zero, so -2.9
                // becomes -2. The first four bytes come from HiInt32 and the last four from
                // LoInt32. Within each, HiWord comes before LoWord and HiByte before LoByte.
                return new[]
                {
                    ByteHelper.Instance.HiByte(ByteHelper.Instance.HiWord(ByteHelper.Instance.HiInt32((long)Value))),
                    ByteHelper.Instance.LoByte(ByteHelper.Instance.HiWord(ByteHelper.Instance.HiInt32((long) Value))),
                    ByteHelper.Instance.HiByte(ByteHelper.Instance.LoWord(ByteHelper.Instance.HiInt32((long) Value))),
                    ByteHelper.Instance.LoByte(ByteHelper.Instance.LoWord(ByteHelper.Instance.HiInt32((long) Value))),
                    ByteHelper.Instance.HiByte(ByteHelper.Instance.HiWord(ByteHelper.Instance.LoInt32((long) Value))),
                    ByteHelper.Instance.LoByte(ByteHelper.Instance.HiWord(ByteHelper.Instance.LoInt32((long) Value))),
                    ByteHelper.Instance.HiByte(ByteHelper.Instance.LoWord(ByteHelper.Instance.LoInt32((long) Value))),
                    ByteHelper.Instance.LoByte(ByteHelper.Instance.LoWord(ByteHelper.Instance.LoInt32((long) Value)))
                };
            }
        }

        public void ValueFromByteArray(byte[] arr)
        {
            // Fewer than eight bytes leaves Value unchanged; bytes after the eighth are ignored.
            if (arr == null || arr.Length < sizeof (ulong)) return;
            // arr[0] goes to Byte7 down to arr[7] into Byte0, the mirror of the order
            // ValueAsByteArray emits. All eight writes go to the one shared helper instance and
            // must be finished before ULong0 is read.
            ByteHelper.Instance.Byte7 = arr[0];
            ByteHelper.Instance.Byte6 = arr[1];
            ByteHelper.Instance.Byte5 = arr[2];
            ByteHelper.Instance.Byte4 = arr[3];
            ByteHelper.Instance.Byte3 = arr[4];
            ByteHelper.Instance.Byte2 = arr[5];
            ByteHelper.Instance.Byte1 = arr[6];
            ByteHelper.Instance.Byte0 = arr[7];
            // The bytes are read back as a signed integer, matching the long written by
            // ValueAsByteArray, so -1 comes back as -1.
            Value = unchecked((long) ByteHelper.Instance.ULong0);
        }

        #region IVPValueBase Member

        public override double TryCast(object value)
        {
            // Cleared first so that a successful cast leaves no error from an earlier call.
            VAPValueException = null;
            try
            {
                if (value == null) return Value;
                // Strings are parsed with the current culture, where thousands separators are
                // allowed, so "2,5" may give 2.5 or 25. "abc" throws FormatException and the
                // current Value is returned.
                var returnValue = Convert.ChangeType(value, TypeCode.Double);
                if (returnValue != null) return (Double) returnValue;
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
