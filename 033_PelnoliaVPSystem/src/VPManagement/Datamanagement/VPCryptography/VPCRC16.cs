namespace Pelnolia.VPSystem.VPManagement.Datamanagement.VPCryptography
{
    /// <summary>
    /// CRC-16 (polynomial 0x8005, bit-reversed as 0xA001, initial value 0), the checksum that is
    /// written into a compiled block.
    /// </summary>
    public class VPCRC16 : IVPCyclicRedundancyCheck<ushort>
    {
        #region Public Methods

        public ushort ComputeCheckSum(byte[] data)
        {
            ushort crc = 0;
            foreach (var value in data)
            {
                crc ^= value;
                for (var bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
        #endregion Public Methods
    }
}
