/*
 * Builds a module model from one module block of a GSD description. The header line gives the
 * quoted name and the configuration bytes, and the line after it gives the module number. Later
 * key lines give the preset, info text, constant user parameter bytes and references to parameter
 * definitions. The configuration bytes are decoded once, in the constructor, in one of two ways:
 * as a special-format identifier that sets the module-wide I/O type and sizes, or as compact
 * identifiers that each add a slot configuration. Parameter references are resolved through the
 * owning file into a single parameter group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Pelnolia.Fieldbus.VPGsdParser.Model.Entries;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    public class VPGsdModule : IVPExternalDeviceModule
    {
        /// <summary>
        /// The header must contain two double quotes, otherwise the Substring arguments are out of
        /// range. GsdLines must also reach the number line that follows the header and its
        /// continuation lines.
        /// </summary>
        public VPGsdModule(VPGsdFile file, VPGsdStructureEntry entry)
        {
            GsdFile = file;
            Entry = entry;
            ParamDataRefernceEntries = new Collection<IVPExternalParameterReferenceEntry>();
            ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();
            string data = entry.GsdLines[0];
            int pos1 = data.IndexOf('"');
            int pos2 = data.IndexOf('"', pos1 + 1);

            Name = data.Substring(pos1 + 1, pos2 - pos1 - 1);
            int currentLinePos = 1;

            // Everything after the closing quote is the configuration list. A trailing backslash
            // marks a continuation: the backslashes are trimmed and the next line is appended. For
            // example, ' 0x13,\' followed by ' 0x23' becomes '0x13,0x23' once spaces are removed.
            string configValues = data.Substring(pos2 + 1, data.Length - pos2 - 1);
            while (configValues.EndsWith("\\"))
            {
                configValues = configValues.TrimEnd('\\');
                configValues += entry.GsdLines[currentLinePos++];
            }
            configValues = configValues.Replace(" ", string.Empty);
            if (!string.IsNullOrEmpty(configValues))
            {
                // Text after a semicolon is dropped before splitting, so '0x13,0x23;x' yields two
                // tokens.
                int commentPos = configValues.IndexOf(';');
                if (-1 != commentPos)
                    configValues = configValues.Substring(0, commentPos);
                string[] parts = configValues.Split(',');
                if (parts.Length > 0)
                {
                    // Each token is converted by VPStringHelper.GetStringValue and cast to a byte.
                    // ConfigValues stays null when nothing follows the name.
                    var configBytes = new byte[parts.Length];
                    for (int i = 0; i < parts.Length; i++)
                        configBytes[i] = (byte)VPStringHelper.GetStringValue(parts[i]);
                    ConfigValues = configBytes;
                }
            }
            HexParamer = ConfigValues;
            InterpretConfigValues();
            // currentLinePos now points past the header and its continuation lines, where the
            // module number sits.
            Number = VPStringHelper.AnyStringToInt(entry.GsdLines[currentLinePos]);

            for (int i = 2; i < entry.GsdLines.Count; i++)
            {
                data = entry.GsdLines[i];
                if (data.ToLower() == "endmodule")
                    continue;
                var simpleEntry = new VPGsdSimpleEntry(data);
                if (string.IsNullOrEmpty(simpleEntry.Key))
                    continue;
                // Known scalar keys are stored and the loop moves on. Lines with other keys fall
                // through to the parameter handling below, while lines without a key and an
                // 'EndModule' line in any case are skipped.
                switch (simpleEntry.Key.ToLower())
                {
                    case "preset":
                        Preset = simpleEntry.ByteValue;
                        continue;
                    case "info_text":
                        Description = simpleEntry.StringValueOnly;
                        continue;
                    case "ext_module_prm_data_len":
                        CountParamDataConst = simpleEntry.IntValue;
                        continue;
                }
                if (string.IsNullOrEmpty(data))
                    continue;
                // Parameter
                if (data.StartsWith("ext_user_prm_data_const", true,
                    System.Globalization.CultureInfo.InvariantCulture))
                {
                    // Sonderlocke: hier stehen mehrere Konstruktoren in einer Zeile und das ist mit VPGsdSimpleEntry verloren
                    ParamDataConst = VPStringHelper.AddByteArray(ParamDataConst, simpleEntry.ByteArrayValue);
                    // A constant list may continue over lines ending in a backslash. i is advanced
                    // so the outer loop does not parse them again. Each continuation line loses
                    // its backslashes, its spaces and a trailing comma, and its tokens are
                    // appended as bytes. The loop stops after appending a line that does not end
                    // in a backslash, or at an empty line.
                    while (data[data.Length - 1] == '\\')
                    {
                        data = entry.GsdLines[i = i + 1];
                        if (string.IsNullOrEmpty(data))
                            break;
                        var parts = data;
                        parts = parts.Replace("\\", string.Empty);
                        parts = parts.Replace(" ", string.Empty);
                        if (string.IsNullOrEmpty(parts))
                            break;
                        if (parts[parts.Length - 1] == ',')
                            parts = parts.Substring(0, parts.Length - 1);

                        var subparts = parts.Split(',');
                        if (subparts.Length == 0)
                            break;
                        var configBytes = new byte[subparts.Length];
                        for (int j = 0; j < subparts.Length; j++)
                            configBytes[j] = (byte)VPStringHelper.GetStringValue(subparts[j]);
                        ParamDataConst = VPStringHelper.AddByteArray(ParamDataConst, configBytes);
                    }
                }
                else if (data.StartsWith("ext_user_prm_data_ref", true,
                    System.Globalization.CultureInfo.InvariantCulture))
                {
                    ParamDataRefernceEntries.Add(new VPGsdParamDataRefEntry(simpleEntry));
                }
                else
                    VPDebugProvider.WriteLine("Module Parameter unbekannt: " + data, (string)null);
            }
            // After construction HexParamer holds the constant user parameter bytes, replacing the
            // configuration bytes assigned earlier. It is null when no ext_user_prm_data_const
            // line was read.
            HexParamer = ParamDataConst;

            var parameterDefinitions = new Collection<IVPExternalParameterDefinition>();
            // Each reference is looked up by its Number in the owning file, and its Offset becomes
            // the parameter's byte offset. The single group is empty when the module has no
            // references.
            foreach (VPGsdParamDataRefEntry prmDataRefEntry in ParamDataRefernceEntries)
            {
                var paramData = GsdFile.GetParamData(prmDataRefEntry.Number);
                parameterDefinitions.Add(new VPGsdParameter(paramData,
                    (uint) prmDataRefEntry.Offset));
            }
            ParameterGroups.Add(parameterDefinitions);
        }

        /// <summary>
        /// Special format needs bits 4–5 of the first byte clear, a nonzero first byte and at least
        /// two bytes. Anything else, including a lone byte, is read as compact identifiers. Null or
        /// empty ConfigValues leave IoType Unknown and both sizes zero.
        /// </summary>
        private void InterpretConfigValues()
        {
            ByteSizeInput = ByteSizeOutput = 0;

            if (ConfigValues == null || ConfigValues.Length == 0)
                return;

            if (BitHelper.GetBits(ConfigValues[0], 4, 2) == 0 && ConfigValues.Length > 1 && ConfigValues[0] != 0)
            {
                //SpecialFormat max 2 Bytes
                InterpretSpecialFormatConfigValues();
            }
            else
            {
                //Compact Format 
                InterpretCompactFormatConfigValues();
            }
        }

        /// <summary>
        /// Bits 6–7 of the first byte give the direction, and the following bytes give lengths with
        /// six length bits each. For example, 0xC0, 0x41, 0x07 gives InOutput: 0x41 has bit 6 set
        /// and length field 1, so output is (1+1)*2 = 4 bytes, and 0x07 gives input 8 bytes. This
        /// path adds no slot configuration, so the module-wide fields are what the properties
        /// return.
        /// </summary>
        private void InterpretSpecialFormatConfigValues()
        {
            //Bit 6+7
            var ioIdentifier = BitHelper.GetBits(ConfigValues[0], 6, 2);
            var byteSize = GetByteSize(ConfigValues[1], 6);
            // For input plus output, the input length comes from the third byte and the output
            // length from the second. A missing third byte gives input size 0.
            uint nextByteSize = ConfigValues.Length > 2 ? GetByteSize(ConfigValues[2], 6) : 0;
            switch (ioIdentifier)
            {
                case 0: // 00000000
                    IoType = EVPIoType.Empty;
                    break;
                case 1: // 01000000
                    IoType = EVPIoType.Input;
                    ByteSizeInput = byteSize;
                    break;
                case 2: // 10000000
                    IoType = EVPIoType.Output;
                    ByteSizeOutput = byteSize;
                    break;
                case 3: // 11000000
                    IoType = EVPIoType.InOutput;
                    ByteSizeInput = nextByteSize;
                    ByteSizeOutput = byteSize;
                    break;
                default:
                    IoType = EVPIoType.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Every configuration byte becomes its own slot configuration, with bits 4–5 as direction
        /// and input and output sharing one length. For example, 0x53 gives Input of (3+1)*2 = 8
        /// bytes and 0x23 gives Output of 4 bytes. Together those two bytes make the module
        /// multislot.
        /// </summary>
        private void InterpretCompactFormatConfigValues()
        {
            foreach (var configValue in ConfigValues)
            {
                var subSlotConfiguration = new VPSlotConfiguration();

                var ioIdentifier = BitHelper.GetBits(configValue, 4, 2);
                var byteSize = GetByteSize(configValue, 4);

                switch (ioIdentifier)
                {
                    case 0: // 00000000
                        subSlotConfiguration.IoType = EVPIoType.Empty;
                        break;
                    case 1: // 00010000
                        subSlotConfiguration.IoType = EVPIoType.Input;
                        subSlotConfiguration.ByteSizeInput = byteSize;
                        break;
                    case 2: // 00100000
                        subSlotConfiguration.IoType = EVPIoType.Output;
                        subSlotConfiguration.ByteSizeOutput = byteSize;
                        break;
                    case 3: // 00110000
                        subSlotConfiguration.IoType = EVPIoType.InOutput;
                        subSlotConfiguration.ByteSizeInput = byteSize;
                        subSlotConfiguration.ByteSizeOutput = byteSize;
                        break;
                    default:
                        subSlotConfiguration.IoType = EVPIoType.Unknown;
                        break;
                }

                _slotConfigurations.Add(subSlotConfiguration);
            }
        }

        /// <summary>
        /// The length is the low lengthBitCount bits plus one, so a zero field means one unit, and
        /// bit 6 doubles it. For example, 0x4F with four length bits gives (15+1)*2 = 32.
        /// </summary>
        private static uint GetByteSize(byte configValue, int lengthBitCount)
        {
            int multiplicater = BitHelper.GetBit(configValue, 6) ? 2 : 1;
            int rawByteCount = BitHelper.GetBits(configValue, 0, lengthBitCount) + 1;
            return (uint)(multiplicater * rawByteCount);
        }

        #region Properties

        public IVPExternalDeviceDefinitionFile GsdFileObject
        {
            get{ return GsdFile; }
        }

        public VPGsdFile GsdFile { get; set; }

        public VPGsdStructureEntry Entry { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// Joins the bytes as two-digit hex with ' , ', so {0x13, 0x23} gives '0x13 , 0x23'. The
        /// result is empty when ConfigValues is null.
        /// </summary>
        public string ConfigValueInfo
        {
            get
            {
                var setValueString = string.Empty;
                if (ConfigValues == null)
                    return setValueString;
                foreach (var setValue in ConfigValues)
                {
                    if (!string.IsNullOrEmpty(setValueString))
                        setValueString += " , ";
                    setValueString += string.Format("0x{0:X2}", setValue);
                }
                return setValueString;
            }
        }

        public byte Preset { get; set; }

        #region UsedSize

        /// <summary>
        /// When compact decoding produced slot configurations, type and sizes come from the first
        /// slot and values passed to the setters are not returned.
        /// </summary>
        public EVPIoType IoType
        {
            get
            {
                return _slotConfigurations.Any() ? _slotConfigurations[0].IoType : _ioType;
            }

            set { _ioType = value; }
        }

        public uint ByteSizeInput
        {
            get { return _slotConfigurations.Any() ? _slotConfigurations[0].ByteSizeInput : _byteSizeInput; }
            set { _byteSizeInput = value; }
        }

        public uint ByteSizeOutput
        {
            get { return _slotConfigurations.Any() ? _slotConfigurations[0].ByteSizeOutput : _byteSizeOutput; }
            set { _byteSizeOutput = value; }
        }

        #endregion

        public byte[] ConfigValues { get; set; }

        public int CountParamDataConst { get; set; }

        public byte[] ParamDataConst { get; set; }

        public Collection<IVPExternalParameterReferenceEntry> ParamDataRefernceEntries { get; set; }

        public byte[] HexParamer { get; set; }

        /// <summary>
        /// Writes 'XX ' for the first byte and ', XX ' for each later one, so {0x01, 0x2F} gives
        /// '01 , 2F '. The result is empty when HexParamer is null.
        /// </summary>
        public string HexParameterString
        {
            get
            {
                var sb = new StringBuilder();
                if (HexParamer != null)
                {
                    bool first = true;
                    foreach (var b in HexParamer)
                    {
                        if (first)
                            sb.AppendFormat("{0:X2} ", b);
                        else
                            sb.AppendFormat(", {0:X2} ", b);
                        first = false;
                    }
                }
                return sb.ToString();
            }
        }

        public Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

        public bool IsMultislot
        {
            get { return _slotConfigurations.Count > 1; }
        }

        public IEnumerable<VPSlotConfiguration> SlotConfigurations
        {
            get { return _slotConfigurations; }
        }

        #endregion

        private readonly List<VPSlotConfiguration> _slotConfigurations = new List<VPSlotConfiguration>();

        public class VPSlotConfiguration
        {
            public EVPIoType IoType { get; set; }
            public uint ByteSizeInput { get; set; }
            public uint ByteSizeOutput { get; set; }
        }

        private VPGsdModule.EVPIoType _ioType;
        private uint _byteSizeInput;
        private uint _byteSizeOutput;

        public enum EVPIoType
        {
            Unknown = 0,
            Input = 1,
            Output = 2,
            InOutput = 3,
            Empty = 4
        }
    }
}
