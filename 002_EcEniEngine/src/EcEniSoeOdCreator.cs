/*
 * Builds an offline SoE parameter list from the slave's ESI profile dictionary, one object per
 * IDN. Each object gets an enum description when its type is an enum, a data type mapped through
 * the CoE type parser, and the ESI default data as its raw value. With applyInitCommands, the data
 * of the slave's SoE init commands then replaces the values of matching IDNs.
 */
using System;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Builds the SoE parameter list of a drive from the dictionary of its ESI profile (one
    /// object per IDN).
    /// </summary>
    public class EcEniSoeOdCreator
    {
        readonly EcEniSlave _slave;

        public EcEniSoeOdCreator(EcEniSlave slave)
        {
            _slave = slave;
        }

        /// <summary>
        /// The parameters with the default values of the ESI; with applyInitCommands the values
        /// the SoE init commands write replace them.
        /// </summary>
        public EcEniSoeOd CreateOd(bool applyInitCommands)
        {
            var profile = _slave.SlaveConfig.Settings.Profile;
            // Without a profile or dictionary there is nothing to build from, so callers get null
            // rather than an empty list.
            if (profile == null || profile.ObjectDictionary == null)
                return null;
            var infoOd = profile.ObjectDictionary;
            var od = new EcEniSoeOd();
            foreach (var infoObj in infoOd.Objects.Values)
            {
                var obj = new EcEniSoeOdObject(od) { Index = infoObj.Index, Name = infoObj.Name, BitSize = infoObj.BitSize };
                var typeName = infoObj.TypeName;
                var enumType = infoOd.FindDataType(typeName) as EcInfoOdDataTypeEnum;
                if (enumType != null)
                {
                    obj.SoeOdEnumDescription = new EcEniSoeOdEnumDtor { Name = enumType.Name };
                    obj.SoeOdEnumDescription.Constants.AddRange(enumType.Constants.Select(c => new EcEniSoeOdEnumConstant { Name = c.Text, Value = c.Enum }));
                    // The enum's name would not map to a data type, so its base type is used for
                    // the lookup below.
                    typeName = enumType.BaseTypeName;
                }
                EcEniSoeOdDataType type;
                // The CoE type is converted by its enum name; a name that EcEniSoeOdDataType lacks
                // becomes EUnknown.
                obj.Value.Type = Enum.TryParse(EcEniCoeOdDataTypeHelper.Parse(typeName).ToString(), out type) ? type : EcEniSoeOdDataType.EUnknown;
                if (infoObj.Info != null)
                    obj.Value.RawValue = infoObj.Info.DefaultData;
                // The indexer replaces an existing entry, so for a duplicate IDN the later object
                // wins.
                od.Objects[obj.Index] = obj;
            }
            if (applyInitCommands)
            {
                foreach (var cmd in _slave.SlaveConfig.Dependency.Mailbox.SoE.SoEInitCommands.Select(c => c.Information).Where(c => c.Data != null))
                {
                    EcEniSoeOdObject obj;
                    // Commands for IDNs that are not in the list are ignored and add no object.
                    if (od.Objects.TryGetValue(cmd.Idn, out obj))
                        obj.Value.RawValue = cmd.Data;
                }
            }
            return od;
        }
    }
}
