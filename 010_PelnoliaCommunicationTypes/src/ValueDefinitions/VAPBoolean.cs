/*
 * Holds one bool, default false, and exposes it through IVPValueBase as an object and through
 * IVPValueContent as text and as a single byte. Object writes go through TryCast, which converts
 * with Convert.ChangeType. On a conversion error it stores a fresh copy of the exception in
 * VAPValueException and keeps the current value. The type code, subtype and data error members
 * pass straight through to the base class.
 */
using System;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    public class VAPBoolean : VAPValueContent<bool>, IVPValueContent, IVPValueBase
    {
        public VAPBoolean() : base(false)
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null write resets the value to false; a failed conversion in TryCast keeps the
                // old value instead.
                if (value == null)
                {
                    Value = false;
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
            // Bit position 0 is written here and read back at position 0 by ValueFromByteArray, so
            // true and false round-trip through one byte.
            get { return new[] {ByteHelper.SetBit((byte) 0, 0, Value)}; }
        }

        public void ValueFromByteArray(byte[] arr)
        {
            // Null or empty input leaves Value unchanged; only arr[0] is read, and any later bytes
            // are ignored.
            if (arr == null || arr.Length < 1) return;
            Value = ByteHelper.GetBit(arr[0], 0);
        }

        #region IVPValueBase Member

        public override bool TryCast(object value)
        {
            // Cleared first so that a successful cast leaves no error from an earlier call.
            VAPValueException = null;
            try
            {
                if (value == null) return Value;
                // Numbers give true when nonzero and strings such as "True" or "false" parse.
                // "yes" throws FormatException and a DateTime throws InvalidCastException; both
                // lead to the current Value being returned.
                var returnValue = Convert.ChangeType(value, TypeCode.Boolean);
                if (returnValue != null) return (Boolean) returnValue;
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
