/*
 * Builds the argument object for a compiler call, choosing the concrete type from the requested
 * action and, for compile actions, from the block's own code language. The two-argument overload
 * forwards with buffering off. The clear-buffer variant for a generic item takes an explicit
 * compiler type instead of reading it from a block.
 */
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.S7System.CompilerManagement.Factory
{
    public static class VPCompilerArgumentFactory
    {
        #region Call Argument Operation

        public static IVPCompilerCallArguments CreateCallArgument(S7Block.S7Block source, EVPCompilerAction typeAction)
        {
            return CreateCallArgument(source, typeAction, false);
        }
            
        public static IVPCompilerCallArguments CreateClearBufferArgument(IVPItem source, EVPS7CompilerType compileType)
        {
            return new VPCompilerCompileBufferArguments(source, compileType);
        }

        /// <summary>
        /// Returns null when the action matches no case, when a compile is requested for a null
        /// block, or when the block's language is none of the four handled. Compile and CompileScl
        /// both dispatch on the block's language, so a CompileScl request for an Awl block still
        /// gets plain compile arguments.
        /// </summary>
        public static IVPCompilerCallArguments CreateCallArgument(S7Block.S7Block source, EVPCompilerAction typeAction, bool useBuffer)
        {
            IVPCompilerCallArguments args = null;
            switch (typeAction)
            {
                case EVPCompilerAction.Register:
                    args = new VPCompilerRegisterArguments(source);
                    break;
                case EVPCompilerAction.ClearBuffer:
                    args = new VPCompilerCompileBufferArguments(source);
                    break;
                case EVPCompilerAction.Compile:
                case EVPCompilerAction.CompileScl:
                    if (source != null)
                    {
                        switch (source.CodeLanguage)
                        {
                            case EVPS7CompilerType.Awl:
                            case EVPS7CompilerType.Sdb:
                            case EVPS7CompilerType.Cfc:
                                // Only this branch passes useBuffer on; the Scl arguments are
                                // built without it.
                                args = new VPCompilerCompileArguments(source, useBuffer);
                                break;
                            case EVPS7CompilerType.Scl:
                                args = new VPCompilerCompileSclArguments(source);
                                break;
                        }
                    }
                    break;
            }
            return args;
        }

        #endregion Call Argument Operation
    }
}
