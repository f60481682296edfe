using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// CoE object dictionary of a slave by index.
    /// </summary>
    public class EcEniCoeOd
    {
        public EcEniCoeOd()
        {
            Objects = new SortedDictionary<uint, EcEniCoeOdObject>();
        }

        public SortedDictionary<uint, EcEniCoeOdObject> Objects { get; private set; }
    }
}
