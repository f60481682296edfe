/*
 * Builds an editor-facing copy of a slave's XML configuration data and turns edits on it into
 * queued device tasks. Create wraps an EcSlave. Read asks _slave.EniSlave.XmlSlaveData to read
 * itself and, on success, rebuilds Entries, the filter tree in FilterData, and the slots, modules
 * and slot-to-module pairs in SlotModData from that source. Write, ApplySlot and ClearSlot change
 * none of these copies; each appends EXmlSlaveWrite tasks to the device's task list, addressed by
 * slave id, entry or slot index and sub-index, and by default then asks the device to update
 * dependencies. Slot and ModuleEntry keep a reference to their source object so Read can rebuild
 * the pairs by identity.
 */
using EcCore.UpgradeV15;
using EcEniEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgXml
    {
        /// <summary>
        /// The wrapped slave, which every member reads through. The constructor already
        /// dereferences EniSlave.XmlSlaveData, so both must be set when Create is called.
        /// </summary>
        private readonly EcSlave _slave;

        /// <summary>
        /// Copied from the source once in the constructor; Read does not refresh it.
        /// </summary>
        public bool IsSupported { get; private set; }

        /// <summary>
        /// Like IsSupported, copied once at construction and not refreshed by Read.
        /// </summary>
        public string TabName { get; private set; }

        /// <summary>
        /// this consolidated all the entries of all the filters, minus the entry filters which do not have entries anyways
        /// </summary>
        public List<Entry> Entries { get; private set; }

        /// <summary>
        /// Gives false when the source XmlSlaveData is null instead of throwing; otherwise it
        /// reports the source's own flag.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return _slave.EniSlave.XmlSlaveData != null && _slave.EniSlave.XmlSlaveData.IsActivated;
            }
        }

        /// <summary>
        /// Returns false only when EniSlave is null; otherwise the answer comes from
        /// XmlSlaveData.IsFeatureSupported.
        /// </summary>
        public bool IsFeatureSupportedByEniSlave(EcEniEngine.EcEniSlaveXml.EFeature feature)
        {
            if (_slave.EniSlave == null)
            {
                return false;
            }

            return this._slave.EniSlave.XmlSlaveData.IsFeatureSupported(feature);
        }

        #region Slot and Module Data

        /// <summary>
        /// Starts empty, with no slots, modules or pairs. Read fills it by assigning new Slots,
        /// Modules and Pairs rather than editing the existing collections.
        /// </summary>
        public XmlSlotMod SlotModData
        {
            get;
            private set;
        }

        #endregion

        #region Filter Data

        /// <summary>
        /// Unlike the other data properties, this has a public setter. Read replaces its
        /// FilterCollection and NoParentCollection but keeps the XmlFilter object itself.
        /// </summary>
        public XmlFilter FilterData
        {
            get;
            set;
        }

        #endregion

        #region Construction

        /// <summary>
        /// Private, so instances come only from Create. All collections start empty so that
        /// bindings see valid objects before the first Read.
        /// </summary>
        private EcSlaveCfgXml(EcSlave slave)
        {
            _slave = slave;
            SlotModData = new XmlSlotMod();
            FilterData = new XmlFilter();
            Entries = new List<Entry>();
            IsSupported = _slave.EniSlave.XmlSlaveData.IsSupported;
            TabName = _slave.EniSlave.XmlSlaveData.TabName;
        }

        /// <summary>
        /// When the logger's AssertArgument call on the non-null check returns true, nothing is
        /// built and null is returned, so callers must handle a null result.
        /// </summary>
        public static EcSlaveCfgXml Create(EcSlave slave)
        {
            if (EcResources.Logger.InternalError.AssertArgument(slave != null, "EcSlaveXml: slave is null!"))
            {
                return null;
            }

            return new EcSlaveCfgXml(slave);
        }

        #endregion

        #region Get Data Types

        /// <summary>
        /// Returns whatever the source XmlSlaveData.GetDataTypes returns, without wrapping it in
        /// local types.
        /// </summary>
        public List<EcEniSlaveCoe.OdDataType> GetDataTypes()
        {
            return _slave.EniSlave.XmlSlaveData.GetDataTypes();
        }

        #endregion

        #region Read

        /// <summary>
        /// read xml data and create a list of entries for easy ui databinding
        /// </summary>
        /// <returns></returns>
        public bool Read()
        {
            // When the source read fails, false is returned before any local data is touched.
            // Entries, FilterData and SlotModData then keep what the previous successful Read
            // left.
            if (!_slave.EniSlave.XmlSlaveData.Read())
            {
                return false;
            }

            var newEntries = new List<Entry>();
            foreach (var eniEntry in _slave.EniSlave.XmlSlaveData.Entries)
            {
                var entry = new Entry();
                entry.Index = eniEntry.Index;
                entry.Name = eniEntry.Name;
                entry.Visible = eniEntry.Visible;
                foreach (var eniSubEntry in eniEntry.SubEntries)
                {
                    var subEntry = new SubEntry();
                    // Write later addresses a sub-entry by Parent.Index and its position in
                    // Parent.SubEntries. For that reason, sub-entries are added in source order
                    // and only to this parent.
                    subEntry.Parent = entry;
                    subEntry.Name = eniSubEntry.Name;
                    subEntry.Type = eniSubEntry.Type;
                    subEntry.BitSize = eniSubEntry.BitSize;
                    subEntry.ReadOnly = eniSubEntry.ReadOnly;
                    subEntry.Value = eniSubEntry.Value;
                    subEntry.ValueAsString = eniSubEntry.ValueAsString;
                    subEntry.EnumValues = eniSubEntry.EnumValues;
                    subEntry.Visible = eniSubEntry.Visible;
                    entry.SubEntries.Add(subEntry);
                }
                newEntries.Add(entry);
            }
            // Assigned only after the full list is built, so an exception inside the loop leaves
            // the previous list in Entries.
            Entries = newEntries;

            #region FilterCollection

            // Copies the filter tree to a fixed depth: each top-level filter, its children, their
            // children and one level more. Settings are copied for those three child levels. The
            // top-level filter's own FilterSettings are not read here, and nothing below the third
            // child level is copied.
            var filterList = new List<Filter>();
            foreach (var eniFilter in _slave.EniSlave.XmlSlaveData.FilterData.FilterCollection)
            {
                var filter = new Filter
                {
                    Id = eniFilter.Id,
                    Name = eniFilter.Name,
                    ReadOnly = eniFilter.ReadOnly,
                    ParentId = eniFilter.ParentId
                };
                filterList.Add(filter);

                foreach (var eniFilterChild in eniFilter.FilterChildrenCollection)
                {
                    var filterChild = new Filter
                    {
                        Name = eniFilterChild.Name,
                        Id = eniFilterChild.Id,
                        ReadOnly = eniFilterChild.ReadOnly,
                        ParentId = eniFilterChild.ParentId
                    };
                    filter.FilterChildrenCollection.Add(filterChild);

                    foreach (var eniFilterSetting in eniFilterChild.FilterSettings)
                    {
                        // Filter settings get the same Entry and SubEntry shape as Entries, with
                        // each SubEntry's Parent set to its setting, so Write can address them the
                        // same way.
                        var filterSetting = new Entry
                        {
                            Index = eniFilterSetting.Index,
                            Name = eniFilterSetting.Name,
                            Visible = eniFilterSetting.Visible
                        };

                        foreach (var eniFilterSubSetting in eniFilterSetting.SubEntries)
                        {
                            var filterSubSetting = new SubEntry
                            {
                                Name = eniFilterSubSetting.Name,
                                BitSize = eniFilterSubSetting.BitSize,
                                EnumValues = eniFilterSubSetting.EnumValues,
                                Parent = filterSetting,
                                ReadOnly = eniFilterSubSetting.ReadOnly,
                                Value = eniFilterSubSetting.Value,
                                ValueAsString = eniFilterSubSetting.ValueAsString,
                                Type = eniFilterSubSetting.Type,
                                Visible = eniFilterSubSetting.Visible
                            };
                            filterSetting.SubEntries.Add(filterSubSetting);
                        }
                        filterChild.FilterSettings.Add(filterSetting);
                    }

                    // Second level below the top-level filter; its settings and sub-settings are
                    // copied exactly as for the first level.
                    foreach (var eniFilterChild2 in eniFilterChild.FilterChildrenCollection)
                    {
                        var filterChild2 = new Filter
                        {
                            Name = eniFilterChild2.Name,
                            Id = eniFilterChild2.Id,
                            ParentId = eniFilterChild2.ParentId,
                            ReadOnly = eniFilterChild2.ReadOnly
                        };
                        filterChild.FilterChildrenCollection.Add(filterChild2);

                        foreach (var eniFilterSetting in eniFilterChild2.FilterSettings)
                        {
                            var fs = new Entry
                            {
                                Index = eniFilterSetting.Index,
                                Name = eniFilterSetting.Name,
                                Visible = eniFilterSetting.Visible
                            };

                            foreach (var eniFilterSubSetting in eniFilterSetting.SubEntries)
                            {
                                var fss = new SubEntry
                                {
                                    Name = eniFilterSubSetting.Name,
                                    BitSize = eniFilterSubSetting.BitSize,
                                    EnumValues = eniFilterSubSetting.EnumValues,
                                    Parent = fs,
                                    ReadOnly = eniFilterSubSetting.ReadOnly,
                                    Value = eniFilterSubSetting.Value,
                                    ValueAsString = eniFilterSubSetting.ValueAsString,
                                    Type = eniFilterSubSetting.Type,
                                    Visible = eniFilterSubSetting.Visible
                                };
                                fs.SubEntries.Add(fss);
                            }
                            filterChild2.FilterSettings.Add(fs);
                        }

                        // Third and last copied level; its own FilterChildrenCollection is not
                        // walked.
                        foreach (var eniFilterChild3 in eniFilterChild2.FilterChildrenCollection)
                        {
                            var filterChild3 = new Filter
                            {
                                Name = eniFilterChild3.Name,
                                Id = eniFilterChild3.Id,
                                ParentId = eniFilterChild3.ParentId,
                                ReadOnly = eniFilterChild3.ReadOnly
                            };
                            filterChild2.FilterChildrenCollection.Add(filterChild3);

                            foreach (var eniFilterSetting in eniFilterChild3.FilterSettings)
                            {
                                var fs = new Entry
                                {
                                    Index = eniFilterSetting.Index,
                                    Name = eniFilterSetting.Name,
                                    Visible = eniFilterSetting.Visible
                                };

                                foreach (var eniFilterSubSetting in eniFilterSetting.SubEntries)
                                {
                                    var fss = new SubEntry
                                    {
                                        Name = eniFilterSubSetting.Name,
                                        BitSize = eniFilterSubSetting.BitSize,
                                        EnumValues = eniFilterSubSetting.EnumValues,
                                        Parent = fs,
                                        ReadOnly = eniFilterSubSetting.ReadOnly,
                                        Value = eniFilterSubSetting.Value,
                                        ValueAsString = eniFilterSubSetting.ValueAsString,
                                        Type = eniFilterSubSetting.Type,
                                        Visible = eniFilterSubSetting.Visible
                                    };
                                    fs.SubEntries.Add(fss);
                                }
                                filterChild3.FilterSettings.Add(fs);
                            }
                        }
                    }
                }
            }
            // Replaces only the tree list; NoParentCollection is rebuilt separately below.
            FilterData.FilterCollection = filterList;

            #endregion

            #region NoParentCollection

            // Parentless filters are flattened: each gets no child filters, only a list of
            // settings taken from one place that is chosen by its name.
            List<Filter> noParentCollection = new List<Filter>();
            foreach (EcEniSlaveXml.Filter eniFilter in _slave.EniSlave.XmlSlaveData.FilterData.NoParentCollection)
            {
                var filter = new Filter
                {
                    Id = eniFilter.Id,
                    ParentId = eniFilter.ParentId,
                    ReadOnly = eniFilter.ReadOnly,
                    Name = eniFilter.Name,
                };

                // A name starting with "Var" takes the filter's own settings. Any other name takes
                // the settings of its first child, so such a filter needs a non-null Name and at
                // least one child.
                if (filter.Name.StartsWith("Var"))
                {
                    foreach (EcEniSlaveXml.Entry eniFilterSetting in eniFilter.FilterSettings)
                    {
                        var filterSetting = new Entry
                        {
                            Index = eniFilterSetting.Index,
                            Name = eniFilterSetting.Name,
                            Visible = eniFilterSetting.Visible
                        };

                        foreach (EcEniSlaveXml.SubEntry eniFilterSubSetting in eniFilterSetting.SubEntries)
                        {
                            var filterSubSetting = new SubEntry
                            {
                                Name = eniFilterSubSetting.Name,
                                BitSize = eniFilterSubSetting.BitSize,
                                EnumValues = eniFilterSubSetting.EnumValues,
                                Parent = filterSetting,
                                ReadOnly = eniFilterSubSetting.ReadOnly,
                                Value = eniFilterSubSetting.Value,
                                ValueAsString = eniFilterSubSetting.ValueAsString,
                                Type = eniFilterSubSetting.Type,
                                Visible = eniFilterSubSetting.Visible
                            };
                            filterSetting.SubEntries.Add(filterSubSetting);
                        }
                        filter.FilterSettings.Add(filterSetting);
                    }
                }
                else
                {
                    // Only the first child's settings are used; further children, and the child
                    // filter objects themselves, are not copied.
                    foreach (var eniFilterSetting in eniFilter.FilterChildrenCollection[0].FilterSettings)
                    {
                        var filterSetting = new Entry
                        {
                            Index = eniFilterSetting.Index,
                            Name = eniFilterSetting.Name,
                            Visible = eniFilterSetting.Visible
                        };

                        foreach (var eniFilterSubSetting in eniFilterSetting.SubEntries)
                        {
                            var filterSubSetting = new SubEntry
                            {
                                Name = eniFilterSubSetting.Name,
                                BitSize = eniFilterSubSetting.BitSize,
                                EnumValues = eniFilterSubSetting.EnumValues,
                                Parent = filterSetting,
                                ReadOnly = eniFilterSubSetting.ReadOnly,
                                Value = eniFilterSubSetting.Value,
                                ValueAsString = eniFilterSubSetting.ValueAsString,
                                Type = eniFilterSubSetting.Type,
                                Visible = eniFilterSubSetting.Visible
                            };
                            filterSetting.SubEntries.Add(filterSubSetting);
                        }
                        filter.FilterSettings.Add(filterSetting);
                    }
                }

                noParentCollection.Add(filter);
            }
            FilterData.NoParentCollection = noParentCollection;

            #endregion

            #region Module Data

            // Each Module keeps its entries in a read-only collection. A ModuleEntry stores its
            // source object in Data and is given the source's Values array itself, so changes to
            // that array's elements show through.
            var modules = new List<Module>();
            foreach (EcEniSlaveXml.Module eniModule in _slave.EniSlave.XmlSlaveData.SlotModData.Modules)
            {
                var module = new Module() { Name = eniModule.Name };
                var modEntries = new List<ModuleEntry>();
                foreach (EcEniSlaveXml.ModuleEntry eniModEntry in eniModule.ModuleEntries)
                {
                    var modEntry = new ModuleEntry() { Data = eniModEntry, Name = eniModEntry.Name, Values = eniModEntry.Values };
                    modEntries.Add(modEntry);
                }
                module.ModuleEntries = modEntries.AsReadOnly();
                modules.Add(module);
            }
            this.SlotModData.Modules = modules.AsReadOnly();

            #endregion

            #region Slot Data

            // Slots copy index and name and keep the source slot in Data. Their SubEntries stay
            // the empty collection set by the Slot constructor.
            var slots = new List<Slot>();
            foreach (EcEniSlaveXml.Slot eniSlot in _slave.EniSlave.XmlSlaveData.SlotModData.Slots)
            {
                var slot = new Slot() { Data = eniSlot, Index = eniSlot.Index, Name = eniSlot.Name };
                slots.Add(slot);
            }
            this.SlotModData.Slots = slots.AsReadOnly();

            #endregion

            #region Pairs

            // Rebuilds slot-to-module pairs by object identity; the object casts make == a
            // reference comparison of Data with the source key and value. Modules are searched in
            // order, and the first matching entry ends the search. A source pair with no matching
            // local slot or module entry is left out.
            var pairs = new Dictionary<Slot, ModuleEntry>();
            foreach (var pair in _slave.EniSlave.XmlSlaveData.SlotModData.Pairs)
            {
                var wpfSlot = this.SlotModData.Slots.FirstOrDefault(s => s.Data == (object)pair.Key);
                ModuleEntry wpfModEntry = null;
                foreach (var module in this.SlotModData.Modules)
                {
                    wpfModEntry = module.ModuleEntries.FirstOrDefault(m => m.Data == (object)pair.Value);
                    if (wpfModEntry != null)
                    {
                        break;
                    }
                }
                if (wpfSlot != null && wpfModEntry != null)
                {
                    // Slot does not override equality, so the dictionary is keyed by Slot
                    // instance, and lookups need one of the Slot objects created by this Read.
                    pairs.Add(wpfSlot, wpfModEntry);
                }
            }
            this.SlotModData.Pairs = pairs;

            #endregion

            // no error
            return true;
        }

        #endregion

        #region Write

        /// <summary>
        /// write to subentry
        /// </summary>
        /// <param name="subEntry">subentry data as displayed within the editor list</param>
        /// <param name="newValue">new value</param>
        /// <param name="skipUpdateDependencies">internal workaround: prevent dependency computation</param>
        /// <returns></returns>
        public bool Write(SubEntry subEntry, object newValue, bool skipUpdateDependencies = false)
        {
            // The task data is [slave unique id, entry index, sub-index, value text]. For example,
            // the third sub-entry of an entry with Index 7 gives [id, 7, 2, newValue.ToString()].
            // Nothing local changes, and newValue must be non-null because ToString is called on
            // it.
            _slave.Device.TaskList.Add(
                EcTaskList.EType.EXmlSlaveWrite,
                new object[]
                {
                    this._slave.UniqueSlaveId,
                    subEntry.Parent.Index,
                    subEntry.Parent.SubEntries.IndexOf(subEntry),
                    newValue.ToString()
                }
            );

            // Passing true lets a caller queue several writes and update dependencies once at the
            // end; every path returns true.
            if (skipUpdateDependencies == false)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Queues one write per module-entry value, addressed by slot.Index with the value's
        /// position as sub-index. For example, Values {"a","b","c"} gives three tasks with
        /// sub-indices 0, 1 and 2. No existing pairing is looked at, and an empty Values array
        /// queues nothing but still updates dependencies unless skipped.
        /// </summary>
        public bool ApplySlot(Slot slot, ModuleEntry moduleEntry, bool skipUpdateDependencies = false)
        {
            for (int i = 0; i < moduleEntry.Values.Length; i++)
            {
                _slave.Device.TaskList.Add(
                    EcTaskList.EType.EXmlSlaveWrite,
                    new object[]
                    {
                        this._slave.UniqueSlaveId,
                        slot.Index,
                        i,
                        moduleEntry.Values[i],
                    }
                );
            }

            if (skipUpdateDependencies == false)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        /// <summary>
        /// Returns false without queuing anything when the slot has no entry in the pairs reached
        /// through _slave.XmlSlaveData. Otherwise it writes an empty string to each sub-index of
        /// the paired module entry, so three values blank sub-indices 0 to 2, and then returns
        /// true.
        /// </summary>
        public bool ClearSlot(Slot slot, bool skipUpdateDependencies = false)
        {
            if (this._slave.XmlSlaveData.SlotModData.Pairs.ContainsKey(slot) == false)
            {
                return false;
            }
            ModuleEntry moduleEntry = this._slave.XmlSlaveData.SlotModData.Pairs[slot];
            for (int i = 0; i < moduleEntry.Values.Length; i++)
            {
                _slave.Device.TaskList.Add(
                    EcTaskList.EType.EXmlSlaveWrite,
                    new object[]
                    {
                        this._slave.UniqueSlaveId,
                        slot.Index,
                        i,
                        ""
                    }
                );
            }

            if (skipUpdateDependencies == false)
            {
                _slave.Device.UpdateDependencies();
            }
            return true;
        }

        #endregion

        /// <summary>
        /// An object entry as shown in the editor. Index addresses it in write tasks, and the order
        /// of SubEntries sets the sub-indices those tasks use.
        /// </summary>
        public class Entry
        {
            public uint Index;
            public string Name;
            public bool Visible;
            public List<SubEntry> SubEntries { get; set; }

            public Entry()
            {
                SubEntries = new List<SubEntry>();
            }
        }

        /// <summary>
        /// Value and ValueAsString are copied from the source at Read time and are not updated by
        /// Write. Parent must be set because Write reads the index and sibling list through it.
        /// </summary>
        public class SubEntry
        {
            public string Name;
            public string Type;
            public uint BitSize;
            public bool ReadOnly;
            public bool Visible;

            public Entry Parent { get; set; }

            public object Value { get; set; }

            public string ValueAsString { get; set; }

            public List<EcEniSlaveXml.EnumEntry> EnumValues { get; set; }

            public SubEntry()
            {
            }
        }

        #region Slot and ModuleEntry

        /// <summary>
        /// Data is internal and holds the source slot object, which Read matches by reference when
        /// rebuilding pairs.
        /// </summary>
        public class Slot
        {
            internal object Data { get; set; }

            public uint Index { get; set; }
            public string Name { get; set; }
            public ReadOnlyCollection<SubEntry> SubEntries { get; set; }

            public Slot()
            {
                SubEntries = new List<SubEntry>().AsReadOnly();
            }
        }

        /// <summary>
        /// Read sets ModuleEntries; on a Module created any other way it stays null, because there
        /// is no constructor.
        /// </summary>
        public class Module
        {
            public string Name { get; set; }
            public ReadOnlyCollection<ModuleEntry> ModuleEntries { get; set; }
        }

        /// <summary>
        /// Values are the per-sub-index strings ApplySlot writes, and their count sets how many
        /// sub-indices ClearSlot blanks. Data links back to the source entry for pair matching.
        /// </summary>
        public class ModuleEntry
        {
            internal object Data { get; set; }

            public string Name { get; set; }
            public string[] Values { get; set; }
        }

        #endregion

        #region XmlSlotMod

        /// <summary>
        /// Starts with empty slots, modules and pairs so it is usable before Read. Pairs is a plain
        /// dictionary, while the other two collections are read-only.
        /// </summary>
        public class XmlSlotMod
        {
            public ReadOnlyCollection<Slot> Slots { get; set; }
            public ReadOnlyCollection<Module> Modules { get; set; }
            public Dictionary<Slot, ModuleEntry> Pairs { get; set; }

            public XmlSlotMod()
            {
                Slots = new List<Slot>().AsReadOnly();
                Modules = new List<Module>().AsReadOnly();
                Pairs = new Dictionary<Slot, ModuleEntry>();
            }
        }

        #endregion

        #region XmlFilter

        /// <summary>
        /// FilterCollection holds the filter trees and NoParentCollection the flattened parentless
        /// filters, both built by Read.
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
        #endregion

        /// <summary>
        /// Tree node with child filters in FilterChildrenCollection and settings as Entry objects
        /// in FilterSettings. Id and ParentId are copied from the source but are not used to link
        /// nodes here.
        /// </summary>
        public class Filter
        {
            public string Name { get; set; }
            public uint Id { get; set; }
            public uint ParentId { get; set; }
            public bool ReadOnly { get; set; }
            public List<Filter> FilterChildrenCollection { get; set; }
            public List<Entry> FilterSettings { get; set; }

            public Filter()
            {
                FilterChildrenCollection = new List<Filter>();
                FilterSettings = new List<Entry>();
            }
        }
    }
}
