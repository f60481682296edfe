namespace EcEniEngine
{
    /// <summary>
    /// A sync unit of a slave.
    /// </summary>
    public class EcDependencySyncUnit
    {
        public EcDependencySyncUnit(EcConfigSlave slaveConfig, int index)
        {
            SlaveConfig = slaveConfig;
            Index = index;
        }

        public EcConfigSlave SlaveConfig { get; private set; }

        /// <summary>
        /// Index of the sync unit in the slave's sync unit list.
        /// </summary>
        public int Index { get; private set; }
    }
}
