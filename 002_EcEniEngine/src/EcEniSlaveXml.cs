using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Parameters of slaves that the ESI describes in its vendor specific section (element
    /// XmlSlave): entries with sub entries, filters that group them, and slots with modules whose
    /// values fill an entry. The values set are downloaded as CoE init commands (PREOP to SAFEOP);
    /// they are kept by key "0xIIII:SS" (entry index, position of the sub entry).
    /// </summary>
    public class EcEniSlaveXml
    {
        public enum EFeature
        {
            Variables,
            FixedPdo,
            EModuleSortOrder,
            EVariablesAligment16Bit
        }

        public class EnumEntry
        {
            public string Name { get; set; }
            public string Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public class SubEntry
        {
            public Entry Parent { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public uint BitSize { get; set; }
            public bool ReadOnly { get; set; }
            public bool Visible { get; set; }
            public string DefaultValue { get; set; }
            public object Value { get; set; }
            public string ValueAsString { get; set; }
            public List<EnumEntry> EnumValues { get; set; }
        }

        public class Entry
        {
            public Entry()
            {
                SubEntries = new List<SubEntry>();
            }

            public uint Index { get; set; }
            public string Name { get; set; }
            public bool Visible { get; set; }
            public List<SubEntry> SubEntries { get; private set; }
        }

        public class Filter
        {
            public Filter()
            {
                FilterChildrenCollection = new List<Filter>();
                FilterSettings = new List<Entry>();
            }

            public uint Id { get; set; }
            public uint ParentId { get; set; }
            public string Name { get; set; }
            public bool ReadOnly { get; set; }
            public List<Filter> FilterChildrenCollection { get; private set; }
            public List<Entry> FilterSettings { get; private set; }
        }

        public class FilterList
        {
            public FilterList()
            {
                FilterCollection = new List<Filter>();
                NoParentCollection = new List<Filter>();
            }

            /// <summary>
            /// Filters of the first level (and their children).
            /// </summary>
            public List<Filter> FilterCollection { get; private set; }

            /// <summary>
            /// Filters that are no child of another one.
            /// </summary>
            public List<Filter> NoParentCollection { get; private set; }
        }

        public class Slot
        {
            public uint Index { get; set; }
            public string Name { get; set; }
        }

        public class ModuleEntry
        {
            public string Name { get; set; }
            public string[] Values { get; set; }
        }

        public class Module
        {
            public Module()
            {
                ModuleEntries = new List<ModuleEntry>();
            }

            public string Name { get; set; }
            public List<ModuleEntry> ModuleEntries { get; private set; }
        }

        public class SlotModules
        {
            public SlotModules()
            {
                Slots = new List<Slot>();
                Modules = new List<Module>();
                Pairs = new Dictionary<Slot, ModuleEntry>();
            }

            public List<Slot> Slots { get; private set; }
            public List<Module> Modules { get; private set; }

            /// <summary>
            /// The module entry whose values the slot's entry holds.
            /// </summary>
            public Dictionary<Slot, ModuleEntry> Pairs { get; private set; }
        }

        readonly EcEniSlave _slave;
        readonly List<EFeature> _features = new List<EFeature>();

        EcEniSlaveXml(EcEniSlave slave)
        {
            _slave = slave;
            Values = new Dictionary<string, string>();
            Entries = new List<Entry>();
            FilterData = new FilterList();
            SlotModData = new SlotModules();
            // The method is handed over, not a list, so the commands are built from Values as they
            // are when the configuration asks for them.
            slave.SlaveConfig.Settings.XmlSlaveInitCommands = InitCommands;
        }

        public static EcEniSlaveXml Create(EcEniSlave slave)
        {
            var xml = new EcEniSlaveXml(slave);
            xml.Read();
            return xml;
        }

        XmlElement Description
        {
            get
            {
                var vendorSpecific = _slave.VendorSpecific;
                // First XmlSlave element that the XPath "//" finds in the vendor specific
                // section's document. Null when there is no section or no such element.
                return vendorSpecific == null ? null : vendorSpecific.SelectSingleNode("//XmlSlave") as XmlElement;
            }
        }

        /// <summary>
        /// The slave has a description of such parameters.
        /// </summary>
        public bool IsSupported
        {
            get { return Description != null; }
        }

        /// <summary>
        /// Parameters are described and some are set.
        /// </summary>
        public bool IsActivated
        {
            get { return IsSupported && Values.Count > 0; }
        }

        public string TabName { get; private set; }

        /// <summary>
        /// Values set, by key "0xIIII:SS".
        /// </summary>
        public Dictionary<string, string> Values { get; private set; }

        public List<Entry> Entries { get; private set; }
        public FilterList FilterData { get; private set; }
        public SlotModules SlotModData { get; private set; }

        public bool IsFeatureSupported(EFeature feature)
        {
            return _features.Contains(feature);
        }

        /// <summary>
        /// Data types of the entries (name and bit size).
        /// </summary>
        public List<EcEniSlaveCoe.OdDataType> GetDataTypes()
        {
            // Types are grouped by name, and the bit size comes from the first sub entry of each
            // type. Differing sizes under the same type name are not reported.
            return Entries.SelectMany(e => e.SubEntries).Where(s => !string.IsNullOrEmpty(s.Type))
                .GroupBy(s => s.Type).Select(g => new EcEniSlaveCoe.OdDataType { Name = g.Key, BitSize = g.First().BitSize }).ToList();
        }

        /// <summary>
        /// Reads the description again and hands the values set to the configuration.
        /// </summary>
        public bool Read()
        {
            // Values is not cleared, so set values survive a new read and are applied to the
            // rebuilt entries (Copy relies on this).
            Entries.Clear();
            FilterData = new FilterList();
            SlotModData = new SlotModules();
            _features.Clear();
            var description = Description;
            TabName = description == null ? null : description.GetAttribute("TabName");
            if (description == null)
                return false;
            // Names are split on spaces and commas, and unknown names are skipped. Enum.TryParse
            // also accepts digits, so "1" turns on FixedPdo.
            foreach (var name in description.GetAttribute("Features").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                EFeature feature;
                if (Enum.TryParse(name, out feature))
                    _features.Add(feature);
            }
            // Only direct children are read here. Entries nested in a Filter go to its
            // FilterSettings, not to Entries, so Write by index and the init commands don't see
            // them.
            foreach (var node in description.ChildNodes.OfType<XmlElement>())
            {
                switch (node.Name)
                {
                    case "Entry":
                        Entries.Add(ReadEntry(node));
                        break;
                    case "Filter":
                        var filter = ReadFilter(node);
                        FilterData.FilterCollection.Add(filter);
                        // A top level filter goes into both lists.
                        FilterData.NoParentCollection.Add(filter);
                        break;
                    case "Slot":
                        // The slot index is parsed as hex, like entry indexes, so that a slot
                        // finds the entry of the same index.
                        SlotModData.Slots.Add(new Slot { Index = ParseUint(node.GetAttribute("Index")), Name = node.GetAttribute("Name") });
                        break;
                    case "Module":
                        var module = new Module { Name = node.GetAttribute("Name") };
                        foreach (var entryNode in node.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "ModuleEntry"))
                        {
                            module.ModuleEntries.Add(new ModuleEntry
                            {
                                Name = entryNode.GetAttribute("Name"),
                                Values = entryNode.ChildNodes.OfType<XmlElement>().Where(v => v.Name == "Value").Select(v => v.InnerText).ToArray()
                            });
                        }
                        SlotModData.Modules.Add(module);
                        break;
                }
            }
            // Slots are paired only after all elements are read, as entries, slots and modules may
            // come in any order.
            foreach (var slot in SlotModData.Slots)
            {
                // One value per sub entry of the slot's entry: the value set, else the default,
                // which is null when none is given.
                var values = Enumerable.Range(0, EntrySize(slot.Index)).Select(i => GetValue(slot.Index, i)).ToArray();
                // A module entry matches when its values are a prefix of the slot's values, e.g.
                // ["1","2"] matches ["1","2","0"]. Module entries without values are skipped,
                // since they would match every slot. The first match in module order wins.
                var moduleEntry = SlotModData.Modules.SelectMany(m => m.ModuleEntries)
                    .FirstOrDefault(m => m.Values.Length > 0 && m.Values.Select((v, i) => i < values.Length && values[i] == v).All(b => b));
                if (moduleEntry != null)
                    SlotModData.Pairs[slot] = moduleEntry;
            }
            return true;
        }

        int EntrySize(uint index)
        {
            var entry = Entries.FirstOrDefault(e => e.Index == index);
            return entry == null ? 0 : entry.SubEntries.Count;
        }

        static string Key(uint index, int position)
        {
            // Position is the zero based position of the sub entry, not its subindex. Example:
            // index 0x1A00 with position 10 gives "0x1A00:0A".
            return string.Format("0x{0:X4}:{1:X2}", index, position);
        }

        string GetValue(uint index, int position)
        {
            string value;
            if (Values.TryGetValue(Key(index, position), out value))
                return value;
            var entry = Entries.FirstOrDefault(e => e.Index == index);
            // Null when there is no entry of that index, when the position is beyond its sub
            // entries, or when no Default is given.
            return entry == null || position >= entry.SubEntries.Count ? null : entry.SubEntries[position].DefaultValue;
        }

        Entry ReadEntry(XmlElement node)
        {
            var entry = new Entry
            {
                Index = ParseUint(node.GetAttribute("Index")),
                Name = node.GetAttribute("Name"),
                Visible = node.GetAttribute("Visible") != "false"
            };
            foreach (var subNode in node.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "SubEntry"))
            {
                var sub = new SubEntry
                {
                    Parent = entry,
                    Name = subNode.GetAttribute("Name"),
                    Type = subNode.GetAttribute("Type"),
                    BitSize = ParseUint(subNode.GetAttribute("BitSize")),
                    ReadOnly = subNode.GetAttribute("ReadOnly") == "true",
                    Visible = subNode.GetAttribute("Visible") != "false",
                    DefaultValue = subNode.HasAttribute("Default") ? subNode.GetAttribute("Default") : null,
                    EnumValues = subNode.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Enum")
                        .Select(e => new EnumEntry { Name = e.GetAttribute("Text"), Value = e.GetAttribute("Value") }).ToList()
                };
                entry.SubEntries.Add(sub);
                string value;
                // Count - 1 is this sub entry's position, as it was just added. Entries inside
                // filters use the same keys, so a filter entry shows the value of the entry with
                // the same index.
                sub.ValueAsString = Values.TryGetValue(Key(entry.Index, entry.SubEntries.Count - 1), out value) ? value : sub.DefaultValue;
                sub.Value = sub.ValueAsString;
            }
            return entry;
        }

        Filter ReadFilter(XmlElement node)
        {
            var filter = new Filter
            {
                Id = ParseUint(node.GetAttribute("Id")),
                ParentId = ParseUint(node.GetAttribute("ParentId")),
                Name = node.GetAttribute("Name"),
                ReadOnly = node.GetAttribute("ReadOnly") == "true"
            };
            foreach (var child in node.ChildNodes.OfType<XmlElement>())
            {
                // Child filters follow the nesting of the elements, not ParentId.
                if (child.Name == "Filter")
                    filter.FilterChildrenCollection.Add(ReadFilter(child));
                else if (child.Name == "Entry")
                    filter.FilterSettings.Add(ReadEntry(child));
            }
            return filter;
        }

        static uint ParseUint(string text)
        {
            var value = EcXmlUtility.ParseHexInt(text);
            // uint.MaxValue from the helper becomes 0, so a text giving that value reads the same
            // as 0.
            return value == uint.MaxValue ? 0 : value;
        }

        /// <summary>
        /// A value is set for the sub entry at the position of the entry.
        /// </summary>
        public bool IsValueSet(uint index, int position)
        {
            return Values.ContainsKey(Key(index, position));
        }

        /// <summary>
        /// Sets the value of the sub entry at the position of the entry; false without such an
        /// entry. Unless skipped, the dependencies of the device are updated.
        /// </summary>
        public bool Write(uint index, int position, string value, bool skipUpdateDependencies)
        {
            var entry = Entries.FirstOrDefault(e => e.Index == index);
            if (entry == null || position < 0 || position >= entry.SubEntries.Count)
                return false;
            return Write(entry.SubEntries[position], value, skipUpdateDependencies);
        }

        /// <summary>
        /// Sets the value of a sub entry; see Write(index, position, ...).
        /// </summary>
        public bool Write(SubEntry subEntry, object value, bool skipUpdateDependencies)
        {
            if (subEntry == null || subEntry.Parent == null || value == null)
                return false;
            var text = value.ToString();
            Values[Key(subEntry.Parent.Index, subEntry.Parent.SubEntries.IndexOf(subEntry))] = text;
            subEntry.ValueAsString = text;
            subEntry.Value = text;
            // Pass true when writing several values, then update the dependencies once afterwards.
            if (!skipUpdateDependencies)
                _slave.Device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// The values set as CoE init commands of the slave.
        /// </summary>
        List<EcInfoCoEInitCommand> InitCommands()
        {
            var commands = new List<EcInfoCoEInitCommand>();
            foreach (var entry in Entries)
            {
                for (var i = 0; i < entry.SubEntries.Count; i++)
                {
                    string value;
                    var sub = entry.SubEntries[i];
                    // Only values explicitly set produce commands, so defaults are not downloaded.
                    // Read only sub entries never produce one.
                    if (sub.ReadOnly || !Values.TryGetValue(Key(entry.Index, i), out value))
                        continue;
                    var data = ToData(sub, value);
                    // A value that can't be converted is left out without notice.
                    if (data == null)
                        continue;
                    commands.Add(new EcInfoCoEInitCommand
                    {
                        Index = entry.Index,
                        SubIndex = (uint)i + 1,
                        Data = data,
                        Comment = entry.Name + "." + sub.Name,
                        Transition = new List<EcTransitionType> { EcTransitionType.EPs }
                    });
                }
            }
            return commands;
        }

        /// <summary>
        /// Data of a value: enum texts by their value, numbers little-endian of the bit size,
        /// strings as text filled up to the bit size.
        /// </summary>
        static byte[] ToData(SubEntry sub, string value)
        {
            // A value that names an enum text is replaced by that enum's value; any other value is
            // used as given.
            var enumEntry = sub.EnumValues == null ? null : sub.EnumValues.FirstOrDefault(e => e.Name == value);
            if (enumEntry != null)
                value = enumEntry.Value;
            // Whole bytes, at least one: BitSize 12 gives 2 bytes, and BitSize 0 gives 1.
            var size = (int)Math.Max(1, (sub.BitSize + 7) / 8);
            var type = EcEniCoeOdDataTypeHelper.Parse(sub.Type);
            var odValue = new EcEniCoeOdValue { Type = type };
            // Types that can't be parsed are sent as text too. Non ASCII characters become '?'.
            // Text longer than the size is not cut, and shorter text is filled with zero bytes.
            if (type == EcEniCoeOdDataType.EVisibleString || type == EcEniCoeOdDataType.EUnknown)
            {
                var text = System.Text.Encoding.ASCII.GetBytes(value ?? "");
                var data = new byte[Math.Max(size, text.Length)];
                text.CopyTo(data, 0);
                return data;
            }
            long signed;
            ulong unsigned;
            // Forms are tried in order: unsigned decimal, then signed decimal for negatives, then
            // hex. A false result of SetUint or SetInt falls through to the next form. At most 8
            // bytes are set.
            if (ulong.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out unsigned) && odValue.SetUint(unsigned, Math.Min(size, 8)))
                return odValue.RawValue;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out signed) && odValue.SetInt(signed, Math.Min(size, 8)))
                return odValue.RawValue;
            var hex = ParseUint(value);
            // Hex is taken only with a lowercase "0x" prefix; anything else gives null.
            return value != null && value.StartsWith("0x") && odValue.SetUint(hex, Math.Min(size, 8)) ? odValue.RawValue : null;
        }

        /// <summary>
        /// Takes over the values of another slave (after a copy).
        /// </summary>
        public void Copy(EcEniSlaveXml source)
        {
            if (source == null)
                return;
            // The dictionary is copied, so later writes to either slave don't change the other.
            // Read then applies the values and pairs the slots again.
            Values = new Dictionary<string, string>(source.Values);
            Read();
        }

        /// <summary>
        /// An IO-Link device description (IODD): root element IODevice.
        /// </summary>
        public static bool IsIoddFile(string path)
        {
            try
            {
                // DTDs are ignored, so a DOCTYPE doesn't fail the check; any read error gives
                // false.
                using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore }))
                {
                    reader.MoveToContent();
                    // LocalName is used, so a namespace prefix on the root doesn't matter.
                    return reader.LocalName == "IODevice";
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// "slot index,module name" of each slot whose entry holds the values of a module, for
        /// projects of older versions.
        /// </summary>
        public static void GenerateModuleMappingForUpgrade(EcEniSlave slave, List<string> modules)
        {
            if (slave == null || modules == null || slave.XmlSlaveData == null)
                return;
            // The slot index is written in decimal: slot 0x10 with module "M" gives "16,M". Only
            // slots that Read paired are listed.
            foreach (var pair in slave.XmlSlaveData.SlotModData.Pairs)
                modules.Add(string.Format("{0},{1}", pair.Key.Index, pair.Value.Name));
        }
    }
}
