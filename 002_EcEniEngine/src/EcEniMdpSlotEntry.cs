namespace EcEniEngine
{
    /// <summary>
    /// One slot of a modular device (an instance of a slot type) and the module in it.
    /// </summary>
    public class EcEniMdpSlotEntry
    {
        readonly EcEniSlave _slave;

        public EcEniMdpSlotEntry(EcEniSlave slave, uint slotNr, EcInfoSlot slot)
        {
            _slave = slave;
            SlotNr = slotNr;
            Slot = slot;
        }

        public uint SlotNr { get; private set; }
        public EcInfoSlot Slot { get; private set; }
        public EcSlotData SlotData { get; set; }

        public bool SlotUsed
        {
            get { return SlotData != null; }
        }

        public string SlotName
        {
            get { return Slot.Name; }
        }

        public byte[] ImageData
        {
            get { return Slot.ImageData; }
        }

        public bool ModuleAllowed(EcInfoModule module)
        {
            return Slot.IsModuleAllowed(module);
        }
    }
}
