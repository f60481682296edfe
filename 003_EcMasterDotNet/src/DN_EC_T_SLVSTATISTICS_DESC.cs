namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_SLVSTATISTICS_DESC; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// The per-port arrays hold one counter for each of the 4 ports.
    /// </summary>
    public class DN_EC_T_SLVSTATISTICS_DESC
    {
        public ushort[] wRxErrorCounter;
        public byte[] byFwdRxErrorCounter;
        public byte byEcatProcUnitErrorCounter;
        public byte byPDIErrorCounter;
        public ushort wAlStatusCode;
        public byte[] byLostLinkCounter;
    }
}
