/*
 * Arguments for a disconnect request. They name the compiler by owner item and compiler type
 * rather than by a block, so the base receives a null block.
 */
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPCompilerDisconnectArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public VPItem CompilerOwner { get; protected set; }
        public EVPS7CompilerType CompilerType { get; protected set; }

        public VPCompilerDisconnectArguments(VPItem compileOwner, EVPS7CompilerType type)
            : base(null, EVPCompilerAction.Disconnect)
        {
            CompilerOwner = compileOwner;
            CompilerType = type;
        }
    }
}
