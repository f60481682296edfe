namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3002
{
    /// <summary>
    /// One subnet entry of an SDB 3002, local port or remote partner. The bus ident byte gives the
    /// bus type, which says how the address byte is read.
    /// </summary>
    internal class VPSdb3002SubNetDefinition
    {
        public EVPSubNetTypes SubNetType { get; set; }

        public int SubNetIdHigh { get; set; }

        public int SubNetIdLow { get; set; }

        public int DeviceIdType { get; set; }

        public int PortNo { get; set; }

        public int BusIdent { get; set; }

        public EVPSubNetBusTypes BusType => System.Enum.IsDefined(typeof(EVPSubNetBusTypes), BusIdent) ? (EVPSubNetBusTypes)BusIdent : EVPSubNetBusTypes.UnknownBusId;

        public int BusCpRack { get; set; }

        public int BusCpSlot { get; set; }

        public int BusAddress { get; set; }

        public int BusUnknownAddress { get; set; }

        public string ToExtendedString()
        {
            var text = string.Format("{0} SubNetId {1:X4}-{2:X4}, DeviceIdType {3}", SubNetType, SubNetIdHigh, SubNetIdLow, DeviceIdType);
            if (SubNetType == EVPSubNetTypes.Local)
            {
                return text + string.Format(", Port {0}", PortNo);
            }
            return text + string.Format(", Bus {0}, Rack {1}, Slot {2}, Address {3}, Unknown address {4}", BusType, BusCpRack, BusCpSlot, BusAddress, BusUnknownAddress);
        }
    }
}
