using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Everything the ENI needs of a slave that follows from its description, its settings and
    /// its place in the network and in the process image.
    /// </summary>
    public class EcConfigSlaveDependency
    {
        /// <summary>
        /// Offsets of ESC registers written by the init commands.
        /// </summary>
        const uint RegStationAddress = 0x0010;
        const uint RegFmmu = 0x0600;
        const uint RegSm = 0x0800;
        const uint RegDcActivation = 0x0980;
        const uint RegDcSync0CycleTime = 0x09A0;
        const uint RegDcSync1CycleTime = 0x09A4;

        readonly EcConfigSlave _slave;

        public EcConfigSlaveDependency(EcConfigSlave slave)
        {
            _slave = slave;
            ProcessData = new EcDependencyProcessData(slave);
            ModularDeviceConfig = new EcDependencyModularDeviceConfig(slave);
            Mailbox = new EcDependencyMailbox(slave);
            Dc = new EcDependencyDc(slave);
            InitCommands = new List<EcDependencyInitCommand>();
            AliasList = new List<EcDependencyVariableAlias>();
            GroupInfo = new EcDependencySyncUnitGroup();
        }

        /// <summary>
        /// Position in the bus as auto increment address: 0 for the first slave, -1 for the second...
        /// </summary>
        public int AutoIncrementAddress { get; internal set; }

        /// <summary>
        /// Number of the slave group the slave belongs to.
        /// </summary>
        public uint GroupNo { get; internal set; }

        /// <summary>
        /// The slave sync units of the master sync unit the slave is placed in.
        /// </summary>
        public EcDependencySyncUnitGroup GroupInfo { get; internal set; }

        /// <summary>
        /// Process image of the device, once it has been laid out.
        /// </summary>
        public EcDependencyProcessImage ProcessImage { get; internal set; }

        public EcDependencyProcessData ProcessData { get; private set; }
        public EcDependencyModularDeviceConfig ModularDeviceConfig { get; private set; }
        public EcDependencyMailbox Mailbox { get; private set; }
        public EcDependencyDc Dc { get; private set; }
        public List<EcDependencyInitCommand> InitCommands { get; private set; }
        public List<EcDependencyVariableAlias> AliasList { get; private set; }

        /// <summary>
        /// Logical bit address of the slave's mailbox state, when it is read cyclically.
        /// </summary>
        public uint? MailboxStatusBitAddr { get; internal set; }

        public double ActualVoltageUs { get; internal set; }
        public double ActualVoltageUp { get; internal set; }
        public double ActualCurrentUs { get; internal set; }
        public double ActualCurrentUp { get; internal set; }
        public double DisplayCurrentUs { get; internal set; }
        public double DisplayCurrentUp { get; internal set; }

        /// <summary>
        /// Rebuilds the slave's part; the place in the process image of the last layout is kept.
        /// </summary>
        internal void Update()
        {
            // Process data and DC must be updated first: the init commands read SyncManagers,
            // SmImages and Dc.Enabled, and the aliases read PdoList.
            ProcessData.Update();
            ModularDeviceConfig.Update();
            Mailbox.Update();
            Dc.Update();
            UpdateInitCommands();
            UpdateAliases();
        }

        /// <summary>
        /// ESC register commands: station address and cleared sync managers/FMMUs in INIT to PREOP,
        /// mailbox sync managers in INIT to PREOP, process data sync managers, FMMUs and the
        /// distributed clock in PREOP to SAFEOP.
        /// </summary>
        internal void UpdateInitCommands()
        {
            InitCommands.Clear();
            var info = _slave.Information;
            var physAddr = _slave.Settings.PhysAddr;
            var device = _slave.ConfigurationDevice;
            // Retries stay null for a slave that is not in a device.
            uint? retries = device == null ? (uint?)null : device.Settings.InitCmdsRetries;

            Func<EcTransitionType[], string, EcCommandType, uint, byte[], EcDependencyInitCommand> add = (transitions, comment, cmd, ado, data) =>
            {
                var initCmd = new EcDependencyInitCommand
                {
                    Comment = comment,
                    Cmd = cmd,
                    Adp = cmd == EcCommandType.EApwr || cmd == EcCommandType.EAprd ? (uint)(ushort)AutoIncrementAddress : physAddr,
                    Ado = ado,
                    Data = data,
                    DataLength = (uint)data.Length,
                    Cnt = 1,
                    Retries = retries,
                    Requires = EcRequiresType.ECycle
                };
                initCmd.Transition.AddRange(transitions);
                InitCommands.Add(initCmd);
                return initCmd;
            };
            var ip = new[] { EcTransitionType.EIp };
            var ps = new[] { EcTransitionType.EPs };

            // Written by position, because the station address is not yet set. Low byte first:
            // 0x03E9 gives E9 03. It must come before the FPWR commands that use it.
            add(ip, "set station address", EcCommandType.EApwr, RegStationAddress, new[] { (byte)physAddr, (byte)(physAddr >> 8) });
            if (info.SyncManagers.Count > 0)
                add(ip, "clear sm", EcCommandType.EFpwr, RegSm, new byte[8 * info.SyncManagers.Count]);
            if (info.Fmmus.Count > 0)
                add(ip, "clear fmmu", EcCommandType.EFpwr, RegFmmu, new byte[16 * info.Fmmus.Count]);

            foreach (var sm in ProcessData.SyncManagers)
            {
                var mailbox = sm.Type == EcSyncManagerType.EMboxOut || sm.Type == EcSyncManagerType.EMboxIn;
                // Mailbox sync managers are always set in INIT to PREOP. Process data ones are set
                // in PREOP to SAFEOP only when enabled and of nonzero length.
                if (!mailbox && (!sm.Enable || sm.Length == 0))
                    continue;
                add(mailbox ? ip : ps, string.Format("set sm {0} ({1})", sm.Index, EcInfoSyncManager.GetTypeName(sm.Type)),
                    EcCommandType.EFpwr, RegSm + 8 * sm.Index, sm.GetRegisterData());
            }

            // FMMUs in the order of the ESI: each of type outputs/inputs takes the next sync
            // manager data of its direction (or the one named by its Sm attribute).
            var images = ProcessData.SmImages.Where(i => i.LogicalAddress.HasValue).ToList();
            // Each sync manager image is mapped by at most one FMMU.
            var used = new HashSet<EcDependencyProcessData.SmImage>();
            for (var f = 0; f < info.Fmmus.Count; f++)
            {
                var fmmu = info.Fmmus[f];
                if (fmmu.Type == EcFmmuType.EMboxstate)
                {
                    var mboxIn = ProcessData.SyncManagers.FirstOrDefault(sm => sm.Type == EcSyncManagerType.EMboxIn);
                    // Needs a bit address, a mailbox-in sync manager and slave support. Maps one
                    // logical bit to bit 3 of byte StartAddress+5. Bit address 19 gives logical
                    // byte 2, bit 3.
                    if (MailboxStatusBitAddr.HasValue && mboxIn != null && _slave.Settings.MboxStateSupported)
                        add(ps, "set fmmu " + f + " (mailbox state)", EcCommandType.EFpwr, RegFmmu + 16 * (uint)f,
                            GetFmmuData(MailboxStatusBitAddr.Value / 8, (int)(MailboxStatusBitAddr.Value % 8), 1, mboxIn.StartAddress + 5, 3, true));
                    continue;
                }
                var output = fmmu.Type == EcFmmuType.EOutputs;
                // The first unused image of the FMMU's direction; an Sm attribute restricts it to
                // that sync manager.
                var image = images.FirstOrDefault(i => !used.Contains(i) && i.IsOutput == output && (!fmmu.Sm.HasValue || fmmu.Sm.Value == i.Sm.Index));
                // An FMMU with no image gets no command and stays cleared.
                if (image == null)
                    continue;
                used.Add(image);
                add(ps, string.Format("set fmmu {0} ({1})", f, output ? "outputs" : "inputs"), EcCommandType.EFpwr, RegFmmu + 16 * (uint)f,
                    GetFmmuData(image.LogicalAddress.Value, (int)(image.BitOffs.Value % 8), image.BitLength, image.Sm.StartAddress, 0, !output));
            }

            if (Dc.Enabled)
            {
                // Activation is written last, after both cycle times, so the sync signals start
                // with their times already set.
                add(ps, "set sync0 cycle time", EcCommandType.EFpwr, RegDcSync0CycleTime, BitConverter.GetBytes(Dc.CycleTime0));
                add(ps, "set sync1 cycle time", EcCommandType.EFpwr, RegDcSync1CycleTime, BitConverter.GetBytes(Dc.CycleTime1));
                add(ps, "activate dc", EcCommandType.EFpwr, RegDcActivation, BitConverter.GetBytes(Dc.AssignActivate));
            }
        }

        /// <summary>
        /// 16 bytes of an FMMU register set: logical start, length, start/stop bit, physical
        /// start, physical start bit, type (1 read, 2 write) and activation.
        /// </summary>
        static byte[] GetFmmuData(uint logicalAddress, int startBit, uint bitLength, uint physAddress, int physStartBit, bool read)
        {
            // Start bit 3 and 12 bits give last bit 14: length 2 bytes, stop bit 6. Bytes 13 to 15
            // stay zero.
            var lastBit = startBit + (int)bitLength - 1;
            var length = (uint)(lastBit / 8 + 1);
            var data = new byte[16];
            // BitConverter writes in the machine byte order.
            BitConverter.GetBytes(logicalAddress).CopyTo(data, 0);
            data[4] = (byte)length;
            data[5] = (byte)(length >> 8);
            data[6] = (byte)startBit;
            data[7] = (byte)(lastBit % 8);
            data[8] = (byte)physAddress;
            data[9] = (byte)(physAddress >> 8);
            data[10] = (byte)physStartBit;
            data[11] = (byte)(read ? 1 : 2);
            data[12] = 1;
            return data;
        }

        /// <summary>
        /// Places the user defined variables: relative ones at their PDO entry.
        /// </summary>
        internal void UpdateAliases()
        {
            AliasList.Clear();
            foreach (var alias in _slave.Settings.AliasList)
            {
                var offset = alias.BitOffset;
                if (alias.IsRelativeOffset)
                {
                    var entry = ProcessData.PdoList
                        .Where(p => p.Information.Index == alias.PdoIndex && (p.Information.Type == EcPdoType.EOutput) == alias.IsOutput)
                        .SelectMany(p => p.PdoEntries)
                        .FirstOrDefault(e => e.Information.Index == alias.PdoEntryIndex && (e.Information.Subindex ?? 0) == alias.PdoEntrySubIndex);
                    // A relative offset is added to the bit offset of the named entry. If the
                    // entry is not found, the offset is used as it is.
                    offset += entry == null ? 0 : entry.BitOffs;
                }
                AliasList.Add(new EcDependencyVariableAlias(alias)
                {
                    Name = string.IsNullOrEmpty(_slave.Settings.CustomName) ? alias.Name : _slave.Settings.CustomName + "." + alias.Name,
                    Offset = offset
                });
            }
        }

        internal void GenerateXml(XmlWriter writer, bool referenceClock, EcConfigSlave previousSlave)
        {
            var info = _slave.Information;
            var settings = _slave.Settings;
            writer.WriteStartElement("Slave");
            writer.WriteStartElement("Info");
            // Falls back from the custom name to the device type, then to an empty name.
            writer.WriteElementString("Name", settings.CustomName ?? info.Type ?? "");
            EcXmlUtility.WriteElement(writer, "PhysAddr", settings.PhysAddr);
            // Written as unsigned 16 bits: -1 gives 65535.
            EcXmlUtility.WriteElement(writer, "AutoIncAddr", (ushort)AutoIncrementAddress);
            if (!string.IsNullOrEmpty(info.Physics))
                writer.WriteElementString("Physics", info.Physics);
            EcXmlUtility.WriteElement(writer, "VendorId", _slave.Id.VendorId);
            EcXmlUtility.WriteElement(writer, "ProductCode", info.ProductCode);
            EcXmlUtility.WriteElement(writer, "RevisionNo", info.RevisionNo ?? 0);
            EcXmlUtility.WriteElement(writer, "SerialNo", info.SerialNo);
            writer.WriteEndElement();

            ProcessData.GenerateXml(writer);
            Mailbox.GenerateXml(writer);
            if (InitCommands.Count > 0)
            {
                writer.WriteStartElement("InitCmds");
                foreach (var cmd in InitCommands)
                    cmd.GenerateXml(writer);
                writer.WriteEndElement();
            }
            // Needs a predecessor in the written order as well as a configured previous port.
            if (settings.HasPreviousPort && previousSlave != null)
            {
                writer.WriteStartElement("PreviousPort");
                writer.WriteAttributeString("Selected", "1");
                writer.WriteElementString("Port", EcPortNumberHelper.GetName(settings.PreviousPort.Port));
                EcXmlUtility.WriteElement(writer, "PhysAddr", settings.PreviousPort.PhysAddr);
                writer.WriteEndElement();
            }
            var group = settings.GroupSettings;
            // HotConnect is written only for a group with members and hot connect settings.
            if (group.GroupMemberCnt > 0 && group.HotConnectGroupSettings != null)
            {
                writer.WriteStartElement("HotConnect");
                writer.WriteElementString("GroupName", group.Name ?? "");
                EcXmlUtility.WriteElement(writer, "GroupMemberCnt", group.GroupMemberCnt);
                // An IdentificationAdo of 0 falls back to 0x0012.
                var ado = info.IdentificationAdo != 0 ? info.IdentificationAdo : (ushort)0x0012;
                var value = group.HotConnectGroupSettings.IdentificationValue;
                writer.WriteStartElement("IdentifyCmd");
                writer.WriteElementString("Comment", "check identification");
                writer.WriteElementString("Requires", "cycle");
                EcXmlUtility.WriteElement(writer, "Cmd", 1);
                EcXmlUtility.WriteElement(writer, "Adp", 0);
                EcXmlUtility.WriteElement(writer, "Ado", ado);
                EcXmlUtility.WriteElement(writer, "DataLength", 2);
                writer.WriteStartElement("Validate");
                // The expected two bytes of the identification value, low byte first.
                writer.WriteElementString("Data", EcXmlUtility.ToHexBinary(new[] { (byte)value, (byte)(value >> 8) }));
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            Dc.GenerateXml(writer, referenceClock);
            writer.WriteEndElement();
        }
    }
}
