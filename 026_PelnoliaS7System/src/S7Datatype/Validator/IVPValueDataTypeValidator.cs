using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.S7System.S7Datatype.Validator
{
    /// <summary>
    ///     Interface for the datatype validator.
    /// </summary>
    public interface IVPValueDataTypeValidator
    {
        #region Functions

        /// <summary>
        /// Is this an absolute value with a constant type prefix. E.g. <seealso cref="EVPS7DataTypes.Bool"/> is according to absolute value B#16#0 
        /// </summary>
        /// <param name="absoluteValue"></param>
        /// <param name="dataTypeDefinition"></param>
        /// <returns></returns>
        bool IsAnyConstantValueOfDataType(string absoluteValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);

        /// <summary>
        ///     Verifies that the argument value is of the same dataType like the first argument.
        /// </summary>
        /// <param name="value">Value info list which should be checked.</param>
        /// <param name="dataType">Data type to compare with</param>
        /// <param name="codeunit">Valid code unit, used for pointer and count evaluation.</param>
        /// <param name="s7Project">Project reference.</param>
        /// <returns>True, if datataypes are equal, otherwise false.</returns>
        bool IsValueOfDataType(string value, VPS7DataType dataType, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter);

        /// <summary>
        /// Replaces a symbolic value with its absolute form, so the absolute checks can be used on
        /// it.
        /// </summary>
        string ConvertSymbolicToAbsoluteValue(string value, IVPS7Project s7Project);

        /// <summary>
        /// Checks an absolute address or constant against the data type of a parameter.
        /// </summary>
        bool IsAbsoluteValueOfDataType(string absoluteValue, VPS7DataType dataType, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter);
        
        /// <summary>
        /// Like IsAbsoluteValueOfDataType but for non-constant operands, checked against size and
        /// type.
        /// </summary>
        bool IsAbsoluteNotConstantValueOfDataType(string absoluteValue, double dataTypeSize, 
            S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPCodeUnit codeunit, IVPS7Project s7Project, bool isInOutParameter);

        /// <summary>
        /// Checks that a constant literal fits the given data type.
        /// </summary>
        bool IsConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);

        /// <summary>
        /// Checks a floating point constant against the data type.
        /// </summary>
        bool IsRealConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);

        /// <summary>
        /// Evaluates that an address matches a data type and size.
        /// </summary>
        /// <param name="address">Address to be evaluated.</param>
        /// <param name="dataTypeSize">Data type size</param>
        /// <param name="dataTypeDefinition">Data type</param>
        /// <param name="variableAddressInfo">Variable information</param>
        /// <returns></returns>
        bool IsAddressOfDataType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, VPVariableAddressInfo variableAddressInfo);
        
        /// <summary>
        /// Checks that the address holds a UDT of the given size.
        /// </summary>
        bool IsAddressOfUdtType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project, bool isInOutParameter);

        /// <summary>
        /// True when the address refers to a variable inside a data block of the given size.
        /// </summary>
        bool IsAddressDBVar(string address, double dataTypeSize, IVPS7Project s7Project);

        /// <summary>
        /// Returns the lookup result together with the variable, which may be null when not found.
        /// </summary>
        System.Tuple<Enumeration.EVPFindVariableInDBResult, IVPS7Variable> FindVariableInDB(string address, IVPS7Project s7Project);

        /// <summary>
        /// Returns the data block code unit the address points to.
        /// </summary>
        IVPCodeUnit FindDB(string address, IVPS7Project s7Project);

        /// <summary>
        /// Global symbol checks look the address up in the project symbol tables.
        /// </summary>
        bool IsGlobalSymbol(string address, double dataTypeSize, IVPS7Project s7Project);
        
        IVPS7Variable FindGlobalSymbol(string address, IVPS7Project s7Project);

        /// <summary>
        /// Checks that the address holds an array of the given size.
        /// </summary>
        bool IsAddressOfArrayType(string address, double dataTypeSize, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project, bool isInOutParameter);

        /// <summary>
        /// Checks that the address may be passed where a pointer type is expected.
        /// </summary>
        bool IsAddressOfPointerType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPS7Project s7Project);

        /// <summary>
        /// Checks an address against the ANY type for the code unit.
        /// </summary>
        bool IsAnyDataType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition, IVPCodeUnit codeunit);

        /// <summary>
        /// True when the address names a parameter of the given code unit.
        /// </summary>
        bool IsValidCodeUnitParameter(string address, IVPCodeUnit codeunit);

        /// <summary>
        ///     Does not check, if the data types are compatible!!!
        /// </summary>
        bool IsPointerDataType(string address, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);

        /// <summary>
        /// Checks an address used as call parameter against size and code unit.
        /// </summary>
        bool IsValidCallParameter(string address, double dataTypeSize, IVPCodeUnit codeunit);
        /// <summary>
        /// Constant checks by literal kind, each against the given data type.
        /// </summary>
        bool IsS7TimeConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsS5TimeConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsCharConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsBinaryConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsCounterBcdConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsByteConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsLongConstantValueOfDataType(string constantValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);
        bool IsNumericConstantValueOfDataType(string absoluteValue, S7DataTypeBaseDefinition.EVPS7DataTypes dataTypeDefinition);

        #endregion
    }
}
