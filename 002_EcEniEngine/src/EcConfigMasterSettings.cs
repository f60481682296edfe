using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// Properties of the master.
    /// </summary>
    public class EcConfigMasterSettings
    {
        /// <summary>
        /// The list starts empty and is never null.
        /// </summary>
        public EcConfigMasterSettings()
        {
            Properties = new List<EcMasterProperty>();
        }

        public List<EcMasterProperty> Properties { get; private set; }
    }
}
