using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Builds the CoE object dictionary of a slave from the dictionary of its ESI profile (with
    /// the objects of the modules in its slots).
    /// </summary>
    public class EcEniCoeOdCreator
    {
        /// <summary>
        /// The order is PreOp, SafeOp, Op: MapFlags reads the results by index 0 to 2, and
        /// ToRestriction expects its flags in the same order.
        /// </summary>
        static readonly EcEniCoeOdEthercatState[] States = { EcEniCoeOdEthercatState.EPreop, EcEniCoeOdEthercatState.ESafeop, EcEniCoeOdEthercatState.EOp };

        readonly EcEniSlave _slave;

        public EcEniCoeOdCreator(EcEniSlave slave)
        {
            _slave = slave;
        }

        /// <summary>
        /// The dictionary with the default values of the ESI; with applyInitCommands the values
        /// the CoE init commands download replace them.
        /// </summary>
        public EcEniCoeOd CreateOd(bool applyInitCommands)
        {
            var profile = _slave.SlaveConfig.Settings.Profile;
            // Without a profile dictionary there is no object dictionary at all: the result is
            // null, not an empty one.
            if (profile == null || profile.ObjectDictionary == null)
                return null;
            var infoOd = profile.ObjectDictionary;
            var od = new EcEniCoeOd();
            foreach (var infoObj in infoOd.Objects.Values)
            {
                var obj = new EcEniCoeOdObject(od)
                {
                    Index = infoObj.Index,
                    Name = infoObj.Name,
                    BitSize = infoObj.BitSize,
                    DependOnSlot = infoObj.DependOnSlot,
                    DependOnSlotGroup = infoObj.DependOnSlotGroup
                };
                // A type that is not complex, or is not found, gives a single entry at sub index 0
                // with the object's own name, type and bit size.
                var complex = infoOd.FindDataType(infoObj.TypeName) as EcInfoOdDataTypeComplex;
                if (complex == null)
                {
                    var entry = CreateEntry(infoOd, 0, infoObj.Name, infoObj.TypeName, infoObj.BitSize, infoObj.Flags, infoObj.Info);
                    obj.Entries[0] = entry;
                }
                else
                {
                    foreach (var item in complex.SubItems.Values)
                        AddSubItem(infoOd, obj, item, infoObj.Info);
                }
                // A later object with the same index replaces the earlier one.
                od.Objects[obj.Index] = obj;
            }
            // Applied only after every object is built, so a command can reach any entry.
            if (applyInitCommands)
                ApplyInitCommands(od);
            return od;
        }

        /// <summary>
        /// A sub item; an array sub item ("Elements") gives one entry per element.
        /// </summary>
        static void AddSubItem(EcInfoOd infoOd, EcEniCoeOdObject obj, EcInfoOdDataTypeSubItem item, EcInfoOdObjectInfo info)
        {
            var array = infoOd.FindDataType(item.TypeName) as EcInfoOdDataTypeArray;
            // Only arrays whose type name is no CoE type are split into elements; Elements > 0
            // also keeps the division below from dividing by zero.
            if (array != null && array.Dim[0] != null && array.Dim[0].Elements > 0 && EcEniCoeOdDataTypeHelper.Parse(item.TypeName) == EcEniCoeOdDataType.EUnknown)
            {
                var dim = array.Dim[0];
                // Integer division, e.g. 64 bits over 4 elements gives 16 bits each.
                var elementBits = array.BitSize / dim.Elements;
                // Elements follow the highest sub index so far; item.SubIndex is not used, e.g.
                // with entries 0 to 2 the first element gets 3.
                var first = obj.Entries.Count == 0 ? 0 : obj.Entries.Keys.Max() + 1;
                for (uint i = 0; i < dim.Elements; i++)
                {
                    var subIndex = first + i;
                    // Numbered from LBound, e.g. LBound 1 gives "Name [1]", "Name [2]"; FindInfo
                    // looks the info up by this name.
                    var name = string.Format("{0} [{1}]", item.Name, dim.LBound + i);
                    obj.Entries[subIndex] = CreateEntry(infoOd, subIndex, name, array.BaseTypeName, elementBits, item.Flags, FindInfo(info, name));
                }
                return;
            }
            // Without an explicit sub index the item takes the entry count, e.g. 2 with entries 0
            // and 1.
            var sub = item.SubIndex ?? (uint)obj.Entries.Count;
            obj.Entries[sub] = CreateEntry(infoOd, sub, item.Name, item.TypeName, item.BitSize, item.Flags, FindInfo(info, item.Name));
        }

        static EcInfoOdObjectInfo FindInfo(EcInfoOdObjectInfo info, string name)
        {
            if (info == null)
                return null;
            // The first sub item with exactly this name; null if there is none.
            var item = info.SubItems.FirstOrDefault(s => s.Name == name);
            return item == null ? null : item.Info;
        }

        static EcEniCoeOdEntry CreateEntry(EcInfoOd infoOd, uint subIndex, string name, string typeName, uint bitSize, EcInfoOdFlags flags, EcInfoOdObjectInfo info)
        {
            var entry = new EcEniCoeOdEntry
            {
                SubIndex = subIndex,
                Name = name,
                BitSize = bitSize,
                Flags = MapFlags(flags),
                Unit = info == null ? null : info.Unit
            };
            // An enum keeps its constants in the description, and the value is typed by the enum's
            // base type.
            var enumType = infoOd.FindDataType(typeName) as EcInfoOdDataTypeEnum;
            if (enumType != null)
            {
                entry.CoeOdEnumDescription = new EcEniCoeOdEnumDtor { Name = enumType.Name };
                entry.CoeOdEnumDescription.Constants.AddRange(enumType.Constants.Select(c => new EcEniCoeOdEnumConstant { Name = c.Text, Value = c.Enum }));
                typeName = enumType.BaseTypeName;
            }
            var arrayType = infoOd.FindDataType(typeName) as EcInfoOdDataTypeArray;
            // Rewritten so Parse sees an array name, e.g. 4 elements of BYTE give "ARRAY [0..3] OF
            // BYTE", which is EOctetString.
            if (arrayType != null && arrayType.Dim[0] != null)
                typeName = string.Format("ARRAY [0..{0}] OF {1}", arrayType.Dim[0].Elements - 1, arrayType.BaseTypeName);
            entry.Value.Type = EcEniCoeOdDataTypeHelper.Parse(typeName);
            if (info != null)
                entry.Value.RawValue = info.DefaultData ?? (info.DefaultString == null ? null : System.Text.Encoding.ASCII.GetBytes(info.DefaultString));
            return entry;
        }

        void ApplyInitCommands(EcEniCoeOd od)
        {
            var commands = _slave.SlaveConfig.Dependency.Mailbox.CoE.CoEInitCommands.Select(c => c.Information);
            // Only commands with Ccs 1 and data change values.
            foreach (var cmd in commands.Where(c => c.Ccs == 1 && c.Data != null))
            {
                EcEniCoeOdObject obj;
                // Commands for objects that are not in the dictionary are skipped.
                if (!od.Objects.TryGetValue(cmd.Index, out obj))
                    continue;
                if (!cmd.CompleteAccess)
                {
                    EcEniCoeOdEntry entry;
                    // A sub index the object does not have is ignored.
                    if (obj.Entries.TryGetValue(cmd.SubIndex, out entry))
                        entry.Value.RawValue = cmd.Data;
                    continue;
                }
                // Complete access: the sub indexes follow each other, sub index 0 as 16 bit.
                var offset = 0;
                // Entries are taken in the order obj.Entries yields them.
                foreach (var entry in obj.Entries.Values.Where(e => e.SubIndex >= cmd.SubIndex))
                {
                    // Bytes rounded up, e.g. 12 bits take 2 bytes; sub index 0 takes 2 bytes but
                    // keeps only its first byte.
                    var size = entry.SubIndex == 0 ? 2 : (int)(entry.BitSize + 7) / 8;
                    // Stops at the first entry that does not fit whole; entries before it keep the
                    // new data.
                    if (offset + size > cmd.Data.Length)
                        break;
                    entry.Value.RawValue = cmd.Data.Skip(offset).Take(entry.SubIndex == 0 ? 1 : size).ToArray();
                    offset += size;
                }
            }
        }

        /// <summary>
        /// ESI flags to CoE flags: the access the restrictions leave in each state.
        /// </summary>
        internal static EcEniCoeOdFlags MapFlags(EcInfoOdFlags flags)
        {
            var result = new EcEniCoeOdFlags();
            if (flags == null)
                return result;
            // A missing access is treated as a default EcInfoOdAccess.
            var access = flags.Access ?? new EcInfoOdAccess();
            // Per state, Allows(false, s) sets bit 1 and Allows(true, s) sets bit 2.
            var perState = States.Select(s => (EcEniCoeOdAccessFlags)((access.Allows(false, s) ? 1 : 0) | (access.Allows(true, s) ? 2 : 0))).ToArray();
            result.PreOpAccess = perState[0];
            result.SafeOpAccess = perState[1];
            result.OpAccess = perState[2];
            // ETxOrRxPdo sets both the Tx and the Rx flag.
            result.TxPdoMapping = flags.PdoMapping == EcInfoOdPdoMapping.ETxPdo || flags.PdoMapping == EcInfoOdPdoMapping.ETxOrRxPdo;
            result.RxPdoMapping = flags.PdoMapping == EcInfoOdPdoMapping.ERxPdo || flags.PdoMapping == EcInfoOdPdoMapping.ETxOrRxPdo;
            result.Backup = flags.Backup;
            result.Setting = flags.Setting;
            return result;
        }

        /// <summary>
        /// CoE flags to ESI flags: access and the states it is restricted to.
        /// </summary>
        public static EcInfoOdFlags MapAccessRestrictions(EcEniCoeOdFlags flags)
        {
            var result = new EcInfoOdFlags();
            if (flags == null)
                return result;
            var perState = new[] { flags.PreOpAccess, flags.SafeOpAccess, flags.OpAccess };
            var read = perState.Select(a => (a & EcEniCoeOdAccessFlags.EReadOnly) != 0).ToArray();
            var write = perState.Select(a => (a & EcEniCoeOdAccessFlags.EWriteOnly) != 0).ToArray();
            // Write with read in any state gives ERw, write alone EWo; without write it is ERo,
            // even if no state allows reading.
            result.Access.Flags = write.Any(w => w) ? (read.Any(r => r) ? EcInfoOdAccessFlags.ERw : EcInfoOdAccessFlags.EWo) : EcInfoOdAccessFlags.ERo;
            result.Access.ReadRestrictions = ToRestriction(read);
            result.Access.WriteRestrictions = ToRestriction(write);
            result.PdoMapping = flags.RxPdoMapping && flags.TxPdoMapping ? EcInfoOdPdoMapping.ETxOrRxPdo
                : flags.RxPdoMapping ? EcInfoOdPdoMapping.ERxPdo : flags.TxPdoMapping ? EcInfoOdPdoMapping.ETxPdo : EcInfoOdPdoMapping.ENone;
            result.Backup = flags.Backup;
            result.Setting = flags.Setting;
            return result;
        }

        static EcInfoOdAccessRestrictions ToRestriction(bool[] allowed)
        {
            // Allowed in all states or in none both mean no restriction; Access.Flags then
            // decides.
            if (allowed.All(a => a) || allowed.All(a => !a))
                return EcInfoOdAccessRestrictions.ENoRestrictions;
            var preop = allowed[0];
            var safeop = allowed[1];
            var op = allowed[2];
            if (preop && safeop)
                return EcInfoOdAccessRestrictions.EPreOpSafeOp;
            if (preop && op)
                return EcInfoOdAccessRestrictions.EPreOpOp;
            if (safeop && op)
                return EcInfoOdAccessRestrictions.ESafeOpOp;
            // Exactly one state is left here.
            return preop ? EcInfoOdAccessRestrictions.EPreOp : safeop ? EcInfoOdAccessRestrictions.ESafeOp : EcInfoOdAccessRestrictions.EOp;
        }
    }
}
