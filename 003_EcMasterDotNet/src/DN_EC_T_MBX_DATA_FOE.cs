namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_MBX_DATA_FOE; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// Progress of a file transfer, carried by a mailbox notification.
    /// </summary>
    public class DN_EC_T_MBX_DATA_FOE
    {
        public uint dwTransferredBytes;
        public uint dwRequestedBytes;
        public uint dwBusyDone;
        public uint dwBusyEntire;
        public string szBusyComment;
        public uint dwFileSize;
    }
}
