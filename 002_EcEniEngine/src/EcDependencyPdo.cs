using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// A PDO of a slave with its entries placed in the process image.
    /// </summary>
    public class EcDependencyPdo
    {
        public EcDependencyPdo(EcInfoPdo information)
        {
            Information = information;
            information.Dependency = this;
            PdoEntries = information.PdoEntries.Select(e => new EcDependencyPdoEntry(e)).ToList();
        }

        public EcInfoPdo Information { get; private set; }

        public List<EcDependencyPdoEntry> PdoEntries { get; private set; }

        /// <summary>
        /// Bit offset of the first entry in the process image.
        /// </summary>
        public uint Offset
        {
            get { return PdoEntries.Count > 0 ? PdoEntries[0].BitOffs : 0; }
        }
    }
}
