using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// Reads the object dictionary of an EDS file (CiA 306, INI format) that an ESI references.
    /// </summary>
    internal static class EcInfoEdsParser
    {
        /// <summary>
        /// ESI type name and bit size of the CANopen data type codes.
        /// </summary>
        static readonly Dictionary<uint, Tuple<string, uint>> DataTypes = new Dictionary<uint, Tuple<string, uint>>
        {
            { 0x01, Tuple.Create("BOOL", 1u) }, { 0x02, Tuple.Create("SINT", 8u) }, { 0x03, Tuple.Create("INT", 16u) },
            { 0x04, Tuple.Create("DINT", 32u) }, { 0x05, Tuple.Create("USINT", 8u) }, { 0x06, Tuple.Create("UINT", 16u) },
            { 0x07, Tuple.Create("UDINT", 32u) }, { 0x08, Tuple.Create("REAL", 32u) }, { 0x09, Tuple.Create("STRING", 0u) },
            { 0x0A, Tuple.Create("OCTET_STRING", 0u) }, { 0x0B, Tuple.Create("UNICODE_STRING", 0u) }, { 0x11, Tuple.Create("LREAL", 64u) },
            { 0x15, Tuple.Create("LINT", 64u) }, { 0x1B, Tuple.Create("ULINT", 64u) }
        };

        /// <summary>
        /// Any failure, including a missing file, is reported as a warning and gives null instead
        /// of throwing. The stream is released in every case.
        /// </summary>
        public static EcInfoOd ReadEdsFile(EcEniEngineApp eniEngine, string reference, string referer)
        {
            var io = EcEniFile.GlobalIoManager;
            Stream stream = null;
            try
            {
                stream = io.GetReadRelativeFileStream(reference, referer);
                // A null stream is turned into an exception so that it takes the same warning
                // path.
                if (stream == null)
                    throw new FileNotFoundException(reference);
                return ReadEdsFile(eniEngine, stream, reference);
            }
            catch (Exception e)
            {
                if (eniEngine != null)
                    eniEngine.Notify(EcEniEngineCode.EWrnProcessingExtModuleFailed, reference, e.Message);
                return null;
            }
            finally
            {
                io.ReleaseStream(stream);
            }
        }

        /// <summary>
        /// Only sections whose whole name parses as hex become objects. Sections such as "1A00sub1"
        /// fail the parse here and are read as sub indexes of their parent.
        /// </summary>
        public static EcInfoOd ReadEdsFile(EcEniEngineApp eniEngine, Stream stream, string referer)
        {
            var sections = ReadSections(new StreamReader(stream));
            var od = new EcInfoOd();
            foreach (var section in sections)
            {
                uint index;
                if (!uint.TryParse(section.Key, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out index))
                    continue;
                var values = section.Value;
                var obj = new EcInfoOdObject(od) { Index = index, Name = Get(values, "ParameterName") };
                // A missing or unparsable ObjectType counts as 7 and takes the simple-object path.
                var objectType = ParseNumber(Get(values, "ObjectType")) ?? 7;
                if (objectType == 8 || objectType == 9)
                {
                    // ARRAY or RECORD: a structured type of the sub indexes.
                    var type = new EcInfoOdDataTypeComplex(od) { Name = string.Format("DT{0:X4}", index) };
                    obj.Info = new EcInfoOdObjectInfo();
                    uint bitOffs = 0;
                    uint position = 0;
                    // Sub index sections are found by the prefix "<index>sub", ignoring case.
                    // Position counts them in enumeration order.
                    foreach (var sub in sections.Where(s => s.Key.StartsWith(section.Key + "sub", StringComparison.OrdinalIgnoreCase)))
                    {
                        uint subIndex;
                        // The text after "sub" is hex, so "1A00sub1F" gives sub index 0x1F.
                        if (!uint.TryParse(sub.Key.Substring(section.Key.Length + 3), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out subIndex))
                            continue;
                        var subType = GetType(sub.Value);
                        type.SubItems.Add(position++, new EcInfoOdDataTypeSubItem(type)
                        {
                            SubIndex = subIndex,
                            Name = Get(sub.Value, "ParameterName"),
                            TypeName = subType.Item1,
                            BitSize = subType.Item2,
                            BitOffs = bitOffs,
                            Flags = GetFlags(sub.Value)
                        });
                        obj.Info.SubItems.Add(new EcInfoOdSubItem(obj.Info)
                        {
                            Name = Get(sub.Value, "ParameterName"),
                            Info = new EcInfoOdObjectInfo { DefaultData = GetDefaultData(sub.Value, subType.Item2) }
                        });
                        // Sub index 0 always takes 16 bits, whatever its declared type. For sub 0
                        // plus two UDINTs, the offsets are 0, 16 and 48, and the total is 80.
                        bitOffs += subIndex == 0 ? 16 : subType.Item2;
                    }
                    type.BitSize = EcDependencyProcessImage.ByteAlignUp(bitOffs);
                    od.DataTypes[type.Name] = type;
                    obj.TypeName = type.Name;
                    obj.BitSize = type.BitSize;
                    // A structured object gets default flags, and the access of each sub index
                    // sits on the sub items of its type.
                    obj.Flags = new EcInfoOdFlags();
                }
                else
                {
                    var type = GetType(values);
                    obj.TypeName = type.Item1;
                    obj.BitSize = type.Item2;
                    obj.Flags = GetFlags(values);
                    obj.Info = new EcInfoOdObjectInfo { DefaultData = GetDefaultData(values, type.Item2) };
                    // Simple types are registered once per name. String lengths are part of the
                    // name, so different lengths give different types.
                    if (!od.DataTypes.ContainsKey(type.Item1))
                        od.DataTypes[type.Item1] = new EcInfoOdDataTypeSimple(od) { Name = type.Item1, BitSize = type.Item2 };
                }
                // A later section with the same index replaces the earlier object.
                od.Objects[index] = obj;
            }
            return od;
        }

        /// <summary>
        /// In this INI reading, lines are trimmed and ";" lines are skipped. A repeated section
        /// replaces the earlier one, and a repeated key keeps the last value. Keys before the first
        /// section and lines without a key before "=" are ignored.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> ReadSections(TextReader reader)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections[line.Substring(1, line.Length - 2).Trim()] = current;
                    continue;
                }
                var eq = line.IndexOf('=');
                if (current != null && eq > 0)
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return sections;
        }

        static string Get(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        static uint? ParseNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            // uint.MaxValue stands for a failed parse, so a literal 0xFFFFFFFF is also read as no
            // number.
            var value = EcXmlUtility.ParseHexInt(text);
            return value == uint.MaxValue ? (uint?)null : value;
        }

        static Tuple<string, uint> GetType(Dictionary<string, string> values)
        {
            Tuple<string, uint> type;
            // A missing DataType becomes code 0. An unknown code gets the name "DTxxxx" with size
            // 0, so its size is then taken from the default value like a string.
            var code = ParseNumber(Get(values, "DataType")) ?? 0;
            if (!DataTypes.TryGetValue(code, out type))
                type = Tuple.Create(string.Format("DT{0:X4}", code), 0u);
            if (type.Item2 == 0)
            {
                // Strings: the length follows from the default value.
                var text = Get(values, "DefaultValue") ?? "";
                // UNICODE_STRING "AB" gives 4 bytes. OCTET_STRING "01 02 03" gives 3 bytes. STRING
                // counts characters.
                var bytes = type.Item1 == "UNICODE_STRING" ? 2 * text.Length : type.Item1 == "OCTET_STRING" ? text.Replace(" ", "").Length / 2 : text.Length;
                type = Tuple.Create(string.Format("{0}({1})", type.Item1, bytes), (uint)bytes * 8);
            }
            return type;
        }

        static EcInfoOdFlags GetFlags(Dictionary<string, string> values)
        {
            var flags = new EcInfoOdFlags();
            var access = (Get(values, "AccessType") ?? "ro").ToLowerInvariant();
            // A missing AccessType counts as "ro". rww and rwr count as read-write, and any
            // unknown code counts as read-only.
            flags.Access.Flags = access == "rw" || access == "rww" || access == "rwr" ? EcInfoOdAccessFlags.ERw : access == "wo" ? EcInfoOdAccessFlags.EWo : EcInfoOdAccessFlags.ERo;
            var mapping = Get(values, "PDOMapping");
            // Only the exact value "1" enables mapping. ro and rwr map as TxPdo, wo and rww as
            // RxPdo, and anything else as either.
            if (mapping == "1")
                flags.PdoMapping = access == "ro" || access == "rwr" ? EcInfoOdPdoMapping.ETxPdo : access == "wo" || access == "rww" ? EcInfoOdPdoMapping.ERxPdo : EcInfoOdPdoMapping.ETxOrRxPdo;
            return flags;
        }

        /// <summary>
        /// Default value as little endian data of the bit size (strings as text).
        /// </summary>
        static byte[] GetDefaultData(Dictionary<string, string> values, uint bitSize)
        {
            var text = Get(values, "DefaultValue");
            // Defaults starting with "$" are not evaluated and give no data.
            if (string.IsNullOrEmpty(text) || text.StartsWith("$"))
                return null;
            var number = ParseNumber(text);
            // There is at least one byte, so a 1-bit BOOL gets one byte and 16 bits get two.
            var bytes = (int)Math.Max(1, (bitSize + 7) / 8);
            if (number.HasValue && bytes <= 4)
                return BitConverter.GetBytes(number.Value).Take(bytes).ToArray();
            if (number.HasValue)
                return BitConverter.GetBytes((ulong)number.Value).Take(Math.Min(bytes, 8)).ToArray();
            // Text that is not a number becomes its ASCII bytes and is not fitted to bitSize.
            return System.Text.Encoding.ASCII.GetBytes(text);
        }
    }
}
