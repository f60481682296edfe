namespace EcMasterDotNet
{
    /// <summary>
    /// Data of the MBOXRCV notification: the kind of mailbox transfer and its data, a
    /// DN_EC_T_COE_EMERGENCY or a DN_EC_T_MBX_DATA_FOE depending on the kind.
    /// </summary>
    public class DN_EC_T_MBOXRCV
    {
        public DN_EC_T_MBXTFER_TYPE eMbxTferType;
        public object MbxData;
    }
}
