/*
 * Keeps an EtherCAT topology as a flat list of parent/child links between the master and its
 * slaves. Each link stores either a parent port number or, for a detached group, a
 * semicolon-separated group record. Editing methods re-point links in place on shared Entry
 * objects. A group detached by DisconnectSlaves carries an EDisconnected head link, and
 * GetPreviousParent, AutoConnectSubTree, FindCompatibleSlave and ConnectSubTree look for that head
 * when reattaching it. Display order is not stored: SortedEntries renumbers SortPosition by
 * depth-first walks whenever positions are zero or repeated, and SortList, BuildSubTree and Equals
 * rely on that numbering. Port compatibility compares a child's port A type with the parent's
 * output port types, and ports are stored as numbers through PortNameToPort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EcCore;
using EcEniEngine;
using EcResources;
using Slave = EcEniEngine.EcEniSlave;
using PortName = EcCore.EcSlave.SlavePort.PortName;
using Logger = EcResources.Logger;

namespace EcCore
{
    /// <summary>
    /// Clone copies each link but shares the device objects. Equals compares sorted links by their
    /// text form, so two trees over different device objects can still count as equal.
    /// </summary>
    public class EcTree : ICloneable
    {
        #region Enums

        /// <summary>
        /// Determines the type of tree entry.
        /// </summary>
        public enum EntryType
        {
            /// <summary>
            /// Unknown and uninitialized type (not set).
            /// </summary>
            EUnknown = 0,
            /// <summary>
            /// The slave is a default slave.
            /// Entry refers to two slaves.
            /// </summary>
            ESlave,
            /// <summary>
            /// The entry refers to the master itself.
            /// The master is the root node of the tree.
            /// </summary>
            EMaster,
            /// <summary>
            /// The slave is a Hot-Connect group slave which is currently connected.
            /// Entry refers to two slaves.
            /// </summary>
            EHcSlave,
            /// <summary>
            /// The slave is a Hot-Connect group slave which is currently disabled.
            /// Entry refers to two slaves.
            /// </summary>
            EDisabled,
            /// <summary>
            /// Only children, not parent were set. Parent is lost.
            /// This is used for broken/incomplete trees.
            /// Only one slave is referenced.
            /// </summary>
            EDisconnected
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// One link in the tree: Src hangs below Dst. For EMaster and ESlave links, TypeData holds
        /// a single port number. For groups built in this file it holds three fields: group id,
        /// parent UniqueId or 0, and port, e.g. "2;7;11".
        /// </summary>
        public class Entry : IComparable, ICloneable
        {
            /// <summary>
            /// Represents the first half of a pair of devices/slaves.
            /// This device/slave is usually the parent e.g. a slave has a master.
            /// </summary>
            public EcTreeDevice Dst { get; set; }
            /// <summary>
            /// Represents the second half of a pair of devices/slaves.
            /// This device/slave is usually the child e.g. a slave has a master.
            /// </summary>
            public EcTreeDevice Src { get; set; }
            /// <summary>
            /// Type of entry. Determines how to interpret the data.
            /// </summary>
            public EntryType Type { get; set; }
            /// <summary>
            /// Additional tree entry string data.
            /// </summary>
            public string TypeData { get; set; }
            /// <summary>
            /// Sort position. This is used to determine the order of something.
            /// This is only stored temporarily and is calculated on the fly.
            /// </summary>
            public uint SortPosition { get; set; }

            /// <summary>
            /// Additional tree entry string data as a single number.
            /// </summary>
            public uint TypeDataAsUint
            {
                // Any text that is not one plain number reads as uint.MaxValue. A three-field
                // group record such as "1;0;11" therefore reads as uint.MaxValue, as does the
                // empty string set by the constructor.
                get
                {
                    uint dataAsUint;
                    return uint.TryParse(TypeData, out dataAsUint) ? dataAsUint : uint.MaxValue;
                }
                // Writes the decimal text, e.g. 11 becomes "11", replacing any group fields that
                // were stored before.
                set { TypeData = value.ToString(); }
            }
            /// <summary>
            /// Additional tree entry string data.
            /// Splits the string apart and gets the items based on the semicolon.
            /// Useful for a Member Index GroupId, Member Index, and Port Index.
            /// </summary>
            public string[] TypeDataAsArray
            {
                // Split always yields at least one element, so an empty TypeData gives an array
                // holding one empty string.
                get { return TypeData.Split(';'); }
                set
                {
                    // Joins the items with ';' between them, so {"3","0","11"} becomes "3;0;11".
                    string temp = "";
                    foreach (string s in value)
                    {
                        if (temp.Length > 0)
                        {
                            temp += ";";
                        }
                        temp += s;
                    }
                    TypeData = temp;
                }
            }
            /// <summary>
            /// Additional tree entry string data.
            /// Splits the string apart and gets the items based on the semicolon.
            /// Useful for a Member Index GroupId, Member Index, and Port Index.
            /// </summary>
            public UInt32[] TypeDataAsUintArray
            {
                // Each field goes through UInt32.Parse, so an empty or non-numeric field throws
                // FormatException rather than giving a default. "3;0;11" gives {3, 0, 11}.
                get { return TypeDataAsArray.Select(UInt32.Parse).ToArray(); }
                set
                {
                    // Same joining as TypeDataAsArray, written from numbers: {1, 0, 0} becomes
                    // "1;0;0".
                    string temp = "";
                    foreach (UInt32 s in value)
                    {
                        if (temp.Length > 0)
                        {
                            temp += ";";
                        }
                        temp += s;
                    }
                    TypeData = temp;
                }
            }

            public Entry()
            {
                // Starting with an empty string keeps the Split and TryParse accessors away from
                // null.
                TypeData = "";
            }

            /// <summary>
            /// Builds the text that CompareTo and EcTree.Equals compare, so changing a format
            /// changes both the leftover sort order and tree equality. ESlave links print the port
            /// number in hex: port 11 shows as "(B)", 12 as "(C)" and 13 as "(D)".
            /// </summary>
            public override string ToString()
            {
                if (Type == EntryType.EMaster)
                {
                    return String.Format("{0} -> MASTER", Src.ToTreeName());
                }
                if (Type == EntryType.EHcSlave)
                {
                    // For a group record the first field is the group id; "2;7;11" prints as "name
                    // -> HC2".
                    UInt32[] data = TypeDataAsUintArray;
                    if (data.Length > 0)
                    {
                        return String.Format("{0} -> HC{1}", Src.ToTreeName(), data[0]); //HC1, HC2, etc.
                    }
                    return String.Format("{0} -> HC{1}", Src.ToTreeName(), TypeDataAsUint); //HC1, HC2, etc.
                }
                if (Type == EntryType.ESlave)
                {
                    return String.Format("{0} -> {1} ({2:X})", Src.ToTreeName(), Dst.ToTreeName(), TypeDataAsUint); //LogicalName1 -> LogicalName2 (port)
                }
                if (Type == EntryType.EDisabled)
                {
                    return String.Format("{0} -> DISABLED", Src.ToTreeName());
                }
                if (Type == EntryType.EDisconnected)
                {
                    return String.Format("{0} -> DISCONNECTED", Src.ToTreeName());
                }
                return String.Format("{0} -> UNKNOWN", Src.ToTreeName());
            }

            #region IComparable Members

            /// <summary>
            /// Orders links by their ToString text. List.Sort uses this in the leftover pass of
            /// GenerateSortPositions; obj must be non-null.
            /// </summary>
            public int CompareTo(object obj)
            {
                return ToString().CompareTo(obj.ToString());
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Copies the link fields only. Device references stay shared with the source, and
            /// SortPosition starts at 0, so the copy's first SortedEntries call renumbers it.
            /// </summary>
            public object Clone()
            {
                return new Entry { Dst = Dst, Src = Src, Type = Type, TypeData = TypeData };
            }

            #endregion
        }

        /// <summary>
        /// One candidate parent port (InputPort) paired with the ports that could take the child
        /// displaced from it (OutputPorts). Built by GetPossiblePortConnections.
        /// </summary>
        public class PortConnection
        {
            public class Port
            {
                /// <summary>
                /// The slave.
                /// </summary>
                public EcTreeDevice Slave { get; set; }
                /// <summary>
                /// A(Up), B(Down), C(Right), D(Left)
                /// </summary>
                public PortName PortName { get; set; }

                /// <summary>
                /// Master-like devices (an EcDevice or a root slave, as IsDevice decides) show as
                /// "MASTER". Anything else must be an EcSlave, or the cast throws.
                /// </summary>
                public string DeviceName
                {
                    get
                    {
                        if (IsDevice(Slave))
                        {
                            return "MASTER";
                        }
                        return ((EcSlave)Slave).Name;
                    }
                }

                public override string ToString()
                {
                    return String.Format("{0} [{1}]", DeviceName, EcSlave.SlavePort.GetPortShortName(PortName));
                }
            }

            public override string ToString()
            {
                // Names the connection after its parent-side port, so InputPort must be set before
                // this is called.
                return String.Format("Port {0}", EcSlave.SlavePort.GetPortShortName(InputPort.PortName));
            }

            public PortConnection()
            {
                OutputPorts = new List<Port>();
            }

            /// <summary>
            /// Input Port.
            /// </summary>
            public Port InputPort { get; set; }
            /// <summary>
            /// Output Ports.
            /// </summary>
            public List<Port> OutputPorts { get; set; }
        }

        /// <summary>
        /// Flat, serializable form of an Entry: devices are replaced by their UniqueId values and
        /// the link type by its numeric enum value.
        /// </summary>
        [Serializable]
        public class ConfigEntry
        {
            public UInt32 Dst { get; set; }
            public UInt32 Src { get; set; }
            public UInt32 Port { get; set; }
            public UInt32 Type { get; set; }
            public String TypeData { get; set; }
        }

        #endregion

        public EcTree()
        {
            // Entries starts empty and non-null; every other member reads it without a null check.
            Entries = new List<Entry>();
        }
        /// <summary>
        /// Serializes the entries within this tree.
        /// </summary>
        public object Serialize()
        {
            // Links are written in display order. Links without a parent are left out, and Src
            // must be set because its UniqueId is read unconditionally.
            List<ConfigEntry> list = new List<ConfigEntry>();
            foreach (Entry connection in SortedEntries)
            {
                if (connection.Dst == null)
                {
                    continue;
                }
                list.Add(new ConfigEntry
                {
                    Dst = connection.Dst.UniqueId,
                    Src = connection.Src.UniqueId,
                    Type = (uint)connection.Type,
                    TypeData = connection.TypeData
                });
            }
            // Returns the List<ConfigEntry> itself as object, which is the exact type Deserialize
            // casts back to.
            return list;
        }
        /// <summary>
        /// Deserializes the arguments back to the list of entries.
        /// </summary>
        public void Deserialize(object data, EcDevice master)
        {
            if (Logger.InternalError.AssertArgument(data != null, "EcTree.Deserialize(): data is null!"))
            {
                return;
            }
            // Any other payload type is ignored without logging, leaving Entries unchanged.
            List<ConfigEntry> list = data as List<ConfigEntry>;
            if (list == null)
            {
                return;
            }
            if (Logger.InternalError.AssertArgument(master != null, "EcTree.Deserialize(): master is null!"))
            {
                return;
            }
            // Ids are resolved only against the master and its direct Children. An id found in
            // neither leaves Dst or Src null, and SortedEntries then returns Entries unsorted.
            List<EcTreeDevice> items = new List<EcTreeDevice>();
            items.Add(master);
            items.AddRange(master.Children);
            // Entries is cleared only after every argument check has passed.
            Entries.Clear();
            foreach (ConfigEntry entry in list)
            {
                Entries.Add(new Entry
                {
                    Dst = items.FirstOrDefault(d => d.UniqueId == entry.Dst),
                    Src = items.FirstOrDefault(d => d.UniqueId == entry.Src),
                    Type = (EntryType)entry.Type,
                    TypeData = entry.TypeData
                });
            }
        }
        /// <summary>
        /// Clone the entries within this tree.
        /// </summary>
        public object Clone()
        {
            // Each Entry is cloned, so re-pointing links in the copy leaves this tree's links
            // alone, while the devices themselves stay shared.
            EcTree tree = new EcTree();
            foreach (Entry entry in Entries)
            {
                tree.Entries.Add(entry.Clone() as Entry);
            }
            return tree;
        }
        /// <summary>
        /// Links device to port B of parent, the port the master hands its first slave.
        /// </summary>
        public void Add(EcTreeDevice parent, EcTreeDevice device)
        {
            // Port B is stored as 11 through PortNameToPort.
            Add(parent, device, PortNameToPort(EcSlave.SlavePort.PortName.EPortB));
        }
        public void Add(EcTreeDevice parent, EcTreeDevice device, uint port)
        {
            // A link under a master-like parent becomes EMaster and any other becomes ESlave. The
            // port is stored as the single TypeData number.
            EntryType type = EntryType.ESlave;
            if (parent is EcDevice)
            {
                type = EntryType.EMaster;
            }
            if (parent is EcSlave && ((EcSlave)parent).IsRootSlave)
            {
                type = EntryType.EMaster;
            }

            Entries.Add(new Entry
            {
                Dst = parent,
                Src = device,
                Type = type,
                TypeDataAsUint = port
            });
        }
        /// <summary>
        /// With insert set, the new device goes between parent and whatever already hangs on that
        /// port. For example, with master-&gt;A on port 11, Add(master, X, 11, true) adds
        /// master-&gt;X and turns the old link into X-&gt;A, still on port 11, now read as a port
        /// of X.
        /// </summary>
        public void Add(EcTreeDevice parent, EcTreeDevice device, uint port, bool insert)
        {
            EntryType type = EntryType.ESlave;
            if (parent is EcDevice)
            {
                type = EntryType.EMaster;
            }
            if (parent is EcSlave && ((EcSlave)parent).IsRootSlave)
            {
                type = EntryType.EMaster;
            }

            Entries.Add(new Entry
            {
                Dst = parent,
                Src = device,
                Type = type,
                TypeDataAsUint = port
            });

            if (insert)
            {
                // The just-added link is skipped by its Src. Only the first other link on that
                // parent port is moved.
                Entry connection = Entries.FirstOrDefault(e => e.Dst == parent && e.TypeDataAsUint == port && e.Src != device);
                if (connection == null)
                {
                    return;
                }
                connection.Dst = device;
                // The moved link's type follows its new parent, X in the example above.
                connection.Type = IsDevice(device) ? EntryType.EMaster : EntryType.ESlave;
            }
        }
        public void Add(Entry entry)
        {
            // The entry is added as is, with no check of its type, ports or duplicates.
            Entries.Add(entry);
        }
        public void Clear()
        {
            Entries.Clear();
        }
        /// <summary>
        /// Returns one more than the largest first TypeData field among links of that type, or 1
        /// when there are none. Group records "1;0;11" and "3;5;12" give 4. Every matched link
        /// needs a numeric first field, or the parse throws.
        /// </summary>
        public uint GenNextGroupId(EntryType type)
        {
            List<Entry> list = Entries.Where(e => e.Type == type).ToList();
            if (list.Count == 0)
            {
                return 1;
            }
            return list.Select(e => e.TypeDataAsUintArray[0]).Max() + 1;
        }

        /// <summary>
        /// Numbers every link from 1 upward in display order. Each connected tree rooted at an
        /// EMaster, EHcSlave, EDisabled or EDisconnected link is gathered with BuildSubTree. The
        /// first tree found is walked depth-first from its root link's Src, then each other tree
        /// whose root is EHcSlave, EDisabled or EDisconnected. Whatever is still unnumbered is
        /// appended in text order.
        /// </summary>
        private void GenerateSortPositions()
        {
            if (Entries.Count == 0)
            {
                return;
            }
            // reset sort positions
            foreach (Entry entry in Entries)
            {
                // Zero marks a link as not yet numbered; the leftover pass at the end looks for
                // exactly that value.
                entry.SortPosition = 0;
            }
            // make sure each slave only has one parent
            List<EcTreeDevice> processedEntries = new List<EcTreeDevice>();
            // This loop only reports; a slave's second parent link stays in Entries.
            foreach (Entry entry in Entries)
            {
                if (processedEntries.Any(c => c == entry.Src))
                {
                    // A slave with two parents has no defined position. It is reported, and its
                    // extra link is numbered in the leftover pass at the end.
                    string p = Entries.Where(e => e.Src == entry.Src).Aggregate("", (current, connection) => current + connection.Dst.ToTreeName() + ",");
                    Logger.InternalError.ShowAssertion(String.Format("EcTree: Slave '{0}' has multiple parents: {1}", entry.Src.ToTreeName(), p.TrimEnd(',')));
                    continue;
                }
                processedEntries.Add(entry.Src);
            }
            // seperate trees
            List<EcTree> trees = new List<EcTree>();
            // The order sets which tree comes first: master trees before HC, disabled and detached
            // ones. EUnknown is listed but skipped.
            EntryType[] types = new[] { EntryType.EMaster, EntryType.EHcSlave, EntryType.EDisabled, EntryType.EDisconnected, EntryType.EUnknown };
            foreach (EntryType type in types)
            {
                if (type == EntryType.EUnknown)
                {
                    continue;
                }
                foreach (Entry connection in Entries.Where(e => e.Type == type).ToList())
                {
                    EcTree tree = BuildSubTree(connection);
                    if (tree == null)
                    {
                        continue;
                    }
                    trees.Add(tree);
                }
            }
            // merge single trees
            List<Entry> entries = new List<Entry>();
            foreach (EcTree t in trees)
            {
                // A link can appear here more than once, because CollectEntries follows links of
                // any type and a group hanging below a slave is gathered in both trees.
                entries.AddRange(t.Entries);
            }
            // This list is empty only when no link has one of the four root types, e.g. all links
            // are ESlave. List order is then used as is: 1, 2, 3 and so on.
            if (entries.Count == 0)
            {
                uint pos = 0;
                foreach (Entry c in Entries)
                {
                    c.SortPosition = ++pos;
                }
                return;
            }
            // build parent to children structure, building a treeview manually
            Dictionary<EcTreeDevice, List<EcTreeDevice>> childrenMap = new Dictionary<EcTreeDevice, List<EcTreeDevice>>();
            foreach (Entry c in entries)
            {
                if (!childrenMap.ContainsKey(c.Dst))
                {
                    childrenMap.Add(c.Dst, new List<EcTreeDevice>());
                }
                if (!childrenMap.ContainsKey(c.Src))
                {
                    childrenMap.Add(c.Src, new List<EcTreeDevice>());
                }
            }
            // Children come from all of Entries in list order, which fixes sibling order in the
            // walk. A repeated link adds its child only once.
            foreach (Entry c in Entries)
            {
                if (!childrenMap.ContainsKey(c.Dst))
                {
                    continue;
                }
                if (childrenMap[c.Dst].Any(e => e == c.Src))
                {
                    continue;
                }
                childrenMap[c.Dst].Add(c.Src);
            }
            // sort positions
            uint sortPosition = 0;
            List<EcTreeDevice> processedEntries2 = new List<EcTreeDevice>();
            // entries[0] is the root link of the first tree found, so the walk starts at its
            // child, normally the master's first slave. The master is never numbered, because it
            // never appears as a Src.
            GenerateSortPositions(childrenMap, processedEntries2, entries[0].Src, ref sortPosition);
            // Further EMaster-rooted trees are not started here; their links fall to the leftover
            // pass.
            foreach (EcTree g in trees.Where(g => g.Entries.Count > 0 && (g.Entries[0].Type == EntryType.EHcSlave || g.Entries[0].Type == EntryType.EDisabled || g.Entries[0].Type == EntryType.EDisconnected)))
            {
                // processedEntries2 is shared across walks, so a slave already numbered in an
                // earlier walk is skipped.
                GenerateSortPositions(childrenMap, processedEntries2, g.Entries[0].Src, ref sortPosition);
            }
            // Links no walk reached, such as a slave's second parent link, are numbered after all
            // others in text order.
            List<Entry> add = Entries.Where(entry => entry.SortPosition == 0).ToList();
            add.Sort();
            foreach (Entry entry in add)
            {
                entry.SortPosition = ++sortPosition;
            }
        }

        /// <summary>
        /// Pre-order numbering: the node's link (the first one with it as Src) gets the next number
        /// before its children are visited. A node with no link as Src ends the branch.
        /// </summary>
        private void GenerateSortPositions(Dictionary<EcTreeDevice, List<EcTreeDevice>> childrenMap, List<EcTreeDevice> processedEntries, EcTreeDevice node, ref uint sortPosition)
        {
            // do not follow loops
            if (processedEntries.Any(c => c == node))
            {
                return;
            }
            processedEntries.Add(node);
            // A slave with two parent links is numbered only through the first; the other waits
            // for the leftover pass.
            Entry entry = Entries.FirstOrDefault(e => e.Src == node);
            if (entry == null)
            {
                return;
            }
            entry.SortPosition = ++sortPosition;
            if (!childrenMap.ContainsKey(node))
            {
                return;
            }
            foreach (EcTreeDevice child in childrenMap[node])
            {
                GenerateSortPositions(childrenMap, processedEntries, child, ref sortPosition);
            }
        }

        #region Properties

        /// <summary>
        /// EtherCAT device tree.
        /// </summary>
        public List<EcTree.Entry> Entries { get; set; }
        /// <summary>
        /// Sorted list of entries.
        /// </summary>
        public List<EcTree.Entry> SortedEntries
        {
            // Returns a new list in SortPosition order. When Entries is empty or any link lacks
            // Dst or Src, Entries itself is returned unsorted, so a caller that modifies the
            // result also modifies this tree.
            get
            {
                if (Entries.Count == 0)
                {
                    return Entries;
                }
                if (Entries.Any(e => e.Dst == null || e.Src == null))
                {
                    return Entries;
                }
                // sort order needs recalculation
                List<UInt32> items = Entries.Select(s => s.SortPosition).ToList();
                List<UInt32> distinct = items.Distinct().ToList();
                // Renumbering happens when any position is 0 or repeated, as after Add, Clone or
                // DisconnectSlaves. Otherwise the stored positions are reused as they are.
                if (items.Count != distinct.Count || items.Count(o => o == 0) > 0)
                {
                    GenerateSortPositions();
                }
                List<EcTree.Entry> list = new List<EcTree.Entry>();
                list.AddRange(Entries);
                SortList(list);
                return list;
            }
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Sorts the list of entries by their index.
        /// </summary>
        private static void SortList(List<EcTree.Entry> entries)
        {
            // Reorders in place by SortPosition. Ties keep their list order, and links whose
            // position is 0 are dropped. Positions 3, 1, 2 come out as the links numbered 1, 2, 3.
            if (entries.Count == 0)
            {
                return;
            }
            #region Sort Tree

            List<EcTree.Entry> sortedEntries = new List<EcTree.Entry>();
            // The list is scanned once per position up to the largest, so cost grows with the
            // highest position as well as the count.
            UInt32 maxIndex = entries.Max(e => e.SortPosition);
            for (uint i = 1; i <= maxIndex; i++)
            {
                foreach (EcTree.Entry entry in entries)
                {
                    if (entry.SortPosition == i)
                    {
                        sortedEntries.Add(entry);
                    }
                }
            }

            #endregion
            // Refills the same list object, so the caller's reference sees the new order.
            entries.Clear();
            entries.AddRange(sortedEntries);
        }
        #endregion
        #region Comparison Functions

        /// <summary>
        /// Compares two instances of EcTree.
        /// </summary>
        public bool Equals(EcTree deviceTree)
        {
            if (Logger.InternalError.AssertArgument(deviceTree != null, "EcTree.Equals(): deviceTree is null!"))
            {
                return false;
            }
            // because the sorting precision is up to the GUI
            // the amount of entries should be enough to tell if they are equal or not
            if (Entries.Count != deviceTree.Entries.Count)
            {
                return false;
            }
            // Both sides are sorted first, so the same links in a different list order compare
            // equal. Links are matched by ToString text, so equal names and ports count as equal
            // even across different device objects.
            List<EcTree.Entry> thisEntries = this.SortedEntries;
            List<EcTree.Entry> thatEntries = deviceTree.SortedEntries;
            for (int i = 0; i < thisEntries.Count; i++)
            {
                EcTree.Entry thisEntry = thisEntries[i];
                EcTree.Entry thatEntry = thatEntries[i];
                if (!thisEntry.ToString().Equals(thatEntry.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Port Name Conversion Functions

        public static UInt32 PortNameToPort(string name)
        {
            // Parses a short port name with EcSlave.SlavePort.ParsePortShortName, then maps it to
            // its stored number.
            return PortNameToPort(EcSlave.SlavePort.ParsePortShortName(name));
        }
        /// <summary>
        /// Converts the enumeration PortName of the Nicapi into its numeric representation.
        /// </summary>
        public static uint PortNameToPort(Slave.SlavePort.PortName name)
        {
            // Casts one PortName enum to the other by value, so it relies on both enums using the
            // same numbers for the same ports.
            return PortNameToPort((EcSlave.SlavePort.PortName)name);
        }
        /// <summary>
        /// Converts the enumeration PortName of the ESC_GUI into its numeric representation.
        /// </summary>
        public static uint PortNameToPort(EcSlave.SlavePort.PortName name)
        {
            // Only ports B, C and D have numbers: B is 11, C is 12 and D is 13. Port A, EPortUndef
            // and any other value give uint.MaxValue.
            UInt32 device = UInt32.MaxValue; //specifies the lower 16-bits
            if (name == EcSlave.SlavePort.PortName.EPortD)
            {
                device = 13;
            }
            else if (name == EcSlave.SlavePort.PortName.EPortB)
            {
                device = 11;
            }
            else if (name == EcSlave.SlavePort.PortName.EPortC)
            {
                device = 12;
            }
            return device;
        }
        /// <summary>
        /// Converts the numeric representation of a port to the enumeration PortName of the Nicapi.
        /// </summary>
        public static Slave.SlavePort.PortName PortNameFromPort(uint port)
        {
            // The inverse of PortNameToPort: 11, 12 and 13 map back to B, C and D. Every other
            // number gives the enum cast of -1.
            Slave.SlavePort.PortName devicePort = unchecked((Slave.SlavePort.PortName)(-1));
            if (port == 13)
            {
                devicePort = Slave.SlavePort.PortName.EPortD;
            }
            else if (port == 11)
            {
                devicePort = Slave.SlavePort.PortName.EPortB;
            }
            else if (port == 12)
            {
                devicePort = Slave.SlavePort.PortName.EPortC;
            }
            return devicePort;
        }

        #endregion

        #region Functions for Logical Slaves

        /// <summary>
        /// Disconnects slaves from current parents and searches for compatible ports.
        /// </summary>
        public EcTree DisconnectSlaves(List<EcSlave> slaves, bool allowMultipleParents = false, EcSlave.SlavePort.PortName parentPort2 = EcSlave.SlavePort.PortName.EPortUndef, EntryType type = EntryType.EUnknown)
        {
            // Detaches the listed slaves as one group headed by the first and returns the group's
            // sub-tree. Its entries are the same objects as in Entries, so the head link is edited
            // in place. The head becomes an EDisconnected link holding a group record, and a
            // single outside child of the group moves up to the group's old parent. Returns null
            // without changing links when the group has several outside parents or children, the
            // type does not match, or no port fits.
            if (Logger.InternalError.AssertListArgument(slaves, "EcTree.DisconnectSlaves: slaves is null!"))
            {
                return null;
            }
            // An already detached head is returned in a one-entry tree as the same object, not a
            // copy.
            Entry connToHc = Entries.FirstOrDefault(e => e.Src == slaves[0]);
            if (connToHc != null && connToHc.Type == EntryType.EDisconnected)
            {
                return new EcTree { Entries = { connToHc } };
            }
            // A lone slave with no link gets a fresh EDisconnected entry. That entry goes only
            // into the returned tree, not into Entries.
            if (connToHc == null && slaves.Count == 1)
            {
                return new EcTree { Entries = { new Entry { Dst = slaves[0].Device, Src = slaves[0], Type = EntryType.EDisconnected } } };
            }
            EcTree subTree = BuildSubTree(slaves, allowMultipleParents);
            if (subTree == null)
            {
                return null;
            }
            // BuildSubTree ordered the entries by this tree's positions, so entries[0] is the
            // group's topmost link, the one that ties it to its old parent.
            List<Entry> entries = subTree.SortedEntries;
            if (entries.Count == 0)
            {
                return null;
            }
            EcSlave firstSlave = slaves[0];
            Entry hcConn = entries[0];
            EcTreeDevice oldParent = hcConn.Dst;
            // When type is given, only a group attached by that kind of link is detached.
            if (type != EntryType.EUnknown && hcConn.Type != type)
            {
                return null;
            }
            // The record is {group id, parent UniqueId or 0, parent port}. From the master it is
            // {n, 0, 11}, 0x0B being the number PortNameToPort gives port B. Below a slave with
            // UniqueId 7 on port 12 it is {n, 7, 12}. GetPreviousParent reads these fields back.
            uint[] newTypeData;
            if (hcConn.Type == EntryType.EMaster) // master
            {
                // Group ids are counted over EDisabled links in every branch, so n is one more
                // than the highest EDisabled group id, or 1.
                uint memberIndex = this.GenNextGroupId(EntryType.EDisabled);
                newTypeData = new uint[] { memberIndex, 0, 0x0B }; // create group for hc-slave
            }
            else if (hcConn.Type == EntryType.ESlave)
            {
                // Stores the parent's UniqueId, or 0 when there is no parent, which is also the
                // value used for the master.
                uint parentSortPos = hcConn.Dst != null ? hcConn.Dst.UniqueId : 0;
                uint port = hcConn.TypeDataAsUint;
                uint memberIndex = this.GenNextGroupId(EntryType.EDisabled);
                // create group for hc-slave
                newTypeData = new uint[] { memberIndex, parentSortPos, port };
            }
            else if (hcConn.Type == EntryType.EDisabled)
            {
                // The old record must hold at least three numeric fields; its parent and port
                // fields are kept while the group id is renewed.
                uint[] data = hcConn.TypeDataAsUintArray;
                uint memberIndex = this.GenNextGroupId(EntryType.EDisabled);
                // modify group for hc-slave
                newTypeData = new uint[] { memberIndex, data[1], data[2] };
            }
            else if (hcConn.Type == EntryType.EHcSlave)
            {
                uint[] data = hcConn.TypeDataAsUintArray;
                uint memberIndex = this.GenNextGroupId(EntryType.EDisabled);
                // modify group for hc-slave
                newTypeData = new uint[] { memberIndex, data[1], data[2] };
            }
            else
            {
                return null;
            }
            // These are links from a group member to a slave outside the group, i.e. children
            // hanging below the group. More than one such child aborts.
            List<Entry> currentConnections = Entries.Where(e => subTree.Entries.All(e2 => e2 != e) && slaves.Any(s => s == e.Dst)).ToList();
            if (currentConnections.Count > 1)
            {
                return null;
            }
            // The outside child's parent becomes the group's exit slave; without an outside child,
            // the last listed slave is used.
            EcTreeDevice lastSlave = slaves[slaves.Count - 1];
            if (currentConnections.Count > 0)
            {
                lastSlave = currentConnections[0].Dst;
            }
            // Finds the outside children of the first or exit slave. For a group S1, S2 with
            // S2->S3, this finds S2->S3.
            List<Entry> firstAndLastConnections = Entries.Where(e => (e.Dst == lastSlave || e.Dst == firstSlave) && slaves.All(s => s != e.Src)).ToList();
            if (firstAndLastConnections.Count > 1)
            {
                return null;
            }
            EntryType oldType = hcConn.Type;
            string oldTypeData = hcConn.TypeData;
            // Changing hcConn changes the shared link in Entries and so detaches the group. The
            // head keeps firstSlave.Device as its placeholder parent.
            hcConn.Dst = firstSlave.Device;
            hcConn.Type = EntryType.EDisconnected;
            hcConn.TypeDataAsUintArray = newTypeData;
            // Zero forces SortedEntries to renumber on its next use.
            hcConn.SortPosition = 0;
            if (firstAndLastConnections.Count > 0)
            {
                // The outside child takes the group's place under the old parent; in the example,
                // S3 moves from S2 to S1's old parent.
                EcTreeDevice dstSlave = oldParent;
                if (parentPort2 == EcSlave.SlavePort.PortName.EPortUndef)
                {
                    // Looks for a free compatible port. With none, the head link's Dst, Type and
                    // TypeData are restored and null is returned.
                    parentPort2 = FindCompatiblePort(firstAndLastConnections[0].Src, dstSlave, true);
                    if (parentPort2 == EcSlave.SlavePort.PortName.EPortUndef)
                    {
                        hcConn.Dst = oldParent;
                        hcConn.Type = oldType;
                        hcConn.TypeData = oldTypeData;
                        return null;
                    }
                }
                Entry entry = firstAndLastConnections[0];
                entry.Dst = dstSlave;
                entry.TypeDataAsUint = PortNameToPort(parentPort2);
                // The moved link's type follows its new parent.
                entry.Type = IsDevice(dstSlave) ? EntryType.EMaster : EntryType.ESlave;
            }
            return subTree;
        }
        /// <summary>
        /// Builds a tree of the specified list of slaves, where each slave is a child of the previous slave.
        /// </summary>
        public static EcTree BuildSubTreeOfSingleSlaves(List<EcSlave> slaves)
        {
            // Builds a new, separate tree for the slaves in list order. The first becomes an
            // EDisconnected head with record {1, 0, 0}, and ESI sub-slaves are placed by
            // SubSlaveTree. Every other slave is attached to the nearest earlier slave that has a
            // free compatible output port. Returns null when sub-slave lookup fails, a regular
            // slave has no port A, or no earlier slave can take it; an empty list gives an empty
            // tree.
            if (Logger.InternalError.AssertArgument(slaves != null, "EcTree.BuildSubTreeOfSingleSlaves: slaves is null!"))
            {
                return null;
            }
            EcTree tree = new EcTree();
            if (slaves.Count == 0)
            {
                return tree;
            }
            // Create needs each parent's sub-slaves to follow it directly in the list.
            SubSlaveTree subSlaveTree = SubSlaveTree.Create(slaves);
            if (subSlaveTree == null)
            {
                return null;
            }
            // Counts sub-slaves since the last regular slave, so the parent search starts before
            // them. For P, s1, s2, Q with s1 and s2 sub-slaves of P, Q at index 3 starts at 3-1-2
            // = 0, which is P.
            int subSlaveOffset = 0;
            EcSlave prevSlave = slaves[0];
            foreach (EcSlave slave in slaves)
            {
                // no parent required
                if (prevSlave == slave)
                {
                    Entry entry = new Entry
                    {
                        Src = slave,
                        Dst = slaves[0].Device,
                        Type = EntryType.EDisconnected,
                        TypeDataAsUintArray = new uint[] { tree.GenNextGroupId(EntryType.EDisconnected), 0, 0 }
                    };
                    tree.Entries.Add(entry);
                    continue;
                }
                // sub-slave of previous slave
                if (subSlaveTree.IsSubSlave(slave))
                {
                    // prevSlave stays at the last regular slave, which AddSubSlave uses as the
                    // default parent.
                    subSlaveTree.AddSubSlave(prevSlave, slave, tree);
                    ++subSlaveOffset;
                    continue;
                }
                // no ethernet port (automatic tree generation not possible with this function)
                if (slave.Ports.FirstOrDefault(p => p.Name == EcSlave.SlavePort.PortName.EPortA) == null)
                {
                    return null;
                }
                EcSlave parentSlave = null;
                EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef;
                for (int i = ((slaves.IndexOf(slave) - 1) - subSlaveOffset); i >= 0; --i)
                {
                    // free is checked against the tree being built, so ports already used by
                    // earlier links in this tree are skipped.
                    EcSlave.SlavePort.PortName portName = tree.FindCompatiblePort(slave, slaves[i], true); //connect free ports first
                    if (portName == EcSlave.SlavePort.PortName.EPortUndef)
                    {
                        continue;
                    }
                    parentSlave = slaves[i];
                    parentPort = portName;
                    break;
                }
                if (parentSlave == null)
                {
                    return null;
                }
                // Add sets the type: a master-like parent gives EMaster, any other gives ESlave.
                tree.Add(parentSlave, slave, PortNameToPort(parentPort));
                prevSlave = slave;
                subSlaveOffset = 0;
            }
            return tree;
        }
        /// <summary>
        /// Stores in a tree each slave with its current parent.
        /// Returns null if one or more slaves could not be found in the current configuration.
        /// </summary>
        public EcTree ExtractSubTree(List<EcSlave> slaves)
        {
            // Copies the group's internal links. The first slave gets a fresh EDisconnected head
            // with record {1, 0, 0}. Each other slave needs a link whose parent is also in the
            // list, and that link is cloned, so edits to the result leave Entries alone.
            if (Logger.InternalError.AssertListArgument(slaves, "EcTree.ExtractSubTree: slaves is null!"))
            {
                return null;
            }
            EcTree tree = new EcTree();
            if (slaves.Count == 0)
            {
                return tree;
            }
            foreach (EcSlave slave in slaves)
            {
                // no parent required
                if (slaves[0] == slave)
                {
                    Entry entry = new Entry
                    {
                        Src = slave,
                        Dst = slaves[0].Device,
                        Type = EntryType.EDisconnected,
                        TypeDataAsUintArray = new uint[] { tree.GenNextGroupId(EntryType.EDisconnected), 0, 0 }
                    };
                    tree.Entries.Add(entry);
                    continue;
                }
                // A slave with no link, or whose parent lies outside the list, makes the whole
                // call return null.
                Entry conn = Entries.FirstOrDefault(e => e.Src == slave && slaves.Any(s2 => s2 == e.Dst));
                if (conn == null)
                {
                    return null;
                }
                tree.Add(conn.Clone() as Entry);
            }
            return tree;
        }
        /// <summary>
        /// Checks if the specified device is linked in another tree.
        /// </summary>
        public bool IsSubTreeMember(EcTreeDevice device, EntryType type)
        {
            // Walks every tree rooted at a link of the given type. The device counts as a member
            // when it is the child of any link in one, the root link included.
            foreach (Entry entry in Entries.Where(e => e.Type == type).ToList())
            {
                EcTree tree = BuildSubTree(entry);
                if (tree == null)
                {
                    continue;
                }
                if (tree.Entries.Any(s => s.Src == device))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Functions for EcTree Objects

        /// <summary>
        /// Builds a sub-tree of the current entries of the specified slaves.
        /// </summary>
        public EcTree BuildSubTree(List<EcSlave> slaves, bool allowMultipleParents = false)
        {
            // Gathers the first link of each listed slave; slaves without a link are left out.
            // These are the same Entry objects as in Entries, so callers that edit them edit this
            // tree.
            if (Logger.InternalError.AssertListArgument(slaves, "EcTree.BuildSubTree: slaves is null!"))
            {
                return null;
            }
            EcTree tree = new EcTree();
            foreach (EcSlave slave in slaves)
            {
                Entry conn = Entries.FirstOrDefault(e => e.Src == slave);
                if (conn != null)
                {
                    tree.Entries.Add(conn);
                }
            }
            // Reading SortedEntries renumbers the shared links when needed, so SortList on the
            // sub-tree sees positions from this whole tree.
            if (SortedEntries.Count > 0)
            {
                SortList(tree.Entries);
            }
            if (!allowMultipleParents)
            {
                // Only parents that are EcSlave and not in the list count. Two or more mean the
                // slaves are not one branch, and null is returned.
                int parentCount = 0;
                foreach (Entry entry in tree.Entries)
                {
                    EcSlave ecSlave = entry.Dst as EcSlave;
                    if (ecSlave != null && slaves.All(s => s != ecSlave))
                    {
                        ++parentCount;
                    }
                    if (parentCount > 1)
                    {
                        return null;
                    }
                }
            }
            return tree;
        }

        public EcTree BuildSubTree(Entry entry)
        {
            // Collects entry and every link below it, parent before children.
            EcTree subTree = new EcTree();
            CollectEntries(entry, subTree.Entries);
            return subTree;
        }

        private void CollectEntries(Entry entry, List<Entry> entries)
        {
            // Depth-first: children are found by matching their Dst to this link's Src, whatever
            // their type.
            entries.Add(entry);
            foreach (Entry child in Entries)
            {
                if (child.Dst != entry.Src)
                {
                    continue;
                }
                CollectEntries(child, entries);
            }
        }

        #endregion

        #region Auto-Connect Functions

        public bool GetPreviousParent(
            EcDevice device,
            List<EcSlave> slaves,
            out EcTreeDevice parentSlave,
            out EcSlave.SlavePort.PortName parentPort)
        {
            // Reads the stored parent back from the detached group's record. Returns false when
            // the group has no group link, or when the parent is missing, no longer a child of the
            // device, or disabled.
            parentSlave = null;
            parentPort = PortName.EPortUndef;
            EcTree subTree = BuildSubTree(slaves);
            if (subTree == null)
            {
                return false;
            }
            // The first grouped link in display order is the group's head.
            Entry entryToHc = subTree.SortedEntries.FirstOrDefault(e => e.Type == EntryType.EDisconnected || e.Type == EntryType.EHcSlave || e.Type == EntryType.EDisabled);
            if (entryToHc == null)
            {
                return false;
            }
            // data
            uint[] typeData = entryToHc.TypeDataAsUintArray;
            parentPort = (PortName)typeData[2]; //data stores base 10
            // Field 1 names the parent by UniqueId among device.Slaves; 0 means the master device
            // itself.
            parentSlave = typeData[1] != 0 ? device.Slaves.FirstOrDefault(s => s.UniqueId == typeData[1]) : device as EcTreeDevice;
            EcTreeDevice previousParent = parentSlave;
            // A master parent passes whenever it is non-null; the child and disabled checks apply
            // to slave parents only.
            if (parentSlave == null ||
                parentSlave is EcSlave && device.Children.All(c => c != previousParent) ||
                parentSlave is EcSlave && ((EcSlave)parentSlave).IsDisabled)
            {
                parentSlave = null;
                parentPort = PortName.EPortUndef;
                return false;
            }
            return true;
        }
        public bool AutoConnectSubTree(EcTreeDevice parentSlave, EcTree subTree, EcSlave.SlavePort.PortName parentPort = EcSlave.SlavePort.PortName.EPortUndef, EcTreeDevice parentSlave2 = null, EcSlave.SlavePort.PortName parentPort2 = PortName.EPortUndef)
        {
            // Reattaches a detached group. When no port is given, any compatible port of
            // parentSlave is picked; the step after that finds where the child already on that
            // port can go, and ConnectSubTree then applies both moves. Fails when the group has no
            // EDisconnected head or no port fits.
            if (Logger.InternalError.AssertArgument(subTree != null, "EcTree.AutoConnectSubTree: subTree is null!"))
            {
                return false;
            }
            Entry firstEntry = subTree.Entries.FirstOrDefault(e => e.Type == EntryType.EDisconnected);
            if (firstEntry == null)
            {
                return false;
            }
            EcSlave firstSlave = firstEntry.Src as EcSlave;
            if (parentPort == PortName.EPortUndef)
            {
                // default behavior: connect to free port
                parentPort = FindCompatiblePort(firstSlave, parentSlave, false);
                if (parentPort == PortName.EPortUndef)
                {
                    return false;
                }
            }
            // The search runs only when neither parentSlave2 nor parentPort2 was given.
            if (parentSlave2 == null && parentPort2 == PortName.EPortUndef && !FindCompatibleSlave(parentSlave, subTree, parentPort, out parentSlave2, out parentPort2))
            {
                return false;
            }
            return ConnectSubTree(parentSlave, subTree, parentPort, parentSlave2, parentPort2);
        }
        public bool FindCompatibleSlave(
            EcTreeDevice parentSlave,
            EcTree subTree,
            EcSlave.SlavePort.PortName parentPort,
            out EcTreeDevice parentSlave2,
            out EcSlave.SlavePort.PortName parentPort2)
        {
            // Decides where the child now on parentSlave's parentPort goes once the group takes
            // that port. For a master-like parent, every EMaster link counts as an occupant. With
            // no occupant it succeeds and leaves parentSlave2 null.
            parentSlave2 = null;
            parentPort2 = PortName.EPortUndef;
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcTree.FindCompatibleSlave(): parentSlave is null!"))
            {
                return false;
            }
            if (Logger.InternalError.AssertArgument(subTree != null, "EcTree.FindCompatibleSlave(): subTree is null!"))
            {
                return false;
            }
            if (Logger.InternalError.AssertArgument(parentPort != PortName.EPortUndef, "EcTree.FindCompatibleSlave(): parentPort is EPortUndef!"))
            {
                return false;
            }
            Entry firstEntry = subTree.Entries.FirstOrDefault(e => e.Type == EntryType.EDisconnected);
            if (firstEntry == null)
            {
                return false;
            }
            EcSlave firstSlave = firstEntry.Src as EcSlave;
            List<Entry> entries = subTree.SortedEntries;
            List<Entry> currentConnections = Entries.Where(e => IsDevice(parentSlave) ?
                    e.Type == EntryType.EMaster :
                    e.Dst == parentSlave && e.TypeDataAsUint == PortNameToPort(parentPort)).ToList();
            // no sub-slaves, no HC-slave
            if (currentConnections.Count == 0)
            {
                return true;
            }
            // The group's last link in display order is tried first as the new parent, then the
            // group's head slave.
            parentSlave2 = entries.Count > 0 ? entries[entries.Count - 1].Src : firstSlave;
            parentPort2 = FindCompatiblePort(currentConnections[0].Src, parentSlave2, false);
            if (parentPort2 == EcSlave.SlavePort.PortName.EPortUndef && entries.Count > 0)
            {
                // Failed with last sub-slave, try the first sub-slave instead
                parentSlave2 = firstSlave;
                parentPort2 = FindCompatiblePort(currentConnections[0].Src, parentSlave2, false);
                if (parentPort2 == EcSlave.SlavePort.PortName.EPortUndef)
                {
                    return false;
                }
            }
            return true;
        }
        public bool ConnectSubTree(
            EcTreeDevice parentSlave,
            EcTree subTree,
            EcSlave.SlavePort.PortName parentPort,
            EcTreeDevice parentSlave2,
            EcSlave.SlavePort.PortName parentPort2)
        {
            // Applies the move. The group's head link is pointed at parentSlave on parentPort, and
            // the former occupant of that port, if any, is pointed at parentSlave2 on parentPort2.
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcTree.ConnectSubTree(): parentSlave is null!"))
            {
                return false;
            }
            if (Logger.InternalError.AssertArgument(subTree != null, "EcTree.ConnectSubTree(): subTree is null!"))
            {
                return false;
            }
            if (Logger.InternalError.AssertArgument(parentPort != PortName.EPortUndef, "EcTree.ConnectSubTree(): parentPort is EPortUndef!"))
            {
                return false;
            }
            Entry firstEntry = subTree.Entries.FirstOrDefault(e => e.Type == EntryType.EDisconnected);
            if (firstEntry == null)
            {
                return false;
            }
            EcSlave firstSlave = firstEntry.Src as EcSlave;
            // Computed before the head is re-pointed, so the head link itself is not taken as the
            // occupant.
            List<Entry> currentConnections = Entries.Where(e => IsDevice(parentSlave) ?
                    e.Type == EntryType.EMaster :
                    e.Dst == parentSlave && e.TypeDataAsUint == PortNameToPort(parentPort)).ToList();
            // When the head slave has no link in this tree, the whole sub-tree is appended, and
            // its first entry is taken as the head.
            Entry entry = Entries.FirstOrDefault(e => e.Src == firstSlave);
            if (entry == null)
            {
                Entries.AddRange(subTree.Entries);
                entry = subTree.Entries[0];
            }
            entry.Dst = parentSlave;
            entry.Type = IsDevice(parentSlave) ? EntryType.EMaster : EntryType.ESlave;
            entry.TypeDataAsUint = PortNameToPort(parentPort);
            // set old parent of sub-slave as parent for HC-slave
            if (currentConnections.Count > 0)
            {
                if (Logger.InternalError.AssertArgument(currentConnections.Count == 1, "EcDevice.ConnectSubTree: currentConnections.Count != 1!"))
                {
                    return false;
                }
                Entry connToHc = currentConnections[0];
                connToHc.Dst = parentSlave2;
                connToHc.Type = IsDevice(parentSlave2) ? EntryType.EMaster : EntryType.ESlave;
                connToHc.TypeDataAsUint = PortNameToPort(parentPort2);
            }
            return true;
        }

        #endregion

        #region Functions for Generic Slaves

        public List<PortConnection> GetPossiblePortConnections(EcTreeDevice parentSlave, List<EcSlave> slaves, EcTree subTree, bool free)
        {
            // Lists, for each parent port that fits slaves[0], the ports that could take the child
            // already on it. These come from matching that child against slaves[0] in subTree and,
            // for groups, against the last slave in this tree. A free parent port gets a
            // connection with no outputs.
            if (Logger.InternalError.AssertListArgument(slaves, "EcTree.GetPossiblePortConnections(): slaves is null!"))
            {
                return null;
            }
            if (Logger.InternalError.AssertArgument(parentSlave != null, "EcTree.GetPossiblePortConnections(): parentSlave is null!"))
            {
                return null;
            }
            if (Logger.InternalError.AssertArgument(subTree != null, "EcTree.GetPossiblePortConnections(): subTree is null!"))
            {
                return null;
            }
            List<PortConnection> list = new List<PortConnection>();
            // Checked after the argument asserts: an empty list gives null, not an empty result.
            if (slaves.Count < 1)
            {
                return null;
            }
            foreach (EcSlave.SlavePort.PortName compatibleParentPort in GetCompatiblePorts(slaves[0], parentSlave, false).ToList())
            {
                PortConnection portConn = new PortConnection
                {
                    InputPort = new PortConnection.Port { Slave = parentSlave, PortName = compatibleParentPort }
                };
                // Port A leads to the parent's own parent, as GetConnectedSlave handles it.
                EcTreeDevice parentChildSlave = GetConnectedSlave(parentSlave, compatibleParentPort);
                if (parentChildSlave != null)
                {
                    // cannot have loop
                    if (parentChildSlave == slaves[0])
                    {
                        continue;
                    }
                    // For slaves with at most two ports, free is set for this and every later
                    // iteration, since the parameter itself is changed.
                    if (!free && slaves[0].Ports.Count <= 2)
                    {
                        free = true;
                    }
                    foreach (EcSlave.SlavePort.PortName compatibleChildPort in subTree.GetCompatiblePorts(parentChildSlave, slaves[0], free).ToList())
                    {
                        portConn.OutputPorts.Add(new PortConnection.Port { Slave = slaves[0], PortName = compatibleChildPort });
                    }
                    // set direct port conn. between both slaves
                    if (slaves.Count > 1)
                    {
                        foreach (EcSlave.SlavePort.PortName compatibleChildPort in GetCompatiblePorts(parentChildSlave, slaves[slaves.Count - 1], false).ToList())
                        {
                            portConn.OutputPorts.Add(new PortConnection.Port { Slave = slaves[slaves.Count - 1], PortName = compatibleChildPort });
                        }
                    }
                    // An occupied port with nowhere to move its child empties the whole result,
                    // dropping connections gathered for earlier ports.
                    if (portConn.OutputPorts.Count == 0)
                    {
                        return new List<PortConnection>();
                    }
                }
                list.Add(portConn);
            }
            return list;
        }
        public EcSlave.SlavePort.PortName FindCompatiblePort(EcTreeDevice src, EcTreeDevice dst, bool free)
        {
            // Takes the first match, i.e. the first fitting port in dst's port order, or
            // EPortUndef when none fits.
            List<EcSlave.SlavePort.PortName> compatiblePorts = GetCompatiblePorts(src, dst, free).ToList();
            if (compatiblePorts.Count > 0)
            {
                return compatiblePorts[0];
            }
            return EcSlave.SlavePort.PortName.EPortUndef;
        }
        public IEnumerable<EcSlave.SlavePort.PortName> GetCompatiblePorts(EcTreeDevice src, EcTreeDevice dst, bool free)
        {
            // Lists the ports of dst that src's port A can plug into. A master-like dst offers
            // only port B: none if src's input port is E-Bus typed per IsInputPortTypeEbus, and
            // none with free once any EMaster link exists. A slave dst offers each output port
            // whose type equals src's port A type. Other device kinds give none.
            if (src is EcSlave && IsDevice(dst))
            {
                if (((EcSlave)src).IsInputPortTypeEbus())
                {
                    return new List<PortName>();
                }
                // return an error if device ports are already in use
                if (free)
                {
                    if (Entries.Any(e => e.Type == EntryType.EMaster))
                    {
                        return new List<PortName>();
                    }
                }
                return new List<PortName> {PortName.EPortB}; //Device is connected with its own EPortB.
            }
            if (src is EcSlave && dst is EcSlave)
            {
                EcSlave sourceSlave = (EcSlave)src;
                EcSlave dstSlave = (EcSlave)dst;
                // EMaster links below dst are not counted as occupying its ports.
                List<EcTree.Entry> connections = Entries.Where(e => e.Dst == dstSlave && e.Type != EcTree.EntryType.EMaster).ToList();
                EcSlave.SlavePort upPort = sourceSlave.Ports.FirstOrDefault(p => p.Name == PortName.EPortA);
                if (upPort == null)
                {
                    return new List<PortName>();
                }
                List<EcSlave.SlavePort.PortName> compatiblePorts = new List<EcSlave.SlavePort.PortName>();
                foreach (EcSlave.SlavePort port in dstSlave.Ports)
                {
                    if (!port.IsOutput || port.Type != upPort.Type)
                    {
                        continue;
                    }
                    // return an error if ports are already in use
                    if (free && connections.Any(e => e.TypeDataAsUint == PortNameToPort(port.Name)))
                    {
                        continue;
                    }
                    compatiblePorts.Add(port.Name);
                }
                return compatiblePorts;
            }
            return new List<PortName>();
        }
        public EcSlave.SlavePort GetConnectedSlavePort(EcSlave parentSlave, EcSlave slave)
        {
            // Finds the port on parentSlave that leads to slave by reading the link's stored
            // number back through PortNameFromPort. For a master-like parent, the first EMaster or
            // EHcSlave link is used whatever slave is. Returns null when no link or no port of
            // that name exists.
            Entry connection = Entries.FirstOrDefault(e => IsDevice(parentSlave) ?
                    e.Type == EntryType.EMaster || e.Type == EntryType.EHcSlave :
                    e.Dst == parentSlave && e.Src == slave);
            if (connection == null)
            {
                return null;
            }
            // The cast between the two PortName enums is by value.
            EcSlave.SlavePort.PortName portName = (EcSlave.SlavePort.PortName)PortNameFromPort(connection.TypeDataAsUint);
            return parentSlave.Ports.FirstOrDefault(p => p.Name == portName);
        }
        public EcTreeDevice GetConnectedSlave(EcTreeDevice parentSlave, EcSlave.SlavePort.PortName parentPort)
        {
            // Returns the device on the far side of parentPort: port A leads up to the parent.
            // Other ports give the child stored on that port number; for a master-like parent this
            // is the first EMaster or EHcSlave link's child. Returns null when nothing is
            // connected.
            if (parentPort == PortName.EPortA)
            {
                // parent of parentSlave -> special
                return GetParentSlave(parentSlave);
            }
            List<Entry> list = Entries.Where(e => IsDevice(parentSlave)
                ? e.Type == EntryType.EMaster || e.Type == EntryType.EHcSlave 
                : e.Dst == parentSlave && e.TypeDataAsUint == PortNameToPort(parentPort)).ToList();
            if (list.Count == 0)
            {
                return null;
            }
            return list[0].Src;
        }
        public EcTreeDevice GetParentSlave(EcTreeDevice slave)
        {
            // The first link naming slave as child decides, so a second parent link is ignored.
            // Returns null when slave has no link.
            Entry connection = Entries.FirstOrDefault(e => e.Src == slave);
            if (connection == null)
            {
                return null;
            }
            return connection.Dst;
        }
        /// <summary>
        /// Gets the first slave.
        /// </summary>
        public EcTreeDevice GetFirstSlave()
        {
            // Takes the first EMaster link in list order, not display order.
            Entry connection = Entries.FirstOrDefault(e => e.Type == EntryType.EMaster);
            if (connection == null)
            {
                return null;
            }
            return connection.Src;
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Treats both the master (EcDevice) and a root slave as the top of the tree. Link types
        /// and port rules use this to tell master links from slave links.
        /// </summary>
        private static bool IsDevice(EcTreeDevice device)
        {
            if (device is EcDevice)
            {
                return true;
            }
            if (device is EcSlave && ((EcSlave)device).IsRootSlave)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// For each slave whose ENI device reports sub-slaves, holds the slaves that follow it in
        /// the input list as those sub-slaves, with each one's parent port and parent index.
        /// BuildSubTreeOfSingleSlaves uses it to place them.
        /// </summary>
        internal class SubSlaveTree
        {
            private readonly List<SubSlaveEntry> _slaves;

            private SubSlaveTree(List<SubSlaveEntry> slaves)
            {
                _slaves = slaves;
            }

            public static SubSlaveTree Create(List<EcSlave> slaves)
            {
                if (Logger.InternalError.AssertListArgument(slaves, "EcTree.Create(): slaves is null!"))
                {
                    return null;
                }
                List<SubSlaveEntry> list = new List<SubSlaveEntry>();
                foreach (EcSlave slave in slaves)
                {
                    List<Slave> ecEniSlaves;
                    List<Slave.SlavePort.PortName> slaveParentPorts;
                    List<int> slaveParentIndices;
                    // All lookups go through the first slave's device, and only slaves with valid
                    // ESI info are asked.
                    if (slave.EniSlave.IsEsiInfoValid && slaves[0].Device.EniDevice.GetSubSlaves(slave.EniSlave, false, out ecEniSlaves, out slaveParentPorts, out slaveParentIndices))
                    {
                        SubSlaveEntry entry = new SubSlaveEntry
                        {
                            SubSlavePorts = slaveParentPorts,
                            SubSlaveParents = slaveParentIndices,
                            SubSlaves = new List<EcSlave>()
                        };
                        // For a parent at index k with n sub-slaves, the slaves at k+1 through k+n
                        // are taken as them. If fewer remain in the list, Create returns null.
                        int index = slaves.IndexOf(slave);
                        for (int i = 0; i < ecEniSlaves.Count; i++)
                        {
                            if (slaves.Count <= index + i + 1)
                            {
                                return null;
                            }
                            entry.SubSlaves.Add(slaves[index + i + 1]);
                        }
                        list.Add(entry);
                    }
                }
                return new SubSlaveTree(list);
            }

            public bool IsSubSlave(EcSlave slave)
            {
                // True when slave is listed as a sub-slave of any parent.
                return _slaves.FirstOrDefault(subSlave => subSlave.SubSlaves.Any(s => s == slave)) != null;
            }
            /// <summary>
            /// Links slave into tree using its stored port. A parent index above 0 is a 1-based
            /// index into the same sub-slave list; otherwise, or when out of range, parentSlave is
            /// used. For example, with parents {0, 1} and ports {B, C}, the first sub-slave
            /// attaches to parentSlave on port 11 and the second to the first sub-slave on port 12.
            /// </summary>
            public void AddSubSlave(EcSlave parentSlave, EcSlave slave, EcTree tree)
            {
                SubSlaveEntry subSlaveEntry = _slaves.FirstOrDefault(subSlave => subSlave.SubSlaves.Any(s => s == slave));
                if (subSlaveEntry == null)
                {
                    return;
                }
                for (int i = 0; i < subSlaveEntry.SubSlaves.Count; ++i)
                {
                    if (subSlaveEntry.SubSlaves[i] != slave)
                    {
                        continue;
                    }
                    EcSlave segmentChild = subSlaveEntry.SubSlaves[i];
                    int parentIndex = subSlaveEntry.SubSlaveParents[i];
                    if (parentIndex > 0 && (parentIndex - 1) < subSlaveEntry.SubSlaves.Count)
                    {
                        parentSlave = subSlaveEntry.SubSlaves[parentIndex - 1];
                    }
                    tree.Add(parentSlave, segmentChild, PortNameToPort(subSlaveEntry.SubSlavePorts[i]));
                    return;
                }
            }

            /// <summary>
            /// Three lists indexed in parallel, one position per sub-slave.
            /// </summary>
            private class SubSlaveEntry
            {
                public List<EcSlave> SubSlaves { get; set; }
                public List<Slave.SlavePort.PortName> SubSlavePorts { get; set; }
                public List<int> SubSlaveParents { get; set; }
            }
        }

        #endregion
    }
}
