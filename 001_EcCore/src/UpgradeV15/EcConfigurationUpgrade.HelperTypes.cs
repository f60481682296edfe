/*
 * Value snapshots of slaves, plus alias offset records, that the configuration upgrade compares
 * before and after it rewrites a device. SlaveData and NewConfigSlaveData copy a slave's address,
 * name, identity numbers and pdo list when they are created. Both types sort and match purely by
 * UniqueSlaveId. AliasElem records how one alias offset moved from an absolute value to one
 * relative to its variable, so later edit and delete alias tasks can be rewritten the same way.
 */
using System.Collections.Generic;
using System.Linq;

namespace EcCore.UpgradeV15
{
    internal partial class EcConfigurationUpgrade
    {
        /// <summary>
        /// Class to compare slave from ecApplsc.exe >= V28
        /// </summary>
        public class SlaveData
        {
            /// <summary>
            /// The live slave the snapshot was taken from; the upgrade writes restored address,
            /// name and pdo values back through this reference.
            /// </summary>
            public EcSlave Slave { get; set; }

            public uint Address { get; set; }

            public string Name { get; set; }

            public uint VendorId { get; set; }

            public uint ProductCode { get; set; }

            public uint RevisionNo { get; set; }
 
            public uint UniqueSlaveId { get; set; }
            
            public List<EcSlaveCfgPdo.Pdo> Pdos { get; set; }
            /// <summary>
            /// Scalar fields are copied at call time and the pdo sequence is materialised into a
            /// new list, so a snapshot taken before a rebuild keeps the earlier values and pdo
            /// order for comparison.
            /// </summary>
            public static SlaveData Create(EcSlave s)
            {
                return new SlaveData()
                {
                    Slave = s,
                    Address = s.Address,
                    Name = s.Name,
                    VendorId = s.VendorId,
                    ProductCode = s.ProductCode,
                    RevisionNo = s.RevisionNo,
                    UniqueSlaveId=s.UniqueSlaveId,
                    Pdos = s.PdosData.Pdos.ToList()
                };
            }
            /// <summary>
            /// Identity is the unique slave id alone; address, name and pdos are ignored, so a
            /// slave whose address changed still pairs with its earlier snapshot.
            /// </summary>
            public bool Equals(SlaveData d)
            {
                return UniqueSlaveId == d.UniqueSlaveId;
            }
            /// <summary>
            /// Orders ascending by UniqueSlaveId for List.Sort; ids 7 and 3 return 1 so 3 sorts
            /// first, and equal ids return 0.
            /// </summary>
            public static int Comparison(SlaveData s1, SlaveData s2)
            {
                if (s1.UniqueSlaveId > s2.UniqueSlaveId)
                {
                    return 1;
                }
                if (s1.UniqueSlaveId < s2.UniqueSlaveId)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Null-aware ordinal comparison: two nulls are equal, exactly one null is unequal,
            /// otherwise string.Equals decides, so a missing comment only matches another missing
            /// comment.
            /// </summary>
            public static bool EqualsStr(string v1, string v2)
            {
                if (v1 == null && v2 == null)
                {
                    return true;
                }
                if (v1 == null || v2 == null)
                {
                    return false;
                }
                return v1.Equals(v2);
            }

             /// <summary>
             /// Same rule for nullable numbers: null equals null, null never equals a value, and 0
             /// is not equal to null.
             /// </summary>
             public static bool EqualsUint(uint? v1, uint? v2)
            {
                if (v1 == null && v2 == null)
                {
                    return true;
                }
                if (v1 == null || v2 == null)
                {
                    return false;
                }
                return v1.Value==v2.Value;
            }


            /// <summary>
            /// Address followed by the unique id in brackets; address 5 with id 12 gives "5 [12]".
            /// </summary>
            public override string ToString()
            {
                return Address + " [" + UniqueSlaveId + "]";
            }
        }


        /// <summary>
        /// Class to compare slave from  new configuration
        /// </summary>
        public class NewConfigSlaveData
        {
            public EcCore.EcSlave Slave { get; set; }

            public uint Address { get; set; }

            public string Name { get; set; }

            public uint VendorId { get; set; }

            public uint ProductCode { get; set; }

            public uint RevisionNo { get; set; }

            public uint UniqueSlaveId { get; set; }

            public List<EcCore.EcSlaveCfgPdo.Pdo> Pdos { get; set; }
            /// <summary>
            /// Unlike SlaveData.Create, the unique id comes from the caller instead of the slave,
            /// so the snapshot carries whatever id the caller pairs it with.
            /// </summary>
            public static NewConfigSlaveData Create(EcCore.EcSlave s,uint uniqueSlaveId)
            {
                return new NewConfigSlaveData()
                {
                    Slave = s,
                    Address = s.Address,
                    Name = s.Name,
                    VendorId = s.VendorId,
                    ProductCode = s.ProductCode,
                    RevisionNo = s.RevisionNo,
                    UniqueSlaveId= uniqueSlaveId,
                    Pdos = s.PdosData.Pdos.ToList()
                };
            }
            /// <summary>
            /// Lets a new-configuration snapshot be matched directly against an old SlaveData
            /// snapshot by unique id, as CheckSlavesForMissingConfigChanges does after sorting both
            /// lists.
            /// </summary>
            public bool Equals(SlaveData d)
            {
                return UniqueSlaveId == d.UniqueSlaveId;
            }


            public bool Equals(NewConfigSlaveData d)
            {
                return UniqueSlaveId == d.UniqueSlaveId;
            }



            public static int Comparison(NewConfigSlaveData s1, NewConfigSlaveData s2)
            {
                if (s1.UniqueSlaveId > s2.UniqueSlaveId)
                {
                    return 1;
                }
                if (s1.UniqueSlaveId < s2.UniqueSlaveId)
                {
                    return -1;
                }
                return 0;
            }


            public static bool EqualsStr(string v1, string v2)
            {
                if (v1 == null && v2 == null)
                {
                    return true;
                }
                if (v1 == null || v2 == null)
                {
                    return false;
                }
                return v1.Equals(v2);
            }

            public static bool EqualsUint(uint? v1, uint? v2)
            {
                if (v1 == null && v2 == null)
                {
                    return true;
                }
                if (v1 == null || v2 == null)
                {
                    return false;
                }
                return v1.Value == v2.Value;
            }

            public override string ToString()
            {
                return Address + " [" + UniqueSlaveId + "]";
            }
        }



        /// <summary>
        /// One converted add-alias task: the pdo, entry, subindex and direction the alias points
        /// at, its absolute offset before conversion, its offset relative to the variable
        /// afterwards and the variable's own offset. Edit and delete tasks look entries up by
        /// OldOffset and Name.
        /// </summary>
        private class AliasElem
        {
            public uint PdoIndex { get; set; }

            public uint PdoEntryIndex { get; set; }

            public uint PdoEntrySubIndex { get; set; }

            public bool IsOutput { get; set; }

            public uint OldOffset { get; set; }

            /// <summary>
            /// NewOffset is OldOffset minus VarOffset; an alias at 100 on a variable at 96 gets 4,
            /// printed as "name: 100 -&gt; 4 (96)".
            /// </summary>
            public uint NewOffset { get; set; }

            public uint VarOffset { get; set; }

            public string Name { get; set; }

            public override string ToString()
            {
                return string.Format("{0}: {1} -> {2} ({3})", Name, OldOffset, NewOffset, VarOffset);
            }
        }
    }
}
