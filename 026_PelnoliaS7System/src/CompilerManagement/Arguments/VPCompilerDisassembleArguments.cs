using System;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Arguments for a disassemble request. They hold the disassembler service and the
    /// RestoreVariables choice. When Source is available, they also copy the block's type, number,
    /// compiler owner and code language from it. BinaryStream, AsciiStream and UseVariableNames
    /// keep public setters and are not filled here.
    /// </summary>
    public class VPCompilerDisassembleArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public Boolean RestoreVariables { get; private set; }
        public Byte[] BinaryStream { get; set; }
        public String AsciiStream { get; set; }
        public VPItem CompilerOwner { get; set; }
        public EVPS7CompilerType CompilerType { get; set; }
        public EVPBlockTypes BlockType { get; set; }
        public UInt16 BlockNumber { get; set; }
        public Boolean UseVariableNames { get; set; }
        public IVPStlDisassemblerService DisassemblerService { get; set; }

        public VPCompilerDisassembleArguments(S7Block.S7Block block, Boolean restoreVariable, IVPStlDisassemblerService disassemblerService) : base(block, EVPCompilerAction.Disassemble)
        {
            DisassemblerService = disassemblerService;
            RestoreVariables = restoreVariable;

            // With a null Source, BlockType, BlockNumber, CompilerOwner and CompilerType keep
            // their default values. Only the service and RestoreVariables are set.
            if (Source == null)
            {
                return;
            }

            BlockType = Source.Header.BlockType;
            BlockNumber = Source.Header.BlockNumber;
            CompilerOwner = Source.CompilerOwner;
            CompilerType = Source.CodeLanguage;
        }
    }
}
