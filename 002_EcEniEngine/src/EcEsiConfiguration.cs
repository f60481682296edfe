using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Stores a slave with its ESI description and settings as XML (Slave element) and creates
    /// it again from that XML; used to copy slaves and for the ESI slave cache of projects.
    /// </summary>
    internal static class EcEsiConfiguration
    {
        /// <summary>
        /// Writes the element that LoadConfiguration reads. Attributes not found there get defaults
        /// on load, so names here and there must stay equal.
        /// </summary>
        public static void SaveConfiguration(XmlWriter writer, EcEniSlave slave)
        {
            var config = slave.SlaveConfig;
            var settings = config.Settings;
            writer.WriteStartElement("Slave");
            // UniqueId is on the Slave element, not on Settings.
            EcXmlUtility.WriteAttr(writer, "UniqueId", settings.UniqueId);

            writer.WriteStartElement("Id");
            // Always eight hex digits.
            writer.WriteAttributeString("VendorId", EcXmlUtility.ToHex(config.Id.VendorId, 8));
            EcXmlUtility.WriteAttr(writer, "VendorName", config.Id.VendorName);
            EcXmlUtility.WriteAttr(writer, "EsiFileName", config.Id.EsiFileName);
            writer.WriteEndElement();

            // Saving fills an empty Physics of the slave's information from its port, so the slave
            // itself changes, not only the XML.
            if (string.IsNullOrEmpty(config.Information.Physics) && slave.Port != null)
                config.Information.Physics = slave.PortPhysics;
            // LoadConfiguration expects this as the Device element.
            config.Information.SerializeToXml(writer);

            writer.WriteStartElement("Settings");
            EcXmlUtility.WriteAttr(writer, "PhysAddr", settings.PhysAddr);
            EcXmlUtility.WriteAttr(writer, "CustomName", settings.CustomName);
            EcXmlUtility.WriteAttr(writer, "CheckVendorId", settings.CheckVendorId);
            EcXmlUtility.WriteAttr(writer, "UseLrw", settings.UseLrw);
            // Enums are stored as numbers, so their member values must not change.
            EcXmlUtility.WriteAttr(writer, "SafetyDeviceType", (int)settings.SafetyDeviceType);
            EcXmlUtility.WriteAttr(writer, "MdpFeatures", (int)settings.MdpFeatures);
            if (settings.HasPreviousPort)
            {
                writer.WriteStartElement("PreviousPort");
                // The port is stored by name; on load an unknown name gives EPortUndef.
                writer.WriteAttributeString("Port", EcPortNumberHelper.GetName(settings.PreviousPort.Port));
                EcXmlUtility.WriteAttr(writer, "PhysAddr", settings.PreviousPort.PhysAddr);
                writer.WriteEndElement();
            }
            writer.WriteStartElement("Mailbox");
            EcXmlUtility.WriteAttr(writer, "AccessTimeout", settings.MailboxAccessTimout);
            EcXmlUtility.WriteAttr(writer, "PollPeriod", settings.MailboxPollPeriod);
            EcXmlUtility.WriteAttr(writer, "StateMode", (int)settings.MailboxStateMode);
            EcXmlUtility.WriteAttr(writer, "InputSize", settings.MailBoxInputSize);
            EcXmlUtility.WriteAttr(writer, "OutputSize", settings.MailBoxOutputSize);
            var aoe = config.Dependency.Mailbox.AoE;
            // Only a user defined NetId is written; on load any AoeNetId marks the NetId as user
            // defined again.
            if (aoe.UserdefinedNetId && aoe.NetId != null)
                writer.WriteAttributeString("AoeNetId", EcXmlUtility.ToHexBinary(aoe.NetId));
            writer.WriteEndElement();

            var slots = config.Information.Slots;
            foreach (var pair in settings.SlotModulePairs)
            {
                writer.WriteStartElement("SlotModule");
                EcXmlUtility.WriteAttr(writer, "SlotNr", pair.UsedSlotNumber);
                // The slot is stored by its position in the ESI slot list. It is -1 without a list
                // or when the slot isn't found, and such pairs are dropped on load.
                EcXmlUtility.WriteAttr(writer, "SlotIdx", slots == null ? -1 : slots.IndexOf(pair.Slot));
                EcXmlUtility.WriteAttr(writer, "ModuleIdent", pair.Module.ModuleIdent);
                EcXmlUtility.WriteAttr(writer, "ModuleType", pair.Module.Type);
                EcXmlUtility.WriteAttr(writer, "Name", pair.CustomModuleName);
                writer.WriteEndElement();
            }

            var group = settings.GroupSettings;
            // Written only for group members or with an MsuId; otherwise load keeps the default
            // group settings.
            if (group.GroupMemberCnt > 0 || group.MsuId != 0)
            {
                writer.WriteStartElement("Group");
                EcXmlUtility.WriteAttr(writer, "MemberCnt", group.GroupMemberCnt);
                EcXmlUtility.WriteAttr(writer, "PinGroup", group.PinGroup);
                EcXmlUtility.WriteAttr(writer, "SeparateInOut", group.UseSeperateInOutOffset);
                EcXmlUtility.WriteAttr(writer, "PdiOffset", group.PdiOffset);
                EcXmlUtility.WriteAttr(writer, "PdiInOffset", group.PdiInOffset);
                EcXmlUtility.WriteAttr(writer, "PdiOutOffset", group.PdiOutOffset);
                EcXmlUtility.WriteAttr(writer, "MsuId", group.MsuId);
                EcXmlUtility.WriteAttr(writer, "TaskId", group.TaskId);
                EcXmlUtility.WriteAttr(writer, "Name", group.Name);
                if (group.HotConnectGroupSettings != null)
                    EcXmlUtility.WriteAttr(writer, "HcIdentificationValue", group.HotConnectGroupSettings.IdentificationValue);
                writer.WriteEndElement();
            }
            foreach (var link in settings.SlaveToSlaveCopyLinks)
            {
                writer.WriteStartElement("CopyLink");
                EcXmlUtility.WriteAttr(writer, "DstPhysAddr", link.DstSlavePhysAddr);
                EcXmlUtility.WriteAttr(writer, "SrcBitOffs", link.SrcBitOffs);
                EcXmlUtility.WriteAttr(writer, "DstBitOffs", link.DstBitOffs);
                EcXmlUtility.WriteAttr(writer, "BitSize", link.BitSize);
                EcXmlUtility.WriteAttr(writer, "ReadOnly", link.ReadOnly);
                writer.WriteEndElement();
            }
            foreach (var alias in settings.AliasList)
            {
                writer.WriteStartElement("Alias");
                EcXmlUtility.WriteAttr(writer, "PdoIndex", alias.PdoIndex);
                EcXmlUtility.WriteAttr(writer, "EntryIndex", alias.PdoEntryIndex);
                EcXmlUtility.WriteAttr(writer, "EntrySubIndex", alias.PdoEntrySubIndex);
                EcXmlUtility.WriteAttr(writer, "Name", alias.Name);
                EcXmlUtility.WriteAttr(writer, "BitOffset", alias.BitOffset);
                EcXmlUtility.WriteAttr(writer, "BitSize", alias.BitSize);
                EcXmlUtility.WriteAttr(writer, "DataType", alias.DataType);
                EcXmlUtility.WriteAttr(writer, "IsOutput", alias.IsOutput);
                EcXmlUtility.WriteAttr(writer, "IsRelativeOffset", alias.IsRelativeOffset);
                writer.WriteEndElement();
            }
            // CopyLink and Alias elements are inside Settings, and load reads them from there.
            writer.WriteEndElement(); // Settings
            writer.WriteEndElement(); // Slave
        }

        public static EcEniSlave LoadConfiguration(EcSerializationInfo serInfo, EcEniDevice device, XPathNavigator slaveNode)
        {
            // Null when the node or the device is missing.
            if (slaveNode == null || device == null)
                return null;
            var config = new EcConfigSlave(device.ConfigDevice);
            var idNode = slaveNode.SelectSingleNode("Id");
            // Missing attributes give 0.
            config.Id.VendorId = EcXmlUtility.GetUint(idNode, "@VendorId") ?? 0;
            config.Id.VendorName = EcXmlUtility.GetText(idNode, "@VendorName");
            config.Id.EsiFileName = EcXmlUtility.GetText(idNode, "@EsiFileName");

            var deviceNode = slaveNode.SelectSingleNode("Device");
            if (deviceNode != null)
            {
                var info = new EcInfoSlave(config);
                // Read before the settings, because slot and module pairs are looked up in this
                // information.
                info.DeserializeXml(serInfo, deviceNode);
                config.Information = info;
            }

            var settings = config.Settings;
            var node = slaveNode.SelectSingleNode("Settings");
            if (node != null)
            {
                // UniqueId is read from the Slave element, but only when a Settings element
                // exists; without one the default id stays.
                settings.UniqueId = EcXmlUtility.GetUint(slaveNode, "@UniqueId") ?? 0;
                settings.PhysAddr = EcXmlUtility.GetUint(node, "@PhysAddr") ?? 0;
                settings.CustomName = EcXmlUtility.GetText(node, "@CustomName");
                // CheckVendorId and UseLrw default to true when absent, unlike the other flags.
                settings.CheckVendorId = EcXmlUtility.GetBool(node, "@CheckVendorId") ?? true;
                settings.UseLrw = EcXmlUtility.GetBool(node, "@UseLrw") ?? true;
                settings.SafetyDeviceType = (EcConfigSlaveSettings.ESafetyDeviceType)(EcXmlUtility.GetInt(node, "@SafetyDeviceType") ?? 0);
                // Without MdpFeatures, all features are enabled.
                settings.MdpFeatures = (EcConfigSlaveSettings.MdpFeatureFlag)(EcXmlUtility.GetInt(node, "@MdpFeatures") ?? (int)EcConfigSlaveSettings.MdpFeatureFlag.EMdpAll);
                var previous = node.SelectSingleNode("PreviousPort");
                // The presence of PreviousPort alone sets HasPreviousPort.
                settings.HasPreviousPort = previous != null;
                if (previous != null)
                {
                    settings.PreviousPort.Port = EcPortNumberHelper.Parse(EcPortNumber.EPortUndef, previous.GetAttribute("Port", ""));
                    settings.PreviousPort.PhysAddr = EcXmlUtility.GetUint(previous, "@PhysAddr") ?? 0;
                }
                ReadMailbox(node.SelectSingleNode("Mailbox"), config);
                ReadSlotModules(node, config);
                ReadGroup(node.SelectSingleNode("Group"), settings.GroupSettings);
                var it = node.Select("CopyLink");
                while (it.MoveNext())
                {
                    settings.SlaveToSlaveCopyLinks.Add(new EcConfigSlaveToSlaveCopyLink(config)
                    {
                        DstSlavePhysAddr = EcXmlUtility.GetUint(it.Current, "@DstPhysAddr") ?? 0,
                        SrcBitOffs = EcXmlUtility.GetUint(it.Current, "@SrcBitOffs") ?? 0,
                        DstBitOffs = EcXmlUtility.GetUint(it.Current, "@DstBitOffs") ?? 0,
                        BitSize = EcXmlUtility.GetUint(it.Current, "@BitSize") ?? 0,
                        ReadOnly = EcXmlUtility.GetBool(it.Current, "@ReadOnly") ?? false
                    });
                }
                it = node.Select("Alias");
                while (it.MoveNext())
                {
                    settings.AliasList.Add(new EcConfigVariableAlias
                    {
                        PdoIndex = EcXmlUtility.GetUint(it.Current, "@PdoIndex") ?? 0,
                        PdoEntryIndex = EcXmlUtility.GetUint(it.Current, "@EntryIndex") ?? 0,
                        PdoEntrySubIndex = EcXmlUtility.GetUint(it.Current, "@EntrySubIndex") ?? 0,
                        Name = EcXmlUtility.GetText(it.Current, "@Name"),
                        BitOffset = EcXmlUtility.GetUint(it.Current, "@BitOffset") ?? 0,
                        BitSize = EcXmlUtility.GetUint(it.Current, "@BitSize") ?? 0,
                        DataType = EcXmlUtility.GetText(it.Current, "@DataType"),
                        IsOutput = EcXmlUtility.GetBool(it.Current, "@IsOutput") ?? false,
                        IsRelativeOffset = EcXmlUtility.GetBool(it.Current, "@IsRelativeOffset") ?? false
                    });
                }
            }

            var slave = EcEniSlave.CreateSlave(device, config);
            // If the created slave carries another id, the stored one is put back.
            if (slave != null && slave.UniqueId != settings.UniqueId)
                slave.UniqueId = settings.UniqueId;
            return slave;
        }

        static void ReadMailbox(XPathNavigator node, EcConfigSlave config)
        {
            if (node == null)
                return;
            var settings = config.Settings;
            // A missing AccessTimeout keeps the current value. A missing PollPeriod or StateMode
            // gives 0, and missing sizes stay null.
            settings.MailboxAccessTimout = EcXmlUtility.GetUint(node, "@AccessTimeout") ?? settings.MailboxAccessTimout;
            settings.MailboxPollPeriod = EcXmlUtility.GetUint(node, "@PollPeriod") ?? 0;
            settings.MailboxStateMode = (EcMboxStateModeType)(EcXmlUtility.GetInt(node, "@StateMode") ?? 0);
            settings.MailBoxInputSize = EcXmlUtility.GetUint(node, "@InputSize");
            settings.MailBoxOutputSize = EcXmlUtility.GetUint(node, "@OutputSize");
            var netId = EcXmlUtility.ParseHexBinary(EcXmlUtility.GetText(node, "@AoeNetId"));
            if (netId != null)
            {
                config.Dependency.Mailbox.AoE.NetId = netId;
                config.Dependency.Mailbox.AoE.UserdefinedNetId = true;
            }
        }

        static void ReadSlotModules(XPathNavigator node, EcConfigSlave config)
        {
            var info = config.Information;
            var it = node.Select("SlotModule");
            while (it.MoveNext())
            {
                var slotIdx = EcXmlUtility.GetInt(it.Current, "@SlotIdx") ?? -1;
                var ident = EcXmlUtility.GetUint(it.Current, "@ModuleIdent") ?? 0;
                var type = EcXmlUtility.GetText(it.Current, "@ModuleType");
                // A module without ModuleType matches any type of that ident. If no module has
                // both, the first with the ident is taken.
                var module = info.Modules.FirstOrDefault(m => m.ModuleIdent == ident && (type == null || m.Type == type)) ??
                             info.Modules.FirstOrDefault(m => m.ModuleIdent == ident);
                var slot = info.Slots != null && slotIdx >= 0 && slotIdx < info.Slots.Count ? info.Slots[slotIdx] : null;
                // Pairs whose module or slot is not in the ESI information are dropped without
                // notice.
                if (module == null || slot == null)
                    continue;
                config.Settings.SlotModulePairs.Add(new EcConfigSlotModulePair(EcXmlUtility.GetUint(it.Current, "@SlotNr") ?? 0, slot, module,
                    EcXmlUtility.GetText(it.Current, "@Name")));
            }
        }

        static void ReadGroup(XPathNavigator node, EcConfigSlaveGroupSettings group)
        {
            if (node == null)
                return;
            group.GroupMemberCnt = EcXmlUtility.GetUint(node, "@MemberCnt") ?? 0;
            group.PinGroup = EcXmlUtility.GetBool(node, "@PinGroup") ?? false;
            group.UseSeperateInOutOffset = EcXmlUtility.GetBool(node, "@SeparateInOut") ?? false;
            group.PdiOffset = EcXmlUtility.GetUint(node, "@PdiOffset") ?? 0;
            // No default here, so missing offsets stay null.
            group.PdiInOffset = EcXmlUtility.GetUint(node, "@PdiInOffset");
            group.PdiOutOffset = EcXmlUtility.GetUint(node, "@PdiOutOffset");
            // In an unchecked context the cast keeps the low 16 bits, e.g. 0x12345 becomes 0x2345.
            group.MsuId = (ushort)(EcXmlUtility.GetUint(node, "@MsuId") ?? 0);
            group.TaskId = (ushort)(EcXmlUtility.GetUint(node, "@TaskId") ?? 0);
            group.Name = EcXmlUtility.GetText(node, "@Name");
            var hc = EcXmlUtility.GetUint(node, "@HcIdentificationValue");
            if (hc.HasValue)
                group.HotConnectGroupSettings = new EcConfigHotConnectGroupSettings(group) { IdentificationValue = (ushort)hc.Value };
        }
    }
}
