using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// A module placed in a slot: copies of its PDOs, init commands and profile with the indexes
    /// moved for the slot (relocation by the slot and slot group increments).
    /// </summary>
    public class EcConfigModule
    {
        internal EcConfigModule(EcInfoModule module, EcInfoSlot slot, uint slotNr)
        {
            OrgData = module;
            // Slot numbers count from 1, so slots 0 and 1 both get no slot increment. For example,
            // slot 3 with SlotPdoIncrement 0x10 moves the PDO index by 0x20.
            var slotBase0 = slotNr > 0 ? slotNr - 1 : 0;
            // Without a slot every increment is 0, and the copies keep the ESI indexes.
            var group = slot == null ? 0 : slot.SlotGroup;
            uint pdoSlotIncr = slot == null ? 0 : slotBase0 * slot.SlotPdoIncrement;
            uint pdoGroupIncr = slot == null ? 0 : group * slot.SlotGroupPdoIncrement;
            uint indexSlotIncr = slot == null ? 0 : slotBase0 * slot.SlotIndexIncrement;
            uint indexGroupIncr = slot == null ? 0 : group * slot.SlotGroupIndexIncrement;

            OutputPdos = module.RxPdo.Select(p => Relocate(p, pdoSlotIncr, pdoGroupIncr, indexSlotIncr, indexGroupIncr)).ToList();
            InputPdos = module.TxPdo.Select(p => Relocate(p, pdoSlotIncr, pdoGroupIncr, indexSlotIncr, indexGroupIncr)).ToList();
            CoEInitCommands = module.CoEInitCommands
                .Select(c => c.Clone(c.DependOnSlot ? indexSlotIncr : c.DependOnSlotGroup ? indexGroupIncr : 0)).ToList();
            Profile = module.Profile == null ? null : module.Profile.Relocate(indexSlotIncr, indexGroupIncr);
        }

        static EcInfoPdo Relocate(EcInfoPdo pdo, uint pdoSlotIncr, uint pdoGroupIncr, uint indexSlotIncr, uint indexGroupIncr)
        {
            // The PDO index moves by the PDO increments, and its entries move by the index
            // increments.
            var copy = pdo.Clone(pdo.DependOnSlot ? pdoSlotIncr : pdo.DependOnSlotGroup ? pdoGroupIncr : 0);
            for (var i = 0; i < copy.PdoEntries.Count; i++)
            {
                // Entries are read from the original and stored into the copy by position,
                // replacing the copy's entries.
                var entry = pdo.PdoEntries[i];
                copy.PdoEntries[i] = entry.Clone(entry.DependOnSlot ? indexSlotIncr : entry.DependOnSlotGroup ? indexGroupIncr : 0);
            }
            // Marks the copy as generated from a module.
            copy.MdpGenerated = true;
            return copy;
        }

        /// <summary>
        /// The module as described by the ESI.
        /// </summary>
        public EcInfoModule OrgData { get; private set; }

        public List<EcInfoPdo> InputPdos { get; private set; }
        public List<EcInfoPdo> OutputPdos { get; private set; }
        public List<EcInfoCoEInitCommand> CoEInitCommands { get; private set; }
        public EcInfoProfile Profile { get; private set; }
    }
}
