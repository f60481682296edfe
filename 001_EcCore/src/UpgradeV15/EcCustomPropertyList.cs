/*
 * Stores string properties by id in one dictionary, and lets a caller view a named group of them
 * through NestedList, which stores each group entry in the same dictionary under a prefixed key.
 * Top-level operations such as Keys and Clear skip keys carrying the internal prefix, while
 * CountAll, ClearAll and every Serialize/Deserialize overload work on the whole dictionary, nested
 * entries included. The static Create*Helper methods build a group's root name from a process
 * variable or a slot number and wrap the list in a NestedList. Because group views write straight
 * into the parent dictionary, serializing the parent also carries every group's values.
 */
using System;
using System.Collections.Generic;
using EcResources.Logger;

namespace EcCore.UpgradeV15
{
    public class EcCustomPropertyList : IEcCustomPropertyList
    {
        #region Attributes

        /// <summary>
        /// Holds top-level properties and, under keys beginning with NestedList.InternalKeyPrefix,
        /// the entries of every NestedList view built on this list.
        /// </summary>
        private readonly Dictionary<String, String> _customPropertyList = new Dictionary <String,String>();

        #endregion Attributes

        #region Properties

        public string this[string id]
        {
            get
            {
                if (InternalError.AssertArgument(id != null, "EcCustomPropertyList.Get: id is null"))
                {
                    return "";
                }
                // Reading an unknown id inserts it with an empty value, so a read alone can grow
                // the list and later show up in Keys, CountAll and serialized output.
                if (false == ContainsKey(id))
                {
                    _customPropertyList.Add(id, "");
                }
                return _customPropertyList[id];
            }
            set
            {
                if (InternalError.AssertArgument(id != null, "EcCustomPropertyList.Set: id is null"))
                {
                    return;
                }
                _customPropertyList[id] = value;
            }
        }

        /// <summary>
        /// returns all custom properties ids
        /// </summary>
        public string[] Keys
        {
            // Builds a fresh array rather than exposing the dictionary's key collection, so
            // callers such as Clear can remove entries while looping over the result.
            get 
            {
                Dictionary<String, String>.KeyCollection keys = _customPropertyList.Keys;
                List<String> returnKeys = new List<String>();
                foreach (String key in keys)
                {
                    // Keys of nested groups start with the internal prefix and are left out, so
                    // this returns only top-level ids.
                    if (false == key.StartsWith(NestedList.InternalKeyPrefix))
                    {
                        returnKeys.Add(key);
                    }
                }
                return returnKeys.ToArray(); 
            }
        }

        #endregion Properties

        #region Class methodes

        /// <summary>
        /// Returns null if either argument fails its check; otherwise the returned view reads and
        /// writes the given list under a root derived from the variable's PDO indices.
        /// </summary>
        public static IEcCustomPropertyList CreateVariablesHelper(EcCustomPropertyList customPropertyList, EcSlaveCfgVariables.Variable processVariable)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "CreateVariablesHelper: customPropertyList is null!"))
            {
                return null;
            }
            if (InternalError.AssertArgument(processVariable != null, "CreateVariablesHelper: processVariable is null!"))
            {
                return null;
            }
            return new NestedList(customPropertyList, CreateVariablesName(processVariable));
        }

        public static IEcCustomPropertyList CreateMdpSlavesHelper(EcCustomPropertyList customPropertyList, UInt32 slotNr)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "CreateMdpSlavesHelper: customPropertyList is null!"))
            {
                return null;
            }
            return new NestedList(customPropertyList, CreateMdpSlavesName(slotNr));
        }

        public static string CreateVariablesName(EcSlaveCfgVariables.Variable processVariable)
        {
            if (InternalError.AssertArgument(processVariable != null, "CreateVariablesName: processVariable is null!"))
            {
                return null;
            }
            // Example: PdoIndex 0x1A00, PdoEntryIndex 0x6000 and PdoEntrySubIndex 1 give
            // "VARIABLES:0x1A00:0x6000:01"; the sub index is padded to at least two digits.
            return string.Format("VARIABLES:0x{0:X4}:0x{1:X4}:{2:00}", processVariable.PdoIndex, processVariable.PdoEntryIndex, processVariable.PdoEntrySubIndex);
        }

        public static string CreateMdpSlavesName(UInt32 slotNr)
        {
            // Example: slot 3 gives "MDPSLAVES:0003"; values above 9999 take more digits, as in
            // "MDPSLAVES:10000".
            return string.Format("MDPSLAVES:{0:D4}", slotNr);
        }

        #endregion Class methodes

        #region IEcCustomeList Members
        
        /// <summary>
        /// checks if the properties list contains a custom property whith this id
        /// </summary>
        /// <param name="id"></param>
        /// <returns> true or false if the list contains </returns>
        public bool ContainsKey(string id)
        {
            if (InternalError.AssertArgument(id != null, "ContainsKey: id is null"))
            {
                return false;
            }
            return _customPropertyList.ContainsKey(id);
        }

        /// <summary>
        /// adds a new custom proporty to the properties list
        /// </summary>
        /// <param name="key">property id</param>
        /// <param name="value">property value</param>
        public void Add(String key, String value)
        {
            if (InternalError.AssertArgument(key != null, "Add: key is null"))
            {
                return;
            }
            if (InternalError.AssertArgument(value != null, "Add: value is null"))
            {
                return;
            }
            // Uses the indexer rather than Dictionary.Add, so an existing key is overwritten
            // instead of throwing.
            _customPropertyList[key] = value;
        }

        /// <summary>
        /// removes a custom property from the properties list
        /// if the id was not in the list nothing will be done
        /// </summary>
        /// <param name="key">property id</param>
        public void Remove(String key)
        {
            if (InternalError.AssertArgument(key != null, "Remove: key is null"))
            {
                return;
            }
            if (_customPropertyList.ContainsKey(key))
            {
                _customPropertyList.Remove(key);
            }
        }

        /// <summary>
        /// clears the properties list
        /// </summary>
        public void Clear()
        {
            // Removes only what Keys returns, so nested group entries survive; use ClearAll to
            // empty everything.
            foreach (String key in Keys)
            {
                Remove(key);
            }
        }

        /// <summary>
        /// counts all custom properties in the list
        /// </summary>
        /// <returns>count of the properties in the list</returns>
        public int CountAll()
        {
            // Counts nested group entries too, so it can be larger than Keys.Length.
            return _customPropertyList.Count;
        }

        /// <summary>
        /// clears the properties list
        /// </summary>
        public void ClearAll()
        {
            _customPropertyList.Clear();
        }

        /// <summary>
        /// A view over a parent list in which every id is mapped to "INTERNAL@" + root + "@" + id;
        /// it holds no data of its own.
        /// </summary>
        public class NestedList : IEcCustomPropertyList
        {
            private readonly EcCustomPropertyList _customPropertyList;

            private readonly string _rootName;

            public string this[string id]
            {
                get
                {
                    // Goes through the parent's indexer, so reading a missing id creates it with
                    // an empty value, as on the parent.
                    return _customPropertyList[GetCustomPropertiesKey(id)];
                }
                set
                {
                    _customPropertyList[GetCustomPropertiesKey(id)] = value;
                }
            }

            /// <summary>
            /// returns all custom properties ids
            /// </summary>
            public string[] Keys
            {
                get
                {
                    Dictionary<String, String>.KeyCollection keys = _customPropertyList._customPropertyList.Keys;
                    List<String> returnKeys = new List<String>();

                    // Passing an empty id yields the group's full prefix, for example
                    // "INTERNAL@MDPSLAVES:0003@".
                    string wholeNameRoot = GetCustomPropertiesKey("");

                    foreach (String key in keys)
                    {
                        // The separator after the root keeps similar roots apart:
                        // "INTERNAL@MDPSLAVES:1000@" is not a prefix of keys under
                        // "MDPSLAVES:10000".
                        if (key.StartsWith(wholeNameRoot))
                        {
                            // Strips the prefix so callers get the same short ids they passed to
                            // the indexer.
                            returnKeys.Add((key.Replace(wholeNameRoot, "")));
                        }
                    }
                    return returnKeys.ToArray();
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

            public void Remove(String key)
            {
                string wholeName = GetCustomPropertiesKey(key);

                if (_customPropertyList.ContainsKey(wholeName))
                {
                    _customPropertyList.Remove(wholeName);
                }
            }

            /// <summary>
            /// clears the properties list
            /// </summary>
            public void Clear()
            {
                // Keys returns a copied array, so removing entries during the loop is allowed;
                // Remove re-adds the prefix to each short id.
                foreach (String key in Keys)
                {
                    Remove(key);
                }
            }

            /// <summary>
            /// clears the properties list
            /// </summary>
            public void ClearAll()
            {
                // Removes this group's entries only; the parent's top-level keys and other groups
                // are kept.
                Clear();
            }

            /// <summary>
            /// Example: root "MDPSLAVES:0003" and key "Name" give "INTERNAL@MDPSLAVES:0003@Name".
            /// </summary>
            private string GetCustomPropertiesKey(string key)
            {
                return InternalKeyPrefix + _rootName + InternalKeySeparator + key;
            }

            /// <summary>
            /// Must stay declared before InternalKeyPrefix: static initializers run in text order,
            /// and the prefix is built once from the separator's value at that time.
            /// </summary>
            public static string InternalKeySeparator = "@";
            public static string InternalKeyPrefix = "INTERNAL" + InternalKeySeparator;
        }


        /// <summary>
        /// Replaces the whole content, nested entries included; if the list check fires, the
        /// current content is kept unchanged.
        /// </summary>
        public void DeserializeXml(List<KeyValuePair<String, String>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
            {
                return;
            }
            _customPropertyList.Clear();
            foreach (KeyValuePair<string, string> property in customPropertyList)
            {
                // Dictionary.Add throws on a duplicate key, so the input must not repeat a key.
                _customPropertyList.Add(property.Key, property.Value);
            }

        }

        /// <summary>
        /// Loads only the properties stored for uniqueSlaveId; if no entry matches, the list ends
        /// up empty because it is cleared first.
        /// </summary>
        public void DeserializeXml(uint uniqueSlaveId, List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
            {
                return;
            }
            _customPropertyList.Clear();
            foreach (var slave in customPropertyList)
            {
                if (slave.Key == uniqueSlaveId)
                {
                    foreach (var property in slave.Value)
                    {
                        // For a repeated key, a later value replaces the earlier one only if it is
                        // non-empty: ("A","x") then ("A","") keeps "x", while ("A","") then
                        // ("A","x") gives "x".
                        if (_customPropertyList.ContainsKey(property.Key))
                        {
                            if (property.Value.Length > 0)
                            {
                                _customPropertyList[property.Key] = property.Value;
                            }
                        }
                        else
                        {
                            _customPropertyList.Add(property.Key, property.Value);
                        }
                    }
                    // Only the first entry with this id is read; later entries with the same id
                    // are ignored.
                    break;
                }
            }
        }

        public void DeserializeXml(List<EcConfiguration.KeyValue<String, String>> customPropertyList)
        {
            if (InternalError.AssertListArgument(customPropertyList, "DeserializeXml: customPropertyList is null"))
            {
                return;
            }
            _customPropertyList.Clear();
            foreach (var property in customPropertyList)
            {
                // As in the other full load, a repeated key makes Dictionary.Add throw.
                _customPropertyList.Add(property.Key, property.Value);
            }

        }

        /// <summary>
        /// Appends to the caller's list without clearing it, writing nested group entries with
        /// their full internal keys.
        /// </summary>
        public void SerializeToXml(List<KeyValuePair<String, String>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
            {
                return;
            }
            foreach (KeyValuePair<string, string> property in _customPropertyList)
            {
                customPropertyList.Add(new KeyValuePair<string, string>(property.Key, property.Value));
            }
        }

        public void SerializeToXml(uint uniqueSlaveId, List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
            {
                return;
            }

            List<EcConfiguration.KeyValue<String, String>> customPropertiesOfSlave = new List<EcConfiguration.KeyValue<string, string>>();
            foreach (KeyValuePair<string, string> property in _customPropertyList)
            {
                customPropertiesOfSlave.Add(new EcConfiguration.KeyValue<string, string>(property.Key, property.Value));
            }

            // A slave with no properties adds no entry; loading it back with the slave-id
            // DeserializeXml then gives an empty list, as before.
            if (customPropertiesOfSlave.Count > 0)
            {
                customPropertyList.Add(new EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>(uniqueSlaveId, customPropertiesOfSlave));
            }
        }

        public void SerializeToXml(List<EcConfiguration.KeyValue<String, String>> customPropertyList)
        {
            if (InternalError.AssertArgument(customPropertyList != null, "SerializeToXml: customPropertyList is null"))
            {
                return;
            }

            // Appends every entry, internal keys included, so the matching DeserializeXml overload
            // restores nested groups as well.
            foreach (KeyValuePair<string, string> property in _customPropertyList)
            {
                customPropertyList.Add(new EcConfiguration.KeyValue<string, string>(property.Key, property.Value));
            }
        }
        #endregion IEcCustomeList Members
    }
}
