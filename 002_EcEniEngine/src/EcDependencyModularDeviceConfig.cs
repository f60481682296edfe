using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Configuration of a modular device for the ENI: the list of the module idents of the used
    /// slots (0xF030), written when the ESI asks for it (DownloadModuleIdentList).
    /// </summary>
    public class EcDependencyModularDeviceConfig
    {
        const uint ConfiguredModuleIdentList = 0xF030;

        readonly EcConfigSlave _slave;

        public EcDependencyModularDeviceConfig(EcConfigSlave slave)
        {
            _slave = slave;
            CoEInitCommands = new List<EcInfoCoEInitCommand>();
        }

        public List<EcInfoCoEInitCommand> CoEInitCommands { get; private set; }

        public void Update()
        {
            CoEInitCommands.Clear();
            var info = _slave.Information;
            if (info.Slots == null || !info.Slots.DownloadModuleIdentList || info.Mailbox == null || info.Mailbox.CoE == null)
                return;

            // One entry per slot up to the last used one; empty slots hold ident 0.
            var pairs = _slave.Settings.SlotModulePairs;
            var lastSlot = pairs.Count == 0 ? 0 : pairs.Max(p => p.UsedSlotNumber);
            var entries = new List<byte[]>();
            for (uint slotNr = 1; slotNr <= lastSlot; slotNr++)
            {
                var pair = pairs.FirstOrDefault(p => p.UsedSlotNumber == slotNr);
                entries.Add(BitConverter.GetBytes(pair == null || pair.Module == null ? 0u : pair.Module.ModuleIdent));
            }
            EcDependencyMailboxCoE.AddListCommands(CoEInitCommands, ConfiguredModuleIdentList, entries,
                info.Mailbox.CoE.CompleteAccess, "download module ident list 0xF030");
        }
    }
}
