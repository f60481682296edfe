/*
 * Wraps a slave's XML configuration data for editing. It copies the slave's XML entries,
 * slot/module tables and filter trees into its own Entry, SubEntry, Slot, Module and Filter
 * objects, and keeps a string dictionary of configured values keyed by index and sub index. The
 * three copies are built lazily on first access and are dropped by Read, which reloads the XML
 * data and pulls its values into Values. Writes go the other way: a value is stored under its key,
 * then the whole dictionary is copied back into the slave's XML data, which can trigger dependency
 * updates and a change notification. Slot helpers apply or blank a module entry's values through
 * the same path, and two ConvertValues overloads translate between the dictionary and a key/value
 * list.
 */
namespace EcCore
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System;
    using System.Xml.Serialization;
    using System.Linq;
    using static EcConfiguration;
    using EcEniEngine;
    using EcResources;
    using Logger = EcResources.Logger;

    /// <summary>
    /// Instances are made only through Create, because the constructor is private. Each instance
    /// reads from and writes to the XmlSlaveData of the EniSlave behind one EcSlave.
    /// </summary>
    public class EcSlaveCfgXml
    {
        /// <summary>
        /// Owning slave. Every property and method reaches the XML data through
        /// _slave.EniSlave.XmlSlaveData, so this must be set before anything else is used.
        /// </summary>
        private readonly EcSlave _slave;
        /// <summary>
        /// Cached copy of the XML entries. Null means the Entries property has not been read since
        /// construction or since the last successful Read.
        /// </summary>
        private List<Entry> _entries;
        /// <summary>
        /// Cached slot/module structure. It is rebuilt lazily after Read sets it back to null.
        /// </summary>
        private XmlSlotMod _slotModData;
        /// <summary>
        /// Cached filter tree. It is rebuilt lazily after Read sets it back to null.
        /// </summary>
        private XmlFilter _filterData;
       

        /// <summary>
        /// Is the Xml file supported?
        /// </summary>
        public bool IsSupported { get; private set; }
        /// <summary>
        /// TabName of the Xml file.
        /// </summary>
        public string TabName { get; private set; }
        /// <summary>
        /// A stored value. This is coming from the Config file.
        /// Contains all the configurable values in this Xml file.
        /// Maps Index:SubIndex to a value.
        /// </summary>
        public Dictionary<string, string> Values { get; set; }
        /// <summary>
        /// Entries in the Xml file.
        /// </summary>
        public List<Entry> Entries
        {
            // The first access builds the list from the XML data and later accesses return the
            // same list. Read clears the cache, so callers holding an older list keep stale
            // objects after a reload.
            get
            {
                // first call will init it.
                return _entries ?? (_entries = ReadEntries());
            }
        }
        /// <summary>
        /// Checks if the XmlSlaveData is marked as activated.
        /// </summary>
        public bool IsActivated
        {
            // Returns false when the slave has no XML data instead of dereferencing null.
            get
            {
                return _slave.EniSlave.XmlSlaveData != null && _slave.EniSlave.XmlSlaveData.IsActivated;
            }
        }
        /// <summary>
        /// Checks if the feature is supported by the ENI slave.
        /// </summary>
        /// <param name="feature">The feature that needs to be checked</param>
        /// <returns></returns>
        public bool IsFeatureSupportedByEniSlave(EcEniSlaveXml.EFeature feature)
        {
            // check this settings object actually belongs to a node
            if (_slave.EniSlave == null)
            {
                return false;
            }
            // Only a missing EniSlave yields false here. Otherwise the answer comes straight from
            // the XML data object.
            return _slave.EniSlave.XmlSlaveData.IsFeatureSupported(feature);
            
        }
        ///<summary>
        /// Slot &amp; Module data
        ///</summary>
        public XmlSlotMod SlotModData
        {
            get
            {
                // Same lazy pattern as Entries: built once by ReadSlotModData, then reused until
                // Read clears it.
                return _slotModData ?? (_slotModData = ReadSlotModData());
            }
        }
        /// <summary>
        /// Filter data.
        /// </summary>
        public XmlFilter FilterData
        {
            get
            {
                // Lazily built by ReadFilterData and reused until the next successful Read.
                return _filterData ?? (_filterData = ReadFilterData());
            }
        }
        /// <summary>
        /// Captures the slave and snapshots IsSupported and TabName from its XML data. These two
        /// values are not refreshed by Read.
        /// </summary>
        private EcSlaveCfgXml(EcSlave slave)
        {
            // The assertion helper's result decides the early return. On that path no field is
            // assigned and Values stays null.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveCfgXml.EcSlaveCfgXml(): slave is null!"))
            {
                return;
            }

            _slave = slave;
            
            Values = new Dictionary<string, string>();
            // Reads through EniSlave.XmlSlaveData directly, so both objects must exist when the
            // instance is created.
            IsSupported = _slave.EniSlave.XmlSlaveData.IsSupported;
            TabName = _slave.EniSlave.XmlSlaveData.TabName;    
        }
        /// <summary>
        /// Creates XmlSlaveCfg.
        /// </summary>
        /// <param name="slave">ref to EcSlave object</param>
        /// <returns>newly initialized XmlSlaveCfg.</returns>
        public static EcSlaveCfgXml Create(EcSlave slave)
        {
            // A failed argument check returns null to the caller instead of an instance, so
            // callers must test the result.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveXml: slave is null!"))
            {
                return null;
            }

            return new EcSlaveCfgXml(slave);
        }

        /// <summary>
        /// Get the available DataTypes.
        /// </summary>
        /// <returns></returns>
        public List<EcEniSlaveCoe.OdDataType> GetDataTypes()
        {
            // Passes the call through to the XML data with no caching or copying in this class.
            return _slave.EniSlave.XmlSlaveData.GetDataTypes();
        }
        /// <summary>
        /// Reads Xml file and returns true on sucess.
        /// </summary>
        public bool Read()
        {
            // When the XML read fails, the method returns before touching anything, so the caches
            // and Values still hold the previous state.
            if (!_slave.EniSlave.XmlSlaveData.Read())
            {
                return false;
            }
            
            // reset all internal objects.
            _entries = null;
            // Clearing the caches makes the next access of Entries, SlotModData or FilterData
            // rebuild from the freshly read XML data.
            _slotModData = null;
            _filterData = null;

            if (Values == null)
            {
                Values = new Dictionary<string, string>();
            }

            // Values is reused rather than replaced, so outside references to the same dictionary
            // see the values copied in from the slave.
            EcListHelper.CopyStringDictionary(_slave.EniSlave.XmlSlaveData.Values, Values);

            return true;
        }
        /// <summary>
        /// Build the entry list.
        /// </summary>
        private List<Entry> ReadEntries()
        {
            // Builds detached copies of each XML entry and its sub entries, keeping the source
            // order. The position of a sub entry in SubEntries later becomes its sub index in the
            // value key.
            var entryList = new List<Entry>();
            foreach (var xmlEntry in _slave.EniSlave.XmlSlaveData.Entries)
            {
                var entry = new Entry();

                entry.Index = xmlEntry.Index;
                entry.Name = xmlEntry.Name;
                entry.Visible = xmlEntry.Visible;

                foreach (var item in xmlEntry.SubEntries)
                {
                    var subEntry = new SubEntry();

                    // Parent is required: the value key is built from Parent.Index and the sub
                    // entry's position in Parent.SubEntries.
                    subEntry.Parent = entry;
                    subEntry.Name = item.Name;
                    subEntry.Type = item.Type;
                    subEntry.BitSize = item.BitSize;
                    subEntry.ReadOnly = item.ReadOnly;
                    subEntry.Value = item.Value;
                    subEntry.ValueAsString = item.ValueAsString;
                    // DefaultValue is what GetValueAsString returns when Values holds no entry for
                    // this sub entry's key.
                    subEntry.DefaultValue = item.DefaultValue;
                    subEntry.EnumValues = item.EnumValues;
                    subEntry.Visible = item.Visible;

                    entry.SubEntries.Add(subEntry);
                }
                entryList.Add(entry);
            }
            return entryList;
        }
        /// <summary>
        /// Build the slot &amp; module data structures.
        /// </summary>
        private XmlSlotMod ReadSlotModData()
        {
            // Produces three views over the XML slot/module data: module wrappers, slot wrappers,
            // and a Slot to ModuleEntry map rebuilt from the source pairs. Each wrapper keeps its
            // source object in Data so the pairs can be matched back.
            var xmlData = new XmlSlotMod();

            //build module list
            var moduleList = new List<Module>();
            foreach (var mod in _slave.EniSlave.XmlSlaveData.SlotModData.Modules)
            {
                // Module entry wrappers share the source's Values array rather than copying it.
                var module = new Module {Name = mod.Name};
                var modEntryList = new List<ModuleEntry>();
                foreach (var modEntry in mod.ModuleEntries)
                {
                    var wrapperModEntry = new ModuleEntry {Data = modEntry, Name = modEntry.Name, Values = modEntry.Values};
                    modEntryList.Add(wrapperModEntry);
                }
                // The lists are exposed as read-only collections, so callers cannot add or remove
                // modules or entries afterwards.
                module.ModuleEntries = modEntryList.AsReadOnly();              
                moduleList.Add(module);
            }
            xmlData.Modules = moduleList.AsReadOnly();

            //build the slot list
            List<Slot> slotList = new List<Slot>();
            foreach (var slot in _slave.EniSlave.XmlSlaveData.SlotModData.Slots)
            {
                // Slot wrappers get no sub entries here, so their SubEntries stays the empty
                // collection set by the Slot constructor.
                var wrapperSlot = new Slot {Data = slot, Index = slot.Index, Name = slot.Name};
                slotList.Add(wrapperSlot);
            }
            xmlData.Slots = slotList.AsReadOnly();

            //fill pair-dictionary
            var pairs = new Dictionary<Slot, ModuleEntry>();

            // Each source pair links a source slot to a source module entry. The wrappers are
            // found again by comparing Data by reference; the cast to object forces reference
            // comparison.
            foreach (var pair in _slave.EniSlave.XmlSlaveData.SlotModData.Pairs)
            {
                // the right slot
                var slot = xmlData.Slots.FirstOrDefault(s => s.Data == (object)pair.Key);

                // now search this mod entry in our current module collection until we found the right one
                ModuleEntry modEntry = null;
                // Modules are searched in order and the first module holding a matching entry
                // wins.
                foreach (var module in xmlData.Modules)
                {
                    modEntry = module.ModuleEntries.FirstOrDefault(m => m.Data == (object)pair.Value);
                    if (modEntry != null)
                    {
                        break;
                    }
                }

                // as soon as we found the slot & module entry we add it
                if (slot != null && modEntry != null)
                {
                    // A pair is kept only when both its slot and its module entry have wrappers;
                    // any other pair is silently dropped from the map.
                    pairs.Add(slot, modEntry);
                }
            }
            xmlData.Pairs = pairs;

            return xmlData;
        }

        /// <summary>
        /// Build the filter data structures.
        /// </summary>
        private XmlFilter ReadFilterData()
        {
            var xmlData = new XmlFilter();
            var filterMainCollection = new List<Filter>();

            // Copies the filter tree to a fixed depth of four levels: top filters, their children,
            // grandchildren, and great-grandchildren. Deeper children are not visited. Settings
            // are copied only for the lower three levels, never for top filters.
            foreach (var mainFilter in _slave.EniSlave.XmlSlaveData.FilterData.FilterCollection)
            {
                var wrapperMainFilter = new Filter
                {
                    Id = mainFilter.Id,
                    Name = mainFilter.Name,
                    ReadOnly = mainFilter.ReadOnly,
                    ParentId = mainFilter.ParentId
                };
                filterMainCollection.Add(wrapperMainFilter);

                // Second level: each child filter gets its own wrapper plus copies of its
                // settings.
                foreach (var childFilter in mainFilter.FilterChildrenCollection)
                {
                    var wrapperChildFilter = new Filter
                    {
                        Name = childFilter.Name,
                        Id = childFilter.Id,
                        ReadOnly = childFilter.ReadOnly,
                        ParentId = childFilter.ParentId
                    };
                    wrapperMainFilter.FilterChildrenCollection.Add(wrapperChildFilter);

                    // Each setting becomes an Entry with SubEntry copies whose Parent points at
                    // the new Entry. Unlike ReadEntries, DefaultValue is not copied, so it stays
                    // null.
                    foreach (var filterSetting in childFilter.FilterSettings)
                    {
                        var wrapperFilterSetting = new Entry {Index = filterSetting.Index, Name = filterSetting.Name, Visible = filterSetting.Visible};
                        foreach (var subItem in filterSetting.SubEntries)
                        {
                            var wrapperSubEntry = new SubEntry
                            {
                                Name = subItem.Name,
                                BitSize = subItem.BitSize,
                                EnumValues = subItem.EnumValues,
                                Parent = wrapperFilterSetting,
                                ReadOnly = subItem.ReadOnly,
                                Value = subItem.Value,
                                ValueAsString = subItem.ValueAsString,
                                Type = subItem.Type,
                                Visible = subItem.Visible
                            };
                            wrapperFilterSetting.SubEntries.Add(wrapperSubEntry);
                        }
                        wrapperChildFilter.FilterSettings.Add(wrapperFilterSetting);
                    }
                    // Third level: same copying as the level above, applied to each grandchild
                    // filter.
                    foreach (var childFilterItem in childFilter.FilterChildrenCollection)
                    {
                        var wrapperFilterChlidItem = new Filter
                        {
                            Name = childFilterItem.Name,
                            Id = childFilterItem.Id,
                            ParentId = childFilterItem.ParentId,
                            ReadOnly = childFilterItem.ReadOnly
                        };
                        wrapperChildFilter.FilterChildrenCollection.Add(wrapperFilterChlidItem);

                        foreach (var filterSetting in childFilterItem.FilterSettings)
                        {
                            var wrapperFilterSetting = new Entry
                            {
                                Index = filterSetting.Index,
                                Name = filterSetting.Name,
                                Visible = filterSetting.Visible
                            };
                            foreach (var subItem in filterSetting.SubEntries)
                            {
                                var wrapperSubEntry = new SubEntry
                                {
                                    Name = subItem.Name,
                                    BitSize = subItem.BitSize,
                                    EnumValues = subItem.EnumValues,
                                    Parent = wrapperFilterSetting,
                                    ReadOnly = subItem.ReadOnly,
                                    Value = subItem.Value,
                                    ValueAsString = subItem.ValueAsString,
                                    Type = subItem.Type,
                                    Visible = subItem.Visible
                                };
                                wrapperFilterSetting.SubEntries.Add(wrapperSubEntry);
                            }
                            wrapperFilterChlidItem.FilterSettings.Add(wrapperFilterSetting);
                        }
                        // Fourth and last level: settings are copied, but children of these
                        // filters are ignored.
                        foreach (var childFilterItemLast in childFilterItem.FilterChildrenCollection)
                        {
                            var wrapperFilterChildLastItem = new Filter
                            {
                                Name = childFilterItemLast.Name,
                                Id = childFilterItemLast.Id,
                                ParentId = childFilterItemLast.ParentId,
                                ReadOnly = childFilterItemLast.ReadOnly
                            };
                            wrapperFilterChlidItem.FilterChildrenCollection.Add(wrapperFilterChildLastItem);

                            // The per-setting copying is repeated here, with Parent pointing at
                            // the new wrapper Entry.
                            foreach (var filterSetting in childFilterItemLast.FilterSettings)
                            {
                                var wrapperFilterSetting = new Entry
                                {
                                    Index = filterSetting.Index,
                                    Name = filterSetting.Name,
                                    Visible = filterSetting.Visible
                                };
                                foreach (var subItem in filterSetting.SubEntries)
                                {
                                    var wrapperSubEntry = new SubEntry
                                    {
                                        Name = subItem.Name,
                                        BitSize = subItem.BitSize,
                                        EnumValues = subItem.EnumValues,
                                        Parent = wrapperFilterSetting,
                                        ReadOnly = subItem.ReadOnly,
                                        Value = subItem.Value,
                                        ValueAsString = subItem.ValueAsString,
                                        Type = subItem.Type,
                                        Visible = subItem.Visible
                                    };
                                    wrapperFilterSetting.SubEntries.Add(wrapperSubEntry);
                                }
                                wrapperFilterChildLastItem.FilterSettings.Add(wrapperFilterSetting);
                            }
                        }
                    }
                }
            }
            xmlData.FilterCollection = filterMainCollection;

            var filterNoParentCollection = new List<Filter>();
            // Filters without a parent are flattened into one list. Their children are never
            // copied; only settings are kept on the wrapper itself.
            foreach (var mainFilter in _slave.EniSlave.XmlSlaveData.FilterData.NoParentCollection)
            {
                var wrapperMainFilter = new Filter()
                {
                    Id = mainFilter.Id,
                    ParentId = mainFilter.ParentId,
                    ReadOnly = mainFilter.ReadOnly,
                    Name = mainFilter.Name
                };
                
                // A name starting with "Var" takes the settings straight from the filter itself,
                // then moves on to the next filter.
                if (wrapperMainFilter.Name.StartsWith("Var"))
                {
                    foreach (var filterSetting in mainFilter.FilterSettings)
                    {
                        var wrapperFilterSetting = new Entry
                        {
                            Index = filterSetting.Index,
                            Name = filterSetting.Name,
                            Visible = filterSetting.Visible
                        };
                        foreach (var subItem in filterSetting.SubEntries)
                        {
                            var wrapperSubEntry = new SubEntry
                            {
                                Name = subItem.Name,
                                BitSize = subItem.BitSize,
                                EnumValues = subItem.EnumValues,
                                Parent = wrapperFilterSetting,
                                ReadOnly = subItem.ReadOnly,
                                Value = subItem.Value,
                                ValueAsString = subItem.ValueAsString,
                                Type = subItem.Type,
                                Visible = subItem.Visible
                            };
                            wrapperFilterSetting.SubEntries.Add(wrapperSubEntry);
                        }
                        wrapperMainFilter.FilterSettings.Add(wrapperFilterSetting);
                    }
                    // go to the next collection item
                    filterNoParentCollection.Add(wrapperMainFilter);
                    continue;                    
                }
                
                // Any other filter takes its settings from its first child only, so such a filter
                // is expected to have at least one child; an empty list throws from the indexer.
                foreach (var filterSetting in mainFilter.FilterChildrenCollection[0].FilterSettings)
                {
                    var wrapperFilterSetting = new Entry
                    {
                        Index = filterSetting.Index,
                        Name = filterSetting.Name,
                        Visible = filterSetting.Visible
                    };
                    foreach (var subItem in filterSetting.SubEntries)
                    {
                        var wrapperSubEntry = new SubEntry
                        {
                            Name = subItem.Name,
                            BitSize = subItem.BitSize,
                            EnumValues = subItem.EnumValues,
                            Parent = wrapperFilterSetting,
                            ReadOnly = subItem.ReadOnly,
                            Value = subItem.Value,
                            ValueAsString = subItem.ValueAsString,
                            Type = subItem.Type,
                            Visible = subItem.Visible
                        };
                        wrapperFilterSetting.SubEntries.Add(wrapperSubEntry);
                    }
                    wrapperMainFilter.FilterSettings.Add(wrapperFilterSetting);
                }
                filterNoParentCollection.Add(wrapperMainFilter);
            }
            // Both collections are plain mutable lists, unlike the read-only collections used for
            // slot/module data.
            xmlData.NoParentCollection = filterNoParentCollection;

            return xmlData;
        }

        /// <summary>
        /// Generate a sub entry key.
        /// </summary>
        /// <returns></returns>
        private static string SubEntryToKey(SubEntry subEntry)
        {
            // make a unique key
            // index as 4 hex: 0xABCD
            // subindex as 2 hex: HH
            return string.Format("0x{0:X4}:{1:X2}", subEntry.Parent.Index, subEntry.Parent.SubEntries.IndexOf(subEntry));
        }

        /// <summary>
        /// Looks up a value by key, for example "0x1A00:03" for index 0x1A00 and fourth sub entry.
        /// It falls back to the sub entry's DefaultValue when the dictionary has no such key. The
        /// key uses at least four hex digits for the index and at least two for the position, so
        /// position 20 gives ":14". An index above 0xFFFF prints more digits.
        /// </summary>
        internal string GetValueAsString(SubEntry subEntry)
        {
            string key = SubEntryToKey(subEntry);
            return Values.ContainsKey(key) ? Values[key] : subEntry.DefaultValue;
        }

        /// <summary>
        /// Adds the key if it is new, otherwise overwrites it. The change stays local to Values
        /// until WriteXmlValues pushes it to the slave.
        /// </summary>
        private void SetValueAsString(SubEntry subEntry, string newValue)
        {
            string key = SubEntryToKey(subEntry);
            if (Values.ContainsKey(key))
            {
                Values[key] = newValue;
            }
            else
            {
                Values.Add(key, newValue);
            }
        }

        /// <summary>
        /// Writes and updates 1 sub entry. updates the XmlSlave Values and the Config with a new value.
        /// </summary>
        /// <param name="subEntry">The item to write to</param>
        /// <param name="newValue">Value to be set</param>
        /// <param name="skipUpdateDependencies">Do not update the dependencies</param>
        /// <returns></returns>
        public bool Write(SubEntry subEntry, object newValue, bool skipUpdateDependencies = false)
        {
            // The value is stored in text form through ToString, so a null newValue throws before
            // anything is stored.
            SetValueAsString(subEntry, newValue.ToString());

            // Pushes the full Values dictionary, not just this entry, back to the slave.
            return WriteXmlValues(Values,skipUpdateDependencies);
        }

        /// <summary>
        /// Writes 1 item directly to the XmlSlave values
        /// </summary>
        /// <param name="index">Index to write</param>
        /// <param name="subIndex">Subindex to write</param>
        /// <param name="newValue">Value to write</param>
        /// <param name="skipUpdateDependencies">Do not update the dependencies</param>
        public bool WriteXmlValues(uint index, int subIndex, string newValue, bool skipUpdateDependencies = false)
        {
            // The entry is matched by index only. When no entry matches, the method returns false
            // and writes nothing.
            var entry = Entries.FirstOrDefault(e => e.Index == index);
            // subIndex is a position in SubEntries, so a value outside 0..Count-1 throws from the
            // list indexer.
            return entry != null && Write(entry.SubEntries[subIndex], newValue, skipUpdateDependencies);
        }

        /// <summary>
        /// Makes the given dictionary the stored Values by reference, then copies it into the
        /// slave's XML data. Later edits to the caller's dictionary therefore change this object's
        /// state too.
        /// </summary>
        public bool WriteXmlValues(Dictionary<string, string> values, bool skipUpdateDependencies=false)
        {
            Values = values;
            if (EcListHelper.CopyStringDictionary(Values, _slave.EniSlave.XmlSlaveData.Values))
            {
                // Runs only when the copy helper returns true. It first updates the device
                // dependencies, then verifies them, then posts EOnXmlSlaveChanged for this slave,
                // then updates slave dependencies, honouring skipUpdateDependencies only in that
                // last step.
                _slave.EniSlave.Device.UpdateDependencies();
                _slave.EniSlave.Device.VerifyUpdateDependencies(false);

                // tell the world that the vals has been modified. (read also write) we'll use this to fire events
                _slave.Device.Notifier.Add(NotificationCode.EOnXmlSlaveChanged, _slave);

                _slave.UpdateSlaveDependencies(skipUpdateDependencies);

            }
            // Returns true whatever the copy reports, so a false result can come only from the
            // single-value overload's lookup.
            return true;
        }
        
        /// <summary>
        /// Overwrite entire slot with a module entry.
        /// </summary>
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, bool skipUpdateDependencies = false)
        {
            //extract values
            for(int i = 0; i < moduleEntry.Values.Length; i++)
            {
                // Value i of the module entry goes to sub index i of the entry whose index equals
                // slot.Index. For example, three values fill sub entries 0, 1 and 2. Each call
                // already pushes Values to the slave, and lookup failures are ignored.
                WriteXmlValues(slot.Index, i, moduleEntry.Values[i],skipUpdateDependencies);
            }

            // A final push of the whole dictionary. Its result is always true, as WriteXmlValues
            // shows.
            return WriteXmlValues(Values,skipUpdateDependencies);
        }
        /// <summary>
        /// Clears slot values
        /// </summary>
        /// <param name="slot">The slot</param>
        /// <param name="skipUpdateDependencies">Do not update the dependencies</param>
        /// <returns></returns>
        public bool ClearSlot(Slot slot, bool skipUpdateDependencies = false)
        {
            // The slot is looked up in the slave's own XmlSlaveData.SlotModData.Pairs rather than
            // in this object's SlotModData. An unpaired slot returns false without writing.
            if (!_slave.XmlSlaveData.SlotModData.Pairs.ContainsKey(slot))
            {
                return false;
            }

            var modEntry = _slave.XmlSlaveData.SlotModData.Pairs[slot];
                        
            //extract values
            for (int i = 0; i < modEntry.Values.Length; i++ )
            {
                // Writes an empty string to as many sub entries as the paired module entry has
                // values, starting at sub index 0.
                WriteXmlValues(slot.Index, i, "",skipUpdateDependencies);
            }

            // As in ApplySlot, a final push of the whole dictionary.
            return WriteXmlValues(Values, skipUpdateDependencies);
        }

        /// <summary>
        /// Converts a dictionary to a configuration key value pair
        /// </summary>
        /// <param name="values">The dictionary</param>
        /// <returns></returns>
        public static List<KeyValue<string, string>> ConvertValues(Dictionary<string,string> values)
        {
            // A null dictionary returns null after the assertion. Otherwise the list order follows
            // the dictionary's enumeration order.
            if (Logger.InternalError.AssertArgument(values != null, "EcSlaveCfgXml.ConvertValues(): values is null!"))
            {
                return null;
            }

            var result = new List<KeyValue<string, string>>();
            // One KeyValue per key. An empty dictionary gives an empty list, not null.
            foreach (var key in values.Keys)
            {
                result.Add(new KeyValue<string,string>{Key=key,Value=values[key]});
            }
            return result;
        }

        /// <summary>
        /// Converts a configuration key values to a dictionary
        /// </summary>
        /// <param name="values">The list of values</param>
        /// <returns></returns>
        public static Dictionary<string,string> ConvertValues(List<KeyValue<string,string>> values)
        {
            // The list-argument assertion decides the early null return. Which list states it
            // rejects is up to that helper.
            if (Logger.InternalError.AssertListArgument(values, "EcSlaveCfgXml.ConvertValues(): values is null!"))
            {
                return null;
            }

            var result = new Dictionary<string,string>();
            foreach (var item in values)
            {
                // Dictionary.Add throws ArgumentException if the list holds the same key twice, so
                // keys must be unique.
                result.Add(item.Key,item.Value);
            }
            return result;
        }

        #region class Entry

        /// <summary>
        /// Detached copy of one XML entry. Index is matched against Slot.Index and forms the first
        /// half of every value key.
        /// </summary>
        public class Entry
        {
            public uint Index;
            public string Name;
            public bool Visible;
            /// <summary>
            /// The order of this list defines the sub index used in value keys, so inserting or
            /// removing items shifts the keys of the later sub entries.
            /// </summary>
            public List<SubEntry> SubEntries { get; set; }
            public Entry()
            {
                SubEntries = new List<SubEntry>();
            }
        }
        /// <summary>
        /// Copy of one XML sub entry. Its configured value lives in the outer Values dictionary,
        /// not in Value or ValueAsString.
        /// </summary>
        public class SubEntry
        {
            /// <summary>
            /// Must be set and must contain this object in its SubEntries, or key building uses a
            /// null parent or position -1.
            /// </summary>
            public Entry Parent { get; set; }
            public string Name;
            public object Value { get; set; }
            public string ValueAsString { get; set; }
            public string Type;
            public uint BitSize;
            /// <summary>
            /// Fallback returned by GetValueAsString when no configured value exists for the key.
            /// </summary>
            public string DefaultValue { get; set; }
            public bool ReadOnly;
            public List<EcEniSlaveXml.EnumEntry> EnumValues { get; set; }
            public bool Visible;
        }
        #endregion

        #region class Slot
        /// <summary>
        /// Wrapper for one XML slot. Index selects the Entry whose sub entries a module entry's
        /// values are written into.
        /// </summary>
        public class Slot
        {
            /// <summary>
            /// Holds the source slot object, compared by reference when pairs are rebuilt.
            /// </summary>
            internal object Data { get; set; }
            public uint Index { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// The constructor sets an empty read-only collection, so this is never null unless a
            /// caller assigns null.
            /// </summary>
            public ReadOnlyCollection<SubEntry> SubEntries { get; set; }
            public Slot()
            {
                SubEntries = new List<SubEntry>().AsReadOnly();
            }
        }
        #endregion

        #region class Module
        /// <summary>
        /// Named group of module entries built by ReadSlotModData.
        /// </summary>
        public class Module
        {
            public string Name { get; set; }
            public ReadOnlyCollection<ModuleEntry> ModuleEntries { get; set; }
        }
        /// <summary>
        /// One selectable module configuration. Its Values are written position by position into a
        /// slot's sub entries.
        /// </summary>
        public class ModuleEntry
        {
            /// <summary>
            /// Holds the source module entry, compared by reference when pairs are rebuilt.
            /// </summary>
            internal object Data { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// The array is shared with the source object, not copied.
            /// </summary>
            public string[] Values { get; set; }
        }
        #endregion

        #region class SlotModData
        /// <summary>
        /// Container for the slot/module views. It is built by ReadSlotModData or, when empty, by
        /// this constructor.
        /// </summary>
        public class XmlSlotMod
        {
            public ReadOnlyCollection<Slot> Slots { get; set; }
            public ReadOnlyCollection<Module> Modules { get; set; }
            public Dictionary<Slot, ModuleEntry> Pairs { get; set; }
            
            /// <summary>
            /// Starts with empty collections so consumers see no null lists.
            /// </summary>
            public XmlSlotMod()
            {
                Slots = new List<Slot>().AsReadOnly();
                Modules = new List<Module>().AsReadOnly();
                Pairs = new Dictionary<Slot, ModuleEntry>();
            }
        }
        #endregion

        #region class Filter
        /// <summary>
        /// Container for the filter tree and the flattened parentless filters, both starting empty.
        /// </summary>
        public class XmlFilter
        {
            public List<Filter> FilterCollection { get; set; }
            public List<Filter> NoParentCollection { get; set; }

            public XmlFilter()
            {
                FilterCollection = new List<Filter>();
                NoParentCollection = new List<Filter>();
            }
        }
        /// <summary>
        /// One node of the filter tree: child filters plus the settings shown for it.
        /// </summary>
        public class Filter
        {
            public string Name { get; set; }
            public uint Id { get; set; }
            public uint ParentId { get; set; }
            /// <summary>
            /// Both lists start empty, so wrappers can be filled with Add right after construction.
            /// </summary>
            public List<Filter> FilterChildrenCollection { get; set; }
            public List<Entry> FilterSettings { get; set; }
            public bool ReadOnly { get; set; }
            public Filter()
            {
                FilterChildrenCollection = new List<Filter>();
                FilterSettings = new List<Entry>();
            }
        }
        #endregion
    }
}
