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
            PdoEntries = information.PdoEntries.Select(e => new EcDependencyPdoEntry(e)).ToList();
        }

        public EcInfoPdo Information { get; private set; }

        public List<EcDependencyPdoEntry> PdoEntries { get; private set; }
    }
}
