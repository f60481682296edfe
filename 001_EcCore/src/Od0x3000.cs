/*
 * Holds one slave's identity numbers, support flags, a port descriptor byte and two sync periods
 * as public fields with no logic.
 */
namespace EcCore
{
    public class Od0X3000
    {
        public uint SlaveId;
        public uint VendorId;
        public uint ProductCode;
        public uint RevisionNo;
        public bool MbxAoeSupport;
        public bool MbxCoeSupport;
        public bool MbxFoeSupport;
        public byte PortDescriptor;
        public bool DcSupport;
        public bool SyncPulseActive;
        public uint DcSync0Period;
        public uint DcSync1Period;
    }
}
