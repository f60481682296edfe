using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// A sync manager as configured: address, length, control byte and the PDOs assigned to it.
    /// </summary>
    public class EcDependencySyncManager
    {
        public EcDependencySyncManager(uint index, EcInfoSyncManager information)
        {
            Index = index;
            Information = information;
            PdoList = new List<EcInfoPdo>();
        }

        public uint Index { get; private set; }
        public EcInfoSyncManager Information { get; private set; }
        public uint StartAddress { get; set; }
        public uint Length { get; set; }
        public byte ControlByte { get; set; }
        public bool Enable { get; set; }
        public List<EcInfoPdo> PdoList { get; private set; }

        public EcSyncManagerType Type
        {
            get { return Information.Type; }
        }

        /// <summary>
        /// The 8 bytes of the sync manager register set (0x0800 + 8 * index).
        /// </summary>
        internal byte[] GetRegisterData()
        {
            return new[]
            {
                (byte)StartAddress, (byte)(StartAddress >> 8), (byte)Length, (byte)(Length >> 8),
                ControlByte, (byte)0, (byte)(Enable ? 1 : 0), (byte)0
            };
        }
    }
}
