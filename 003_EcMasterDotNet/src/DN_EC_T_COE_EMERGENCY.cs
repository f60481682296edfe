namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_COE_EMERGENCY; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// </summary>
    public class DN_EC_T_COE_EMERGENCY
    {
        public ushort wErrorCode;
        public byte byErrorRegister;
        public byte[] abyData;
        public ushort wStationAddress;
    }
}
