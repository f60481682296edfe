using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// The modules assigned to the slots of a modular device.
    /// </summary>
    public class EcConfigSlotModulePairList : List<EcConfigSlotModulePair>
    {
        public enum ERelocationBase
        {
            Slot,
            SlotGroup
        }

        /// <summary>
        /// Index increment of the objects of a used slot, per relocation base.
        /// </summary>
        public class SlotToIndex
        {
            public uint SlotNr { get; set; }
            public ERelocationBase DependOn { get; set; }
            public uint Increment { get; set; }
        }

        /// <summary>
        /// For every used slot the object index increments: (slot number - 1) times the slot index
        /// increment, and the slot group times the group index increment.
        /// </summary>
        public List<SlotToIndex> CreateSlotToIndexList()
        {
            var list = new List<SlotToIndex>();
            foreach (var pair in this.Where(p => p != null && p.Slot != null))
            {
                var slotBase0 = pair.UsedSlotNumber > 0 ? pair.UsedSlotNumber - 1 : 0;
                list.Add(new SlotToIndex { SlotNr = pair.UsedSlotNumber, DependOn = ERelocationBase.Slot, Increment = slotBase0 * pair.Slot.SlotIndexIncrement });
                list.Add(new SlotToIndex { SlotNr = pair.UsedSlotNumber, DependOn = ERelocationBase.SlotGroup, Increment = pair.Slot.SlotGroup * pair.Slot.SlotGroupIndexIncrement });
            }
            return list;
        }

        /// <summary>
        /// Moves the module of a slot to another slot number.
        /// </summary>
        public void MoveAssignment(uint fromSlotNr, uint toSlotNr)
        {
            foreach (var pair in this.Where(p => p.UsedSlotNumber == fromSlotNr))
                pair.UsedSlotNumber = toSlotNr;
        }

        public void RemoveAssignment(uint slotNr)
        {
            RemoveAll(p => p.UsedSlotNumber == slotNr);
        }
    }
}
