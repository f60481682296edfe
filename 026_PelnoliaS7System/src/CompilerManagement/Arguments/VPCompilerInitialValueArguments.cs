/*
 * Arguments for three text-based block requests: checking an initial value against a data type,
 * creating STL ASCII text, and creating an SCL-to-STL line mapping. The initial-value check also
 * turns the base class's raw error strings into VPCompilerErrorItem entries.
 */
using System;
using System.Linq;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.VPSystem.VPObjects;
using static Pelnolia.S7System.Extension.Compiler.VPCompilerStringExtension;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPCompilerInitialValueArguments : VPCompilerBaseArguments
    {
        public VPS7DataType DataType { get; }
        public String InitValue { get; }
        public Int32 RequestCount { get; set; }

        public VPCompilerInitialValueArguments(S7Block.S7Block block, VPS7DataType dataType, String initValue) 
            : base(block, EVPCompilerAction.CheckInitialValue)
        {
            DataType = dataType;
            InitValue = initValue;
        }

        public override String[] ExtractErrorMessageStream()
        {
            var collectedErrors = base.ExtractErrorMessageStream();

            foreach (var errorEntry in collectedErrors.Select(rawError => new VPCompilerErrorItem(EVPCompilerAction.CheckInitialValue){ Source = Source, Line = rawError.GetIntAfterToken("Line=") ?? 1, ErrorNumber = rawError.GetIntAfterToken("Error=") ?? 0 }))
            {
                CompilerErrors.Add(errorEntry);
            }

            return collectedErrors;
        }
    }

    /// <summary>
    /// Carries STL ASCII text in AsciiSource for the CreateStlAscii action.
    /// </summary>
    public class VPCompilerStlAsciiArguments : VPCompilerBaseArguments, IVPCompileAsciiArgument
    {
        public string AsciiSource { get; set; }
        public VPCompilerStlAsciiArguments(S7Block.S7Block block)
             : base(block, EVPCompilerAction.CreateStlAscii) { }
    }

    /// <summary>
    /// Carries text in AsciiSource for the CreateSclToStlLineMapping action.
    /// </summary>
    public class VPCompilerSclToStlLineMappingArguments : VPCompilerBaseArguments, IVPCompileAsciiArgument
    {
        public string AsciiSource { get; set; }
        public VPCompilerSclToStlLineMappingArguments(S7Block.S7Block block)
            : base(block, EVPCompilerAction.CreateSclToStlLineMapping) { }
    }
}
