using System;

using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Container for the value of the operant.
    /// </summary>
    public class VPValue : IVPValue
    {
        /// <summary>
        /// Gets or sets the type of the _value.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public TypeCode DataType { get; set; }

        /// <summary>
        /// Gets or sets the db number.
        /// </summary>
        /// <value>
        /// The db number.
        /// </value>
        public UInt16 DBNumber { get; set; }

        /// <summary>
        ///   Gets or sets the key.
        /// </summary>
        /// <value>
        ///   The key.
        /// </value>
        public Int32 HashCode { get; set; }

        /// <summary>
        /// Gets or sets the byte Index to start reading
        /// </summary>
        /// <value>
        /// The byte Index to start reading
        /// </value>
        public UInt16 ByteIndex { get; set; }

        /// <summary>
        /// Gets or sets the bit Index
        /// </summary>
        /// <value>
        /// The bit Index
        /// </value>
        public UInt16 BitIndex { get; set; }

        /// <summary>
        /// Another index stored next to ByteIndex and BitIndex. This class gives it no meaning and
        /// keeps it as set, within the UInt16 range of 0 to 65535.
        /// </summary>
        public UInt16 Index3 { get; set; }

        /// <summary>
        /// Kept the same way as Index3. Nothing in this class reads or checks it.
        /// </summary>
        public UInt16 Index4 { get; set; }

        /// <summary>
        /// Gets or sets the operant.
        /// </summary>
        /// <value>
        /// The operant.
        /// </value>
        public EVPValueOperants Operant { get; set; }

        /// <summary>
        /// Gets or sets the length of the value.
        /// </summary>
        /// <value>
        /// The length of the value.
        /// </value>
        public UInt16 ValueLength { get; set; }

        /// <summary>
        ///   Gets or sets the type of the value.
        /// </summary>
        /// <value>
        ///   The type of the value.
        /// </value>
        public EVPValueTypes ValueType { get; set; }

        /// <summary>
        ///   Gets or sets the _value.
        /// </summary>
        /// <value>
        ///   The _value.
        /// </value>
        public IVPValueContent Content { get; set; }

        /// <summary>
        /// Stored with the value and not interpreted here. The same instance can carry both Content
        /// and a nonzero code.
        /// </summary>
        public byte ErrorCode { get; set; }
    }
}
