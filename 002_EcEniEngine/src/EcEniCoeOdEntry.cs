using System.Text;

namespace EcEniEngine
{
    /// <summary>
    /// A sub index of a CoE object with its value, access and unit.
    /// </summary>
    public class EcEniCoeOdEntry
    {
        public EcEniCoeOdEntry()
        {
            Value = new EcEniCoeOdValue();
            Flags = new EcEniCoeOdFlags();
        }

        public uint SubIndex { get; set; }
        public string Name { get; set; }
        public uint BitSize { get; set; }
        public EcEniCoeOdValue Value { get; set; }
        public EcEniCoeOdFlags Flags { get; set; }
        public uint? Unit { get; set; }
        public EcEniCoeOdEnumDtor CoeOdEnumDescription { get; set; }

        /// <summary>
        /// Index of the CoE data type in the dictionary (e.g. 0x0007 UDINT, 0x0800 and up for
        /// enums); 0 where the description does not name one.
        /// </summary>
        public uint CoEDataTypeIdx { get; set; }

        /// <summary>
        /// Reads the value from the slave. An offline dictionary has no slave to read from, so the
        /// value stays and false is returned; online dictionaries override this.
        /// </summary>
        public virtual bool UpdateEntryFromSlave()
        {
            return false;
        }

        /// <summary>
        /// Writes the value to the slave; false without a slave connection (offline dictionary).
        /// </summary>
        public virtual bool UpdateEntryToSlave(out uint errorCode, out string errorText)
        {
            errorCode = 0;
            errorText = "";
            return false;
        }

        /// <summary>
        /// Text of string data as the master returns it: ASCII or UTF-16, up to the first null.
        /// </summary>
        public virtual string ConvertMasterString(byte[] data, bool unicode)
        {
            if (data == null)
                return "";
            var text = (unicode ? Encoding.Unicode : Encoding.ASCII).GetString(data);
            var end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        public override string ToString()
        {
            return string.Format("{0:D2} {1}", SubIndex, Name);
        }
    }
}
