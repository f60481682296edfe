using System.Text;

namespace EcEniEngine
{
    /// <summary>
    /// An SoE parameter (IDN) of a drive with its value.
    /// </summary>
    public class EcEniSoeOdObject
    {
        public EcEniSoeOdObject(EcEniSoeOd od)
        {
            Od = od;
            Value = new EcEniSoeOdValue();
        }

        /// <summary>
        /// The parameter list the object belongs to; null for objects of an online list.
        /// </summary>
        public EcEniSoeOd Od { get; private set; }

        /// <summary>
        /// SoE data type of the parameter as the drive or the description names it.
        /// </summary>
        public uint SoEDataTypeIdx { get; set; }

        /// <summary>
        /// Reads the parameter of the drive channel; one value, so one read.
        /// </summary>
        public virtual void UpdateEntriesFromSlave(byte chn, uint size)
        {
            UpdateEntryFromSlave(chn, size);
        }

        /// <summary>
        /// Reads the value from the drive. An offline list has no drive to read from, so the value
        /// stays and false is returned; online lists override this.
        /// </summary>
        public virtual bool UpdateEntryFromSlave(byte chn, uint size)
        {
            return false;
        }

        /// <summary>
        /// Writes the value to the drive; false without a slave connection (offline list).
        /// </summary>
        public virtual bool UpdateEntryToSlave(byte chn, out uint errorCode, out string errorText)
        {
            errorCode = 0;
            errorText = "";
            return false;
        }

        /// <summary>
        /// IDN of the parameter.
        /// </summary>
        public uint Index { get; set; }
        public string Name { get; set; }
        public uint BitSize { get; set; }
        public EcEniSoeOdValue Value { get; set; }
        public EcEniSoeOdEnumDtor SoeOdEnumDescription { get; set; }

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
            return string.Format("IDN {0} {1}", Index, Name);
        }
    }
}
