/*
 * Holds a growable list of bytes, starting empty, and exposes it through IVPValueBase and
 * IVPValueContent. Its length is the list count and its text form joins the decimal byte values.
 * Object writes use the base class TryCast, so conversion and error recording happen there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Types.ValueDefinitions
{
    /// <summary>
    /// Byte array Type 
    /// </summary>
    public class VAPByteArray : VAPValueContent<List<byte>>, IVPValueContent, IVPValueBase
    {
        public VAPByteArray() : base(new List<byte>())
        {
        }

        #region IVPValueBase Member

        object IVPValueBase.Value
        {
            get { return Value; }
            set
            {
                // A null write is ignored and the current list is kept, whereas the scalar types
                // reset to a default.
                if (value == null) return;
                Value = TryCast(value);
            }
        }

        #endregion

        #region IVPValueContent Member

        public string ValueAsString
        {
            // Decimal values are joined with no separator, so {1, 23} gives "123".
            get { return Value == null ? string.Empty : Value.Aggregate(string.Empty, (current, b) => current + b); }
        }

        public ushort ByteLength
        {
            // A null list counts as zero bytes.
            get { return Value == null ? (ushort) 0 : (ushort) Value.Count; }
        }

        public byte[] ValueAsByteArray
        {
            // A null list gives an empty array. ToArray returns a new array, so changing the
            // result does not change the list.
            get { return Value == null ? new byte[0] : Value.ToArray(); }
        }

        /// <summary>
        /// The bytes replace the existing list. Calling this twice with {1,2} gives {1,2}.
        /// </summary>
        public void ValueFromByteArray(byte[] arr)
        {
            if (arr == null) return;
            Value = new List<byte>();
            foreach (var b in arr)
                Value.Add(b);
        }

        #region IVPValueBase Member

        public override List<byte> TryCast(object value)
        {
            // Adds nothing to the base conversion and keeps its behaviour.
            return base.TryCast(value);
        }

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
