using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// The modules of one module class.
    /// </summary>
    public class EcEniMdpModuleEntries : List<EcEniModuleEntry>
    {
        public string Name { get; set; }
        public byte[] ImageData { get; set; }
    }
}
