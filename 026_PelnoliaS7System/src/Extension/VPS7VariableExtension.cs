using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Pelnolia.S7System.AddressManagement.Calculator;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Extension.Environment;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.S7System.Properties;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.Extension
{
    /// <summary>
    /// Extension class of IVPS7Variable.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class VPS7VariableExtension
    {
        /// <summary>
        /// Extension method, which determines whether the Delete-Mark is set or not.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <returns>True: the delete mark is set. False: otherwise.</returns>
        public static bool IsDeleteMarkSet(this IVPS7Variable owner)
        {
            return VPExtensionHelper.GetPropertyValue<bool>(owner, "IsDeleteMarkSet");
        }

        /// <summary>
        /// Extension method, which returns the data type.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <returns>Returns the data type of the variable.</returns>
        public static VPS7DataType DataType(this IVPS7Variable owner)
        {
            return VPExtensionHelper.GetPropertyValue<VPS7DataType>(owner, "DataType");
        }

        /// <summary>
        /// Extension method, which returns the offset of the DB.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <returns>Returns the address offset of the variable.</returns>
        public static double AddressOffset(this IVPS7Variable owner)
        {
            return VPExtensionHelper.GetPropertyValue<double>(owner, "AddressOffset");
        }

        /// <summary>
        /// Extension method, which sets the offset of the DB.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <param name="newVal">The new offset of the variable.</param>
        public static void AddressOffset(this IVPS7Variable owner, double newVal)
        {
            VPExtensionHelper.SetPropertyValue(owner, "AddressOffset", newVal);
        }

        /// <summary>
        /// Extension method, which determines whether the variable has subvariables or not.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <returns></returns>
        public static bool HasSubItems(this IVPS7Variable owner)
        {
            return VPExtensionHelper.GetPropertyValue<bool>(owner, "HasSubItems");
        }

        /// <summary>
        /// Extension method, which returns the list of subvariables.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <typeparam name="TVar">Generic type, do not care about.</typeparam>
        /// <returns>Returns the TVar type of list of variables.</returns>
        public static VPS7VariableCollection<TVar> SubItems<TVar>(this IVPS7Variable owner)
            where TVar : VPS7VariableBase
        {
            return VPExtensionHelper.GetPropertyValue<VPS7VariableCollection<TVar>>(owner, "SubItems");
        }

        /// <summary>
        /// Test the variable value according to its type.
        /// </summary>
        /// <param name="owner">The owner, it should be the interface IVPS7Variable.</param>
        /// <param name="value">The given value of the variable.</param>
        /// <returns>Null, if the tested value was successfully checked or a string of error messages, if an unrecoverable error occured.</returns>
        public static string TestVariableValue(this IVPS7Variable owner, IVPS7VariableValue value)
        {
            string retVal = null;
            if (owner == null || value == null)
            {
                return null;
            }
            // The error code is reset first so a stale code from an earlier check never survives a
            // passing value.
            value.ErrorCode = 0;
            // Only scalar arrays are compiled as a whole start value; arrays of structures and
            // pointer-handled arrays are left unchecked and return null.
            if (owner.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE
                && owner.DataType.OfType != null && !owner.DataType.OfType.DataTypeSpecification.IsStructure
                && !owner.DataType.HandleAsPointer)
            {
                // A null enumerator source or parent counts as not inside an array, so plain
                // variables are still checked; elements whose ancestor is an array are skipped
                // here.
                if (!(owner as IVPS7VariableEnumeratorSource)?.Parent.ContentOfArray()??true)
                {
                    IVPS7Project s7Project = ((VPElement)owner.Owner).GetS7Project();
                    S7Block.S7Block s7BlockOwner = ((VPElement)owner.Owner).GetS7BlockOwner();
                    // Without a project or owning block nothing can be compiled, so the value is
                    // treated as valid.
                    if (s7Project != null && s7BlockOwner != null)
                    {
                        string newRawValue = value.ValueAsS7Format;
                        // if its in an SCL block and this value was an array of timer or and sclTracer.
                        // datablock missing identifier in array of timer startup values (SCL blocks)
                        if (owner.IsInSclBlock() && S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE == value.S7DataTypeSubstituation)
                        {
                            S7DataTypeBaseDefinition.EVPS7DataTypes arrayOfType =
                                ((S7Variable.S7Variable)value.Owner).DataType.OfType.DataTypeSpecification.Type;
                            if (S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME == arrayOfType &&
                                !newRawValue.Contains("S5T#"))
                            {
                                // SCL needs the S5T# prefix on S5TIME array start values; the
                                // Contains test keeps a value that already has it from becoming
                                // "S5S5T#".
                                newRawValue = newRawValue.Replace("T#", "S5T#");
                            }
                        }

                        // The compiler decides validity; on failure error code 10007 is set and
                        // DataError supplies the message returned to the caller.
                        if (!s7Project.CompileManager.Call(new VPCompilerInitialValueArguments(s7BlockOwner, owner.DataType as VPS7DataType, newRawValue)))
                        {
                            value.ErrorCode = 10007;
                            retVal = value.DataError;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Determine, if the parent variable is an array or top of.
        /// </summary>
        /// <param name="parentVariable">the parent variable</param>
        /// <returns>true, if the parent variable is an array or it is part of an array</returns>
        public static bool ContentOfArray(this IVPS7VariableEnumeratorSource parentVariable)
        {
            // Walks up recursively and stops at the first array or at a null parent; a variable
            // with no array ancestor yields false.
            return parentVariable != null &&
                   (parentVariable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE
                    || parentVariable.Parent.ContentOfArray());
        }

        /// <summary>
        /// Gets the parent array variable.
        /// </summary>
        /// <param name="parentVariable">the parent variable.</param>
        /// <returns>the parent variable, which is the list object</returns>
        public static IVPS7VariableEnumeratorSource GetParentArrayVariable(this IVPS7VariableEnumeratorSource parentVariable)
        {
            if (parentVariable == null)
            {
                return null;
            }
            if (parentVariable.DataType?.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
            {
                return parentVariable;
            }
            // Recursion ends at a null parent, so a chain with no array returns null.
            return parentVariable.Parent.GetParentArrayVariable();
        }

        /// <summary>
        /// Unions the parent array capacities.
        /// </summary>
        /// <param name="parentVariable">The parent variable.</param>
        /// <returns>Sums the capacity of an array</returns>
        public static uint UnionOfParentArrayCapacities(this IVPS7VariableEnumeratorSource parentVariable)
        {
            uint localRank = 0;
            if( parentVariable != null)
            {
                if (parentVariable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                {
                    localRank = parentVariable.DataType.Capacity;
                }
                // Adds the capacity of every array on the path to the root; non-array levels add
                // 0. For example an array of 10 inside an array of 4 gives 14, a sum rather than a
                // product.
                return localRank + parentVariable.Parent.UnionOfParentArrayCapacities();
            }
            return localRank;
        }

        /// <summary>
        /// Creates the <see cref="XElement"/> of a specific <see cref="IVPS7Variable"/>.
        /// </summary>
        /// <param name="owner">owner of the xElement</param>
        /// <param name="name">name of the variable, which should be created</param>
        /// <param name="maxAddr">given address of the stream.</param>
        /// <returns><see cref="XElement"/> create stream.</returns>
        public static XElement CreateXmlElement(this IVPS7Variable owner, string name, double maxAddr)
        {
            XElement retVal = XElement.Parse(Resource.S7VariableDefinitionTemplate);
            retVal.SetAttributeValue("name", name);
            retVal.SetAttributeValue("varType", owner.GroupName);
            // The fractional part is taken as a bit number. For example 12.3 gives "12.3":
            // round(0.3,2)=0.3, times 10 is 3. Cast truncation means a fraction that lands just
            // below the step can show one bit less.
            retVal.SetAttributeValue("adress", $"{(int)maxAddr:d}.{(int)(Math.Round(maxAddr - (int)maxAddr, 2) * 10):d}");
            retVal.SetAttributeValue("isRemoveable", "true");
            retVal.SetElementValue("datatype", "");
            // The new element always starts as BOOL with an empty datatype element, whatever the
            // caller intends to use it for.
            retVal.Element("datatype").SetAttributeValue("dataType", @"BOOL");
            return retVal;
        }

        /// <summary>
        /// Converts the operand type (enum) to its corresponding string.
        /// </summary>
        /// <param name="operandType">Type of variable operand</param>
        /// <returns>operand type as string value</returns>
        public static string OperandTypeAsString(this EVPS7VariableOperandType operandType)
        {
            // Any operand type not listed falls back to this text.
            var retVal = VPS7SystemLanguageManager.Instance.GetText(20000103, "@???");

            switch (operandType)
            {
                case EVPS7VariableOperandType.OrganisationBlock:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000104, "@OB");
                    break;
                case EVPS7VariableOperandType.FunctionBlock:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000105, "@FB");
                    break;
                case EVPS7VariableOperandType.FunctionCall:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000106, "@FC");
                    break;
                case EVPS7VariableOperandType.DataBlock:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000107, "@DB");
                    break;
                case EVPS7VariableOperandType.DataInstanceBlock:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000128, "@DI");
                    break;
                case EVPS7VariableOperandType.SystemFunctionCall:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000109, "@SFC");
                    break;
                case EVPS7VariableOperandType.SystemFunctionBlock:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000108, "@SFB");
                    break;
                case EVPS7VariableOperandType.Input:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000112, "@Input");
                    break;
                case EVPS7VariableOperandType.Output:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000113, "@Output");
                    break;
                case EVPS7VariableOperandType.PInput:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000129, "@Peripheral input");
                    break;
                case EVPS7VariableOperandType.POutput:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000130, "@Peripheral output");
                    break;
                case EVPS7VariableOperandType.Memory:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000114, "@Memory");
                    break;
                case EVPS7VariableOperandType.Counter:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000110, "@Counter");
                    break;
                case EVPS7VariableOperandType.Timer:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000111, "@Timer");
                    break;
                case EVPS7VariableOperandType.Local:
                    retVal = VPS7SystemLanguageManager.Instance.GetText(20000131, "@Local Data");
                    break;
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Creates the element value of ARRAY OF TYPES (e.g. memory). 
        /// This Method based on the variable, which is not loaded yet, and the type of the variable.
        /// This method will be called by a UI send(Ctrl + Enter) event.
        /// </summary>
        /// <param name="s7VarReference">The (member variable) element reference, which is not loaded yet.</param>
        /// <param name="variableAoTValueStream">member variable's value stream.</param>
        /// <param name="rawValue">IVPS7Variable (member variable) raw value passed by UI.</param>
        /// <param name="isActualValue">flag of actual value</param>
        /// <returns>Text of the variable value</returns>
        public static string MakeArrayOfTypeValue(this IVPS7VariableEnumeratorSource s7VarReference, string variableAoTValueStream, string rawValue, bool isActualValue)
        {

            string retVal = string.Empty;
            try
            {
                // Nothing is built without an element type and a non-blank raw value; the result
                // is then an empty string.
                if (s7VarReference?.DataType.OfType != null && !string.IsNullOrWhiteSpace(rawValue))
                {
                    var isInSclBlock = s7VarReference.IsInSclBlock();

                    // If the raw value cannot be converted to the element type, the empty string
                    // is returned and the existing stream is not echoed back.
                    object typedValue = s7VarReference.DataType.OfType.DataTypeSpecification.RawValueToTypedValue(rawValue);
                    if (typedValue != null)
                    {
                        if (string.IsNullOrWhiteSpace(variableAoTValueStream))
                        {
                            // With no existing stream the typed value itself is the starting
                            // stream and is then parsed as if it were the last element.
                            variableAoTValueStream = typedValue.ToString();
                        }
                        if (!string.IsNullOrWhiteSpace(variableAoTValueStream))
                        {
                            retVal = variableAoTValueStream;
                            string[] valueStreamComponents = variableAoTValueStream.Split(',');
                            if (valueStreamComponents.Any())
                            {
                                // Only the last comma-separated element is examined. Repetition
                                // groups look like "3(5)": a count, then the value in brackets.
                                string aoTCountReference = valueStreamComponents[valueStreamComponents.Length - 1];

                                if (!string.IsNullOrEmpty(aoTCountReference))
                                {
                                    // find repetition count of the last array startup string element
                                    int repetitionIndex = aoTCountReference.IndexOfAny(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

                                    // find position of bracket in startup element
                                    int endOfCountIndex = aoTCountReference.IndexOf('(');

                                    // if a valid (bracket and element sequence) sequence start up value is found then
                                    if (repetitionIndex < endOfCountIndex)
                                    {
                                        string aoTCountReferenceString = aoTCountReference.Substring(repetitionIndex, endOfCountIndex - repetitionIndex);

                                        string aoTCountReferenceStringWidth = aoTCountReferenceString + "(";

                                        // Removes the "n(" prefix and every ")" to get the bare
                                        // start value, e.g. "3(W#16#0001)" gives "W#16#0001".
                                        string startUpValue = aoTCountReference.Replace(aoTCountReferenceStringWidth, "").Replace(")", "").Trim();

                                        if (!string.IsNullOrEmpty(startUpValue))
                                        {
                                            // create value as s7 format
                                            var formattedTypedValue = FormatAoTValue(
                                                       s7VarReference.DataType.OfType.DataTypeSpecification,
                                                       typedValue, isInSclBlock);

                                            // always the actual values are saved
                                            if (!Equals(startUpValue, formattedTypedValue))
                                            {
                                                if (isActualValue || retVal.Length < 900)
                                                {
                                                    retVal = variableAoTValueStream + ",1(" + formattedTypedValue + ")";
                                                }
                                            }
                                            else if (int.TryParse(aoTCountReferenceString, out int iRef))
                                            {
                                                // if the same start up value was already given: Update the repetition or create a new element in the array with just 1
                                                iRef++;
                                                // The repetition count is capped at 32767, the int16
                                                // maximum, so repeated input saturates rather than
                                                // overflows.
                                                if (iRef > 32767)
                                                {
                                                    iRef = 32767;
                                                }

                                                // increment index (in a save manner)
                                                aoTCountReferenceString = iRef.ToString(CultureInfo.InvariantCulture);

                                                retVal = string.Empty;
                                                // Rebuilds the stream from every element except the
                                                // last, which is replaced below with the incremented
                                                // count, e.g. "1(0),2(5)" plus 5 gives "1(0),3(5)".
                                                for (int i = 0; i < valueStreamComponents.Length - 1; i++)
                                                {
                                                    retVal = $"{retVal}{(string.IsNullOrEmpty(retVal) ? string.Empty : ",")}{valueStreamComponents[i]}";
                                                }
                                                retVal = $"{retVal}{((string.IsNullOrEmpty(retVal) ? string.Empty : ","))}{aoTCountReferenceString}({startUpValue})";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        retVal = "1(" + FormatAoTValue(
                                                     s7VarReference.DataType.OfType.DataTypeSpecification,
                                                     typedValue, isInSclBlock) + ")";
                                    }
                                }
                            }
                            else
                            {
                                retVal = "1(" + FormatAoTValue(s7VarReference.DataType.OfType.DataTypeSpecification, typedValue, isInSclBlock) + ")";
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Extension method which recalculates the subaddress of structure vairables.
        /// </summary>
        /// <param name="owner">the onwer of the function.</param>
        /// <param name="offset">an offset, which has to be added to the adress.</param>
        /// <returns>The new offset, as additional information.</returns>
        public static double RecalcSubAdress(this IVPS7Variable owner, double offset)
        {
            // Called by name through reflection; a null result, e.g. a method returning nothing,
            // is reported as offset 0.
            var retVal = VPExtensionHelper.InvokeMethod(owner, "RecalcSubAdress", new[] { typeof(double) }, new object[] { offset });
            if (retVal== null)
            {
                return 0.0;
            }
            return Convert.ToDouble(retVal);
        }

        /// <summary>
        /// Extension method which recalculates the total size of structure variables.
        /// </summary>
        /// <param name="owner">the onwer of the function</param>
        /// <returns>the total size of the variable and all subvariables..</returns>
        public static double RecalcTotalSizeOfStructureVariable(this IVPS7Variable owner)
        {
            double retVal = 0;
            if (owner != null)
            {
                S7Variable.S7Variable[] subItems = owner.SubItems<S7Variable.S7Variable>().ToArray();
                for (int i = 0; i < subItems.Length; i++)
                {
                    // Members wider than one byte and all arrays, structs and UDTs start on a word
                    // boundary; single-byte members only need byte alignment. Zero-size members
                    // such as BOOL get neither and pack into the current byte.
                    if (subItems[i].DataType.DataTypeSpecification.SizeInByte > 1
                        || subItems[i].DataTypeTag == S7DataTypeBaseDefinition.DT_ARRAY.ShortTag
                        || subItems[i].DataTypeTag == S7DataTypeBaseDefinition.DT_S7_STRUCT.ShortTag
                        || subItems[i].DataTypeTag == S7DataTypeBaseDefinition.DT_S7_UDT.ShortTag)
                    {
                        retVal = VPS7VariableAddressCalculator.SetWordAlignment(retVal);
                    }
                    if (subItems[i].DataType.DataTypeSpecification.SizeInByte == 1)
                    {
                        retVal = VPS7VariableAddressCalculator.SetByteAlignment(retVal);
                    }
                    retVal += subItems[i].TotalSizeInByte;
                    // If the last member is a byte or smaller, the total is padded to a word
                    // boundary. For example a BOOL at 0.0 then a BYTE gives 2.0, not 1.1.
                    if (subItems[i].DataType.DataTypeSpecification.SizeInByte <= 1 && i == subItems.Length - 1)
                    {
                        retVal = VPS7VariableAddressCalculator.SetWordAlignment(retVal);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates the linked symbol table XML stream.
        /// </summary>
        /// <param name="linkedCodeUnitReference">The linked code unit reference.</param>
        /// <param name="xDataTypeSourceNode">The x data type source node.</param>
        /// <returns>true: if the creation is successfully. false: if an unrecoverable was happended</returns>
        public static bool CreateLinkedSymbolTableXmlStream(this IVPCodeUnit linkedCodeUnitReference, XElement xDataTypeSourceNode)
        {
            if (linkedCodeUnitReference is null || xDataTypeSourceNode is null)
            {
                return false;
            }

            // Non-UDT units emit IN, OUT, IN_OUT and STAT in that fixed order, which sets the
            // element order in the XML; UDTs only have the VAR group. Missing groups are skipped.
            if (linkedCodeUnitReference.Header.BlockType != EVPBlockTypes.UDT)
            {
                AddVariablesByGroup(xDataTypeSourceNode, linkedCodeUnitReference.SymbolTable.VariableGroups<S7Variable.S7Variable>().FirstOrDefault(group => group.GroupType == EVPS7VariableGroupType.IN));
                AddVariablesByGroup(xDataTypeSourceNode, linkedCodeUnitReference.SymbolTable.VariableGroups<S7Variable.S7Variable>().FirstOrDefault(group => group.GroupType == EVPS7VariableGroupType.OUT));
                AddVariablesByGroup(xDataTypeSourceNode, linkedCodeUnitReference.SymbolTable.VariableGroups<S7Variable.S7Variable>().FirstOrDefault(group => group.GroupType == EVPS7VariableGroupType.IN_OUT));
                AddVariablesByGroup(xDataTypeSourceNode, linkedCodeUnitReference.SymbolTable.VariableGroups<S7Variable.S7Variable>().FirstOrDefault(group => group.GroupType == EVPS7VariableGroupType.STAT));
            }
            else
            {
                AddVariablesByGroup(xDataTypeSourceNode, linkedCodeUnitReference.SymbolTable.VariableGroups<S7Variable.S7Variable>().FirstOrDefault(group => group.GroupType == EVPS7VariableGroupType.VAR));
            }

            return true;
        }

        /// <summary>
        /// The specific variable is owned by an unknown type of block return the block type of the owning block.
        /// </summary>
        /// <param name="owner">The variables owner</param>
        /// <returns>Return the block type of the owning block or if the owner is unknown in this context EVPBlockTypes.UnKnown</returns>
        public static EVPBlockTypes GetBlockTypeByVariable(this IVPS7Variable owner)
        {
            // Only DT21, SDB21 and UDT21 owners are reported; every other block type, or a
            // variable with no block owner, yields ObjectInvalid.
            if (owner.Owner is VPElement reference && reference.GetS7BlockOwner() is { } ownerBlock)
            {
                switch (ownerBlock.Header.BlockType)
                {
                    case EVPBlockTypes.DB:
                        return EVPBlockTypes.DB;
                    case EVPBlockTypes.SDB:
                        return EVPBlockTypes.SDB;
                    case EVPBlockTypes.UDT:
                        return EVPBlockTypes.UDT;
                }
            }
            return EVPBlockTypes.UnKnown;
        }

        /// <summary>
        /// Gets the S7 block of a variable, by the owner of the variable.
        /// </summary>
        /// <param name="variable">The variable, which should be returned.</param>
        /// <returns>The S7 block, which owns the variable.</returns>
        public static S7Block.S7Block GetOwningBlock(this IVPS7Variable variable)
        {
            if (variable == null)
            {
                return null;
            }
            var owner = variable.Owner;
            if (owner == null)
            {
                return null;
            }
            return owner.GetBlock();
        }

        /// <summary>
        /// Handles the IsInScl property of the variable owner. Returns true if the owner block has an scl code unit.
        /// </summary>
        /// <param name="variable">The variable</param>
        /// <returns>True if the owner block is an scl block.</returns>
        public static bool IsInSclBlock(this IVPS7Variable variable)
        {
            S7Block.S7Block currentBlock = variable?.GetOwningBlock();

            if (currentBlock == null)
            {
                return false;
            }

            // For an instance interface (ProgrammInterfaceDI) the language comes from the FB
            // behind the instance, defaulting to Awl when that owner is not an FB code unit.
            EVPS7CompilerType evpS7CompilerType = EVDViewModelInterfaceType.ProgrammInterfaceDI != variable.InterfaceType
                ? currentBlock.CodeLanguage :
                (currentBlock.ItemOwner as IVPCodeUnitFb)?.CodeLanguage ?? EVPS7CompilerType.Awl;
            return evpS7CompilerType == EVPS7CompilerType.Scl;
        }

        /// <summary>
        /// Returns true if the datatype of the variable is of the same type as the given block.
        /// </summary>
        /// <param name="variableDataType">The variable data.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <returns>
        /// Returns true if the data variable similar of block type.
        /// </returns>
        public static bool IsVariableDataTypeSimilarOfBlockType(
            this VPS7DataType variableDataType,
            EVPBlockTypes blockType)
        {
            // A null type or any block type other than the three listed is never similar.
            if (variableDataType != null)
            {
                switch (blockType)
                {
                    case EVPBlockTypes.DB:
                        return variableDataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.FB;
                    case EVPBlockTypes.SDB:
                        return variableDataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.SFB;
                    case EVPBlockTypes.UDT:
                        return variableDataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates arrays to dim 1.
        /// </summary>
        /// <param name="s7VarReference">The s7 variable.</param>
        /// <returns>Task whether the operation is successfully or not.</returns>>
        public static async Task<bool> EvaluateArrayStartupValues(this IVPS7VariableEnumeratorSource s7VarReference)
        {
            // ConfigureAwait(true) resumes on the captured context, which matters when this is
            // started from the UI.
            return await AsyncMakeValidStartupValues(s7VarReference).ConfigureAwait(true);
        }

        /// <summary>
        /// Informs, if the datatype information can be synchronized for the PLC project with actual datatype information.
        /// </summary>
        /// <param name="s7Variable">the s7 variable</param>
        /// <returns>true, if the variable has correct datatype information</returns>
        public static bool CanSynchronizeDataType(this IVPS7Variable s7Variable)
        {
            if (s7Variable.Owner is null)
            {
                return false;
            }
            // Arrays with more than 4096 elements or more than one dimension are excluded.
            if (s7Variable.DataType.Capacity > 4096 || s7Variable.DataType.RankCount > 1)
            {
                // Arrays with variable index (array index replaced by symbolic expression) cannot be written
                return false;
            }

            // S7 Arrays can not be synchronized at the moment -> may resize instance DBs or local variables (brutal downloads)
            if (!CheckVariableParent(s7Variable))
            {
                return false;
            }

            if (s7Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.None)
            {
                return false;
            }
            if (s7Variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
            {
                if (s7Variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT ||
                    s7Variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE ||
                    s7Variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL ||
                    s7Variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME)
                {
                    return false;
                }
            }
            if (s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE)
            {
                return false;
            }
            // FB or SFB instances in the STAT group are multi-instances and are never
            // synchronized.
            if (s7Variable.GroupName?.Equals("STAT") ?? false)
            {
                if (s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.FB || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.SFB)
                {
                    return false;
                }
            }
            // Time, date and timer/counter types are excluded.
            if (s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.TIMER
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.COUNTER
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.DATE
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.TIME
                || s7Variable.DataType.DataTypeSpecification.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY)
            {
                return false;
            }
            if (string.IsNullOrEmpty(s7Variable.Name))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Informs, if the datatype information can be synchronized for the PLC project OPC UA variable with actual datatype information.
        /// </summary>
        /// <param name="s7Variable">the s7 variable</param>
        /// <returns>true, if the variable has correct datatype information</returns>
        public static bool CanSynchronizeOpcUaDataType(this IVPS7Variable s7Variable)
        {
            bool retValue =
                s7Variable.Owner != null &&
                s7Variable.DataType != null &&
                s7Variable.DataType.RankCount <= 6 &&
                !string.IsNullOrEmpty(s7Variable.Name) &&
                (s7Variable as S7Variable.S7Variable)?.Parent == null;

            switch (s7Variable)
            {
                case S7Variable.S7Variable variable:
                    // Peripheral inputs and outputs are never exposed over OPC UA.
                    retValue &= (variable.OperandType != EVPS7VariableOperandType.PInput &&
                                 variable.OperandType != EVPS7VariableOperandType.POutput);
                    break;
                case VPS7SymbolVariable symbolVariable:
                    retValue &= (symbolVariable.OperandType != EVPS7VariableOperandType.PInput &&
                                 symbolVariable.OperandType != EVPS7VariableOperandType.POutput);
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// Checks the variable parent.
        /// </summary>
        /// <param name="variable">The variable to be checked.</param>
        /// <returns>
        ///   <c>true</c> if [is valid for sync] otherwise, <c>false</c>.
        /// </returns>
        private static bool CheckVariableParent(IVPS7Variable variable)
        {
            var retVal = false;

            // Non-S7Variable implementations count as having no parent. Any array of UDT or
            // STRUCTURE anywhere up the chain rejects the variable.
            switch ((variable as S7Variable.S7Variable)?.Parent)
            {
                case null:
                    if (variable.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                    {
                        retVal = !(variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT ||
                                   variable.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE);
                    }
                    else
                    {
                        retVal = true;
                    }
                    break;
                case IVPS7Variable parent:
                    if (parent.DataType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE)
                    {
                        if (parent.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.UDT ||
                            parent.DataType.OfType.Type == S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE)
                        {
                            return false;
                        }
                    }
                    retVal = CheckVariableParent(parent);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Adds xml element of all variables, which are sorted by its group.
        /// </summary>
        /// <param name="xDataTypeSourceNode">The x data type source node.</param>
        /// <param name="group">The group.</param>
        private static void AddVariablesByGroup(XElement xDataTypeSourceNode, S7VariableGroup<S7Variable.S7Variable> group)
        {
            if (group == null)
            {
                return;
            }

            // Empty placeholder variables are dropped and the rest are written in address order,
            // not declaration order.
            foreach (var variableSource in group.Variables
                .Where(variable => !variable.IsEmptyVariable)
                .OrderBy(variable => variable.AddressOffset)
                .Select(variable => variable.CreateXmlStream(true)))
            {
                xDataTypeSourceNode.Add(variableSource);
            }
        }

        /// <summary>
        /// Formats the array of type value.
        /// </summary>
        /// <param name="dataTypeSpecification">Type of the data.</param>
        /// <param name="typedValue">The typed value.</param>
        /// <param name="isInSclBlock">If the parent block is a SCl block<c>true</c>, otherwiese <c>false</c>.</param>
        /// <returns>
        /// the formatted value as a string
        /// </returns>
        private static string FormatAoTValue(S7DataTypeBaseDefinition dataTypeSpecification, object typedValue, bool isInSclBlock)
        {
            var retVal = string.Empty;

            if (dataTypeSpecification != null && typedValue != null)
            {
                switch (dataTypeSpecification.Type)
                {
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.ARRAY_OF_TYPE:
                        break;
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRUCTURE:
                        break;
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.UDT:
                        break;
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BOOL:
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.BYTE:
                        return $"B#16#{typedValue:X2}";
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.WORD:
                        return $"W#16#{typedValue:X4}";
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DWORD:
                        return $"DW#16#{typedValue:X8}";
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.CHAR:
                        if (char.TryParse(typedValue.ToString(), out var chValue))
                        {
                            // A NUL character is written as the escape $00 so the quoted literal
                            // stays printable.
                            return $"'{(chValue > '\x00' ? typedValue : "$00")}'";
                        }
                        break;
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.INT:
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DINT:
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.REAL:
                        // en-US keeps the decimal point a dot whatever the UI culture; "e" gives
                        // exponent form such as 1.500000e+000.
                        return string.Format(CultureInfo.GetCultureInfoByIetfLanguageTag(@"en-US"), "{0:e}", typedValue);
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE:
                        if (typedValue is DateTime dtValue)
                        {
                            return VPS7VariableValueDate.MakeS7FormatStream(dtValue);
                        }
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME:
                        if (typedValue is TimeSpan ts1Value)
                        {
                            return VPS7VariableValueIecTime.MakeS7FormatStream(ts1Value);
                        }
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.S5TIME:
                        if (typedValue is TimeSpan ts2Value)
                        {
                            return VPS7VariableValueS5Time.MakeS7FormatStream(ts2Value, isInSclBlock);
                        }
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.DATE_AND_TIME:
                        if (typedValue is DateTime dtValue1)
                        {
                            return VPS7VariableValueDateTime.MakeS7FormatStream(dtValue1);
                        }
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.TIME_OF_DAY:
                        if (typedValue is TimeSpan ts3Value)
                        {
                            return VPS7VariableValueTimeOfDay.MakeS7FormatStream(ts3Value);
                        }
                        return typedValue.ToString();
                    case S7DataTypeBaseDefinition.EVPS7DataTypes.STRING:
                        var stringValue = typedValue.ToString();
                        // Already-quoted strings are kept as they are so quotes are not doubled.
                        if (! stringValue.StartsWith("'"))
                        {
                            stringValue = $"'{stringValue}'";
                        }
                        return stringValue;
                }
            }
            return retVal;
        }

        private static async Task<bool> AsyncMakeValidStartupValues(IVPS7VariableEnumeratorSource s7VarReference)
        {
            return await MakeValidStartupValues(s7VarReference).ConfigureAwait(true);
        }

        ///<summary>
        ///Remove empty array startup values and prepare startup
        /// elements into an array of type.
        ///</summary>
        ///<param name="variable">The member variable.</param>
        ///<returns> true, if the evaluation was successfully.</returns>
        private static async Task<bool> MakeValidStartupValues(IVPS7VariableEnumeratorSource variable)
        {
            // Substitution runs before the startup values are created; with a null variable the
            // next line throws.
            variable?.SubstituateArrayOfTypeValues(false, variable.VariableVectors.ToList());
            return await variable.AsyncCreateArrayStartupValues().ConfigureAwait(true);
        }
    }
}
