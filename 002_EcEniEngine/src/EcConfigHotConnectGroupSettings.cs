namespace EcEniEngine
{
    /// <summary>
    /// Hot Connect settings of a slave group: the value that identifies the group when it is connected.
    /// </summary>
    public class EcConfigHotConnectGroupSettings
    {
        public EcConfigHotConnectGroupSettings(EcConfigSlaveGroupSettings groupSettings)
        {
            GroupSettings = groupSettings;
        }

        internal EcConfigSlaveGroupSettings GroupSettings { get; private set; }

        public ushort IdentificationValue { get; set; }
    }
}
