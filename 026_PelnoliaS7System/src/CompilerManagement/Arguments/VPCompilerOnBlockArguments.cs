/*
 * Arguments for two block requests: clearing a compiler's buffer, and finding the byte offset of
 * an absolute line. The buffer arguments name the compiler either from a block's owner and code
 * language or from an owner and type given directly. The byte-offset arguments always target the
 * Monitoring compiler and read the owner from Source. AddressOffset is their only settable value
 * and starts at 0.
 */
using System;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Datatype;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects;


namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPCompilerCompileBufferArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public VPItem CompilerOwner { get; private set; }
        public EVPS7CompilerType CompilerType { get; private set; }

        /// <summary>
        /// block must not be null, because its CompilerOwner and CodeLanguage are read without a
        /// check.
        /// </summary>
        public VPCompilerCompileBufferArguments(S7Block.S7Block block)
            : base(block, EVPCompilerAction.ClearBuffer)
        {
            var owner = block.CompilerOwner;
            
            CompilerOwner = owner;
            CompilerType = block.CodeLanguage;

            
        }
        
        /// <summary>
        /// Passes a null block to the base. An owner that is not a VPItem leaves CompilerOwner null
        /// because of the "as" cast.
        /// </summary>
        public VPCompilerCompileBufferArguments(IVPItem compileOwner, EVPS7CompilerType compilerType) : base(null, EVPCompilerAction.ClearBuffer)
        {
            CompilerOwner = compileOwner as VPItem;
            CompilerType = compilerType;
        }
    }

    public class VPCompilerByteAddressOfLineAbsArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public Int32 AddressOffset { get; set; }
        public Int32 LineAbsolute { get; private set; }
        public Boolean IsCall { get; private set; }

        public VPItem CompilerOwner { get { return Source?.CompilerOwner; } }
        public EVPS7CompilerType CompilerType { get; }

        public IVPBlockStatusService BlockStatusService { get; private set; }

        /// <summary>
        /// A block that is not an S7Block reaches the base as null. CompilerOwner reads Source with
        /// ?. and so yields null instead of throwing.
        /// </summary>
        public VPCompilerByteAddressOfLineAbsArguments(IVPS7Block block, Int32 lineAbsolute, Boolean isCallSequence, IVPBlockStatusService blockStatusService)
            : base(block as S7Block.S7Block, EVPCompilerAction.ByteOffsetOfLineAbsolute)
        {
            CompilerType = EVPS7CompilerType.Monitoring ;
            AddressOffset = 0;
            LineAbsolute = lineAbsolute;
            IsCall = isCallSequence;
            BlockStatusService = blockStatusService;
            
        }
    }
}
