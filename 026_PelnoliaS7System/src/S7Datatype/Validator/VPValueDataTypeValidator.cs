/*
 * Decides whether a textual operand or constant from S7 source text fits a given S7 data type.
 * IsValueOfDataType first replaces quoted symbol aliases with absolute addresses from the
 * project's symbolic cache. IsAbsoluteValueOfDataType then tries the constant formats, and after
 * them the address forms: parameter types that take any operand, plain operand addresses, array
 * elements and UDT members inside data blocks, DB variables, pointer-typed DB variables, '#'
 * locals of the calling code unit and global symbols. Each stage is an OR chain that stops at the
 * first check returning true. Dotted DB paths are resolved by splitting on '.', dropping array
 * indices and walking SymbolTable and SubItems by name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelnolia.S7System.AddressManagement.Interfaces;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7Value.Factory;
using Pelnolia.S7System.S7Value.Interface;

namespace Pelnolia.S7System.S7Datatype.Validator
{
    /// <summary>
    /// Most checks are explicit interface implementations, so they are reached only through an
    /// IVPValueDataTypeValidator reference. Several other checks are virtual or protected virtual
    /// and can be overridden by derived validators.
    /// </summary>
    public class VPValueDataTypeValidator : IVPValueDataTypeValidator
    {
        /// <summary>
        /// Interface view of this same instance. Explicit interface members cannot be called
        /// through the class type, so every internal call goes through this field.
        /// </summary>
        private readonly IVPValueDataTypeValidator _self;

        public VPValueDataTypeValidator()
        {
            _self = this;
        }

        bool IVPValueDataTypeValidator.IsValueOfDataType(string value, VPS7DataType dataType, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter)
        {
            // Only text that HasSymbolic reports as symbolic is rewritten. Absolute text goes on
            // unchanged.
            if (value.HasSymbolic())
                value = ConvertSymbolicToAbsoluteValue(value, s7Project);

            return _self.IsAbsoluteValueOfDataType(value, dataType, codeunit, s7Project, isInOutParameter);
        }

        /// <summary>
        /// Konvertiert symbolische Adressen in den Quelltext in absolute Adressen (z.B. "Motor_R".Ein_Aus wird zu "E1.0")
        /// </summary>
        /// <param name="value">Der Wert der in reine absolute Adressen umgewandelt werden soll</param>
        /// <param name="s7Project">Das VpS7Project, welches die AddressTable hält</param>
        /// <returns> Reine absolute Adresse</returns>
        public string ConvertSymbolicToAbsoluteValue(string value, IVPS7Project s7Project)
        {
            // The pattern is greedy, so one match runs from the first to the last double quote in
            // the value. Each match is replaced by the address GetAddressBySymbolAlias returns, or
            // by itself when the alias cannot be resolved. With no match, Aggregate returns the
            // seed, so the value comes back unchanged.
            value = Regex.Matches(value, @"(?<alias>"".+"")")
                            .Cast<Match>()
                            .Select(match => match.Groups["alias"].Value)
                            .Aggregate(value, (current, alias) => current.Replace(alias, GetAddressBySymbolAlias(alias, s7Project)));

            return value;
        }

        bool IVPValueDataTypeValidator.IsAbsoluteValueOfDataType(string absoluteValue, VPS7DataType dataType, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter)
        {
            // Constants are tried before addresses, so a value that parses as a constant of the
            // type never reaches the address lookups.
            var dataTypeDefinition = dataType.DataTypeSpecification.Type;
            // TotalSizeInByte of the target type is the byte size that every address check below
            // compares against.
            return _self.IsAnyConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                || _self.IsAbsoluteNotConstantValueOfDataType(absoluteValue, dataType.TotalSizeInByte, dataType.DataTypeSpecification.Type, codeunit, s7Project, isInOutParameter);
        }

        /// <summary>
        /// Order matters. IsAnyDataType and IsPointerDataType look only at the target type, so ANY,
        /// STRUCTURE and POINTER parameters accept every value before any address is looked at. The
        /// cheap syntactic check comes next, followed by the project and symbol-table lookups.
        /// </summary>
        bool IVPValueDataTypeValidator.IsAbsoluteNotConstantValueOfDataType(string absoluteValue, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter)
        {
            return _self.IsAnyDataType(absoluteValue, dataTypeDefinition, codeunit)
                || _self.IsPointerDataType(absoluteValue, dataTypeDefinition)
                || _self.IsAddressOfDataType(absoluteValue, dataTypeSize, dataTypeDefinition, new VPVariableAddressInfo())
                || _self.IsAddressOfArrayType(absoluteValue, dataTypeSize, dataTypeDefinition, s7Project, isInOutParameter)
                || _self.IsAddressOfUdtType(absoluteValue, dataTypeSize, dataTypeDefinition, s7Project, isInOutParameter)
                || _self.IsAddressDBVar(absoluteValue, dataTypeSize, s7Project)
                || _self.IsAddressOfPointerType(absoluteValue, dataTypeDefinition, s7Project)
                || _self.IsValidCallParameter(absoluteValue, dataTypeSize, codeunit)
                || _self.IsGlobalSymbol(absoluteValue, dataTypeSize, s7Project);
        }

        public bool IsAnyConstantValueOfDataType(string absoluteValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // Text that starts with an operand area prefix or DB counts as an address, never as a
            // constant. The prefix test is case sensitive, so lowercase operands are not filtered
            // here. Null or empty text is rejected before any parser runs.
            if (string.IsNullOrEmpty(absoluteValue)
                || absoluteValue.StartsWith("M")
                || absoluteValue.StartsWith("E")
                || absoluteValue.StartsWith("I")
                || absoluteValue.StartsWith("A")
                || absoluteValue.StartsWith("Q")
                || absoluteValue.StartsWith("PE")
                || absoluteValue.StartsWith("PI")
                || absoluteValue.StartsWith("PA")
                || absoluteValue.StartsWith("PQ")
                || absoluteValue.StartsWith("DB"))
            {
                return false;
            }

            // The specific literal forms are tried first. IsConstantValueOfDataType is the general
            // fallback, which round-trips the text through a factory-created value.
            return _self.IsRealConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsS7TimeConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsS5TimeConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsCharConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsNumericConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsBinaryConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsCounterBcdConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsByteConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsLongConstantValueOfDataType(absoluteValue, dataTypeDefinition)
                   || _self.IsConstantValueOfDataType(absoluteValue, dataTypeDefinition);
        }

        /// <summary>
        /// Prüft ob `address` im `codeunit` existiert
        /// Wird eingesetzt für InOut Parameter an Call Anweisungen
        /// </summary>
        /// <param name="address"></param>
        /// <param name="dataTypeSize"></param>
        /// <param name="codeunit">Aufrufende Code-Unit</param> 
        public bool IsValidCallParameter(string address, double dataTypeSize, IVPCodeUnit codeunit)
        {

            // Only '#' operands are handled, and only when a calling code unit is given. Anything
            // else returns false.
            if (codeunit != null && address.StartsWith("#"))
            {
                var pointerVariable = false;
                // Example: "#@rec.a" becomes ["@rec", "a"]. A leading '@' on the first part marks
                // a pointer-style access and is removed before the lookup.
                string[] variableParts = address.Substring(1).Split(new[] { '.' });
                if (variableParts[0].StartsWith("@"))
                {
                    pointerVariable = true;
                    variableParts[0] = variableParts[0].Substring(1);
                }
                // Waiting here keeps the name lookup from running against a symbol table that is
                // still being filled.
                if (codeunit.SymbolTable.IsInitializing)
                    codeunit.SymbolTable.WaitForVariableInitialization();

                // GetVariableName trims the part and drops any array index, so "arr[2]" is looked
                // up as "arr".
                var member = GetVariableName(variableParts[0]);
                IVPS7Variable variable = codeunit.SymbolTable.GetVariableByName(member);
                if (variable != null)
                {
                    // Walks the dotted member path. Array indices are stripped from each part by
                    // GetVariableName, so "a[3].b" resolves through member a. A missing member
                    // sets variable to null and ends the walk.
                    for (int i = 1; i < variableParts.Length; i++)
                    {
                        if (variable == null)
                            break;
                        variable = variable.SubItems<S7Variable.S7Variable>().FirstOrDefault(x => String.Equals(x.Name, GetVariableName(variableParts[i]), StringComparison.InvariantCultureIgnoreCase));
                    }
                    // For arrays other than STRING, the element type (OfType) must fit into
                    // dataTypeSize; other variables are compared with their whole size. Example:
                    // an array with 2-byte elements passes for dataTypeSize 2 even though the
                    // array itself is larger. A missing OfType fails the check.
                    bool result = variable != null && (variable.DataType.DataTypeSpecification.IsArray && variable.DataType.DataTypeSpecification.Type != S7DataTypeBaseDefinition.EVPS7DataTypes.STRING
                                                                                                         ? (variable.DataType.OfType != null && variable.DataType.OfType.TotalSizeInByte <= dataTypeSize)
                                                                                                         : variable.DataType.TotalSizeInByte <= dataTypeSize);
                    // The '@' form additionally needs a structure, an array or a DATE_AND_TIME
                    // variable declared in the IN_OUT group. The variable is cast to
                    // IVPS7VariableProperties to read GroupName.
                    if (result && pointerVariable)
                        result = (variable.DataType.DataTypeSpecification.IsStructure
                                  || variable.DataType.DataTypeSpecification.IsArray
                                  || variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME)
                                 && ((IVPS7VariableProperties)variable).GroupName == "IN_OUT";
                    return result;
                }
            }
            return false;
        }

        /// <summary>
        /// Prüft ob `address` im `codeunit` existiert
        /// Wird eingesetzt für InOut Parameter an Call Anweisungen
        /// </summary>
        /// <param name="address"></param>
        /// <param name="codeunit">Aufrufende Code-Unit</param>
        public bool IsValidCodeUnitParameter(string address, IVPCodeUnit codeunit)
        {

            // Weaker than IsValidCallParameter: only the trimmed name before the first '.' must
            // exist in the code unit's symbol table. Members, sizes and types are not examined,
            // and there is no wait on symbol-table initialization.
            if (codeunit != null && address.StartsWith("#"))
            {
                string[] variableParts = address.Substring(1).Split(new[] { '.' });
                IVPS7Variable variable = codeunit.SymbolTable.GetVariableByName(variableParts[0].Trim());
                if (variable != null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsS7TimeConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // TIME constants are also accepted for DINT targets.
            if (dataTypeDefinition != S7DataTypeBaseDefinition.DT_S7_TIME.Type && dataTypeDefinition != S7DataTypeBaseDefinition.DT_S7_D_INT.Type)
                return false;

            // Text containing '.' is rejected before parsing. "TIME#" is matched in any case,
            // while the short form only as "T#" or "t#". DT_S7_TIME.TryParse makes the final
            // decision.
            if (!constantValue.Contains("."))
                if (constantValue.ToUpper().StartsWith("TIME#") || constantValue.StartsWith("T#") || constantValue.StartsWith("t#"))
                {
                    TimeSpan tmp;
                    return S7DataTypeBaseDefinition.DT_S7_TIME.TryParse(constantValue, out tmp);
                }
            return false;
        }

        /// <summary>
        /// Virtual, so derived validators can change S5TIME handling.
        /// </summary>
        public virtual bool IsS5TimeConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            if (dataTypeDefinition != S7DataTypeBaseDefinition.DT_S5_TIME.Type)
                return false;

            string tS5Prefix = "S5TIME#";
            string tS5Prefix_short = "S5T#";
            string tsPrefix = "TIME#";
            string tsPrefix_short = "T#";

            // Unlike the TIME check, all four prefixes are matched case sensitively. Both the S5
            // forms and the TIME forms are handed to DT_S5_TIME.TryParse.
            if (!constantValue.Contains("."))
                if (constantValue.StartsWith(tS5Prefix) || constantValue.StartsWith(tS5Prefix_short) 
                    || constantValue.StartsWith(tsPrefix) || constantValue.StartsWith(tsPrefix_short))
                {
                    TimeSpan tmp;
                    return S7DataTypeBaseDefinition.DT_S5_TIME.TryParse(constantValue, out tmp);
                }
            return false;
        }

        public bool IsCharConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            if (dataTypeDefinition != S7DataTypeBaseDefinition.DT_S7_CHAR.Type)
                return false;

            char tmp;
            // The literal must begin with a single quote, and DT_S7_CHAR.TryParse must accept it
            // as a char.
            return constantValue.StartsWith("'") && S7DataTypeBaseDefinition.DT_S7_CHAR.TryParse(constantValue, out tmp);
        }

        public bool IsBinaryConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // "2#" literals count only for BYTE, WORD and DWORD. The width check for each type is
            // done by the string extension for that type.
            if (constantValue.StartsWith("2#"))
                if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE)
                    return constantValue.IsByteBinaryConstantValue();
                else if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.WORD)
                    return constantValue.IsWordBinaryConstantValue();
                else if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD)
                    return constantValue.IsDWordBinaryConstantValue();

            return false;
        }

        public bool IsCounterBcdConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // "C#" (either case) is accepted only as a WORD target, and IsCounterBcdValue decides
            // the value.
            if (constantValue.StartsWith("C#") || constantValue.StartsWith("c#"))
                if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.WORD)
                    return constantValue.IsCounterBcdValue();

            return false;
        }

        public bool IsByteConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // A "B#" literal must end with ')' to be read as a byte list. A WORD target uses the
            // two-byte check and a DWORD target the four-byte check.
            if (constantValue.StartsWith("B#") || constantValue.StartsWith("b#"))
                if (constantValue.EndsWith(")"))
                    if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.WORD)
                        return constantValue.IsWordDoubleByteConstantValue();
                    else if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD)
                        return constantValue.IsDWordQuadByteConstantValue();
            return false;
        }

        public bool IsLongConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // Applies only to INT and DINT targets.
            if (dataTypeDefinition != S7DataTypeBaseDefinition.DT_S7_INT.Type && dataTypeDefinition != S7DataTypeBaseDefinition.DT_S7_D_INT.Type)
                return false;

            int tmp;
            // The text is parsed once with the DINT parser. tmp is only used when isNumber is
            // true.
            var isNumber = S7DataTypeBaseDefinition.DT_S7_D_INT.TryParse(constantValue, out tmp);

            // An "L#" value that DT_S7_D_INT.TryParse accepts passes when it lies in
            // -32768..32767, for either target type.
            if (CultureInfo.InvariantCulture.CompareInfo.IsPrefix(constantValue, "L#", CompareOptions.IgnoreCase) && isNumber)
                if (tmp <= 32767 && tmp >= -32768)
                    return true;

            // Without that path, a DINT target passes only for values outside the 16-bit range.
            // Examples: "40000" passes for DINT, "100" does not pass here and is left to later
            // checks, and "40000" for INT fails.
            if (dataTypeDefinition == S7DataTypeBaseDefinition.DT_S7_D_INT.Type && isNumber)
                if (tmp > 32767 || tmp < -32768)
                    return true;

            return false;
        }

        bool IVPValueDataTypeValidator.IsNumericConstantValueOfDataType(string absoluteValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // Uses the .NET integer parsers with their default style and current culture. For
            // example, "255" fits BYTE, but "256" and "-1" do not.
            if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE)
            {
                byte temp;
                if (Byte.TryParse(absoluteValue, out temp))
                    return true;
            }
            else if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.WORD)
            {
                ushort temp;
                if (UInt16.TryParse(absoluteValue, out temp))
                    return true;
            }
            else if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD)
            {
                uint temp;
                if (UInt32.TryParse(absoluteValue, out temp))
                    return true;

                // Any text starting with "L#" (any case) passes for DWORD; the rest of the text is
                // not examined.
                if (CultureInfo.InvariantCulture.CompareInfo.IsPrefix(absoluteValue, "L#", CompareOptions.IgnoreCase))
                    return true;
            }
            return false;
        }

        bool IVPValueDataTypeValidator.IsConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // '#' marks a local variable, never a constant.
            if (String.IsNullOrEmpty(constantValue)
                || constantValue.StartsWith("#"))
                return false;

            IVPS7VariableValue s7VarValue;

            switch (dataTypeDefinition)
            {
                case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                    // The factory value is created before the prefix test. It is needed only for
                    // the round-trip comparison below.
                    s7VarValue = VPS7VariableValueFactory.Instance.CreateS7Value(null, dataTypeDefinition, null, null, false);
                    if (!constantValue.ToUpper().StartsWith("D#"))
                        return false;

                    // The text after "D#" is assigned, and the value's S7 rendering must reproduce
                    // the expected literal exactly.
                    s7VarValue.Value = constantValue.Substring(2);
                    string suffix_19XX = constantValue;
                    int year;
                    // A two-digit year (with '-' at index 2 after the prefix) is widened before
                    // the comparison: below 90 gets "20" and otherwise "19". Example: "D#05-3-1"
                    // is compared as "D#2005-3-1", and "D#95-3-1" as "D#1995-3-1".
                    if (constantValue.Substring(2).IndexOf('-') == 2 && int.TryParse(constantValue.Substring(2, 2), out year))
                    {
                        suffix_19XX = "D#" + (((year < 90 ? 20 : 19) + constantValue.Substring(2)));
                    }
                    if (s7VarValue.ValueAsS7Format != suffix_19XX)
                        return false;
                    return true;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER:
                    // COUNTER, TIMER, S5TIME and TIME_OF_DAY are checked by prefix only, case
                    // insensitively. No value parsing happens for them.
                    return constantValue.ToUpper().StartsWith("C#");

                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER:
                    if (!constantValue.ToUpper().StartsWith("T#") && !constantValue.ToUpper().StartsWith("TIME#"))
                        return false;
                    return true;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                    if (!constantValue.ToUpper().StartsWith("T#") && !constantValue.ToUpper().StartsWith("S5T#"))
                        return false;
                    return true;

                case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                    if (!constantValue.ToUpper().StartsWith("TOD#"))
                        return false;
                    return true;

                // Aggregate, block and pointer types have no literal form, so they are never
                // constants.
                case S7DataTypeBaseDefinition.EVPS7DataTypes.ANY:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.FB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.SFB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.VOID:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.VIEW:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_OB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FC:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_FB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_DB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFC:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SFB:
                case S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SDB:
                    return false;

                default:
                    // Blank text or text beginning with '.' is rejected before any value is
                    // created.
                    if (IsAllocatedConstantValue(constantValue))
                        return false;

                    // Round trip: the text is assigned to a factory value of the target type. An
                    // exact match of its S7 rendering accepts the literal. The branches below
                    // accept renderings that differ only in zero padding.
                    s7VarValue = VPS7VariableValueFactory.Instance.CreateS7Value(null, dataTypeDefinition, null, null, false);
                    s7VarValue.Value = constantValue;
                    if (s7VarValue.ValueAsS7Format == constantValue)
                        return true;

                    //Falls Constant Value B# ist muss zusätzlch noch überprüft werden ob B# im Code und in der Berechnung aufgefüllt sind
                    // Z.B.: B#16#A == B#16#0A
                    if (s7VarValue.ValueAsS7Format.ToUpper().StartsWith("B#16#") && constantValue.ToUpper().StartsWith("B#16#"))
                    {
                        // Both sides are upper-cased before comparing, so "b#16#a" also matches a
                        // rendering of "B#16#0A".
                        string to = s7VarValue.ValueAsS7Format.ToUpper().Replace("B#16#", "");
                        var from = constantValue.ToUpper().Replace("B#16#", "").PadLeft(2, '0');
                        return from.Equals(to);
                    }

                    //Falls Constant Value W# ist muss zusätzlch noch überprüft werden ob W# im Code und in der Berechnung aufgefüllt sind
                    // Z.B.: W#16#A == W#16#000A
                    if (s7VarValue.ValueAsS7Format.ToUpper().StartsWith("W#16#") && constantValue.ToUpper().StartsWith("W#16#"))
                    {
                        string to = s7VarValue.ValueAsS7Format.ToUpper().Replace("W#16#", "");
                        var from = constantValue.ToUpper().Replace("W#16#", "").PadLeft(4, '0');
                        return from.Equals(to);
                    }

                    //Falls Constant Value DW# ist muss zusätzlch noch überprüft werden ob DW# im Code und in der Berechnung aufgefüllt sind
                    // Z.B.: DW#16#A == DW#16#0000000A
                    if (s7VarValue.ValueAsS7Format.ToUpper().StartsWith("DW#16#") && constantValue.ToUpper().StartsWith("DW#16#"))
                    {
                        string to = s7VarValue.ValueAsS7Format.ToUpper().Replace("DW#16#", "");
                        var from = constantValue.ToUpper().Replace("DW#16#", "").PadLeft(8, '0');
                        return from.Equals(to);
                    }

                    // Sonderfall für S7Formatnotation von DataTypes Word und DWord, die ohne die vorangestellen 0 angeschrieben werden können.
                    // z.B.: W#16#A00  wird als W#16#0A00 gesendet, weil Strings immer in 2er Blöcke gegliedert dargestellt werden
                    if (s7VarValue.ValueAsS7Format.ToUpper().StartsWith("W#16#0") && s7VarValue.ValueAsS7Format.ToUpper().Replace("W#16#0", "") == constantValue.ToUpper().Replace("W#16#", ""))
                    {
                        return true;
                    }

                    // z.B.: DW#16#A0FF  wird als DW#16#00A0FF gesendet, weil Strings immer in 2er Blöcke gegliedert dargestellt werden
                    if (s7VarValue.ValueAsS7Format.ToUpper().StartsWith("DW#16#0") && s7VarValue.ValueAsS7Format.ToUpper().Replace("DW#16#0", "") == constantValue.ToUpper().Replace("DW#16#", ""))
                    {
                        return true;
                    }

                    return false;
            }
        }

        public bool IsRealConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // Only REAL targets can pass, and '#' locals are rejected first.
            if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.REAL)
            {
                if (constantValue.StartsWith("#"))
                    return false;

                // The factory value is created up front but is only used from the assignment
                // below.
                IVPS7VariableValue s7VarValue = VPS7VariableValueFactory.Instance.CreateS7Value(null, dataTypeDefinition, null, null, false);
                if (constantValue.IndexOf(".", StringComparison.InvariantCulture) >= 0)
                {
                    float tmp;
                    // Text with a '.' that parses to zero under the invariant culture, such as
                    // "0.0" or "-0.0", is accepted here, before the HasValueDefaultContent test is
                    // reached.
                    if (Single.TryParse(constantValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tmp) && tmp.Equals(0))
                    {
                        return !constantValue.StartsWith("#");
                    }
                }
                // Any other text is assigned to the value. A result other than the default content
                // counts as a valid real.
                s7VarValue.Value = constantValue;
                if (!s7VarValue.HasValueDefaultContent)
                {
                    return true;
                }
                // "L#" text is accepted even when it leaves the default content in place.
                if (CultureInfo.InvariantCulture.CompareInfo.IsPrefix(constantValue, "L#", CompareOptions.IgnoreCase))
                    return true;
            }

            return false;
        }

        bool IVPValueDataTypeValidator.IsAddressOfDataType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, VPVariableAddressInfo variableAddressInfo)
        {
            // Assigning RawAddress is what fills DataTypeBase, IsValid and OperandType on the info
            // object.
            variableAddressInfo.RawAddress = address;
            // Passes when the address has a base type, a boolean address is valid, and the sizes
            // are equal. A boolean address also passes when dataTypeSize is exactly 0.1. Sizes are
            // compared as doubles with exact equality.
            if (variableAddressInfo.DataTypeBase == null
                || (!variableAddressInfo.IsValid && variableAddressInfo.DataTypeBase.IsBoolean)
                || (!dataTypeSize.Equals(variableAddressInfo.DataTypeBase.SizeInByte) && (!dataTypeSize.Equals(0.1) || !variableAddressInfo.DataTypeBase.IsBoolean)))
            {
                // When the size rule fails, BLOCK_DB and BLOCK_SDB targets still pass for a valid
                // address whose operand is a data block or an instance data block.
                if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_DB || dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.BLOCK_SDB)
                {
                    if (variableAddressInfo.IsValid)
                        return variableAddressInfo.OperandType == EVPS7VariableOperandType.DataBlock
                               || variableAddressInfo.OperandType == EVPS7VariableOperandType.DataInstanceBlock;
                }

                return false;
            }

            return true;
        }

        bool IVPValueDataTypeValidator.IsAddressOfArrayType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project, bool isInOutParameter)
        {
            // Only dotted DB paths such as "DB5.arr[3]" are candidates.
            if (!address.StartsWith("DB") || !address.Contains("."))
                return false;

            string[] dbParts = address.Split(new[] { '.' });

            ushort dbNr;
            // All "DB" text is removed and the rest must fit a ushort: "DB5" gives 5, while
            // "DB70000" fails.
            if (!ushort.TryParse(dbParts[0].Replace("DB", String.Empty), out dbNr))
                return false;

            IVPCodeUnit codeUnit = s7Project.GetBlock(Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.DB, dbNr);
            if (codeUnit == null)
                return false;

            // Each dotted part keeps only its text before '['. "DB5.arr[3].x" becomes ["DB5",
            // "arr", "x"], so indices play no part in the lookup.
            var vectorParts = dbParts.Select(varpart => varpart.Split(new[] { '[', ']' }))
                                     .Select(split => split[0]).ToArray();
            if (vectorParts.Length < 2)
                return false;

            if (String.IsNullOrEmpty(vectorParts[1]))
                return false;

            // The first member after the block number is looked up in the DB's symbol table.
            // Deeper parts are matched case insensitively against SubItems.
            IVPS7Variable variable = codeUnit.SymbolTable.GetVariableByName(vectorParts[1].Trim());
            if (variable == null)
                return false;

            for (int i = 2; i < vectorParts.Length; i++)
            {
                if (variable == null)
                    return false;
                variable = variable.SubItems<S7Variable.S7Variable>().FirstOrDefault(x => String.Equals(x.Name, vectorParts[i].Trim(), StringComparison.InvariantCultureIgnoreCase));
            }
            if (variable == null)
                return false;

            var varDataType = variable.DataType;
            // The resolved variable must itself be an array with a known element type. Because
            // indices are dropped, "DB5.arr[3]" is judged by arr as a whole.
            if (varDataType == null || varDataType.DataTypeSpecification.Type != S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE || varDataType.OfType == null)
                return false;

            if (varDataType.OfType.DataTypeSpecification.Type == dataTypeDefinition)
            {
                // For in/out parameters a matching element type is enough. Otherwise the element
                // size is taken as TotalSizeInByte / Capacity: 20 bytes over 10 elements gives
                // 2.0, which must equal dataTypeSize.
                if (isInOutParameter)
                    return true;

                return (variable.DataType.TotalSizeInByte/variable.DataType.Capacity).Equals(dataTypeSize);
            }

            return false;
        }

        bool IVPValueDataTypeValidator.IsAddressOfUdtType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project, bool isInOutParameter)
        {
            // Parses and walks the path the same way as IsAddressOfArrayType.
            if (!address.StartsWith("DB") || !address.Contains("."))
                return false;

            string[] dbParts = address.Split(new[] { '.' });

            ushort dbNr;
            if (!ushort.TryParse(dbParts[0].Replace("DB", String.Empty), out dbNr))
                return false;

            IVPCodeUnit codeUnit = s7Project.GetBlock(Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.DB, dbNr);
            if (codeUnit == null)
                return false;

            var vectorParts = dbParts.Select(varpart => varpart.Split(new[] { '[', ']' }))
                                     .Select(split => split[0]).ToArray();
            if (vectorParts.Length < 2)
                return false;

            if (String.IsNullOrEmpty(vectorParts[1]))
                return false;

            IVPS7Variable variable = codeUnit.SymbolTable.GetVariableByName(vectorParts[1].Trim());
            if (variable == null)
                return false;

            // previousVariable trails one step behind the walk, so it ends as the container of the
            // last path element. With no members after the first one, it is that first variable
            // itself.
            IVPS7Variable previousVariable = variable;
            for (int i = 2; i < vectorParts.Length; i++)
            {
                previousVariable = variable;
                if (variable == null)
                    return false;
                variable = variable.SubItems<S7Variable.S7Variable>().FirstOrDefault(x => String.Equals(x.Name, vectorParts[i].Trim(), StringComparison.InvariantCultureIgnoreCase));
            }
            if (variable == null)
                return false;

            // The container must be a UDT. Example: in "DB3.u.x", u must be a UDT, and x is the
            // value that gets measured.
            if (previousVariable.DataType.DataTypeSpecification.Type != S7DataTypeBaseDefinition.EVPS7DataTypes.UDT)
                return false;

            // For in/out parameters, the UDT container's type must equal the target type. Since
            // the container was just checked to be UDT, this passes only for a UDT target.
            if (isInOutParameter)
                return previousVariable.DataType.DataTypeSpecification.Type == dataTypeDefinition;

            // Otherwise the last member's total size must equal dataTypeSize exactly.
            return variable.DataType.TotalSizeInByte.Equals(dataTypeSize);
        }

        public bool IsAddressOfPointerType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project)
        {
            // Passes only when both the resolved DB variable's type and the target type are
            // STRUCTURE or POINTER.
            var temp = FindVariableInDB(address, s7Project);
            IVPS7Variable variable;
            if (temp == null || (variable = temp.Item2) == null)
                return false;

            return (IsPointerConvertibleDataType(variable.DataType.DataTypeSpecification.Type)
                    && IsPointerConvertibleDataType(dataTypeDefinition));
        }

        public bool IsAddressDBVar(string address, double dataTypeSize, IVPS7Project s7Project)
        {
            // A quoted DB symbol is first turned into its absolute block name when the symbol is a
            // block-pointer DB. The variable found must then have exactly dataTypeSize bytes.
            var result = FindVariableInDB(ValidateSymbolsOfAddress(address, s7Project), s7Project);
            if (result?.Item2 == null)
                return false;

            return result.Item2.DataType.TotalSizeInByte.Equals(dataTypeSize);
        }

        public Tuple<EVPFindVariableInDBResult, IVPS7Variable> FindVariableInDB(string address, IVPS7Project s7Project)
        {
            // Direct bit, byte, word and dword accesses (DBX, DBB, DBW, DBD) and undotted text are
            // reported as NoDBCall. Only symbolic member paths are resolved.
            if (!address.StartsWith("DB") || !address.Contains(".")
                || address.StartsWith("DBX")
                || address.StartsWith("DBW")
                || address.StartsWith("DBD")
                || address.StartsWith("DBB"))
                return new Tuple<EVPFindVariableInDBResult, IVPS7Variable>(EVPFindVariableInDBResult.NoDBCall, null);

            string[] dbParts = address.Split(new[] { '.' });
            // The result code tells three cases apart: DBDoesNotExist when the block number is bad
            // or unknown, DBVariableDoesNotExist when the member path fails, and DBVariableExists
            // together with the variable.
            IVPCodeUnit codeUnit = FindDB(dbParts[0], s7Project);
            if (codeUnit == null)
                return new Tuple<EVPFindVariableInDBResult, IVPS7Variable>(EVPFindVariableInDBResult.DBDoesNotExist, null);

            // Indices are dropped from every part, as in the array and UDT checks, before the path
            // is walked.
            var vectorParts = dbParts.Select(varpart => varpart.Split(new[] { '[', ']' }))
                                     .Select(split => split[0]).ToArray();
            if (vectorParts.Length < 2)
                return new Tuple<EVPFindVariableInDBResult, IVPS7Variable>(EVPFindVariableInDBResult.DBVariableDoesNotExist, null);

            IVPS7Variable variable = FindVariableInDB(vectorParts, codeUnit, dbParts);
            if (variable != null)
                return new Tuple<EVPFindVariableInDBResult, IVPS7Variable>(EVPFindVariableInDBResult.DBVariableExists, variable);

            return new Tuple<EVPFindVariableInDBResult, IVPS7Variable>(EVPFindVariableInDBResult.DBVariableDoesNotExist, null);
        }

        public IVPCodeUnit FindDB(string address, IVPS7Project s7Project)
        {
            ushort dbNr;
            // All "DB" text is removed before parsing, so "DB12" gives 12. A number outside the
            // ushort range, or any other text, returns null.
            if (!ushort.TryParse(address.Replace("DB", String.Empty), out dbNr))
                return null;

            if (s7Project == null) return null;
            return s7Project.GetBlock(Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.DB, dbNr);
        }

        public bool IsGlobalSymbol(string address, double dataTypeSize, IVPS7Project s7Project)
        {
            // The global symbol's TotalSizeInByte must equal dataTypeSize exactly.
            IVPS7Variable globalSymbol = FindGlobalSymbol(address, s7Project);
            return globalSymbol != null && globalSymbol.TotalSizeInByte.Equals(dataTypeSize);
        }

        public IVPS7Variable FindGlobalSymbol(string address, IVPS7Project s7Project)
        {
            IVPS7Variable globalSymbol = null;
            // The alias is resolved only when the cache reports it in global scope. The entry
            // fetched by its id supplies the symbol's Source variable.
            if (s7Project.SymbolicCache.ExistsSymbolInGlobalScope(address))
            {
                globalSymbol = s7Project.SymbolicCache.Fetch(s7Project.SymbolicCache.FetchIdByAlias(address)).Source;
            }
            return globalSymbol;
        }

        /// <summary>
        /// The base version ignores the address and the code unit: it returns true for an ANY
        /// target and false for everything else.
        /// </summary>
        public virtual bool IsAnyDataType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPCodeUnit codeunit)
        {
            if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.ANY)
                return true;
            return false;
        }

        /// <summary>
        /// True for any value when the target is STRUCTURE or POINTER; the address text itself is
        /// not examined.
        /// </summary>
        public virtual bool IsPointerDataType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            if(IsPointerConvertibleDataType(dataTypeDefinition))
                return true;
            return false;
        }

        protected virtual IVPS7Variable FindVariableInDB(string[] vectorParts, IVPCodeUnit codeUnit, string[] variableParts)
        {
            // vectorParts[0] holds the block part, so the walk starts at index 1 with the DB's
            // top-level variable.
            if (String.IsNullOrEmpty(vectorParts[1]))
                return null;

            IVPS7Variable variable = codeUnit.SymbolTable.GetVariableByName(vectorParts[1].Trim());
            if (variable == null)
                return null;

            for (int i = 2; i < vectorParts.Length; i++)
            {
                // A missing intermediate member makes variable null, and the walk stops there.
                if (variable == null)
                    return null;
                // Member names are compared case insensitively using the invariant culture.
                variable = variable.SubItems<S7Variable.S7Variable>().FirstOrDefault(x => String.Equals(x.Name, vectorParts[i].Trim(), StringComparison.InvariantCultureIgnoreCase));
            }

            return variable;
        }

        /// <summary>
        /// Trims the part and cuts it at the first '['. "arr[2]" becomes "arr", while a part that
        /// starts with '[' stays as it is, because end must be greater than 0.
        /// </summary>
        private static string GetVariableName(string variablePart)
        {
            var member = variablePart.Trim();
            var end = member.IndexOf("[", StringComparison.Ordinal);
            if (end > 0)
                member = member.Substring(0, end);
            return member;
        }

        string GetAddressBySymbolAlias(string alias, IVPS7Project s7Project)
        {
            if (s7Project == null)
                return alias;

            // The quotes are turned into spaces and trimmed away, so "\"Motor\"" is looked up as
            // Motor. Guid.Empty means the alias is unknown.
            var addressIndex = s7Project.SymbolicCacheInstance.FetchIdByAlias(alias.Replace('"', ' ').Trim());
            if (!Equals(addressIndex, Guid.Empty))
            {
                var symbolicValue = s7Project.SymbolicCacheInstance.Fetch(addressIndex);
                // Returns the absolute address of the cache entry. In every other case the alias
                // is returned unchanged, quotes included.
                if (symbolicValue != null)
                    return symbolicValue.Absolute;
            }
            return alias;
        }

        private bool IsPointerConvertibleDataType(S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition)
        {
            // STRUCTURE and POINTER are the only types treated as pointer-convertible.
            if (dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE
                || dataTypeDefinition == S7DataTypeBaseDefinition.EVPS7DataTypes.POINTER)
                return true;
            return false;
        }

        private bool IsAllocatedConstantValue(string constantValue)
        {
            // True for blank text or text whose first character is '.'. Such text is never taken
            // as a constant.
            return String.IsNullOrWhiteSpace(constantValue) || constantValue.IndexOf(".", StringComparison.Ordinal) == 0;
        }

        private static string ValidateSymbolsOfAddress(string address, IVPS7Project s7Project)
        {
            // Rewrites only dotted symbolic addresses, and only when the project has a symbolic
            // cache.
            if (s7Project?.SymbolicCache != null && address.HasSymbolic() && address.Contains("."))
            {
                // The symbol between the double quotes is looked up by alias. Guid.Empty means it
                // is unknown and the address stays as it is.
                string preemptiveTestSymbol = address.GetSequenceBetweenTokens("\"", "\"");

                Guid index = s7Project.SymbolicCache.FetchIdByAlias(preemptiveTestSymbol);
                if (!Guid.Empty.Equals(index))
                {
                    IVPSymbolicCacheEntry cacheEntry = s7Project.SymbolicCache.Fetch(index);
                    // The quoted symbol is replaced only when the entry's data type carries the
                    // BlockPointerDB context flag. For example, "\"Data\".speed" becomes
                    // "DB5.speed" when Data maps to DB5; other symbols are left unchanged.
                    if (cacheEntry != null && cacheEntry.Source.DataType.DataTypeSpecification.ContextFlag.HasFlag(S7DataTypeBaseDefinition.EVPDatatypeContextMask.BlockPointerDB))
                    {
                        address = address.Replace("\"" + preemptiveTestSymbol + "\"", cacheEntry.Absolute);
                    }
                }
            }
            return address;
        }
    }
}
