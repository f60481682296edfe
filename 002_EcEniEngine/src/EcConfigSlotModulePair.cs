namespace EcEniEngine
{
    /// <summary>
    /// A module assigned to a slot of a modular device.
    /// </summary>
    public class EcConfigSlotModulePair
    {
        public EcConfigSlotModulePair(uint usedSlotNumber, EcInfoSlot slot, EcInfoModule module, string customModuleName)
        {
            UsedSlotNumber = usedSlotNumber;
            Slot = slot;
            Module = module;
            CustomModuleName = customModuleName;
        }

        public uint UsedSlotNumber { get; set; }

        /// <summary>
        /// Slot number before a move of assignments (set by callers that follow moves).
        /// </summary>
        public uint OldUsedSlotNumber { get; set; }

        public EcInfoSlot Slot { get; private set; }
        public EcInfoModule Module { get; private set; }
        public string CustomModuleName { get; set; }

        EcConfigModule _data;
        uint _dataSlotNumber;

        /// <summary>
        /// The module relocated for the slot it is used in.
        /// </summary>
        public EcConfigModule Data
        {
            get
            {
                if (_data == null || _dataSlotNumber != UsedSlotNumber)
                {
                    _data = new EcConfigModule(Module, Slot, UsedSlotNumber);
                    _dataSlotNumber = UsedSlotNumber;
                }
                return _data;
            }
            internal set
            {
                _data = value;
                _dataSlotNumber = UsedSlotNumber;
            }
        }
    }
}
