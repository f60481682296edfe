using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcResources;
using Logger = EcResources.Logger;

namespace EcEniEngine
{
    [CLSCompliant(false)]
    public class EcEniSlavePdo
    {
        /// <summary>
        /// EtherCAT Slave this PDO belongs to (ENI)
        /// </summary>
        public EcEniSlave Slave { get; private set; }

        /// <summary>
        /// List of all input and output PDO defined for this EtherCAT Slave (ENI)
        /// </summary>
        public ReadOnlyCollection<Pdo> Pdos
        {
            get
            {
                // Builds a fresh list on every read: inputs first, then outputs, so positions are
                // stable only until InputPdos or OutputPdos is reassigned. Callers that index into
                // it must not cache the index across Read or the write methods.
                var all = new List<Pdo>();
                all.AddRange(InputPdos);
                all.AddRange(OutputPdos);

                return all.AsReadOnly();
            }
        }

        /// <summary>
        /// List of input PDO defined for this EtherCAT Slave (ENI)
        /// </summary>
        public ReadOnlyCollection<Pdo> InputPdos { get; set; }

        /// <summary>
        /// List of output PDO defined for this EtherCAT Slave (ENI)
        /// </summary>
        public ReadOnlyCollection<Pdo> OutputPdos { get; set; }

        /// <summary>
        /// List of all Sync Managers of this
        /// </summary>
        public ReadOnlyCollection<SyncManager> SyncManagers { get; set; }

        /// <summary>
        /// List of all Sync Units of this
        /// </summary>
        public ReadOnlyCollection<SyncUnit> SyncUnits { get; set; }

        /// <summary>
        /// List of all FMMUs of this
        /// </summary>
        public ReadOnlyCollection<Fmmu> Fmmus { get; set; }


        /// <summary>
        /// Constructs used Slave PDOs with ENI configuration counterpart
        /// </summary>
        /// <param name="slave">Slave information from EtherCAT Slave Engine (ENI)</param>
        private EcEniSlavePdo(EcEniSlave slave)
        {
            this.Slave = slave;
            // Input and output start out sharing one empty read-only list; this is harmless
            // because a ReadOnlyCollection cannot be changed, and Read replaces both with separate
            // lists.
            var emptyPdos = new List<Pdo>().AsReadOnly();
            this.InputPdos = emptyPdos;
            this.OutputPdos = emptyPdos;
            this.SyncManagers = new List<SyncManager>().AsReadOnly();
            this.SyncUnits = new List<SyncUnit>().AsReadOnly();
            this.Fmmus = new List<Fmmu>().AsReadOnly();
        }

        /// <summary>
        /// Constructs PDO with ENI configuration counterpart
        /// </summary>
        /// <param name="slave">Slave information from EtherCAT Slave Engine (ENI)</param>
        /// <returns></returns>
        public static EcEniSlavePdo Create(EcEniSlave slave)
        {
            // AssertArgument returns true when the condition fails, so a null slave yields null
            // instead of an exception; callers must check the result.
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlavePdo: slave is null!"))
            {
                return null;
            }
            var pdo = new EcEniSlavePdo(slave);

            // Create Sync Managers
            if (slave.SlaveConfig.Information.SyncManagers != null)
            {
                var ecSyncManagers = new List<SyncManager>();
                foreach (var sm in slave.SlaveConfig.Information.SyncManagers)
                {
                    var newSm = new SyncManager()
                    {
                        Type = (ESyncManagerType)sm.Type,
                        DefaultSize = sm.DefaultSize,
                        MinSize = sm.MinSize,
                        MaxSize = sm.MaxSize,
                        Virtual = sm.Virtual,
                        StartAddress = sm.StartAddress
                    };
                    ecSyncManagers.Add(newSm);
                }
                pdo.SyncManagers = ecSyncManagers.AsReadOnly();
            }

            // Create Fmmus
            if (slave.SlaveConfig.Information.Fmmus != null)
            {
                var ecFmmus = new List<Fmmu>();
                foreach (var f in slave.SlaveConfig.Information.Fmmus)
                {
                    var newFmmu = new Fmmu()
                    {
                        Type = (EFmmuType) f.Type,
                        Sm = f.Sm,
                        Su = f.Su
                    };
                    ecFmmus.Add(newFmmu);
                }
                pdo.Fmmus = ecFmmus.AsReadOnly();
            }

            return pdo;
        }

        /// <summary>
        /// Class providing Item Interface to PDO
        /// </summary>
        public class ItemListPdo : EcListHelper.IItemList
        {
            #region Attributes
            /// <summary>
            /// List contains all PDO types of this Slave
            /// </summary>
            private readonly ReadOnlyCollection<Pdo> _list;
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs the PDOHelperClass to use the PDO with the Item Interface
            /// </summary>
            /// <param name="list">List contains all PDO types of this Slave</param>
            public ItemListPdo(ReadOnlyCollection<Pdo> list)
            {
                // Throws rather than returning null, so an ItemListPdo always wraps a non-null
                // list.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlavePdo.ItemListPdo: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }
                _list = list;
            }
            #endregion

            #region IItemList
            /// <summary>
            /// Returns element of the generic list which contains all PDO Mapping Names
            /// </summary>
            /// <param name="idx">Requested element of list</param>
            /// <returns>Result of query</returns>
            public EcListHelper.IItem Get(int idx)
            {
                // Indexes straight into the wrapped list, so an out-of-range idx throws
                // ArgumentOutOfRangeException.
                return (_list[idx]);
            }

            /// <summary>
            /// Returns size of the generic list which contains all PDO Mapping Names
            /// </summary>
            /// <returns>Size of list</returns>
            public int Size()
            {
                return (_list.Count);
            }
            #endregion
        }

        /// <summary>
        /// Class providing Item Interface to Sync Unit
        /// </summary>
        public class ItemListSyncUnit : EcListHelper.IItemList
        {
            #region Attributes
            /// <summary>
            /// List contains all Sync Units of this Slave
            /// </summary>
            private readonly ReadOnlyCollection<SyncUnit> _list;
            #endregion

            #region Constructors
            /// <summary>
            /// Constructs the SyncUnitHelperClass to use the Sync Unit with the Item Interface
            /// </summary>
            /// <param name="list">List contains all Sync Unit of this Slave</param>
            public ItemListSyncUnit(ReadOnlyCollection<SyncUnit> list)
            {
                // Throws rather than returning null, so an ItemListSyncUnit always wraps a
                // non-null list.
                if (Logger.InternalError.AssertListArgument(list, "EcEniSlavePdo.ItemListSyncUnit: list is null!"))
                {
                    throw new ArgumentNullException("list");
                }
                _list = list;
            }
            #endregion

            #region IItemList
            /// <summary>
            /// Returns element of the generic list which contains all Sync Units
            /// </summary>
            /// <param name="idx">Requested element of list</param>
            /// <returns>Result of query</returns>
            public EcListHelper.IItem Get(int idx)
            {
                return (_list[idx]);
            }

            /// <summary>
            /// Returns size of the generic list which contains all Sync Units
            /// </summary>
            /// <returns>Size of list</returns>
            public int Size()
            {
                return (_list.Count);
            }
            #endregion
        }

        /// <summary>
        /// PDO type
        /// </summary>
        public class Pdo : EcListHelper.IItem
        {
            #region Properties
            /// <summary>
            /// ENI information wrapped by this object
            /// </summary>
            public EcInfoPdo EcPdo
            {
                get
                {
                    // Throws InvalidCastException if EcPdoObject holds anything other than an
                    // EcInfoPdo; a null object gives null. PDOs created by hand stay null until
                    // Add assigns the ENI object.
                    return (EcInfoPdo) EcPdoObject;
                }
            }

            /// <summary>
            /// ENI information wrapped by this object
            /// </summary>
            public object EcPdoObject { get; set; }

            /// <summary>
            /// List of PDO Entries defined for this PDO
            /// </summary>
            public List<PdoEntry> PdoEntries { get; set; }

            /// <summary>
            /// List of excluded Sync Managers where this PDO cannot be assigned to
            /// </summary>
            public List<uint> ExcludedSm { get; set; }


            /// <summary>
            /// <para></para>(OM) Defines whether PDO can be changed and whether PDO entries
            /// can be added to or removed from the PDO mapping. * true: PDO and PDO entries cannot
            /// be changed* false: Flags programmer report not set - no information available
            /// </summary>
            public bool Fixed { get; set; }

            /// <summary>
            /// <para></para>(OM) Defines whether PDO entry shall be part of every PDO Mapping
            /// when an exclusion list is specified within the PDO. Note:  to ensure the functionality
            /// the referenced PDO Entries must belong to the same Pdo data type.* true: Mandatory PDO
            /// is not part of the exclusion list* false or not specified: Mandatory PDO is part of the
            /// exclusion list
            /// </summary>
            public bool? Mandatory { get; set; }

            /// <summary>
            /// <para></para>(OM) Denotes whether PDO is virtual PDO.* true: PDO is virtual PDO*
            /// false: PDO is no virtual PDO
            /// </summary>
            public bool? Virtual { get; set; }

            /// <summary>
            /// Sync Manager this PDO is assigned to
            /// </summary>
            public uint? Sm { get; set; }

            /// <summary>
            /// Sync Unit this PDO will be assigned
            /// </summary>
            public uint? Su { get; set; }

            /// <summary>
            /// PDO Index
            /// </summary>
            public uint Index { get; set; }

            /// <summary>
            /// PDO name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// List of excluded Entry indices where this PDO cannot be assigned to, AKA Excluded PDOs
            /// </summary>
            public List<uint> Excluded { get; set; }

            /// <summary>
            /// Length in bits
            /// </summary>
            public uint BitLen { get; set; }

            /// <summary>
            /// *true: PDO is output PDO*false: PDO is no output PDO
            /// </summary>
            public bool IsOutput { get; set; }

            /// <summary>
            /// Whether this object was generated by MDP
            /// </summary>
            public bool MdpGenerated { get; set; }

            /// <summary>
            /// Whether this PDO depends on the state of the target module slot attached
            /// </summary>
            public bool DependOnSlot { get; set; }

            /// <summary>
            /// Group (or Namespace) for grouping DependOnSlots.
            /// </summary>
            public bool DependOnSlotGroup { get; set; }

            /// <summary>
            /// *true: Oversampling applied on this PDO*false: No oversampling applied
            /// </summary>
            public bool Oversampling { get; set; }
            #endregion
            #region Constructors
            /// <summary>
            /// Constructs default PDO
            /// </summary>
            public Pdo()
            {
                this.PdoEntries = new List<PdoEntry>();
                this.Excluded = new List<uint>();
                this.ExcludedSm = new List<uint>();
            }
            #endregion

            #region IItem
            /// <summary>
            /// Create deep clone
            /// </summary>
            /// <returns>Cloned pdo object</returns>
            public Pdo Clone()
            {
                // MemberwiseClone copies only references; the lines below copy PdoEntries and
                // Excluded. ExcludedSm and EcPdoObject stay shared with the original, so changing
                // the ENI object through the clone also changes the original.
                var cloned = (Pdo)this.MemberwiseClone();
                // Each entry is cloned shallowly, so the clone's entries still point at the same
                // ENI entry objects.
                cloned.PdoEntries = this.PdoEntries.Select(pdoEntry => pdoEntry.Clone()).ToList();
                cloned.Excluded = new List<uint>(this.Excluded);
                return cloned;
            }

            /// <summary>
            /// Returns string representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public string ToListItem()
            {
                // Index is printed as at least four hex digits, e.g. Index 0x1A00 gives "0x1A00
                // [IN]" when IsOutput is false.
                return  $"0x{Index:X4} [{(IsOutput ? "OUT" : "IN")}]";
            }

            /// <summary>
            /// Returns a hash value representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public int ToHashItem()
            {
                // The hash comes from a plain concatenation with no separators, so different field
                // splits can give the same string, e.g. Sm 1 with Su 23 and Sm 12 with Su 3 both
                // add "123". It is a change indicator, not a unique key. Oversampling,
                // DependOnSlot and the ENI object are not included.
                return (
                    "" +
                    PdoEntries.Aggregate("", (c, e) => c + e.ToHashItem()) +
                    (this.ExcludedSm == null
                        ? ""
                        : this.ExcludedSm.Aggregate("", (c, e) => c + e)) +
                    this.Fixed +
                    (!Mandatory.HasValue ? "" : this.Mandatory.ToString()) +
                    (!this.Virtual.HasValue ? "" : this.Virtual.ToString()) +
                    (!this.Sm.HasValue ? "" : this.Sm.ToString()) +
                    (!this.Su.HasValue ? "" : this.Su.ToString()) +
                    this.Index +
                    (String.IsNullOrEmpty(this.Name) ? "" : this.Name) +
                    (this.Excluded == null ? "" : this.Excluded.Aggregate("", (c, e) => c + e)) +
                    this.BitLen +
                    this.IsOutput +
                    this.MdpGenerated
                    ).GetHashCode();
            }

            /// <summary>
            /// Returns index and name of this PDO
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Uses "---" when Name is null; an empty name prints as empty.
                return $"0x{Index:X4}: {Name ?? "---"}";
            }
            #endregion
        }

        /// <summary>
        /// PDO Entry definition inside a PDO. It is referencing a process variable (data)
        /// </summary>
        public class PdoEntry : EcListHelper.IItem
        {
            #region Properties
            /// <summary>
            /// ENI information wrapped by this object
            /// </summary>
            internal EcInfoPdoEntry EcPdoEntry
            {
                get
                {
                    // Throws InvalidCastException for a non-EcInfoPdoEntry object; null stays
                    // null, which Write treats as "create a new ENI entry".
                    return (EcInfoPdoEntry)EcPdoEntryObject;
                }
            }

            /// <summary>
            /// ENI information wrapped by this object
            /// </summary>
            public object EcPdoEntryObject { get; set; }

            /// <summary>
            /// Name of entry
            /// </summary>
            public string Name
            {
                get;
                set;
            }

            /// <summary>
            /// <para></para>(OM) Specifies the name of a process variable that is positioned at
            /// this point within the Slave process data image.
            /// </summary>
            public string CustomProcessVariableName { get; set; }

            /// <summary>
            /// <para></para>(OM) PDO Entry index into dictionary and other related information
            /// like comment.
            /// </summary>
            public uint Index { get; set; }

            /// <summary>
            /// <para></para>(OC) Specifies the subindex within the Index, from which this field
            /// is transferred.
            /// </summary>
            public uint? Subindex { get; set; }

            /// <summary>
            /// <para></para>(OM) Designates the length of the PDO entry (in bit). Specified
            /// decimal, in case of complex data types (e.g. ARRAY or RECORD) with dynamic length, value
            /// declaration
            /// </summary>
            public uint BitLen { get; set; }

            /// <summary>
            /// <para></para>Optional comment can be generated. This attribute can be a name given
            /// in the dictionary or an additional information from the supplier of the slave.
            /// </summary>
            public string Comment { get; set; }

            /// <summary>
            /// Datatype of entry; This attribute can be generated from ESI when dictionary is read
            /// and that was not defined before.
            /// </summary>
            public string Datatype { get; set; }

            /// <summary>
            /// Defines whether data is swaped or not
            /// </summary>
            public ESwapDataType SwapData { get; set; }

            /// <summary>
            /// Name of target process image as link for slaves as root object
            /// </summary>
            public string RootVarName { get; set; }

            /// <summary>
            /// Sorting order of PDO entry
            /// </summary>
            public uint SortingOrder { get; set; }


            /// <summary>
            /// Whether this PDO depends on the state of the target module slot attached
            /// </summary>
            public bool DependOnSlot { get; set; }

            /// <summary>
            /// Group (or Namespace) for grouping DependOnSlots.
            /// </summary>
            public bool DependOnSlotGroup { get; set; }
            #endregion

            #region IItem
            /// <summary>
            /// Create deep clone
            /// </summary>
            /// <returns>Cloned pdo object</returns>
            public PdoEntry Clone()
            {
                // Shallow copy: the clone shares EcPdoEntryObject, so Write on the clone updates
                // the same ENI entry as the original.
                return (PdoEntry)this.MemberwiseClone();
            }

            /// <summary>
            /// Returns string representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public string ToListItem()
            {
                // The subindex uses the decimal format D4 even though it follows "0x", e.g. Index
                // 0x6000 and Subindex 17 give "0x6000-0x0017". A null subindex is shown as 0.
                return $"0x{Index:X4}-0x{Subindex ?? 0:D4}";
            }

            /// <summary>
            /// Returns a hash value representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public int ToHashItem()
            {
                return (
                    "" +
                    (String.IsNullOrEmpty(this.Name) ? "" : this.Name) +
                    (String.IsNullOrEmpty(this.CustomProcessVariableName)
                        ? ""
                        : this.CustomProcessVariableName) +
                    this.Index +
                    (this.Subindex ?? uint.MaxValue) +
                    this.BitLen +
                    (String.IsNullOrEmpty(this.Comment) ? "" : this.Comment) +
                    this.Datatype +
                    this.SwapData +
                    (String.IsNullOrEmpty(this.RootVarName)
                        ? ""
                        : this.RootVarName) +
                    this.SortingOrder).GetHashCode();
            }

            /// <summary>
            /// Returns index, subindex and name of this PDO entry
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Index is hex and the subindex decimal with two digits, e.g. 0x7010 with subindex
                // 3 gives "0x7010:03: name".
                return $"0x{Index:X4}:{Subindex ?? 0:D2}: {Name ?? "---"}";
            }
            #endregion
        }

        /// <summary>
        ///     (C) Additional Terms: IEC state machine: BOOT, SAFEOP, OP, INIT (standardized) OP:
        ///     Mailbox In, Mailbox Out, (Watch Dog 0)
        /// </summary>
        public class SyncManager
        {
            #region Properties
            /// <summary>
            /// <para></para>(OO) Denotes the type of the Sync Manager
            /// </summary>
            public ESyncManagerType Type { get; set; }

            /// <summary>
            /// <para></para>(OO) Denotes the default/standard size in byte
            /// </summary>
            public uint? DefaultSize { get; set; }

            /// <summary>
            /// <para></para>(OO) Denotes the minimum size in byte
            /// </summary>
            public uint? MinSize { get; set; }

            /// <summary>
            /// <para></para>(OO) Denotes the maximum size in byte
            /// </summary>
            public uint? MaxSize { get; set; }

            /// <summary>
            /// <para></para>(OM) Denotes whether Sync Manager is virtual Sync Manager.
            /// </summary>
            public bool? Virtual { get; set; }

            /// <summary>
            /// <para></para>(OM) Denotes the physical start address of the Sync Manager.
            /// </summary>
            public uint StartAddress { get; set; }
            #endregion
        }

        /// <summary>
        /// Class providing Item Interface to Sync Unit
        /// </summary>
        public class SyncUnit : EcListHelper.IItem
        {
            /// <summary>
            /// Index of this Sync Unit
            /// </summary>
            public int Idx { get; set; }

            /// <summary>
            /// ENI configuration wrapped object for this Sync Unit
            /// </summary>
            internal EcInfoSyncUnit EcSyncUnit { get; set; }

            /// <summary>
            /// Content of Sync Container
            /// </summary>
            public string Content { get; set; }

            /// <summary>
            /// Position where frame is getting inserted
            /// </summary>
            public uint CyclicTaskIdx { get; set; }

            /// <summary>
            /// Returns string representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public string ToListItem()
            {
                // Idx is printed as hex, so Sync Unit 10 shows as "0x000A".
                return $"0x{Idx:X4}";
            }

            /// <summary>
            /// Returns a hash value representing this PDO
            /// </summary>
            /// <returns>String representing the object</returns>
            public int ToHashItem()
            {
                // The hash joins Idx, CyclicTaskIdx and Content without separators, so Idx 1 with
                // task 23 and Idx 12 with task 3 collide.
                return (
                        "" +
                        (Idx) +
                        (CyclicTaskIdx) +
                        (String.IsNullOrEmpty(Content) ? "" : Content)
                    ).GetHashCode();
            }
        }

        /// <summary>
        /// <para></para>(C) Specifies a Fieldbus Memory Management Unit that maps a logical address space to a physical memory of a slave. <para></para><para></para>Defines the mapping between logical address range (bit/byte) and 
        ///     slave physical address range (bit/byte)
        /// </summary>
        public class Fmmu
        {
            /// <summary>
            /// <para></para>(O) Specifies the usage/mapping order of the fieldbus memory within the Slave. See also explanation of EcInfoFmmuType for a list of possible values * Outputs: FMMU configures memory block for Outputs
            /// (physical memory -&gt; logical memory)* Inputs: FMMU configures memory block for Inputs
            /// (logical memory -&gt; physical memory)* MBoxState: FMMU configures memory block for Mailbox
            /// state (physical memory -&gt; logical memory)* EcFmmuType.Non assigned: Internal FMMU
            /// without PDI aware mapping
            /// </summary>
            public EFmmuType Type { get; set; }

            /// <summary>
            /// <para></para>(O) Links a PDO or a primitive type mapping with a Sync Manager which
            /// shall be used for the data transfer. In case of a PDO mapping the value specifies the Sync
            /// Manager which will be responsible of the data transfer defined/mapped within the referenced
            /// PDO (PDO Mapping) (output: interface - &gt; EtherCAT)(input: EtherCAT - &gt; interface)
            /// </summary>
            public uint? Sm { get; set; }

            /// <summary>
            /// <para></para>(O) Defines the internal (not PDI aware) mapping of the bit, byte
            /// or WORD alignment in the Slave. In case of a PDO mapping the value specifies the Sync Unit
            /// which is responsible of the data transfer defined/mapped within the referenced PDO (PDO Mapping)
            /// </summary>
            public uint? Su { get; set; }
        }


        /// <summary>
        /// Defines which memory area will be used in the Fieldbus Memory Management Unit mapping
        /// </summary>
        public enum EFmmuType
        {
            /// <summary>
            /// Un-initialized, unused or unbound
            /// </summary>
            EUndefined = 0,
            /// <summary>
            /// Settips are configurated by EtherCAT Master, but accessable into the node by application
            /// </summary>
            EOutputs = 1,
            /// <summary>
            /// Ticks are configurated from node into EtherCAT Master
            /// </summary>
            EInputs,
            /// <summary>
            /// Status of mailbox
            /// </summary>
            EMboxstate
        }

        /// <summary>
        /// Defines whether data is swaped before or behind
        /// </summary>
        public enum ESwapDataType
        {
            /// <summary>
            /// Nothing
            /// </summary>
            ENoSwap,
            /// <summary>
            /// Swap high byte with low byte
            /// </summary>
            ESwapHbLb,
            /// <summary>
            /// Swap high word with low word
            /// </summary>
            ESwapHwLw,
            /// <summary>
            /// Swap both 
            /// </summary>
            ESwapBoth
        };

        /// <summary>
        /// Defines the purpose of a sync manager
        /// </summary>
        public enum ESyncManagerType
        {
            /// <summary>
            /// Unspecific
            /// </summary>
            EUndefined = 0,
            /// <summary>
            /// Out bound mailbox pipe
            /// </summary>
            EMboxOut = 1,
            /// <summary>
            /// In bound mailbox pipe
            /// </summary>
            EMboxIn = 2,
            /// <summary>
            /// Settips are configurated by EtherCAT Master, but accessable into the node by application
            /// </summary>
            EOutputs = 3,
            /// <summary>
            /// Ticks are configurated from node into EtherCAT Master
            /// </summary>
            EInputs = 4
        }

        /// <summary>
        /// Creates (and reads) the current ENI PDOs of the slave
        /// </summary>
        public void Read()
        {
            // Input and output lists are rebuilt from Settings, which replaces every Pdo wrapper.
            // References held from before Read no longer match by identity in FindPdo or
            // IsOutputPdo.
            this.InputPdos = this.ReadPdos(false);
            this.OutputPdos = this.ReadPdos(true);

            // When the ENI has no Sync Units, the previous SyncUnits collection is kept and not
            // cleared.
            if (Slave.SlaveConfig.Information.SyncUnits != null)
            {
                var ecSyncUnits = new List<SyncUnit>();
                foreach (var su in Slave.SlaveConfig.Information.SyncUnits)
                {
                    var syncUnit = new SyncUnit()
                    {
                        Idx = this.Slave.SlaveConfig.Information.SyncUnits.IndexOf(su),
                        EcSyncUnit = su,
                        Content = su.Content,
                        CyclicTaskIdx = su.CyclicTaskIdx
                    };
                    ecSyncUnits.Add(syncUnit);
                }
                this.SyncUnits = ecSyncUnits.AsReadOnly();
            }
        }

        /// <summary>
        /// Finds a PDO by its Pdo Index in SM (Input or Output SM) in FMMU CoE (Not UploadSDO)
        /// </summary>
        /// <param name="pdoIndex">Index of PDO to find</param>
        /// <param name="isOutput">Specifies the number is input or output</param>
        /// <returns>The found Pdo; or when not found null</returns>
        public Pdo FindPdo(uint pdoIndex, bool isOutput)
        {
            // Returns the first match, so duplicate indices within one direction hide the later
            // PDO.
            foreach (var pdo in isOutput ? this.OutputPdos : this.InputPdos)
            {
                if (pdo.Index == pdoIndex)
                {
                    return pdo;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the ENI Pdo based on ENI PDO object
        /// </summary>
        /// <param name="infoPdo">ENI object to find</param>
        /// <param name="isOutput">Specifies whether the input or output PDO is searched</param>
        /// <returns>EcEniSlave.PDO or NULL when nothing has been found</returns>
        internal Pdo FindPdo(EcInfoPdo infoPdo, bool isOutput)
        {
            foreach (var pdo in isOutput ? this.OutputPdos : this.InputPdos)
            {
                // Compares by reference to the ENI object, so it finds only wrappers built from
                // that exact instance.
                if (pdo.EcPdo == infoPdo)
                {
                    return pdo;
                }
            }
            return null;
        }

        /// <summary>
        /// Find a Pdo Entry by ENI storeage and PDO
        /// </summary>
        /// <param name="infoPdo">ENI PDO of the Pdo Entry</param>
        /// <param name="infoPdoEntry">ENI Pdo Entry to find</param>
        /// <param name="isOutput">Whether the PDO is output or input PDO</param>
        /// <returns></returns>
        internal PdoEntry FindPdoEntry(EcInfoPdo infoPdo, EcInfoPdoEntry infoPdoEntry, bool isOutput)
        {
            // The entry is searched only inside the PDO found by ENI reference; an unknown PDO
            // gives null even if the entry exists elsewhere.
            var refPdo = FindPdo(infoPdo, isOutput);
            if (refPdo == null )
            {
                return null;
            }
            // Reference match is tried first across all entries; only then does it fall back to
            // Index and Subindex, so an identical reference wins over an earlier entry with equal
            // keys.
            foreach (var pdoEntry in refPdo.PdoEntries)
            {
                if (pdoEntry.EcPdoEntry == infoPdoEntry)
                {
                    return pdoEntry;
                }
            }
            foreach (var pdoEntry in refPdo.PdoEntries)
            {
                // Nullable comparison: a null subindex matches only another null, not 0.
                if (pdoEntry.Index == infoPdoEntry.Index && pdoEntry.Subindex == infoPdoEntry.Subindex)
                {
                    return pdoEntry;
                }
            }
            return null;
        }

        /// <summary>
        /// The ENI type decides when an ENI object is attached; only wrappers without one are
        /// checked by reference against OutputPdos. Pdo.IsOutput is not consulted.
        /// </summary>
        public bool IsOutputPdo(Pdo pdo)
        {
            if (pdo.EcPdo != null)
            {
                return pdo.EcPdo.Type == EcPdoType.EOutput;
            }

            foreach (var outputPdo in this.OutputPdos)
            {
                if (outputPdo == pdo)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the positions of Sync Managers whose type fits the PDO direction, minus the ones
        /// in ExcludedSm. The position counts every entry, including null and other types, e.g.
        /// Sync Managers of types MboxOut, MboxIn, Outputs, Inputs give [3] for an input PDO.
        /// </summary>
        public List<uint> GetSyncManagersOfPdo(Pdo pdo)
        {
            var type = IsOutputPdo(pdo) ? ESyncManagerType.EOutputs : ESyncManagerType.EInputs;
            uint i = 0;
            var syncManagers = new List<uint>();
            foreach (var sm in this.SyncManagers)
            {
                if (sm != null && sm.Type == type)
                {
                    // ExcludedSm must not be null here; ConvertPdo copies it straight from the ENI
                    // PDO.
                    if (pdo.ExcludedSm.All(excludedSm => i != excludedSm))
                    {
                        syncManagers.Add(i);
                    }
                }
                // Incremented for every entry, so the returned numbers are indices into
                // SyncManagers and not counts of matching managers.
                i++;
            }
            return syncManagers;
        }

        /// <summary>
        /// Reads the PDOs from ENI file into object
        /// </summary>
        /// <param name="isOutput">Specify the number is input or output</param>
        private ReadOnlyCollection<Pdo> ReadPdos(bool isOutput)
        {
            var pdos = new List<Pdo>();
            // Reads from Settings, while Add, Delete and ClearPdos may write to Information for
            // MDP or imported safety slaves, so Read may not reflect those changes.
            var refList = isOutput ? Slave.SlaveConfig.Settings.OutputPdos : Slave.SlaveConfig.Settings.InputPdos;
            if (refList == null)
            {
                return (pdos.AsReadOnly());
            }

            foreach (var ecPdo in refList)
            {
                var pdo = ConvertPdo(ecPdo, isOutput);

                pdos.Add(pdo);
            }

            return pdos.AsReadOnly();
        }

        /// <summary>
        /// Creates a Pdo with Pdo entries and adds them to ENI
        /// </summary>
        /// <param name="pdo">Pdo to write into ENI</param>
        /// <param name="excluded">List of PDO excluded of this PDO (AKA Excluded PDOs)</param>
        /// <param name="pdoEntries">List of Pdo Entries for Pdo</param>
        /// <param name="isOutput">Create the Output (True) or Input (False) PDO element of ENI</param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns>Success</returns>
        public bool Add(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool isOutput, bool skipUpdateDependencies = false)
        {
            // The Sync Unit is taken from the slave's Sync Manager mapping; if none is found the
            // ENI PDO keeps its default Su. Write later overwrites Su with pdo.Su anyway.
            var newPdo = new EcInfoPdo(isOutput ? EcPdoType.EOutput : EcPdoType.EInput);
            if (pdo.Sm.HasValue)
            {
                var su = this.Slave.SlaveConfig.Information.GetSyncUnitForSm(pdo.Sm.Value);
                if (su.HasValue)
                {
                    newPdo.Su = su;
                }
            }
            // Attaching the ENI object first is required: Write returns false when EcPdo is null.
            pdo.EcPdoObject = newPdo;

            List<EcInfoPdo> refList = isOutput ? this.Slave.SlaveConfig.Settings.OutputPdos : this.Slave.SlaveConfig.Settings.InputPdos;
            // Imported safety slaves and MDP slaves keep their PDOs in Information instead of
            // Settings, so the new ENI PDO goes there.
            if (this.Slave.SlaveConfig.Settings.IsImportedSafetySlave || this.Slave.IsSupported(EcEniSlave.EFeature.EMdp))
            {
                refList = isOutput ? this.Slave.SlaveConfig.Information.OutputPdos : this.Slave.SlaveConfig.Information.InputPdos;
            }

            // The ENI PDO is added before Write fills it, so it sits in the list with default
            // values if Write fails. The wrapper lists InputPdos and OutputPdos are not updated
            // until Read is called.
            refList.Add(pdo.EcPdo);
            return (this.Write(pdo, excluded, pdoEntries, skipUpdateDependencies));
        }

        /// <summary>
        /// Deletes PDO from Slave
        /// </summary>
        /// <param name="pdo">Pdo to delete</param>
        public bool Delete(Pdo pdo)
        {
            // Direction comes from IsOutputPdo, not from pdo.IsOutput; the list choice mirrors Add
            // so a PDO is removed from where it was added.
            var refList = this.IsOutputPdo(pdo) ? this.Slave.SlaveConfig.Settings.OutputPdos : this.Slave.SlaveConfig.Settings.InputPdos;
            if (this.Slave.SlaveConfig.Settings.IsImportedSafetySlave || this.Slave.IsSupported(EcEniSlave.EFeature.EMdp))
            {
                refList =
                   this.IsOutputPdo(pdo) ? this.Slave.SlaveConfig.Information.OutputPdos : this.Slave.SlaveConfig.Information.InputPdos;
            }

            // Matches by index only, so with duplicate indices the first ENI PDO is removed, not
            // necessarily the one this wrapper holds.
            var ecPdo = refList.FirstOrDefault(p => p.Index == pdo.Index);
            if (ecPdo == null)
            {
                return (false);
            }

            // Only the ENI list changes; InputPdos, OutputPdos and Pdos keep the wrapper until
            // Read runs again.
            refList.Remove(ecPdo);

            this.Slave.Device.UpdateDependencies();

            return (true);
        }

        /// <summary>
        /// Update or create PDO with Pdo enries into ENI
        /// </summary>
        /// <param name="pdo">Pdo to write</param>
        /// <param name="excluded">List of excluded (Excluded PDOs) PDOs</param>
        /// <param name="pdoEntries">List of Pdo Entries</param>
        /// <param name="skipUpdateDependencies">Skip Verify to update network depending components (not applicable)</param>
        /// <returns>Success</returns>
        public bool Write(Pdo pdo, List<uint> excluded, List<PdoEntry> pdoEntries, bool skipUpdateDependencies = false)
        {
            // A PDO never added to the ENI cannot be written; use Add for new PDOs.
            if (pdo.EcPdo == null)
            {
                return false;
            }
            var ecPdo = pdo.EcPdo;
            ecPdo.Fixed = pdo.Fixed;
            ecPdo.Mandatory = pdo.Mandatory;
            ecPdo.Virtual = pdo.Virtual;
            ecPdo.Index = pdo.Index;
            ecPdo.Name = pdo.Name;
            ecPdo.Sm = pdo.Sm;
            ecPdo.Su = pdo.Su;
            // Assigning a Sync Manager may switch it on, which itself can update dependencies
            // before the update below.
            if (pdo.Sm != null)
            {
                EnableUsedSyncManager(pdo);
            }

            // A null excluded list means "keep the current excludes"; an empty list clears them.
            if (excluded != null && ecPdo.Exclude != null)
            {
                // Add Excluded Indices to Pdo
                ecPdo.Exclude.Clear();
                foreach (var exclude in excluded)
                {
                    ecPdo.Exclude.Add(new EcInfoPdoExclude()
                    {
                        Index = exclude
                    });
                }
            }


            // A null pdoEntries list keeps the existing ENI entries unchanged; an empty list
            // removes them all.
            if (ecPdo.PdoEntries != null && pdoEntries != null)
            {
                // Add Pdo entries to Pdo
                ecPdo.PdoEntries.Clear();
                foreach (var pe in pdoEntries)
                {
                    // Existing ENI entries are reused and updated in place, so a shared entry
                    // between clones changes for both.
                    var ecPdoEntry = pe.EcPdoEntry ?? new EcInfoPdoEntry();
                    ecPdoEntry.Name = pe.Name;
                    ecPdoEntry.CustomProcessVariableName = pe.CustomProcessVariableName;
                    ecPdoEntry.Index = pe.Index;
                    var set = false;
                    // A new or subindex-less ENI entry with subindex 0 keeps a null subindex when
                    // no data type is given, so gaps without a type are written without a
                    // subindex. Otherwise the wrapper's subindex is copied, null included.
                    if ( ecPdoEntry.Subindex == null )
                    {
                        if (pe.Subindex == 0)
                        {
                            ecPdoEntry.Subindex = pe.Datatype == null ? (uint?)null : pe.Subindex;
                            set = true;
                        }
                    }
                    if ( !set )
                    {
                        ecPdoEntry.Subindex = pe.Subindex;
                    }
                    ecPdoEntry.BitLen = pe.BitLen;
                    ecPdoEntry.Datatype = pe.Datatype;
                    ecPdoEntry.SwapData = (EcPdoEntrySwapDataType) pe.SwapData;
                    // Empty comments are stored as null so they are left out of the ENI.
                    ecPdoEntry.Comment = String.IsNullOrEmpty(pe.Comment) ? null : pe.Comment;
                    ecPdoEntry.RootVarName = pe.RootVarName;
                    ecPdoEntry.SortingOrder = pe.SortingOrder;

                    ecPdo.PdoEntries.Add(ecPdoEntry);
                }

                // The virtual flag changes only when the entry count changes compared to
                // pdo.PdoEntries. The wrapper list is not updated here, so with MovePdoEntry the
                // counts match and Virtual stays as set above.
                if (pdo.PdoEntries.Count != pdoEntries.Count)
                {
                    // Need to set or remove the Virtual Flag
                    if (pdoEntries.Count == 0)
                    {
                        if ( ecPdo.Virtual == null || !ecPdo.Virtual.Value )
                        {
                            ecPdo.Virtual = true;
                        }
                    }
                    else
                    {
                        if (ecPdo.Virtual != null && ecPdo.Virtual.Value)
                        {
                            ecPdo.Virtual = null;
                        }
                    }
                }
            }
            // Bit length is recalculated from the ENI entries; pdo.BitLen on the wrapper stays
            // unchanged.
            ecPdo.CalcBitLen();
            if (skipUpdateDependencies == false)
            {
                this.Slave.Device.UpdateDependencies();
            }

            return true;
        }

        /// <summary>
        /// Write or Create new PDOs into ENI
        /// </summary>
        /// <param name="pdoList">List of PDOs</param>
        /// <param name="pdoExcluded">List of Excluded PDOs of every single Pdo</param>
        /// <param name="pdoEntries">List of PDO Entries of every single Pdo</param>
        /// <param name="isOutput">Selects creation of input or output PDOs of ENI</param>
        /// <returns>Success</returns>
        public bool WritePdos(List<Pdo> pdoList, Dictionary<Pdo, List<uint>> pdoExcluded, Dictionary<Pdo, List<PdoEntry>> pdoEntries, bool isOutput)
        {
            // Default PDOs
            var emptyPdos = pdoList.Where(p => p.EcPdo == null).ToList();
            var existingPdos = pdoList.Where(p => p.EcPdo != null).ToList();


            // Delete all Pdos which are about to be added again or which are not in the list
            foreach (var pdo in (isOutput ? this.OutputPdos : this.InputPdos))
            {
                // Both sides must have the same direction for an index to match. A PDO is
                // deleted when it will be re-added or when its index is no longer in pdoList.
                if (emptyPdos.Any(p => p.Index == pdo.Index && p.IsOutput == pdo.IsOutput) ||
                    pdoList.Any(p => p.Index == pdo.Index && p.IsOutput == pdo.IsOutput) == false)
                {
                    // Deleting stops at the first failure, leaving earlier deletions applied; no
                    // rollback happens.
                    if (this.Delete(pdo) == false)
                    {
                        return false;
                    }
                }
            }

            // The enumerated collection is the wrapper list, which Delete does not modify, so
            // iterating it while deleting is allowed.
            this.Slave.Device.VerifyUpdateDependencies();

            // Add all new Pdos
            foreach (var pdo in emptyPdos)
            {
                // Do not override already existing Pdos
                if (this.Pdos.Any(p => p.Index == pdo.Index && p.IsOutput && pdo.IsOutput))
                {
                    return false;
                }

                List<uint> excluded = null;
                if (pdoExcluded != null && pdoExcluded.ContainsKey(pdo))
                {
                    excluded = pdoExcluded[pdo];
                }

                List<PdoEntry> entries = null;
                if (pdoEntries != null && pdoEntries.ContainsKey(pdo))
                {
                    entries = pdoEntries[pdo];
                }

                // Add runs its own dependency update per PDO because skipUpdateDependencies stays
                // false here.
                if (this.Add(pdo, excluded, entries, isOutput) == false)
                {
                    return false;
                }
            }

            this.Slave.Device.VerifyUpdateDependencies();
            
            // Update all already existing Pdos
            foreach (var pdo in existingPdos)
            {
                List<uint> excluded = null;
                if (pdoExcluded != null && pdoExcluded.ContainsKey(pdo))
                {
                    excluded = pdoExcluded[pdo];
                }

                List<PdoEntry> entries = null;
                if (pdoEntries != null && pdoEntries.ContainsKey(pdo))
                {
                    entries = pdoEntries[pdo];
                }

                // Each Write triggers a full dependency update; a failure stops the loop with
                // earlier changes kept.
                if (this.Write(pdo, excluded, entries) == false)
                {
                    return false;
                }
            }
            this.Slave.Device.VerifyUpdateDependencies();

            return true;
        }

        /// <summary>
        /// Deletes all PDOs of type "Inputs" or "Outputs" and updates network dependent components
        /// </summary>
        /// <param name="isOutput">True when purpose is Outputs</param>
        /// <param name="skipUpdateDependencies"></param>
        public void ClearPdos(bool isOutput, bool skipUpdateDependencies = false)
        {
            // Always clears Information, unlike Read and Sort, which use Settings.
            var refList = isOutput ? this.Slave.SlaveConfig.Information.OutputPdos : this.Slave.SlaveConfig.Information.InputPdos;
            refList.Clear();
            if (skipUpdateDependencies == false)
            {
                this.Slave.Device.UpdateDependencies();
            }
        }

        /// <summary>
        /// Precondition: Pdo is from type array of complex types Eat
        /// Changes ICS SM Assignemnt
        /// </summary>
        /// <param name="pdo">PDO which shall be changed</param>
        /// <param name="syncManager">New SM Assignment for PDO</param>
        /// <param name="tryOnly">Whether only test change or change</param>
        /// <returns>Success</returns>
        public bool ChangeAssignment(Pdo pdo, uint? syncManager, bool tryOnly = false)
        {
            // In test mode the result tells whether a change would happen, not whether it would
            // succeed: true for a new Sync Manager, or for clearing an existing one.
            if ( tryOnly )
            {
                if (syncManager != null)
                {
                    // Reads the ENI object, so EcPdo must not be null here; a PDO never added
                    // throws NullReferenceException.
                    if ( pdo.EcPdo.Sm != null && pdo.EcPdo.Sm == syncManager.Value ) return false;
                    return true;
                }
                else
                {
                    if ( pdo.EcPdo.Sm != null ) return true;
                    return false;
                }
            }

            if (syncManager != null)
            {
                // Assigning the Sync Manager it already has counts as success without a dependency
                // update.
                if (pdo.EcPdo.Sm != null && pdo.EcPdo.Sm == syncManager.Value) return true;
                
                var isOutput = this.IsOutputPdo(pdo);
                // Only the ENI object gets the new Sync Manager; pdo.Sm on the wrapper is left as
                // it was.
                pdo.EcPdo.Sm = syncManager.Value;

                // Every PDO listed as excluded in the same direction is unassigned, since excluded
                // PDOs must not share the assignment. Each recursive call updates dependencies on
                // its own.
                foreach (var exclude in pdo.Excluded)
                {
                    var excludePdo = (isOutput ? this.OutputPdos : this.InputPdos).FirstOrDefault(p => p.Index == exclude);
                    if (excludePdo != null)
                    {
                        // Passing false resolves to the bool overload, which unassigns via the
                        // uint? overload with null.
                        this.ChangeAssignment(excludePdo, false);
                    }
                }
            }
            else
            {
                // Clearing an already unassigned PDO is success without a dependency update.
                if (pdo.EcPdo.Sm == null) return true;
                pdo.EcPdo.Sm = null;
            }
            Slave.Device.UpdateDependencies();
            return true;
        }

        /// <summary>
        /// Precondition: Pdo is from type array of complex types
        /// Changes SM-Assignemnt to first available SM
        /// </summary>
        /// <param name="pdo">PDO which shall be changed</param>
        /// <param name="isAssigned">Whether to assign (true) or reset (false) the SM</param>
        /// <param name="tryOnly">Whether only test change or change</param>
        /// <returns>Success</returns>
        public bool ChangeAssignment(Pdo pdo, bool isAssigned, bool tryOnly = false)
        {
            uint? syncMangerIdx = null;
            if (isAssigned)
            {
                // The wrapper's Sm is checked here, while the called overload reads EcPdo.Sm, so
                // the two can disagree.
                if (pdo.Sm != null)
                {
                    return false;
                }

                var isOutput = this.IsOutputPdo(pdo);
                var sms = this.Slave.SlaveConfig.Information.SyncManagers;
                if (sms == null)
                {
                    return false;
                }

                // Picks the first Sync Manager of the matching direction; a result of 0 or less is
                // treated as none found, so Sync Manager 0 can never be chosen this way.
                var syncManager = EcInfoSyncManager.LookupFirstOf(sms,
                    isOutput ? EcSyncManagerType.EOutputs : EcSyncManagerType.EInputs);
                if (syncManager <= 0)
                {
                    return false;
                }

                syncMangerIdx = (uint)syncManager;
            }

            // For isAssigned false this passes null and clears the assignment.
            return ChangeAssignment(pdo, syncMangerIdx, tryOnly);
        }

        /// <summary>
        /// Moves list of PDO up or down in list for defining Frameindex of inputs or outputs
        /// </summary>
        /// <param name="pdos">List of PDOs to move UP or DOWN</param>
        /// <param name="isOutput">When purpose of list elements shall be for Outputs the value must be true; Otherwise false (for inputs)</param>
        /// <returns>Successful</returns>
        public bool MovePdos(IEnumerable<Pdo> pdos, bool isOutput)
        {
            // The order of pdos becomes the new frame order. ENI PDOs not named in pdos, or whose
            // index is missing, are dropped from the list altogether; duplicate indices keep only
            // the first match each time.
            var frame = isOutput ? this.Slave.SlaveConfig.Information.OutputPdos : this.Slave.SlaveConfig.Information.InputPdos;
            var prepareFrame = new List<EcInfoPdo>();
            foreach (var pdo in pdos)
            {
                var f = frame.FirstOrDefault(p => p.Index == pdo.Index);
                if (f != null)
                {
                    prepareFrame.Add(f);
                }
            }
            // The matches are gathered first because clearing the list before the lookup would
            // lose them.
            frame.Clear();
            frame.AddRange(prepareFrame);
            // The slave configuration is updated before the device so the device sees the new
            // order.
            this.Slave.SlaveConfig.UpdateDependency();
            this.Slave.Device.UpdateDependencies();

            return (true);
        }

        /// <summary>
        /// Move button with squared arrow UP: Expects negative step value
        /// Move button with squared arrow DOWN: Expects positive step value
        /// </summary>
        /// <param name="pdo">The PDO to move UP or DOWN</param>
        /// <param name="step">Defines how many positions UP (negative) or DOWN (positive) </param>
        /// <param name="tryOnly">Checks whether operation is able to perform</param>
        /// <returns>Success</returns>
        public bool MovePdo(Pdo pdo, int step, bool tryOnly = false)
        {
            // Moves within Information, not Settings; MoveItem compares by object, so EcPdo must
            // be in that list or the move fails.
            if ( !MoveItem(IsOutputPdo(pdo) ? this.Slave.SlaveConfig.Information.OutputPdos : this.Slave.SlaveConfig.Information.InputPdos, pdo.EcPdo, step, tryOnly) )
            {
                return false;
            }

            if ( tryOnly == false )
            {
                this.Slave.SlaveConfig.UpdateDependency();
                this.Slave.Device.UpdateDependencies();
            }
            return true;
        }
        /// <summary>
        /// Move button with squared arrow UP: Expects negative step value
        /// Move button with squared arrow DOWN: Expects positive step value
        /// </summary>
        /// <param name="pdo">The PDO to move UP or DOWN</param>
        /// <param name="pdoEntry">The PDO Entry to move within the PDO UP or DOWN</param>
        /// <param name="step">Defines how many positions UP (negative) or DOWN (positive) </param>
        /// <param name="tryOnly">Checks whether operation is able to perform</param>
        /// <returns>Success</returns>
        public bool MovePdoEntry(Pdo pdo, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            // Works on a copy, so pdo.PdoEntries keeps the old order; only the ENI entries are
            // reordered by Write.
            var entriesList = pdo.PdoEntries.ToList();
            if ( !MoveItem(entriesList, pdoEntry, step, tryOnly) )
            {
                return false;
            }

            if (tryOnly)
            {
                return true;
            }

            // A null excluded list keeps the current ENI excludes.
            return Write(pdo, null, entriesList, false);
        }

        /// <summary>
        /// Move button with squared arrow UP: Expects negative step value
        /// Move button with squared arrow DOWN: Expects positive step value
        /// </summary>
        /// <param name="pdoEntries">The list of PDO Entries, where to move</param>
        /// <param name="pdoEntry">The PDO Entry to move within the PDO UP or DOWN</param>
        /// <param name="step">Defines how many positions UP (negative) or DOWN (positive) </param>
        /// <param name="tryOnly">Checks whether operation is able to perform</param>
        /// <returns>Success</returns>
        public bool MovePdoEntry(List<PdoEntry> pdoEntries, PdoEntry pdoEntry, int step, bool tryOnly = false)
        {
            return MoveItem(pdoEntries, pdoEntry, step, tryOnly);
        }

        /// <summary>
        /// Move list item UP or DOWN within the list
        /// </summary>
        /// <param name="items">List to work with</param>
        /// <param name="item">Element within the list which shall be moved UP or DOWN</param>
        /// <param name="step">Defines how many positions UP (negative) or DOWN (positive) </param>
        /// <param name="tryOnly">Checks whether operation is able to perform</param>
        /// <returns>Success</returns>
        public static bool MoveItem(IList items, object item, int step, bool tryOnly = false)
        {
            // Test mode only checks the move via CanMoveItem and leaves the list unchanged.
            if ( tryOnly )
            {
                return EcListHelper.CanMoveItem(items, item, step);
            }
            return EcListHelper.MoveItem(items, item, step);
        }

        /// <summary>
        /// Change Sync Unit specific settings
        /// </summary>
        /// <param name="su">Sync Unit to change</param>
        /// <param name="skipUpdateDependencies"></param>
        /// <returns></returns>
        public bool UpdateSyncUnit(SyncUnit su, bool skipUpdateDependencies = false)
        {
            // Only CyclicTaskIdx is copied back to the ENI; a changed Content stays on the
            // wrapper.
            su.EcSyncUnit.CyclicTaskIdx = su.CyclicTaskIdx;
            if (skipUpdateDependencies == false)
            {
                this.Slave.Device.UpdateDependencies();
            }
            return (true);
        }

        /// <summary>
        /// Sorts the PDOs by Index ascending
        /// </summary>
        /// <param name="p1">Element 1 to compare</param>
        /// <param name="p2">Element 2 to compare</param>
        /// <returns>Comparison result > 0 is above, < 0 is below, 0 is same position</returns>
        private static int ComparePdo(EcInfoPdo p1, EcInfoPdo p2)
        {
            // Explicit comparisons avoid subtracting unsigned indices, which would wrap for large
            // values.
            if (p1.Index > p2.Index)
                return 1;
            if (p1.Index < p2.Index)
                return -1;

            return 0;
        }

        /// <summary>
        /// Sorts the PDOs by Index and writes PDO-ENI configuration back
        /// </summary>
        /// <param name="isOutput">True when EtherCAT Master is sending; otherwise false</param>
        public void Sort(bool isOutput)
        {
            var refList = isOutput ? this.Slave.SlaveConfig.Settings.OutputPdos : this.Slave.SlaveConfig.Settings.InputPdos;
            // List.Sort is not stable, so PDOs with equal index may swap places; only Settings is
            // sorted, and no dependency update happens.
            refList.Sort(ComparePdo);
        }

        /// <summary>
        /// When not already enabled, enables the Sync Manager used by PDO
        /// </summary>
        /// <param name="pdo">Associated PDO</param>
        public void EnableUsedSyncManager(Pdo pdo)
        {
            // MDP slaves and slaves without CoE PDO assignment keep Sync Manager enable state as
            // it is.
            if ( this.Slave.IsSupported(EcEniSlave.EFeature.EMdp) )
            {
                return;
            }
            if (!this.Slave.IsSupported(EcEniSlave.EFeature.ECoePdoAssign))
            {
                return;
            }

            // Uses the wrapper's BitLen and Sm, so a PDO whose wrapper still has BitLen 0 does not
            // enable its Sync Manager even after Write adds entries.
            if (pdo.BitLen == 0 || pdo.Sm == null)
            {
                return;
            }
            uint smId = pdo.Sm.Value;

            var smItems = this.Slave.SlaveConfig.Information.SyncManagers;
            // Out-of-range Sync Manager numbers are ignored rather than treated as an error.
            if (smId < smItems.Count)
            {
                // Only an explicit false is changed; null is left as it is.
                if (smItems[(int)smId].Enable != null && !smItems[(int)smId].Enable.Value)
                {
                    // Change Sync Manager to enabled
                    smItems[(int)smId].Enable = true;
                    this.Slave.Device.UpdateDependencies();
                }
            }
        }

        #region Helper
        /// <summary>
        /// Converts ENI Pdo to Ec Slave Pdo
        /// </summary>
        /// <param name="ecInfoPdo">ENI Pdo</param>
        /// <param name="isOutput">This setting overrides the automatically calculated value!</param>
        internal static Pdo ConvertPdo(EcInfoPdo ecInfoPdo, bool? isOutput = null)
        {
            var pdo = new Pdo()
            {
                EcPdoObject = ecInfoPdo,
                ExcludedSm = ecInfoPdo.ExcludedSm,
                Fixed = ecInfoPdo.Fixed,
                Mandatory = ecInfoPdo.Mandatory,
                Virtual = ecInfoPdo.Virtual,
                Sm = ecInfoPdo.Sm,
                Su = ecInfoPdo.Su,
                Index = ecInfoPdo.Index,
                Name = ecInfoPdo.Name
            };

            // Exclude and PdoEntries on the ENI PDO must not be null here, or this throws.
            // ExcludedSm above is shared, not copied.
            pdo.Excluded = ecInfoPdo.Exclude.Select(ex => (ex.Index)).ToList();
            pdo.BitLen = ecInfoPdo.BitLen;
            // An explicit direction from the caller wins over the ENI type, so a PDO read from the
            // output list is marked output even when its type says otherwise.
            pdo.IsOutput = isOutput ?? (ecInfoPdo.Type == EcPdoType.EOutput);
            pdo.MdpGenerated = ecInfoPdo.MdpGenerated;

            pdo.DependOnSlot = ecInfoPdo.DependOnSlot;
            pdo.DependOnSlotGroup = ecInfoPdo.DependOnSlotGroup;
            // Oversampling counts as on only when both the factor and the index increment are set.
            pdo.Oversampling = ecInfoPdo.OsFac != null && ecInfoPdo.OsIndexInc != null;

            var pdoEntries = new List<PdoEntry>();
            foreach (var ecPdoEntry in ecInfoPdo.PdoEntries)
            {
                var pdoEntry = new PdoEntry()
                {
                    EcPdoEntryObject = ecPdoEntry,
                    Name = ecPdoEntry.Name,
                    CustomProcessVariableName = ecPdoEntry.CustomProcessVariableName,
                    Index = ecPdoEntry.Index,
                    Subindex = ecPdoEntry.Subindex,
                    BitLen = ecPdoEntry.BitLen,
                    Comment = ecPdoEntry.Comment,
                    Datatype = ecPdoEntry.Datatype,
                    RootVarName = ecPdoEntry.RootVarName,
                    SwapData = (ESwapDataType)ecPdoEntry.SwapData,
                    SortingOrder = ecPdoEntry.SortingOrder,
                    DependOnSlot = ecPdoEntry.DependOnSlot,
                    DependOnSlotGroup = ecPdoEntry.DependOnSlotGroup
                };
                pdoEntries.Add(pdoEntry);
            }

            pdo.PdoEntries = pdoEntries;

            return pdo;
        }
        #endregion
    }
}
