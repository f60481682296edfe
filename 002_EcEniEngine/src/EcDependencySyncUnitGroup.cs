using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// The slaves and slave sync units that belong to one master sync unit.
    /// </summary>
    public class EcDependencySyncUnitGroup
    {
        public EcDependencySyncUnitGroup()
        {
            Slaves = new List<EcConfigSlave>();
            SyncUnitPairs = new List<EcDependencySyncUnitPair>();
        }

        public List<EcConfigSlave> Slaves { get; private set; }
        public List<EcDependencySyncUnitPair> SyncUnitPairs { get; private set; }
    }
}
