using System;

namespace EcEniEngine
{
    /// <summary>
    /// Value of an SoE parameter (IDN): its type and raw data, with typed access. The data types
    /// are those of CoE, so the CoE value does the conversions.
    /// </summary>
    public class EcEniSoeOdValue
    {
        /// <summary>
        /// All data and conversions live in this CoE value; this class only maps the type.
        /// </summary>
        readonly EcEniCoeOdValue _value = new EcEniCoeOdValue();

        public EcEniSoeOdDataType Type
        {
            get
            {
                EcEniSoeOdDataType type;
                // Types are mapped by member name, so a CoE type with no SoE member of the same
                // name reads as EUnknown.
                return Enum.TryParse(_value.Type.ToString(), out type) ? type : EcEniSoeOdDataType.EUnknown;
            }
            set
            {
                EcEniCoeOdDataType type;
                // An SoE type with no CoE member of that name is stored as EUnknown, so reading
                // Type back gives EUnknown. A value outside the enum prints as digits, which
                // TryParse takes as the same number.
                _value.Type = Enum.TryParse(value.ToString(), out type) ? type : EcEniCoeOdDataType.EUnknown;
            }
        }

        public byte[] RawValue { get { return _value.RawValue; } set { _value.RawValue = value; } }
        public bool SetUint(ulong value, int size) { return _value.SetUint(value, size); }
        public bool SetInt(long value, int size) { return _value.SetInt(value, size); }
        public bool BooleanValue { get { return _value.BooleanValue; } set { _value.BooleanValue = value; } }
        public sbyte Int8Value { get { return _value.Int8Value; } set { _value.Int8Value = value; } }
        public short Int16Value { get { return _value.Int16Value; } set { _value.Int16Value = value; } }
        public int Int32Value { get { return _value.Int32Value; } set { _value.Int32Value = value; } }
        public long Int64Value { get { return _value.Int64Value; } set { _value.Int64Value = value; } }
        public byte Uint8Value { get { return _value.Uint8Value; } set { _value.Uint8Value = value; } }
        public ushort Uint16Value { get { return _value.Uint16Value; } set { _value.Uint16Value = value; } }
        public uint Uint32Value { get { return _value.Uint32Value; } set { _value.Uint32Value = value; } }
        public ulong Uint64Value { get { return _value.Uint64Value; } set { _value.Uint64Value = value; } }
        public float Real32Value { get { return _value.Real32Value; } set { _value.Real32Value = value; } }
        public double Real64Value { get { return _value.Real64Value; } set { _value.Real64Value = value; } }
        public string AsciiStringValue { get { return _value.AsciiStringValue; } set { _value.AsciiStringValue = value; } }
        public string UnicodeStringValue { get { return _value.UnicodeStringValue; } set { _value.UnicodeStringValue = value; } }

        public object Value
        {
            get { return _value.Value; }
        }

        /// <summary>
        /// The text of Value, as the CoE value gives it; the SoE tab's converter parses it.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
