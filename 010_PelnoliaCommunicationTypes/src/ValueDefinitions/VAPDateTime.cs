/*
 * Holds a value as a byte sequence, starting empty, under IVPValueBase and IVPValueContent.
 * ValueFromByteArray keeps at most eight bytes. The object setter instead goes through TryCast,
 * which accepts any IEnumerable<byte> of any length and copies it into a new list. The text form
 * joins the decimal bytes, and the byte length counts the sequence each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    public class VAPDateTime : VAPValueContent<IEnumerable<byte>>, IVPValueContent, IVPValueBase
    {
        public VAPDateTime() : base(new List<byte>())
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null write is ignored and the current bytes are kept.
                if (value == null) return;
                Value = TryCast(value);
            }
        }

        #endregion

        #region IVPValueContent Member

        public string ValueAsString
        {
            // Decimal values are joined with no separator, so {20, 1} gives "201".
            get { return Value == null ? string.Empty : Value.Aggregate(string.Empty, (current, b) => current + b); }
        }

        public ushort ByteLength
        {
            // Count() walks the sequence on each read; a null value counts as 0.
            get { return Value == null ? (ushort) 0 : (ushort) Value.Count(); }
        }

        public byte[] ValueAsByteArray
        {
            // A null value yields eight zero bytes, although ByteLength reports 0 for null.
            get { return Value?.ToArray() ?? new byte[8]; }
        }

        /// <summary>
        /// The bytes replace the existing ones. Only the first 8 bytes of arr are used, so 10
        /// input bytes give 8.
        /// </summary>
        public void ValueFromByteArray(byte[] arr)
        {
            if (arr == null) return;
            var len = arr.Length > 8 ? 8 : arr.Length;
            Value = new List<byte>();
            // The cast holds because Value was set to a new List<byte> on the line before.
            for (var i = 0; i < len; i++)
                ((List<byte>) Value).Add(arr[i]);
        }

        #region IVPValueBase Member

        public override IEnumerable<byte> TryCast(object value)
        {
            // Cleared first so that a successful cast leaves no error from an earlier call.
            VAPValueException = null;
            try
            {
                // The as operator does not throw, so a string or an int returns the current Value
                // and leaves VAPValueException null. Both byte[] and List<byte> qualify, and
                // ToList copies them, so later changes to the caller's array do not reach Value.
                // No eight-byte limit applies here: ten bytes stay ten.
                var returnValue = value as IEnumerable<byte>;
                if (returnValue != null) return returnValue.ToList();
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
