using System;
using System.Collections.Generic;
using System.Linq;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPTypes.Enumeration;

using static Pelnolia.S7System.Enumeration.EVPS7VariableGroupType;
using static Pelnolia.S7System.S7Datatype.Base.S7DataTypeBaseDefinition.EVPS7DataTypes;

namespace Pelnolia.S7System.S7Datatype
{
    /// <summary>
    /// Static lookup table that answers which view data types may overlay a variable, keyed first
    /// by block kind, then by declaration section, then by the variable's own data type. A
    /// combination absent at any level means no view is allowed, never an error. The nested sets
    /// are shared by many entries, so they must not be mutated; callers only ever receive copies.
    /// </summary>
    public class VPSclViewRuleset
    {
        #region Definitions of data type sets

        /// <summary>
        /// A set of all atomic data types
        /// </summary>
        private static readonly HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes> ElementaryDataTypes = new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>
        {
        BOOL, BYTE, WORD, DWORD, INT, DINT, DATE, TIME, S5TIME, CHAR
        };

        /// <summary>
        /// A set of all composed data types
        /// </summary>
        private static readonly HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes> ComposedDataTypes = new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>
        {
        ARRAY_OF_TYPE, STRUCTURE, DATE_AND_TIME, STRING, UDT
        };

        /// <summary>
        /// A set of ANY and POINTER (equal to ANY)
        /// </summary>
        private static readonly HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes> AnyPointerDataTypes = new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>
        {
        ANY, POINTER
        };

        /// <summary>
        /// A set of all elementary and composed data types
        /// </summary>
        private static readonly HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes> ElementaryAndComposedDataTypes = new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>(ElementaryDataTypes.Concat(ComposedDataTypes));

        /// <summary>
        /// A set of all elementary, composed and Any/Pointer data types
        /// </summary>
        private static readonly HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes> ElementaryComposedAndAnyPointDataTypes = new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>(ElementaryAndComposedDataTypes.Concat(AnyPointerDataTypes));

        #endregion Definitions of data type sets

        #region Mapping of Variable data types to view data types per variable group

        /// <summary>
        /// View data type mapping of PLC variables for all variables that shall be handled as in a VAR-group
        /// </summary>
        private static readonly Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>> GroupMappingWithoutAnyPointer = new Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>
        {
            {BOOL, ElementaryAndComposedDataTypes},
            {BYTE, ElementaryAndComposedDataTypes},
            {WORD, ElementaryAndComposedDataTypes},
            {DWORD, ElementaryAndComposedDataTypes},
            {INT, ElementaryAndComposedDataTypes},
            {DINT, ElementaryAndComposedDataTypes},
            {DATE, ElementaryAndComposedDataTypes},
            {TIME, ElementaryAndComposedDataTypes},
            {S5TIME, ElementaryAndComposedDataTypes},
            {CHAR, ElementaryAndComposedDataTypes},
            {ARRAY_OF_TYPE, ElementaryAndComposedDataTypes},
            {STRUCTURE, ElementaryAndComposedDataTypes},
            {DATE_AND_TIME, ElementaryAndComposedDataTypes},
            {STRING, ElementaryAndComposedDataTypes},
            {UDT, ElementaryAndComposedDataTypes},
        };

        /// <summary>
        /// View data type mapping of PLC variables for all variables that shall be handled with Any-pointer (this also includes all variables of the type Pointer)
        /// </summary>
        private static readonly Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>> GroupMappingWithAnyPointer = new Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>
        {
            {BOOL, ElementaryAndComposedDataTypes},
            {BYTE, ElementaryAndComposedDataTypes},
            {WORD, ElementaryAndComposedDataTypes},
            {DWORD, ElementaryAndComposedDataTypes},
            {INT, ElementaryAndComposedDataTypes},
            {DINT, ElementaryAndComposedDataTypes},
            {DATE, ElementaryAndComposedDataTypes},
            {TIME, ElementaryAndComposedDataTypes},
            {S5TIME, ElementaryAndComposedDataTypes},
            {CHAR, ElementaryAndComposedDataTypes},
            {ARRAY_OF_TYPE, ElementaryComposedAndAnyPointDataTypes},
            {STRUCTURE, ElementaryComposedAndAnyPointDataTypes},
            {DATE_AND_TIME, ElementaryComposedAndAnyPointDataTypes},
            {STRING, ElementaryComposedAndAnyPointDataTypes},
            {UDT, ElementaryComposedAndAnyPointDataTypes},
            {ANY, ComposedDataTypes},
            {POINTER, ComposedDataTypes},
        };

        /// <summary>
        /// View data type mapping of PLC variables for all variables that are atomic and therefore will be handled as inarys (IN, OUT, IN_OUT)
        /// </summary>
        private static readonly Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>> GroupMappingForElementary =
            new Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>
            {
            {BOOL, ElementaryDataTypes},
            {BYTE, ElementaryDataTypes},
            {WORD, ElementaryDataTypes},
            {DWORD, ElementaryDataTypes},
            {INT, ElementaryDataTypes},
            {DINT, ElementaryDataTypes},
            {DATE, ElementaryDataTypes},
            {TIME, ElementaryDataTypes},
            {S5TIME, ElementaryDataTypes},
            {CHAR, ElementaryDataTypes}
            };

        /// <summary>
        /// The full mapping of variable data types to view data types
        /// </summary>
        private static readonly Dictionary<EVPBlockTypes, Dictionary<EVPS7VariableGroupType, Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>>> VariableTypeToViewTypeMapping = new Dictionary<EVPBlockTypes, Dictionary<EVPS7VariableGroupType, Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>>>
        {
            { EVPBlockTypes.DB, new Dictionary<EVPS7VariableGroupType, Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>>
                {
                    {VAR, GroupMappingWithAnyPointer},
                    {TEMP, GroupMappingWithAnyPointer},
                    {IN, GroupMappingWithAnyPointer},
                    {OUT, GroupMappingWithoutAnyPointer},
                    {IN_OUT, GroupMappingForElementary},
                    {STAT, GroupMappingWithoutAnyPointer },
                }
            },
            { EVPBlockTypes.FB, new Dictionary<EVPS7VariableGroupType, Dictionary<S7DataTypeBaseDefinition.EVPS7DataTypes, ISet<S7DataTypeBaseDefinition.EVPS7DataTypes>>>
                {
                    {VAR, GroupMappingWithAnyPointer},
                    {TEMP, GroupMappingWithAnyPointer},
                    {IN, GroupMappingForElementary},
                    {OUT, GroupMappingForElementary},
                    {IN_OUT, GroupMappingForElementary},
                }
            },
        };

        #endregion Mapping of Variable data types to view data types per variable group

        /// <summary>
        /// Validates if any view variable is declarable for the targeted variable block group type in the set block type
        /// </summary>
        /// <param name="blockType"> The block type the variable group type is found in </param>
        /// <param name="variableGroupType"> The variable group type of the targeted variable</param>
        /// <param name="variableHasParent"> A value indicating if the targeted variable does have a parent</param>
        /// <param name="variablesInSameGroup"> All variables inside the variable group </param>
        /// <returns> A value indicating if the view declaration is allowed </returns>
        public bool IsViewDeclarationAllowed(EVPBlockTypes blockType, EVPS7VariableGroupType variableGroupType, bool variableHasParent, IEnumerable<VPS7VariableBase> variablesInSameGroup)
        {
            // A variable with a parent never gets a view, whatever its type, so this check
            // short-circuits before the table lookups. The section must exist for the block kind.
            // After that, at least one variable in the section must have a data type with a
            // non-empty view set. An empty variablesInSameGroup therefore gives false. The lambda
            // reads v.DataType.DataTypeSpecification.Type for every variable it visits, so each
            // variable must carry a data type with a specification. Any stops at the first
            // variable that allows a view, so the remaining variables are not read.
            return !variableHasParent
                && VariableTypeToViewTypeMapping.ContainsKey(blockType) && VariableTypeToViewTypeMapping[blockType].ContainsKey(variableGroupType)
                    && variablesInSameGroup.Any(v => GetPossibleViewDataTypeForVariableDataType(blockType, variableGroupType, v.DataType.DataTypeSpecification.Type).Any());
        }

        /// <summary>
        /// Provides all ViewDataTypes that are assignable for this group and the type
        /// </summary>
        /// <param name="blockType"> The block type the variable group type is found in </param>
        /// <param name="variableGroupType"> The variable group type of the targeted variable</param>
        /// <param name="targetVariableDataType"> The targeted variable data type</param>
        /// <returns> All data view data types possible for the targeted variable data type</returns>
        public ISet<S7DataTypeBaseDefinition.EVPS7DataTypes> GetPossibleViewDataTypeForVariableDataType(EVPBlockTypes blockType, EVPS7VariableGroupType variableGroupType, S7DataTypeBaseDefinition.EVPS7DataTypes targetVariableDataType)
        {
            // Each lookup level is checked before indexing, so an unknown block kind, section or
            // data type yields an empty set instead of a KeyNotFoundException. For example, SCLFB
            // with STAT, or SCLFB IN with STRUCTURE, both return an empty set. A new set is
            // returned on every call so a caller that adds or removes entries cannot alter the
            // shared rule tables. In SCLDBLOCK VAR, TEMP or IN, a STRUCTURE, ARRAY_OF_TYPE,
            // DATE_AND_TIME, STRING or UDT variable may be viewed as ANY or POINTER as well. An
            // ANY or POINTER variable may only be viewed as one of the five composed types. In OUT
            // and STAT, ANY and POINTER are neither accepted as variable types nor offered as view
            // types. In IN_OUT of either block kind, and in IN and OUT of an SCLFB, only
            // elementary variables have entries, and they map only to elementary view types.
            return !VariableTypeToViewTypeMapping.ContainsKey(blockType) || !VariableTypeToViewTypeMapping[blockType].ContainsKey(variableGroupType) || !VariableTypeToViewTypeMapping[blockType][variableGroupType].ContainsKey(targetVariableDataType)
                ? new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>()
                : new HashSet<S7DataTypeBaseDefinition.EVPS7DataTypes>(VariableTypeToViewTypeMapping[blockType][variableGroupType][targetVariableDataType]);
        }
    }
}
