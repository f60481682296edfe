using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// An object of a CoE object dictionary and its entries by sub index.
    /// </summary>
    public class EcEniCoeOdObject
    {
        public EcEniCoeOdObject(EcEniCoeOd od)
        {
            Od = od;
            Entries = new SortedDictionary<uint, EcEniCoeOdEntry>();
        }

        /// <summary>
        /// The dictionary the object belongs to; null for objects of an online dictionary.
        /// </summary>
        public EcEniCoeOd Od { get; private set; }

        public uint Index { get; set; }
        public string Name { get; set; }
        public uint BitSize { get; set; }
        public bool DependOnSlot { get; set; }
        public bool DependOnSlotGroup { get; set; }
        public SortedDictionary<uint, EcEniCoeOdEntry> Entries { get; private set; }

        /// <summary>
        /// Index of the CoE data type of the object (see EcEniCoeOdEntry.CoEDataTypeIdx).
        /// </summary>
        public uint CoEDataTypeIdx { get; set; }

        /// <summary>
        /// Reads the values of all entries from the slave.
        /// </summary>
        public virtual void UpdateEntriesFromSlave()
        {
            foreach (var entry in Entries)
                entry.Value.UpdateEntryFromSlave();
        }

        public override string ToString()
        {
            return string.Format("0x{0:X4} {1}", Index, Name);
        }
    }
}
