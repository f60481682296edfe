using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// CoE init commands of a slave for the ENI: PDO assignment and mapping generated from the
    /// configuration, profile parameters, then the commands of the ESI and the user.
    /// </summary>
    public class EcDependencyMailboxCoE
    {
        const uint SmPdoAssignBase = 0x1C10;
        const uint InterpolationTimePeriod = 0x60C2;

        public EcDependencyMailboxCoE(EcInfoMailboxCoE info)
        {
            Information = info;
            CoEInitCommands = new List<EcDependencyCoEInitCommand>();
        }

        public EcInfoMailboxCoE Information { get; set; }

        public List<EcDependencyCoEInitCommand> CoEInitCommands { get; private set; }

        internal void Update(EcConfigSlave slave, IEnumerable<EcInfoCoEInitCommand> moduleIdentCommands)
        {
            // The list is cleared first, so a slave without CoE information ends up with no
            // commands.
            CoEInitCommands.Clear();
            if (Information == null)
                return;

            var timeout = slave.Settings.MailboxAccessTimout;
            var generated = new List<EcInfoCoEInitCommand>();
            if (Information.PdoAssign || Information.PdoConfig)
                GeneratePdoCommands(slave, generated);
            GenerateProfileCommands(slave, generated);
            generated.AddRange(moduleIdentCommands);

            // Generated commands are marked Fixed so they can be told apart from user commands.
            foreach (var cmd in generated)
                CoEInitCommands.Add(new EcDependencyCoEInitCommand(cmd) { Fixed = true, Timeout = timeout });

            // Either source may be null. Settings commands come before the XML slave commands.
            var userCommands = (slave.Settings.CoEInitCommands ?? new List<EcInfoCoEInitCommand>())
                .Concat(slave.Settings.XmlSlaveInitCommands == null ? Enumerable.Empty<EcInfoCoEInitCommand>() : slave.Settings.XmlSlaveInitCommands());
            // Only generated commands are matched, so several user commands for the same object
            // all stay. A complete access command on either side never replaces and is never
            // replaced.
            foreach (var cmd in userCommands)
            {
                // A command of the ESI or the user replaces a generated one of the same object.
                CoEInitCommands.RemoveAll(c => generated.Contains(c.Information) && c.Information.Index == cmd.Index &&
                                               c.Information.SubIndex == cmd.SubIndex && !cmd.CompleteAccess && !c.Information.CompleteAccess);
                CoEInitCommands.Add(new EcDependencyCoEInitCommand(cmd) { Timeout = timeout });
            }
        }

        /// <summary>
        /// Writes the PDO assignment of each process data sync manager (0x1C1x) and, when the
        /// slave supports PDO configuration, the mapping of the assigned PDOs that are not fixed.
        /// </summary>
        void GeneratePdoCommands(EcConfigSlave slave, List<EcInfoCoEInitCommand> commands)
        {
            var sms = slave.Dependency.ProcessData.SyncManagers
                .Where(sm => sm.Type == EcSyncManagerType.EOutputs || sm.Type == EcSyncManagerType.EInputs).ToList();
            var completeAccess = Information.CompleteAccess;

            // The mapping objects are written before the assignment that refers to them. PDOs that
            // are fixed or have no entries are skipped.
            if (Information.PdoConfig)
            {
                foreach (var pdo in sms.SelectMany(sm => sm.PdoList).Where(p => !p.Fixed && p.PdoEntries.Count > 0))
                {
                    // For example, 0x6040 sub 0 with 16 bits gives 0x60400010, which is the bytes
                    // 10 00 40 60 on a little-endian host.
                    var entries = pdo.PdoEntries.Select(e => BitConverter.GetBytes((e.Index << 16) | ((e.Subindex ?? 0) << 8) | (e.BitLen & 0xFF))).ToList();
                    AddListCommands(commands, pdo.Index, entries, completeAccess, string.Format("download pdo 0x{0:X4}", pdo.Index));
                }
            }
            if (Information.PdoAssign)
            {
                foreach (var sm in sms)
                {
                    // For example, sync manager 2 gives 0x1C12. Each entry is the 16-bit index of
                    // a PDO.
                    var index = SmPdoAssignBase + sm.Index;
                    var entries = sm.PdoList.Select(p => BitConverter.GetBytes((ushort)p.Index)).ToList();
                    AddListCommands(commands, index, entries, completeAccess, string.Format("download pdo 0x{0:X4}", index));
                }
            }
        }

        /// <summary>
        /// A list object (count in sub index 0): with complete access one command, else clear the
        /// count, write the sub indexes, then write the count.
        /// </summary>
        internal static void AddListCommands(List<EcInfoCoEInitCommand> commands, uint index, List<byte[]> entries, bool completeAccess, string comment)
        {
            if (completeAccess)
            {
                // Sub index 0 holds the count and is followed by a zero byte before sub index 1. A
                // count over 255 is cut to its low byte.
                var data = new List<byte> { (byte)entries.Count, 0 };
                foreach (var entry in entries)
                    data.AddRange(entry);
                commands.Add(NewCommand(index, 0, data.ToArray(), comment, true));
                return;
            }
            // For example, "download pdo 0x1C12" becomes "clear pdo 0x1C12 count". The count is
            // zeroed first and written last, so the list only takes effect once every entry is in.
            commands.Add(NewCommand(index, 0, new byte[] { 0 }, "clear " + comment.Substring(comment.IndexOf(' ') + 1) + " count", false));
            for (var i = 0; i < entries.Count; i++)
                commands.Add(NewCommand(index, (uint)i + 1, entries[i], string.Format("{0} entry {1}", comment, i + 1), false));
            commands.Add(NewCommand(index, 0, new[] { (byte)entries.Count }, comment + " count", false));
        }

        static EcInfoCoEInitCommand NewCommand(uint index, uint subIndex, byte[] data, string comment, bool completeAccess)
        {
            return new EcInfoCoEInitCommand
            {
                Index = index,
                SubIndex = subIndex,
                Data = data,
                Comment = comment,
                CompleteAccess = completeAccess,
                Fixed = true,
                Transition = new List<EcTransitionType> { EcTransitionType.EPs }
            };
        }

        /// <summary>
        /// CiA402 drives get the interpolation time period (0x60C2) from the cycle time.
        /// </summary>
        void GenerateProfileCommands(EcConfigSlave slave, List<EcInfoCoEInitCommand> commands)
        {
            var profile = slave.Information.FirstProfile;
            if (profile == null || profile.ProfileId != EcInfoProfileId.ECia402)
                return;
            // The command is skipped only when the dictionary lists objects and 0x60C2 is not
            // among them. A missing or empty dictionary still gets it.
            if (profile.ObjectDictionary != null && profile.ObjectDictionary.Objects.Count > 0 &&
                !profile.ObjectDictionary.Objects.ContainsKey(InterpolationTimePeriod))
                return;
            var cycleTimeUs = slave.ConfigurationDevice.Settings.CycleTimeUs;
            // Whole milliseconds use index -3, otherwise microseconds with index -6. For example,
            // 2000 µs gives value 2 and index 0xFD, while 1500 µs gives 1500, capped at 255, and
            // index 0xFA.
            var inMs = cycleTimeUs % 1000 == 0;
            var value = inMs ? cycleTimeUs / 1000 : cycleTimeUs;
            commands.Add(NewCommand(InterpolationTimePeriod, 1, new[] { (byte)Math.Min(value, 255) }, "interpolation time period value", false));
            commands.Add(NewCommand(InterpolationTimePeriod, 2, new[] { unchecked((byte)(sbyte)(inMs ? -3 : -6)) }, "interpolation time period index", false));
        }

        internal void GenerateXml(XmlWriter writer)
        {
            if (Information == null)
                return;
            writer.WriteStartElement("CoE");
            // With information but no commands, an empty CoE element is still written.
            if (CoEInitCommands.Count > 0)
            {
                writer.WriteStartElement("InitCmds");
                foreach (var cmd in CoEInitCommands)
                    cmd.GenerateXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
