namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SB_STATUS_NTFY_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// dwResultCode is an ECError value.
    /// </summary>
    public class DN_EC_T_SB_STATUS_NTFY_DESC
    {
        public uint dwResultCode;
        public uint dwSlaveCount;
    }
}
