/*
 * Describes unsupported data types found in data blocks. An exception carries the block, variable
 * and type names and formats them into its message. A plain record holds the same facts with a
 * source name instead of a block.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.ToolJunction
{
    public class VPNotSupportedDataTypeException : AggregateException
    {
        public string DataBlockName { get; }
        public string VariableName { get; }
        public string InvalidDataTypeName { get; }

        /// <summary>
        /// Example: ("DB1", "Speed", "Foo") gives the message "Invalid data type ('Foo') found in
        /// DB1 for variable Speed".
        /// </summary>
        public VPNotSupportedDataTypeException(string dataBlockName, string variableName, string invalidDataTypeName)
            : base($"Invalid data type ('{invalidDataTypeName}') found in {dataBlockName} for variable {variableName}")
        {
            this.DataBlockName = dataBlockName;
            this.VariableName = variableName;
            this.InvalidDataTypeName = invalidDataTypeName;
        }

        /// <summary>
        /// Leaves the base message at its default and sets all three names to empty strings.
        /// </summary>
        public VPNotSupportedDataTypeException()
        {
            this.DataBlockName = string.Empty;
            this.VariableName = string.Empty;
            this.InvalidDataTypeName = string.Empty;
        }
    }

    public class VPNotSupportedVariableType
    {
        public string VariableName { get; }
        public string Source { get; }
        public string InvalidDataTypeName { get; }

        public VPNotSupportedVariableType(string variableName, string source, string invalidDataTypeName)
        {
            this.VariableName = variableName;
            this.Source = source;
            this.InvalidDataTypeName = invalidDataTypeName;
        }
    }
}
