namespace EcCore
{
    /// <summary>
    /// Per-device error counters. The port arrays start null and have no fixed length here, so
    /// check before indexing.
    /// </summary>
    public class SlaveErr
    {
        public byte ProcUnitErrCntr; //Processing Unit Error Counter
        public byte PdiErrorCntr; //PDI Error Counter
        public uint ErrCode; //Error Code

        public byte[] InvalidFrameCntr; //PC-Ports: Invalid Frame Counter
        public byte[] LostLinkCntr; //PC-Ports: Lost Link Counter
        public byte[] FwdRxErrCntr; //PC-Ports: Forwarded Rx Error Counter
        public byte[] RxErrCntr; //PC-Ports: Rx Error Counter
    }
}
