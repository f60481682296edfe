using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// SoE parameters of a drive by IDN.
    /// </summary>
    public class EcEniSoeOd
    {
        public EcEniSoeOd()
        {
            Objects = new SortedDictionary<uint, EcEniSoeOdObject>();
        }

        public SortedDictionary<uint, EcEniSoeOdObject> Objects { get; private set; }
    }
}
