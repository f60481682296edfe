/*
 * Keeps string properties for one owner in a single dictionary and lets callers work on named
 * slices of it. Top-level keys are stored as given. NestedList writes its entries into the same
 * dictionary under "INTERNAL@" + root + "@" + key, so a group shares storage with its parent, and
 * the parent's Keys and Clear skip every key carrying that prefix. Static helpers build the root
 * names for process-variable groups and slot groups. The DeserializeXml and SerializeToXml
 * overloads copy the whole dictionary, internal keys included, from and to the list shapes used
 * for XML.
 */
using System;
using System.Collections.Generic;
using static EcCore.EcConfiguration;
using EcResources.Logger;

namespace EcCore
{
    public class EcCustomPropertyList : IEcCustomPropertyList
    {
        /// <summary>
        /// Single store for top-level keys and for every NestedList group's prefixed keys; CountAll
        /// and ClearAll act on all of them.
        /// </summary>
        private readonly Dictionary<string, string> _customPropertyList = new Dictionary<string, string>();

        public string this[string id]
        {
            get
            {
                // Reading has a side effect: a missing id is inserted with an empty value before
                // it is returned, so after one read of "Foo", ContainsKey("Foo") is true and
                // CountAll has grown by one. A null id returns an empty string and stores nothing.
                if (InternalError.AssertArgument(id != null, "EcCustomPropertyList.Get: id is null"))
                    return "";

                if (!ContainsKey(id))
                    _customPropertyList.Add(id, "");

                return _customPropertyList[id];
            }
            set
            {
                // Inserts or overwrites, unlike Add, which throws on an existing key; a null id is
                // dropped.
                if (InternalError.AssertArgument(id != null, "EcCustomPropertyList.Set: id is null"))
                    return;

                _customPropertyList[id] = value;
            }
        }

        public string[] Keys
        {
            get
            {
                Dictionary<string, string>.KeyCollection keyCollection = _customPropertyList.Keys;
                var returnValue = new List<string>();
                foreach (string key in keyCollection)
                {
                    // Hides the entries written by NestedList, such as
                    // "INTERNAL@MDPSLAVES:0002@Name", so callers see only top-level keys. The
                    // result is a new array, which is what lets Clear remove entries while looping
                    // over it.
                    if (key.StartsWith(NestedList.InternalKeyPrefix))
                        continue;
                    returnValue.Add(key);
                }
                return returnValue.ToArray();
            }
        }

        /// <summary>
        /// WARNING: THIS IS NOT A REAL CONSTRUCTOR! THIS IS SIMULATING ONE!
        /// </summary>
        public static IEcCustomPropertyList CreateVariablesHelper(EcCustomPropertyList customPropertyList, EcSlaveCfgVariables.Variable processVariable)
        {
            // Returns a view over customPropertyList, not a new store: everything set through it
            // lands in the given list under the variable's root name. Either argument being null
            // gives null.
            if (InternalError.AssertArgument(customPropertyList != null, "CreateVariablesHelper: customPropertyList is null!"))
                return null;
            if (InternalError.AssertArgument(processVariable != null, "CreateVariablesHelper: processVariable is null!"))
                return null;
            return new NestedList(customPropertyList, CreateVariablesName(processVariable));
        }

        /// <summary>
        /// WARNING: THIS IS NOT A REAL CONSTRUCTOR! THIS IS SIMULATING ONE!
        /// </summary>
        public static IEcCustomPropertyList CreateMdpSlavesHelper(EcCustomPropertyList customPropertyList, uint slotNr)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "CreateMdpSlavesHelper: customPropertyList is null!"))
                return null;
            // Each slot number gets its own group; slot 2 maps to root "MDPSLAVES:0002".
            return new NestedList(customPropertyList, CreateMdpSlavesName(slotNr));
        }

        public static string CreateVariablesName(EcSlaveCfgVariables.Variable processVariable)
        {
            if (InternalError.AssertArgument(processVariable != null, "CreateVariablesName: processVariable is null!"))
                return null;
            // Example: PdoIndex 0x1A00, PdoEntryIndex 0x6000 and PdoEntrySubIndex 1 give
            // "VARIABLES:0x1A00:0x6000:01". X4 pads the hex values to four digits, and 00 pads the
            // subindex to two decimal digits.
            return string.Format("VARIABLES:0x{0:X4}:0x{1:X4}:{2:00}", processVariable.PdoIndex, processVariable.PdoEntryIndex, processVariable.PdoEntrySubIndex);
        }

        public static string CreateMdpSlavesName(uint slotNr)
        {
            // D4 pads to at least four digits, so 7 becomes "MDPSLAVES:0007"; larger numbers
            // simply get more digits.
            return string.Format("MDPSLAVES:{0:D4}", slotNr);
        }

        public bool ContainsKey(string id)
        {
            if (InternalError.AssertArgument(id != null, "ContainsKey: id is null"))
                return false;

            return _customPropertyList.ContainsKey(id);
        }

        public void Add(string key, string value)
        {
            if (InternalError.AssertArgument(key != null, "Add: key is null"))
                return;
            if (InternalError.AssertArgument(value != null, "Add: value is null"))
                return;

            // Dictionary.Add throws ArgumentException if the key already exists; the indexer is
            // the way to overwrite.
            _customPropertyList.Add(key, value);
        }

        public void Remove(string key)
        {
            if (InternalError.AssertArgument(key != null, "Remove: key is null"))
                return;

            // A missing key is ignored, so callers need not check before removing.
            if (_customPropertyList.ContainsKey(key))
                _customPropertyList.Remove(key);
        }

        public void Clear()
        {
            // Keys skips internal entries, so nested groups survive this call; ClearAll is the
            // call that empties everything.
            foreach (string key in Keys)
                Remove(key);
        }

        /// <summary>
        /// Counts internal group entries too, so the result can exceed Keys.Length.
        /// </summary>
        public int CountAll()
        {
            return _customPropertyList.Count;
        }

        public void ClearAll()
        {
            _customPropertyList.Clear();
        }

        public void DeserializeXml(List<KeyValuePair<string, string>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
                return;

            // Replaces rather than merges: the dictionary is emptied first. A duplicate key in the
            // input makes Add throw ArgumentException partway through, which leaves only the
            // entries added up to that point.
            _customPropertyList.Clear();
            foreach (KeyValuePair<string, string> item in customPropertyList)
                _customPropertyList.Add(item.Key, item.Value);
        }

        public void DeserializeXml(uint uniqueSlaveId, List<KeyValue<uint, List<KeyValue<string, string>>>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
                return;

            _customPropertyList.Clear();
            foreach (KeyValue<uint, List<KeyValue<string, string>>> kvSlave in customPropertyList)
            {
                // Only the first entry whose key equals uniqueSlaveId is read. The break after it
                // ignores any later entry with the same id, and finding no match leaves the list
                // empty.
                if (kvSlave.Key != uniqueSlaveId)
                    continue;

                foreach (EcConfiguration.KeyValue<string, string> kvCustomProperty in kvSlave.Value)
                {
                    // Because the dictionary was just cleared, this branch is reached only by a
                    // key repeated within the slave's list. A later non-empty value replaces the
                    // earlier one, while a later empty value keeps it: the pairs ("A","1") then
                    // ("A","") end with A = "1".
                    if (_customPropertyList.ContainsKey(kvCustomProperty.Key))
                    {
                        if (kvCustomProperty.Value.Length > 0)
                            _customPropertyList[kvCustomProperty.Key] = kvCustomProperty.Value;
                    }
                    else
                        _customPropertyList.Add(kvCustomProperty.Key, kvCustomProperty.Value);
                }
                break;
            }
        }

        public void DeserializeXml(List<KeyValue<string, string>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
                return;

            // Same clear-then-add behaviour as the KeyValuePair overload, so duplicate keys throw
            // here as well.
            _customPropertyList.Clear();
            foreach (KeyValue<string, string> item in customPropertyList)
                _customPropertyList.Add(item.Key, item.Value);
        }

        public void SerializeToXml(List<KeyValuePair<string, string>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
                return;

            // Appends to the caller's list without clearing it, and includes internal group keys,
            // so a round trip through DeserializeXml restores the nested groups.
            foreach (KeyValuePair<string, string> item in _customPropertyList)
                customPropertyList.Add(new KeyValuePair<string, string>(item.Key, item.Value));
        }

        public void SerializeToXml(uint uniqueSlaveId, List<KeyValue<uint, List<KeyValue<string, string>>>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
                return;

            var xmlProperties = new List<KeyValue<string, string>>();
            foreach (KeyValuePair<string, string> item in _customPropertyList)
                xmlProperties.Add(new KeyValue<string, string>(item.Key, item.Value));

            // A slave with no properties adds no entry at all, so the per-slave DeserializeXml
            // later finds no match and leaves that slave's list empty.
            if (xmlProperties.Count > 0)
                customPropertyList.Add(new KeyValue<uint, List<KeyValue<string, string>>>(uniqueSlaveId, xmlProperties));
        }

        public void SerializeToXml(List<KeyValue<string, string>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
                return;

            foreach (KeyValuePair<string, string> item in _customPropertyList)
                customPropertyList.Add(new KeyValue<string, string>(item.Key, item.Value));
        }

        public class NestedList : IEcCustomPropertyList
        {
            /// <summary>
            /// These fields are static and writable. Both the parent's Keys filter and
            /// GetCustomPropertiesKey read their current values, so entries stored under one value
            /// are neither hidden nor found once the value changes.
            /// </summary>
            public static string InternalKeySeparator = "@";
            public static string InternalKeyPrefix = "INTERNAL" + InternalKeySeparator;

            /// <summary>
            /// The parent list that actually holds this group's values; NestedList has no storage
            /// of its own.
            /// </summary>
            private readonly EcCustomPropertyList _customPropertyList;
            private readonly string _rootName;

            public string this[string id]
            {
                // Reads go through the parent indexer, so reading a missing key also creates it,
                // stored under the prefixed name.
                get { return _customPropertyList[GetCustomPropertiesKey(id)]; }
                set { _customPropertyList[GetCustomPropertiesKey(id)] = value; }
            }

            public string[] Keys
            {
                get
                {
                    // Reads the parent's private dictionary directly, which a nested class may do,
                    // because the parent's own Keys hides every internal entry.
                    Dictionary<string, string>.KeyCollection keyCollection = _customPropertyList._customPropertyList.Keys;
                    var returnValue = new List<string>();
                    // An empty key yields the bare prefix, such as "INTERNAL@MDPSLAVES:0002@",
                    // which selects this group's entries. Stripping it returns the short names
                    // callers used when setting them.
                    string keyPrefix = GetCustomPropertiesKey("");
                    foreach (string key in keyCollection)
                    {
                        if (key.StartsWith(keyPrefix))
                            returnValue.Add(key.Replace(keyPrefix, ""));
                    }
                    return returnValue.ToArray();
                }
            }

            public NestedList(EcCustomPropertyList customPropertyList, string rootName)
            {
                _customPropertyList = customPropertyList;
                _rootName = rootName;
            }

            public bool ContainsKey(string id)
            {
                return _customPropertyList.ContainsKey(GetCustomPropertiesKey(id));
            }

            public void Remove(string key)
            {
                string newKey = GetCustomPropertiesKey(key);
                if (_customPropertyList.ContainsKey(newKey))
                    _customPropertyList.Remove(newKey);
            }

            public void Clear()
            {
                // Keys returns a fresh array, so removing entries while looping over it is
                // allowed.
                foreach (string key in Keys)
                    Remove(key);
            }

            /// <summary>
            /// Removes this group's entries only; the parent's top-level keys and other groups
            /// are kept.
            /// </summary>
            public void ClearAll()
            {
                Clear();
            }

            private string GetCustomPropertiesKey(string key)
            {
                // The separator placed after the root keeps groups apart: root "MDPSLAVES:0001"
                // with key "X" gives "INTERNAL@MDPSLAVES:0001@X".
                return InternalKeyPrefix + _rootName + InternalKeySeparator + key;
            }
        }
    }
}
