using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Layout of the process image of a device: the slave sync units are grouped into master sync
    /// units, placed in the input and output image and exchanged by cyclic commands in frames.
    /// </summary>
    public class EcDependencyProcessImage
    {
        /// <summary>
        /// First logical address used for process data.
        /// </summary>
        public const uint LogicalStartAddress = 0x01000000;

        /// <summary>
        /// Logical address of the mailbox state bits.
        /// </summary>
        public const uint MailboxStateLogicalAddress = 0x09000000;

        const uint RegAlStatus = 0x0130;
        const uint RegDcSystemTime = 0x0910;

        /// <summary>
        /// A slave sync unit with data, and the master sync unit it belongs to.
        /// </summary>
        class SlaveUnit
        {
            public EcConfigSlave Slave;
            public int Su;
            public int TaskIndex;
            public ushort MsuId;
            public uint InBits;
            public uint OutBits;
        }

        public EcDependencyProcessImage()
        {
            MasterSyncUnits = new List<EcDependencyMasterSyncUnit>();
            MasterSyncUnitPairs = new List<EcConfigDeviceSyncUnitPair>();
            CyclicTasks = new List<EcDependencyCyclicTask>();
        }

        public List<EcDependencyMasterSyncUnit> MasterSyncUnits { get; private set; }
        public List<EcConfigDeviceSyncUnitPair> MasterSyncUnitPairs { get; private set; }
        public List<EcDependencyCyclicTask> CyclicTasks { get; private set; }
        public uint ImageInByteSize { get; private set; }
        public uint ImageOutByteSize { get; private set; }

        /// <summary>
        /// Bits rounded up to whole bytes, e.g. 26 gives 32.
        /// </summary>
        public static uint ByteAlignUp(uint bitSize)
        {
            return (bitSize + 7) / 8 * 8;
        }

        internal void Update(EcConfigDevice device, List<EcConfigSlave> slaves, EcConfigSlave referenceClock)
        {
            var settings = device.Settings;
            MasterSyncUnits.Clear();
            MasterSyncUnitPairs.Clear();
            CyclicTasks.Clear();

            // With no tasks configured, a single task "0" is used, and it takes the device cycle
            // time.
            var taskSettings = settings.CyclicTasks.Count > 0
                ? settings.CyclicTasks
                : new List<EcConfigDeviceCyclicTask> { new EcConfigDeviceCyclicTask { TaskId = "0", Comment = "Task 0" } };
            foreach (var t in taskSettings)
                CyclicTasks.Add(new EcDependencyCyclicTask { TaskId = t.TaskId, Comment = t.Comment, CycleTime = t.CycleTime ?? settings.CycleTimeUs });

            // The order matters: CreateCommands needs the offsets from LayOut, and it sets the
            // sync unit offsets and mailbox status bits that are used below and when the XML is
            // written.
            var units = CollectUnits(device, slaves, taskSettings.Count);
            CreateMasterSyncUnits(settings, units);
            LayOut(settings, units);
            CreateCommands(device, slaves, referenceClock);

            foreach (var slave in slaves)
            {
                // Entry offsets can only be applied after CreateCommands has set the sync unit
                // offsets.
                slave.Dependency.ProcessData.ApplyEntryOffsets();
                slave.Dependency.ProcessImage = this;
                var msu = MasterSyncUnits.FirstOrDefault(m => m.SyncUnitGroup.Slaves.Contains(slave));
                // A slave that is in no master sync unit gets its own empty group.
                slave.Dependency.GroupInfo = msu == null ? new EcDependencySyncUnitGroup() : msu.SyncUnitGroup;
            }
        }

        /// <summary>
        /// Slave sync units with data in bus order. A unit goes to the master sync unit the user
        /// paired it with, else to the unit of its slave group, else to the default unit of its task.
        /// </summary>
        List<SlaveUnit> CollectUnits(EcConfigDevice device, List<EcConfigSlave> slaves, int taskCount)
        {
            var settings = device.Settings;
            var units = new List<SlaveUnit>();
            EcConfigSlaveGroupSettings group = null;
            uint groupLeft = 0;
            foreach (var slave in slaves)
            {
                // A slave with GroupMemberCnt N starts a group that covers it and the next N-1
                // slaves in bus order. For example, 3 covers this slave and the two after it.
                if (slave.Settings.GroupSettings.GroupMemberCnt > 0)
                {
                    group = slave.Settings.GroupSettings;
                    groupLeft = group.GroupMemberCnt;
                }
                var slaveGroup = groupLeft > 0 ? group : null;
                if (groupLeft > 0)
                    groupLeft--;

                var pd = slave.Dependency.ProcessData;
                foreach (var su in pd.SyncUnitsInUse)
                {
                    // A sync unit index that is not in the ESI falls back to task 0.
                    var suInfo = su < slave.Information.SyncUnits.Count ? slave.Information.SyncUnits[su] : null;
                    var taskIndex = suInfo == null ? 0 : (int)suInfo.DependencyCyclicTaskIdx;
                    ushort msuId;
                    var pair = settings.SyncUnitPairs.FirstOrDefault(p => p.SlaveAddress == slave.Settings.PhysAddr && p.SlaveSu == su);
                    if (pair != null)
                    {
                        msuId = (ushort)pair.SyncUnit;
                    }
                    else if (slaveGroup != null && slaveGroup.MsuId != 0)
                    {
                        msuId = slaveGroup.MsuId;
                        taskIndex = slaveGroup.TaskId;
                    }
                    else
                    {
                        // The default master sync unit id equals the task index, and an
                        // out-of-range task gives id 0.
                        msuId = (ushort)(taskIndex < taskCount ? taskIndex : 0);
                    }
                    var configured = settings.MasterSyncUnits.FirstOrDefault(m => m.SyncUnitId == msuId);
                    if (configured != null)
                        taskIndex = Math.Max(0, settings.CyclicTasks.FindIndex(t => t.TaskId == configured.TaskId));
                    units.Add(new SlaveUnit
                    {
                        Slave = slave,
                        Su = su,
                        TaskIndex = taskIndex < taskCount ? taskIndex : 0,
                        MsuId = msuId,
                        InBits = pd.GetSuBitLength(su, false),
                        OutBits = pd.GetSuBitLength(su, true)
                    });
                    // The resulting pairing is recorded for every unit, including the defaulted
                    // ones.
                    MasterSyncUnitPairs.Add(new EcConfigDeviceSyncUnitPair { SyncUnit = msuId, SlaveAddress = slave.Settings.PhysAddr, SlaveSu = su });
                }
            }
            return units;
        }

        void CreateMasterSyncUnits(EcConfigDeviceSettings settings, List<SlaveUnit> units)
        {
            foreach (var msuId in units.Select(u => u.MsuId).Distinct())
            {
                // A master sync unit takes the task of its first slave unit in bus order.
                var unit = units.First(u => u.MsuId == msuId);
                var msuSettings = settings.MasterSyncUnits.FirstOrDefault(m => m.SyncUnitId == msuId) ?? new EcConfigDeviceMasterSyncUnit
                {
                    SyncUnitId = msuId,
                    TaskId = CyclicTasks[unit.TaskIndex].TaskId,
                    Name = msuId < EcEniDeviceCyclicTasks.GeneratedSyncUnitId
                        ? EcEniDeviceCyclicTasks.DefaultSyncUnitNamePerTask
                        : unit.Slave.Settings.GroupSettings.Name ?? "Sync Unit " + msuId
                };
                MasterSyncUnits.Add(new EcDependencyMasterSyncUnit(msuSettings) { TaskIndex = unit.TaskIndex });
            }
            // Layout and command order follow this sort: task first, then sync unit id.
            MasterSyncUnits.Sort((a, b) => a.TaskIndex != b.TaskIndex ? a.TaskIndex.CompareTo(b.TaskIndex) : a.Settings.SyncUnitId.CompareTo(b.Settings.SyncUnitId));
        }

        /// <summary>
        /// Master sync units follow each other (or sit at their fixed offsets). In a unit, each
        /// slave sync unit takes the larger of its input and output size, so its inputs and outputs
        /// share the same offsets and logical addresses.
        /// </summary>
        void LayOut(EcConfigDeviceSettings settings, List<SlaveUnit> units)
        {
            uint nextByte = 0;
            foreach (var msu in MasterSyncUnits)
            {
                // With fixed offsets, the unit uses its configured input and output bytes and does
                // not move nextByte. Otherwise its inputs and outputs start at the same byte.
                var start = msu.Settings.UseFixedOffsets ? msu.Settings.OutputOffset : nextByte;
                msu.OutputOffset = start;
                msu.InputOffset = msu.Settings.UseFixedOffsets ? msu.Settings.InputOffset : start;
                uint rel = 0, inEnd = 0, outEnd = 0;
                foreach (var unit in units.Where(u => u.MsuId == msu.Settings.SyncUnitId))
                {
                    // For example, 12 input bits and 20 output bits take 20 bits, or 24 when byte
                    // aligned.
                    var length = Math.Max(unit.InBits, unit.OutBits);
                    if (settings.ByteAlignProcessImage)
                        length = ByteAlignUp(length);
                    msu.SyncUnitGroup.SyncUnitPairs.Add(new EcDependencySyncUnitPair
                    {
                        Su1 = new EcDependencySyncUnit(unit.Slave, unit.Su),
                        Offset = msu.InputOffset * 8 + rel,
                        BitLength = length
                    });
                    if (!msu.SyncUnitGroup.Slaves.Contains(unit.Slave))
                        msu.SyncUnitGroup.Slaves.Add(unit.Slave);
                    // Sizes end at the last unit that has data in that direction, without its
                    // padding. For example, units with in/out bits 8/0 and 4/16 give an input end
                    // of 12 bits and an output end of 24 bits.
                    if (unit.InBits > 0)
                        inEnd = rel + unit.InBits;
                    if (unit.OutBits > 0)
                        outEnd = rel + unit.OutBits;
                    rel += length;
                }
                msu.InputSize = (inEnd + 7) / 8;
                msu.OutputSize = (outEnd + 7) / 8;
                if (!msu.Settings.UseFixedOffsets)
                    nextByte = start + (rel + 7) / 8;
            }
        }

        /// <summary>
        /// Cyclic commands per task: the process data commands of the master sync units (LRW, or LWR
        /// and LRD when a slave does not allow LRW, split where a datagram would exceed a frame),
        /// distributed clock system time (first task; before the process data if the defaults say
        /// so), the mailbox states and the AL status.
        /// </summary>
        void CreateCommands(EcConfigDevice device, List<EcConfigSlave> slaves, EcConfigSlave referenceClock)
        {
            var settings = device.Settings;
            var processStates = new[] { EcStateType.ESafeop, EcStateType.EOp };
            var allStates = new[] { EcStateType.EPreop, EcStateType.ESafeop, EcStateType.EOp };
            var noSplit = settings.IsProcessImageLayoutFeatureSet(EcConfigDeviceSettings.EProcessImageLayout.EDisableCommandSplitting);
            var singleCommandPerFrame = (settings.CyclicFrameLayout & EcConfigDeviceSettings.ECyclicFrameLayoutMode.ESingleLogicalCommandPerFrame) != 0;
            var alStatusLast = device.IsFinalRebuild || settings.IsProcessImageLayoutFeatureSet(EcConfigDeviceSettings.EProcessImageLayout.EBrdAlStatusLastCmd);
            var logical = LogicalStartAddress;
            // The DC system time, AL status and mailbox states are placed in the input image after
            // all process inputs.
            uint inEnd = MasterSyncUnits.Count == 0 ? 0 : MasterSyncUnits.Max(m => m.InputOffset + m.InputSize);
            uint outEnd = MasterSyncUnits.Count == 0 ? 0 : MasterSyncUnits.Max(m => m.OutputOffset + m.OutputSize);

            var dcSlaves = slaves.Count(s => s.Dependency.Dc.Enabled);
            EcDependencyCyclicCommand dcSystemTime = null;
            if (referenceClock != null && settings.Dc.DcSupported && CyclicTasks.Count > 0)
            {
                var length = settings.Dc.SystemTime64Bit ? 8u : 4u;
                dcSystemTime = NewCommand(ECmdId.EDcSystemTime1, allStates, "distribute system time", EcCommandType.EArmw,
                    null, (uint)(ushort)referenceClock.Dependency.AutoIncrementAddress, RegDcSystemTime, length, (uint)dcSlaves, inEnd, 0);
                // Space for the system time is reserved here, even when the command is added only
                // after the process data.
                inEnd += length;
                // The system time goes after the process data unless the defaults ask for it first.
                if (EcEniEngineDefaults.AddDcCommandsBeforeProcessDataCommands)
                    CyclicTasks[0].AddCommand(dcSystemTime);
            }

            EcDependencyCyclicCommand alStatus = null;
            if (slaves.Count > 0)
            {
                alStatus = NewCommand(ECmdId.EAlStatus, allStates, "read AL status", EcCommandType.EBrd, null, 0, RegAlStatus, 2, (uint)slaves.Count, inEnd, 0);
                inEnd += 2;
                // When it is not last, AL status follows any early DC command in task 0 and comes
                // before the process data.
                if (!alStatusLast && CyclicTasks.Count > 0)
                    CyclicTasks[0].AddCommand(alStatus);
            }

            foreach (var msu in MasterSyncUnits)
            {
                var task = CyclicTasks[msu.TaskIndex];
                var pairs = msu.SyncUnitGroup.SyncUnitPairs;
                var segment = new List<EcDependencySyncUnitPair>();
                uint segmentBits = 0;
                foreach (var pair in pairs)
                {
                    // A segment closes when adding the next pair would go past MaxDatagramBytes
                    // minus 12. A single pair larger than that still gets a segment of its own.
                    if (!noSplit && segment.Count > 0 && (segmentBits + pair.BitLength + 7) / 8 > EcDependencyFrame.MaxDatagramBytes - 12)
                    {
                        logical = AddSegmentCommands(task, msu, segment, logical, processStates, singleCommandPerFrame);
                        segment.Clear();
                        segmentBits = 0;
                    }
                    segment.Add(pair);
                    segmentBits += pair.BitLength;
                }
                if (segment.Count > 0)
                    logical = AddSegmentCommands(task, msu, segment, logical, processStates, singleCommandPerFrame);
            }
            // When the system time is not first, it follows the process data of every task and is
            // added to task 0.
            if (dcSystemTime != null && !EcEniEngineDefaults.AddDcCommandsBeforeProcessDataCommands)
                CyclicTasks[0].AddCommand(dcSystemTime);

            var mailboxSlaves = slaves.Where(s => s.Settings.MboxStateSupported).ToList();
            // All slaves are reset first, so a slave that stops supporting mailbox state keeps no
            // stale bit.
            for (var i = 0; i < slaves.Count; i++)
                slaves[i].Dependency.MailboxStatusBitAddr = null;
            if (mailboxSlaves.Count > 0 && CyclicTasks.Count > 0)
            {
                for (var i = 0; i < mailboxSlaves.Count; i++)
                    mailboxSlaves[i].Dependency.MailboxStatusBitAddr = MailboxStateLogicalAddress * 8 + (uint)i;
                // This is one bit per slave rounded up to bytes, so 9 slaves take 2 bytes.
                var length = (uint)(mailboxSlaves.Count + 7) / 8;
                CyclicTasks[0].AddCommand(NewCommand(ECmdId.EMboxState, allStates, "read mailbox states", EcCommandType.ELrd,
                    MailboxStateLogicalAddress, null, null, length, (uint)mailboxSlaves.Count, inEnd, 0));
                inEnd += length;
            }
            if (alStatus != null && alStatusLast && CyclicTasks.Count > 0)
                CyclicTasks[0].AddCommand(alStatus);

            // Trace variables follow all cyclic input data. They count toward the input size but
            // never toward the output size.
            var traceOffset = inEnd * 8;
            foreach (var variable in device.Dependency.TraceVariables)
            {
                variable.BitOffset = traceOffset;
                traceOffset += variable.Settings.BitSize;
            }
            ImageInByteSize = (traceOffset + 7) / 8;
            ImageOutByteSize = outEnd;

            // Copy links: from the inputs of the source to the outputs of the destination.
            var firstProcessCmd = CyclicTasks.SelectMany(t => t.Frames).SelectMany(f => f.Commands).FirstOrDefault(c => c.CmdId == ECmdId.EPdLogical);
            // All copy infos are attached to the first process data command over all tasks.
            if (firstProcessCmd != null)
            {
                foreach (var slave in slaves)
                {
                    foreach (var link in slave.Settings.SlaveToSlaveCopyLinks.Where(l => !l.ReadOnly))
                    {
                        var dst = slaves.FirstOrDefault(s => s.Settings.PhysAddr == link.DstSlavePhysAddr);
                        // Only the first sync unit pair of each slave is used.
                        var srcPair = FindPair(slave);
                        var dstPair = dst == null ? null : FindPair(dst);
                        if (srcPair == null || dstPair == null)
                            continue;
                        firstProcessCmd.CopyInfos.Add(new EcDependencyCopyInfo
                        {
                            SrcBitOffs = srcPair.Offset + link.SrcBitOffs,
                            DstBitOffs = OutputOffsetOf(dstPair) + link.DstBitOffs,
                            BitSize = link.BitSize
                        });
                    }
                }
            }
        }

        EcDependencySyncUnitPair FindPair(EcConfigSlave slave)
        {
            return MasterSyncUnits.SelectMany(m => m.SyncUnitGroup.SyncUnitPairs).FirstOrDefault(p => p.Su1.SlaveConfig == slave);
        }

        uint OutputOffsetOf(EcDependencySyncUnitPair pair)
        {
            var msu = MasterSyncUnits.First(m => m.SyncUnitGroup.SyncUnitPairs.Contains(pair));
            // For example, InputOffset 10, OutputOffset 4 and Offset 90 give 90 - 80 + 32 = 42.
            return pair.Offset - msu.InputOffset * 8 + msu.OutputOffset * 8;
        }

        uint AddSegmentCommands(EcDependencyCyclicTask task, EcDependencyMasterSyncUnit msu, List<EcDependencySyncUnitPair> segment,
            uint logical, EcStateType[] states, bool singleCommandPerFrame)
        {
            // For example, startBit 20 and 30 bits take (30 + 4 + 7) / 8 = 5 bytes starting at
            // InputOffset + 2.
            var startBit = segment[0].Offset - msu.InputOffset * 8;
            var bits = segment.Sum(p => (long)p.BitLength);
            var length = (uint)((bits + (startBit % 8) + 7) / 8);
            var inOffs = msu.InputOffset + startBit / 8;
            var outOffs = msu.OutputOffset + startBit / 8;
            var slaveUnits = segment.Select(p => new
            {
                Pair = p,
                Out = p.Su1.SlaveConfig.Dependency.ProcessData.GetSuBitLength(p.Su1.Index, true),
                In = p.Su1.SlaveConfig.Dependency.ProcessData.GetSuBitLength(p.Su1.Index, false)
            }).ToList();
            // LRW is used only if every slave in the segment allows it.
            var useLrw = segment.All(p => p.Su1.SlaveConfig.Settings.UseLrw);

            Action<EcDependencyCyclicCommand> add = cmd =>
            {
                // Otherwise the command joins the current frame of the task. The frame that holds
                // it is taken as the last frame of the task.
                if (singleCommandPerFrame)
                    task.Frames.Add(new EcDependencyFrame());
                task.AddCommand(cmd);
                msu.Commands.Add(new EcDependencyFrameCommand { Frame = task.Frames[task.Frames.Count - 1], Command = cmd });
            };

            if (useLrw)
            {
                // Each unit counts 2 for outputs and 1 for inputs, so a unit with both counts 3.
                var cnt = (uint)slaveUnits.Sum(u => (u.Out > 0 ? 2 : 0) + (u.In > 0 ? 1 : 0));
                add(NewCommand(ECmdId.EPdLogical, states, "process data " + msu.Settings.Name, EcCommandType.ELrw, logical, null, null, length, cnt, inOffs, outOffs));
                foreach (var u in slaveUnits)
                {
                    var rel = u.Pair.Offset - msu.InputOffset * 8 - startBit / 8 * 8;
                    // With LRW, inputs and outputs share the same logical bits.
                    SetOffsets(u.Pair, msu, logical * 8 + rel, logical * 8 + rel);
                }
                return logical + length;
            }

            // LWR uses the logical range and LRD the range right after it, so this uses twice the
            // logical space of LRW.
            var outAddr = logical;
            var inAddr = logical + length;
            if (slaveUnits.Any(u => u.Out > 0))
                add(NewCommand(ECmdId.EPdLogical, states, "process data outputs " + msu.Settings.Name, EcCommandType.ELwr, outAddr, null, null, length,
                    (uint)slaveUnits.Count(u => u.Out > 0), inOffs, outOffs));
            if (slaveUnits.Any(u => u.In > 0))
                add(NewCommand(ECmdId.EPdLogical, states, "process data inputs " + msu.Settings.Name, EcCommandType.ELrd, inAddr, null, null, length,
                    (uint)slaveUnits.Count(u => u.In > 0), inOffs, outOffs));
            foreach (var u in slaveUnits)
            {
                var rel = u.Pair.Offset - msu.InputOffset * 8 - startBit / 8 * 8;
                SetOffsets(u.Pair, msu, outAddr * 8 + rel, inAddr * 8 + rel);
            }
            return inAddr + length;
        }

        static void SetOffsets(EcDependencySyncUnitPair pair, EcDependencyMasterSyncUnit msu, uint outLogicalBit, uint inLogicalBit)
        {
            var pd = pair.Su1.SlaveConfig.Dependency.ProcessData;
            // The same relative offset is applied in the output image, because inputs and outputs
            // of a unit share offsets.
            var rel = pair.Offset - msu.InputOffset * 8;
            pd.SetSyncUnitOffset(pair.Su1.Index, true, msu.OutputOffset * 8 + rel, outLogicalBit);
            pd.SetSyncUnitOffset(pair.Su1.Index, false, msu.InputOffset * 8 + rel, inLogicalBit);
        }

        static EcDependencyCyclicCommand NewCommand(ECmdId id, EcStateType[] states, string comment, EcCommandType cmd, uint? addr, uint? adp, uint? ado,
            uint length, uint cnt, uint inOffs, uint outOffs)
        {
            var command = new EcDependencyCyclicCommand
            {
                CmdId = id,
                Comment = comment,
                Cmd = cmd,
                Addr = addr,
                Adp = adp,
                Ado = ado,
                DataLength = length,
                Cnt = cnt,
                InputOffs = inOffs,
                OutputOffs = outOffs
            };
            command.States.AddRange(states);
            return command;
        }

        internal void GenerateXml(XmlWriter writer, List<EcConfigSlave> slaves, List<EcDependencyTraceVariable> traceVariables)
        {
            writer.WriteStartElement("ProcessImage");
            WriteVariables(writer, "Inputs", ImageInByteSize, slaves, false, traceVariables);
            // The output image never has trace variables.
            WriteVariables(writer, "Outputs", ImageOutByteSize, slaves, true, new List<EcDependencyTraceVariable>());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The variables of one image: each slave's PDO entries and aliases, then the trace
        /// variables (inputs only) behind the cyclic data.
        /// </summary>
        static void WriteVariables(XmlWriter writer, string name, uint byteSize, List<EcConfigSlave> slaves, bool outputs,
            List<EcDependencyTraceVariable> traceVariables)
        {
            writer.WriteStartElement(name);
            EcXmlUtility.WriteElement(writer, "ByteSize", byteSize);
            foreach (var slave in slaves)
            {
                foreach (var pdo in slave.Dependency.ProcessData.PdoList.Where(p => p.Information.Sm.HasValue && (p.Information.Type == EcPdoType.EOutput) == outputs))
                {
                    // A complete variable name set by the user replaces the slave, PDO and entry names.
                    foreach (var entry in pdo.PdoEntries.Where(e => e.Information.Datatype != null))
                        WriteVariable(writer, string.IsNullOrEmpty(entry.Information.CustomProcessVariableName)
                                ? string.Format("{0}.{1}.{2}", slave.Settings.CustomName, pdo.Information.Name, entry.Information.Name)
                                : entry.Information.CustomProcessVariableName,
                            entry.Information.Datatype, entry.Information.BitLen, entry.BitOffs);
                }
                foreach (var alias in slave.Dependency.AliasList.Where(a => a.Information.IsOutput == outputs))
                    WriteVariable(writer, alias.Name, alias.Information.DataType, alias.Information.BitSize, alias.Offset);
            }
            foreach (var variable in traceVariables)
                WriteVariable(writer, variable.Settings.Name, variable.Settings.DataType, variable.Settings.BitSize, variable.BitOffset);
            writer.WriteEndElement();
        }

        static void WriteVariable(XmlWriter writer, string name, string dataType, uint bitSize, uint bitOffs)
        {
            writer.WriteStartElement("Variable");
            writer.WriteElementString("Name", name ?? "");
            EcXmlUtility.WriteElement(writer, "DataType", dataType);
            EcXmlUtility.WriteElement(writer, "BitSize", bitSize);
            EcXmlUtility.WriteElement(writer, "BitOffs", bitOffs);
            writer.WriteEndElement();
        }
    }
}
