/*
 * Builds and maintains the S7 hardware variables of a PLC component: default digital bit
 * variables, analog channel variables, or variables taken from a component template, each with a
 * name, an operand address and a comment. A template helper built from the item supplies start
 * addresses, prefixes, channel sizes and any template definitions. When template definitions exist
 * they are used; otherwise digital and analog variables are generated for each direction, with
 * GenerateTemplate(true) called before the input pass and GenerateTemplate(false) before the
 * output pass. The Update methods later move existing variables to new start addresses by walking
 * the list in order and rewriting addresses, or the address part of default names and comments, so
 * the list order must match the generation order. Further helpers map bit lengths to S7 types and
 * address letters and build standard variable names.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Implementation;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.S7System.S7VariableTable
{
    public static class VPHardwareVariablesManager
    {
        #region Generate and Update

        /// <summary>
        /// Fills an empty group for a component. Template definitions take priority and end the
        /// method; otherwise the digital and analog branches are checked independently, so a helper
        /// reporting both kinds adds both kinds of variables to the same group.
        /// </summary>
        internal static void GenerateDefaultVariablesForComponent(VPItem item, S7VariableGroup<VPS7HardwareVariable> varGroup)
        {
            VPS7VariablesTemplateHelper templateHelper = new VPS7VariablesTemplateHelper(item);

            // The name is set first because every generator below copies varGroup.Name into each
            // variable's comment and GroupName.
            varGroup.Name = templateHelper.GroupName;

            if (templateHelper.VariableDefinitions.Any())
            {
                GenerateVariablesFromTemplate(varGroup, templateHelper);
                return;
            }

            if (templateHelper.IsDigitalComponent)
            {
                if (templateHelper.HasInput)
                {
                    // The helper is re-templated for the input direction before generating, since
                    // the generator then reads the helper's VariablesPraefix, AddressPraefix and
                    // OperandType.
                    templateHelper.GenerateTemplate(true);
                    GenerateDigitalVariables(varGroup, templateHelper, templateHelper.InputStartAddress, templateHelper.BitSizeInput);
                }
                if (templateHelper.HasOutput)
                {
                    templateHelper.GenerateTemplate(false);
                    GenerateDigitalVariables(varGroup, templateHelper, templateHelper.OutputStartAddress, templateHelper.BitSizeOutput);
                }
            }
            if (templateHelper.IsAnalogComponent)
            {
                // Analog passes run only for a nonzero channel count; with zero channels nothing
                // of that direction is added.
                if (templateHelper.ChannelCountInput != 0)
                {
                    templateHelper.GenerateTemplate(true);
                    GenerateAnalogVariables(varGroup, templateHelper, templateHelper.InputStartAddress, templateHelper.ChannelCountInput);
                }
                if (templateHelper.ChannelCountOutput != 0)
                {
                    templateHelper.GenerateTemplate(false);
                    GenerateAnalogVariables(varGroup, templateHelper, templateHelper.OutputStartAddress, templateHelper.ChannelCountOutput);
                }
            }
        }

        /// <summary>
        /// Recognises default digital names such as "x_DI_12_3_K1", capturing type DI, address 12,
        /// bitPos 3 and postFix K1, so their byte part can be rewritten or their presence detected.
        /// </summary>
        internal static readonly Regex DefaultVariablesNameCheck = new Regex(@"x_(?<type>DI||DO)_(?<address>\d+)_(?<bitPos>\d+)_(?<postFix>\w+)");

        /// <summary>
        /// Takes the new start addresses from a bus component and renames the matching default
        /// variables; the result is always true.
        /// </summary>
        internal static bool UpdateDefaultVariables(IVPBusComponent busComponent, S7VariablesConfiguration variablesConfiguration)
        {
            var inputStartAddress = busComponent.InputStartAddress;
            var outputStartAddress = busComponent.OutputStartAddress;
            return UpdateVariablesAddresses(inputStartAddress, outputStartAddress, variablesConfiguration);
        }

        /// <summary>
        /// Same renaming as the bus-component overload, with the start addresses read from an IO
        /// element instead.
        /// </summary>
        internal static bool UpdateDefaultVariables(IVPElementIo ioElement, S7VariablesConfiguration variablesConfiguration)
        {
            var inputStartAddress = ioElement.InputStartAdress;
            var outputStartAddress = ioElement.OutputStartAdress;
            return UpdateVariablesAddresses(inputStartAddress, outputStartAddress, variablesConfiguration);
        }

        /// <summary>
        /// Rewrites the byte part of default comments using the bus component's start addresses;
        /// the result is always true.
        /// </summary>
        internal static bool UpdateDefaultVariablesComment(IVPBusComponent busComponent, S7VariablesConfiguration variablesConfiguration)
        {
            return UpdateVariablesComment(busComponent.InputStartAddress, busComponent.OutputStartAddress, variablesConfiguration);
        }

        internal static bool UpdateDefaultVariablesComment(IVPElementIo ioElement, S7VariablesConfiguration variablesConfiguration)
        {
            return UpdateVariablesComment(ioElement.InputStartAdress, ioElement.OutputStartAdress, variablesConfiguration);
        }

        /// <summary>
        /// Matches bit comments such as "E 4.3 - Group" and accepts both the German letters E/A and
        /// the US letters I/Q; varGroup takes the rest of the text.
        /// </summary>
        internal static readonly Regex DefaultVariablesCommentCheck = new Regex(@"(?<type>E|I||A|Q) (?<address>\d+)\.(?<bitPos>\d+) - (?<varGroup>[\W\w]+)");
        /// <summary>
        /// Matches byte comments such as "EW"-style variables written as "E 4 - Group", which have
        /// no bit part, so the bitPos group stays empty for these.
        /// </summary>
        internal static readonly Regex DefaultVariablesCommentCheckWithoutBit = new Regex(@"(?<type>E|I||A|Q) (?<address>\d+) - (?<varGroup>[\W\w]+)");
        
        /// <summary>
        /// Walks the variables in list order and rewrites the byte address in each matching
        /// comment. It advances the input or output byte after bit 7, and by the variable's size
        /// after every byte-address comment, because bitPos does not parse there. Example: with
        /// input start 4, comments "E 0.0" to "E 0.7" become "E 4.0" to "E 4.7", and the next
        /// input comment gets byte 5. The list order must therefore match the generation order.
        /// </summary>
        private static bool UpdateVariablesComment(int inputStartAddress, int outputStartAddress, S7VariablesConfiguration variablesConfiguration)
        {
            // inputStartAddress and outputStartAddress serve as running counters for the whole
            // loop; comments that do not match leave them unchanged.
            foreach (var variable in variablesConfiguration.Variables)
            {
                // The pattern is chosen by the variable's own address kind, so a bit variable with
                // a byte-style comment is not matched and keeps its comment.
                var matchResult = variable.AddressInfo.IsBitAddress ? DefaultVariablesCommentCheck.Match(variable.Comment) : DefaultVariablesCommentCheckWithoutBit.Match(variable.Comment);
                if (matchResult.Success)
                {
                    var startAddress = matchResult.Groups["type"].Value == "E" || matchResult.Groups["type"].Value == "I" ? inputStartAddress : outputStartAddress;

                    // set new comment
                    variable.Comment = variable.AddressInfo.IsBitAddress
                        ? string.Format("{0} {1}.{2} - {3}", matchResult.Groups["type"].Value, startAddress, matchResult.Groups["bitPos"].Value, matchResult.Groups["varGroup"].Value)
                        : string.Format("{0} {1} - {2}", matchResult.Groups["type"].Value, startAddress, matchResult.Groups["varGroup"].Value);

                    // check bit address
                    int bitAddress;
                    if (!int.TryParse(matchResult.Groups["bitPos"].Value, out bitAddress) || bitAddress == 7)
                    {
                        var operandType = matchResult.Groups["type"].Value;
                        // A WORD variable with TotalSizeInByte 2 and comment "A 0 - G" at output
                        // start 10 becomes "A 10 - G" and moves the next output comment to byte
                        // 12.
                        var byteStep = variable.AddressInfo.IsBitAddress ? 1 : (int)variable.TotalSizeInByte;
                        if (operandType == "E" || operandType == "I")
                        {
                            inputStartAddress += byteStep;
                        }
                        else
                        {
                            outputStartAddress += byteStep;
                        }
                    }

                }
            }
            return true;
        }

        private static bool UpdateVariablesAddresses(int inputStartAddress, int outputStartAddress, S7VariablesConfiguration variablesConfiguration)
        {
            var variables = variablesConfiguration.Variables;
            // The symbol table is fetched once for the loop; when it is null no variable counts as
            // used and every matching name is rewritten.
            var symbolTableContainer = VPSymbolicSynchronisationHelper.GetSymbolTableContainer(variablesConfiguration);
            foreach (var variable in variables)
            {
                var match = DefaultVariablesNameCheck.Match(variable.Name);
                // Names the program already refers to keep their text. Skipped variables, like
                // non-matching ones, do not advance the counters.
                if (match.Success && !IsUsedInStep7Program(symbolTableContainer, variable))
                {
                    var type = match.Groups["type"].Value;

                    // Only the DI type uses the input counter; any other matched type uses the
                    // output counter.
                    var startAddress = match.Groups["type"].Value == "DI" ? inputStartAddress : outputStartAddress;
                    var bitAddress = int.Parse(match.Groups["bitPos"].Value);

                    // Example: with input start 8, "x_DI_0_0_K" to "x_DI_0_7_K" become
                    // "x_DI_8_0_K" to "x_DI_8_7_K", and the next DI name gets byte 9; bitPos and
                    // postFix are kept.
                    variable.Name = string.Format("x_{0}_{1}_{2}_{3}", match.Groups["type"].Value, startAddress, match.Groups["bitPos"].Value, match.Groups["postFix"].Value);

                    if (bitAddress == 7)
                    {
                        if (type == "DI")
                        {
                            ++inputStartAddress;
                        }
                        else
                        {
                            ++outputStartAddress;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Looks through every usage group for a symbol equal to the variable name, ignoring case
        /// with invariant rules; a missing container means not used.
        /// </summary>
        private static bool IsUsedInStep7Program(IVPSymbolTableContainer symbolTableContainer, VPS7HardwareVariable variable)
        {
            if (symbolTableContainer == null)
            {
                return false;
            }

            return symbolTableContainer.SymbolUsages.Usages.Any(usg => usg.Usages.Any(usage => usage.Symbol.Equals(variable?.Name, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// True when any variable name matches the default digital pattern. The explicit cast
        /// throws InvalidCastException for any other IElemVariablesConfiguration implementation.
        /// </summary>
        public static bool HasDigitalComponentDefaultVariables(IElemVariablesConfiguration variablesConfiguration)
        {
            var variableConfigurations = ((S7VariablesConfiguration)variablesConfiguration).Variables;
            return variableConfigurations.Any(v => DefaultVariablesNameCheck.Match(v.Name).Success);
        }
        
        /// <summary>
        /// Moves an existing group to the component's current start addresses. Unlike generation it
        /// does not rename the group, and the number of variables updated comes from the group
        /// itself, not from the helper's bit size or channel count.
        /// </summary>
        public static void UpdateVariablesForComponent(VPItem item, S7VariableGroup<VPS7HardwareVariable> varGroup)
        {
            VPS7VariablesTemplateHelper templateHelper = new VPS7VariablesTemplateHelper(item);
            if (templateHelper.VariableDefinitions.Any())
            {
                UpdateVariablesFromTemplate(varGroup, templateHelper);
                return;
            }

            if (templateHelper.IsDigitalComponent)
            {
                if (templateHelper.HasInput)
                {
                    templateHelper.GenerateTemplate(true);
                    UpdateDigitalVariables(varGroup, templateHelper, templateHelper.InputStartAddress);
                }
                if (templateHelper.HasOutput)
                {
                    templateHelper.GenerateTemplate(false);
                    UpdateDigitalVariables(varGroup, templateHelper, templateHelper.OutputStartAddress);
                }
            }
            if (templateHelper.IsAnalogComponent)
            {
                if (templateHelper.ChannelCountInput != 0)
                {
                    templateHelper.GenerateTemplate(true);
                    UpdateAnalogVariables(varGroup, templateHelper, templateHelper.InputStartAddress);
                }

                if (templateHelper.ChannelCountOutput != 0)
                {
                    templateHelper.GenerateTemplate(false);
                    UpdateAnalogVariables(varGroup, templateHelper, templateHelper.OutputStartAddress);
                }
            }
        }

        public static string GetOperandTypeAddressPrefix(EVPS7VariableOperandType operandType)
        {
            // The german operand types are supported by Simatic Manager and TIA Portal. US operand types are only supported by TIA Portal.
            var supportUsErrors = VPSystemLanguageManager.Instance.ActiveLanguageKey.Key == 1033;
            var deOperandInput = supportUsErrors ? "I" : "E";
            var deOperandOutput = supportUsErrors ? "Q" : "A";

            switch (operandType)
            {
                case EVPS7VariableOperandType.Output:
                    return deOperandOutput;
                case EVPS7VariableOperandType.Input:
                    return deOperandInput;
            }

            // Any operand type other than Input or Output, such as UnKnown, ends in this
            // exception.
            throw new ArgumentOutOfRangeException("operandType", operandType, "");
        }

        #endregion Generate and Update

        /// <summary>
        /// Maps a bit length to an S7 type: 0 to 7 is BOOL, 8 is BYTE, 9 to 16 is WORD, 17 to 32 is
        /// DWORD, and anything above 32 is BYTE. For example, 12 bits gives WORD.
        /// </summary>
        public static S7DataTypeBaseDefinition.EVPS7DataTypes GetS7DataTypeDefinition(uint bitLength)
        {
            //The constants used correspond to the number of bits a certain datatype needs to be represented without a remainder

            // boolean type
            if (bitLength < 8)
            {
                return S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL;
            }

            // byte type
            if (bitLength < 9)
            {
                return S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE;
            }

            // word type
            if (bitLength < 17)
            {
                return S7DataTypeBaseDefinition.EVPS7DataTypes.WORD;
            }

            // dword type
            if (bitLength < 33)
            {
                return S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD;
            }

            // byte array
            return S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE;
        }

        /// <summary>
        /// Picks the size letter from whole bytes (bitLen / 8): 8 bits gives "B", 16 gives "W", 32
        /// gives "D". Other results fall back to "B", so 12 bits (1 byte) and 24 bits (3 bytes)
        /// both give "B"; below 8 bits there is no letter.
        /// </summary>
        public static string GetSimaticManagerDataTypeString(uint bitLen)
        {
            if (bitLen <= 7)
            {
                return string.Empty;
            }

            switch (bitLen / 8)
            {
                case 1:
                    return "B";
                case 2:
                    return "W";
                case 4:
                    return "D";
                default:
                    return "B";
            }
        }

        /// <summary>
        /// The number is the XOR of the owner name's hash, the slot, the address and a random value
        /// from 0 to 63, taken modulo 997 and made positive, so it lies between 0 and 996. The same
        /// inputs can give different names on different calls, and uniqueness is not guaranteed.
        /// </summary>
        public static string CreateStandardVariableName(IVPBusComponent cmp, uint address)
        {
            // Damit unterschiedliche Komponenten am gleichen Item (z.B. ein Diagnostikmodul und eine DI oder DO)
            // unterschiedliche Namen erhalten, fliesst noch ein Random Wert ein.
            int randVal = new Random().Next(64); 
            return 
                "VariablesTag" + 
                Math.Abs(
                    ((cmp.ItemOwner.Name.GetHashCode()) ^ (cmp.SlotNumber) ^ (address) ^ (randVal)) % 997
                )
                .ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null configuration gives the bare base name. simaticManagerAddressPrefix must not be
        /// null, because it is lowered before formatting.
        /// </summary>
        public static string CreateStandardVariableName(S7VariablesConfiguration cfg, string simaticManagerAddressPrefix, int actualAddress)
        {
            if (cfg == null)
            {
                return "VariablesTag";
            }

            var retryCount = 0;
            do
            {
                // The counter is appended directly after the address with no separator: prefix
                // "EW" and address 10 try "ew_VariablesTag_101", then "ew_VariablesTag_102", and
                // so on, until a name is free in cfg.
                var name = String.Format("{0}_{1}_{2}{3}", simaticManagerAddressPrefix.ToLower(), "VariablesTag", actualAddress, ++retryCount);
                if (!cfg.IsVariableNameExist(cfg, name))
                {
                    return name;
                }
            } while (retryCount != int.MaxValue - 1);

            // Reached only after the counter hits int.MaxValue - 1 without finding a free name.
            return "VariablesTag";
        }
        #region Helper Methods

        /// <summary>
        /// Adds bitSize BOOL variables starting at startAddress bit 0. Example: start 4 and bitSize
        /// 10 give 4.0 to 4.7, then 5.0 and 5.1. A bitSize of 0 adds nothing.
        /// </summary>
        private static void GenerateDigitalVariables(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper, int startAddress, int bitSize)
        {
            var namePostFix = templateHelper.VariablesPraefix;
            var addressPostFix = templateHelper.AddressPraefix;
            var operandType = templateHelper.OperandType;

            var bitArr = 0;

            for (int i = 0; i < bitSize; i++)
            {
                // The byte advances before the ninth bit is written, so each byte holds exactly
                // bits 0 to 7.
                if (bitArr == 8)
                {
                    ++startAddress;
                    bitArr = 0;
                }

                // Name, address and comment all share the same byte and bit. The variable is
                // marked not removable and its data type not editable.
                varGroup.Variables.Add(new VPS7HardwareVariable
                {
                    Owner = varGroup.Owner,
                    DataTypeTag = "BOOL",
                    Name = string.Format("x_{0}_{1}_{2}_{3}", namePostFix, startAddress, bitArr, templateHelper.NamePostfix),
                    Address = string.Format("{0} {1}.{2}", addressPostFix, startAddress, bitArr),
                    Comment = string.Format("{0} {1}.{2} - {3}", addressPostFix, startAddress, bitArr, varGroup.Name),
                    GroupName = varGroup.Name,
                    OperandType = operandType,
                    IsDataTypeEditable = false,
                    IsRemoveable = false
                });

                ++bitArr;
            }
        }

        /// <summary>
        /// Adds one variable per channel at consecutive offsets of ByteSizeChannel bytes. A size of
        /// 2 gives WORD variables, and every other size gives BYTE. For example, start 256 with
        /// 2-byte channels places channels at 256, 258 and 260.
        /// </summary>
        private static void GenerateAnalogVariables(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper, int startAddress, int channelCount)
        {
            var namePostFix = templateHelper.VariablesPraefix;
            var addressPostFix = templateHelper.AddressPraefix;
            var operandType = templateHelper.OperandType;

            var byteSizeChannel = templateHelper.ByteSizeChannel;
            var byteCalc = 0;

            var dataType = "BYTE";
            var shortDataTypeName = "b";
            var upperShortDataTypeName = "B";

            if (byteSizeChannel == 2)
            {
                dataType = "WORD";
                shortDataTypeName = "w";
                upperShortDataTypeName = "W";
            }

            for (int i = 0; i < channelCount; i++)
            {
                varGroup.Variables.Add(new VPS7HardwareVariable
                {
                    Owner = varGroup.Owner,
                    DataTypeTag = dataType,
                    Name = string.Format("{0}_{1}_CH{2:00}_{3}", shortDataTypeName, namePostFix, i + 1, templateHelper.NamePostfix),
                    Address = string.Format("{0}{1} {2}", addressPostFix, upperShortDataTypeName, startAddress + byteCalc),
                    Comment = string.Format("{0} {1} - {2}", addressPostFix, startAddress + byteCalc, varGroup.Name),
                    GroupName = varGroup.Name,
                    OperandType = operandType,
                    IsDataTypeEditable = false,
                    IsRemoveable = false
                });

                byteCalc += byteSizeChannel;
            }
        }

        /// <summary>
        /// Turns each template definition into a group variable. The definition's byte address is
        /// relative and is offset by the component's input or output start, and the definition
        /// object itself is modified and added.
        /// </summary>
        private static void GenerateVariablesFromTemplate(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper)
        {
            foreach (var definition in templateHelper.VariableDefinitions)
            {
                definition.Owner = varGroup.Owner;

                var startAddress = definition.AddressInfo.ByteAddress;
                switch (definition.OperandType)
                {
                    case EVPS7VariableOperandType.Output:
                        startAddress += templateHelper.OutputStartAddress;
                        break;
                    case EVPS7VariableOperandType.Input:
                        startAddress += templateHelper.InputStartAddress;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("var.OperandType", definition.OperandType, "UpdateVariablesFromTemplate invalid EVPS7VariableOperandType");
                }

                // Definitions without a name are named after their absolute address, for example
                // "12.3" for a bit or "12" for a byte address.
                var definitionName = !string.IsNullOrEmpty(definition.Name) ? definition.Name
                    : definition.AddressInfo.IsBitAddress ? string.Format("{0}.{1}", startAddress, definition.AddressInfo.BitAddress) : Convert.ToString(startAddress);

                // Builds type prefix, component prefix and name, for example "w_AI_Status" for an
                // analog input WORD.
                var nonNormVarFull = GetDataTypeVariablesPrefix(definition.DataType.ToString()) + "_" + GetComponentTypeVariablesPrefix(templateHelper, definition) + "_" + definitionName;
                // Keeps the final name at 24 characters or fewer. With NamePostfix "K1", a base of
                // up to 21 characters is kept; a longer base is cut to 21, so base + "_" + "K1" is
                // 24 characters.
                var nonNormVar = nonNormVarFull.Length + 1 + templateHelper.NamePostfix.Length <= 24 ? nonNormVarFull : nonNormVarFull.Substring(0, 23 - templateHelper.NamePostfix.Length);

                definition.Name = nonNormVar + "_" + templateHelper.NamePostfix;
                // Bit definitions get "E 12.3"; others get the letter for the data type, for
                // example "EW 12" for a WORD at byte 12.
                definition.Address = definition.AddressInfo.IsBitAddress
                    ? string.Format("{0} {1}.{2}", GetOperandTypeAddressPrefix(definition.OperandType), startAddress, definition.AddressInfo.BitAddress)
                    : string.Format("{0}{1} {2}", GetOperandTypeAddressPrefix(definition.OperandType), GetDataTypeAddressPrefix(definition.DataType.ToString()), startAddress);
                definition.Comment = definition.AddressInfo.IsBitAddress
                    ? string.Format("{0} {1}.{2} - {3}", GetOperandTypeAddressPrefix(definition.OperandType), startAddress, definition.AddressInfo.BitAddress, varGroup.Name)
                    : string.Format("{0} {1} - {2}", GetOperandTypeAddressPrefix(definition.OperandType), startAddress, varGroup.Name);
                definition.GroupName = varGroup.Name;

                varGroup.Variables.Add(definition);
            }
        }

        private static string GetComponentTypeVariablesPrefix(VPS7VariablesTemplateHelper templateHelper, VPS7HardwareVariable @var)
        {
            string prefix;
            switch (@var.OperandType)
            {
                case EVPS7VariableOperandType.Output:
                    prefix = "O";
                    break;
                case EVPS7VariableOperandType.Input:
                    prefix = "I";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (templateHelper.IsAnalogComponent)
            {
                return prefix.Insert(0, "A");
            }

            if (templateHelper.IsDigitalComponent)
            {
                return prefix.Insert(0, "D");
            }
            return prefix;
        }

        /// <summary>
        /// Reassigns only the addresses of the group's variables that have the helper's current
        /// operand type, in list order and eight bits per byte, starting at bit 0. Names and
        /// comments are left unchanged.
        /// </summary>
        private static void UpdateDigitalVariables(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper, int startAddress)
        {
            var bitArr = 0;
            foreach (var variable in varGroup.Variables.Where(s7Variable => s7Variable.OperandType == templateHelper.OperandType))
            {
                if (variable.OperandType == templateHelper.OperandType)
                {
                    if (bitArr == 8)
                    {
                        ++startAddress;
                        bitArr = 0;
                    }
                    variable.Address = string.Format("{0} {1}.{2}", templateHelper.AddressPraefix, startAddress, bitArr);
                    ++bitArr;
                }
            }
        }

        /// <summary>
        /// Reassigns addresses of variables with the helper's operand type to consecutive offsets
        /// of ByteSizeChannel, using "W" for 2-byte channels and "B" otherwise. Names and comments
        /// are left unchanged.
        /// </summary>
        private static void UpdateAnalogVariables(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper, int startAddress)
        {
            var byteSizeChannel = templateHelper.ByteSizeChannel;
            var byteCalc = 0;

            var upperShortDataTypeName = "B";
            if (byteSizeChannel == 2)
            {
                upperShortDataTypeName = "W";
            }
            foreach (var variable in varGroup.Variables.Where(s7Variable => s7Variable.OperandType == templateHelper.OperandType))
            {
                if (variable.OperandType == templateHelper.OperandType)
                {
                    variable.Address = string.Format("{0}{1} {2}", templateHelper.AddressPraefix, upperShortDataTypeName, startAddress + byteCalc);
                    byteCalc += byteSizeChannel;
                }
            }
        }

        /// <summary>
        /// Repacks all group variables in list order. Separate input and output offsets are each
        /// advanced by the variable's TotalSizeInByte, so relative template byte addresses are not
        /// used here. Example: input start 0 with a WORD then a BYTE gives "EW 0" then "EB 2".
        /// </summary>
        private static void UpdateVariablesFromTemplate(S7VariableGroup<VPS7HardwareVariable> varGroup, VPS7VariablesTemplateHelper templateHelper)
        {
            var inAddressOffset = 0;
            var outAddressOffset = 0;
            foreach (var definition in varGroup.Variables)
            {
                int startAddress;
                switch (definition.OperandType)
                {
                    case EVPS7VariableOperandType.Output:
                        startAddress = templateHelper.OutputStartAddress + outAddressOffset;
                        outAddressOffset += (int)definition.TotalSizeInByte;
                        break;
                    case EVPS7VariableOperandType.Input:
                        startAddress = templateHelper.InputStartAddress + inAddressOffset;
                        inAddressOffset += (int)definition.TotalSizeInByte;
                        break;
                    default:
                        var msg = string.Format("definition.OperandType {0} UpdateVariablesFromTemplate invalid EVPS7VariableOperandType", definition.OperandType);
                        throw new ArgumentOutOfRangeException(msg);
                }

                // For bit variables only the byte comes from the running offset; the bit number is
                // kept from AddressInfo.
                definition.Address = definition.AddressInfo.IsBitAddress ?
                    string.Format("{0} {1}.{2}", GetOperandTypeAddressPrefix(definition.OperandType), startAddress, definition.AddressInfo.BitAddress)
                    : string.Format("{0}{1} {2}", GetOperandTypeAddressPrefix(definition.OperandType), GetDataTypeAddressPrefix(definition.DataType.ToString()), startAddress);
            }
        }

        /// <summary>
        /// Gives the first letter of the type name, for example "D" for DWORD and "W" for WORD.
        /// BOOL has no letter because bit addresses carry a bit position instead.
        /// </summary>
        private static string GetDataTypeAddressPrefix(string dataTypeStream)
        {
            return dataTypeStream != "BOOL" ? dataTypeStream.First().ToString() : "";
        }

        /// <summary>
        /// Variable name prefix: "x" for BOOL, otherwise the lowered type letter, for example "w"
        /// for WORD.
        /// </summary>
        private static string GetDataTypeVariablesPrefix(string dataTypeStream)
        {
            return dataTypeStream == "BOOL" ? "x" : GetDataTypeAddressPrefix(dataTypeStream).ToLower();
        }

        #endregion Helper Methods
    }
}
