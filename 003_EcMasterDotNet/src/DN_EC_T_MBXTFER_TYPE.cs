namespace EcMasterDotNet
{
    /// <summary>
    /// Kind of a mailbox transfer reported by the MBOXRCV notification.
    /// </summary>
    public enum DN_EC_T_MBXTFER_TYPE : uint
    {
        eMbxTferType_FOE_UPLOAD = 1,
        eMbxTferType_FOE_DOWNLOAD = 2,
        eMbxTferType_COE_EMERGENCY = 3
    }
}
