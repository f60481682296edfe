using System;
using System.Linq;
using System.Threading.Tasks;

namespace Pelnolia.S7System.S7Compiler.Controller
{
    /// <summary>
    /// Only the asynchronous entry point does any work; the synchronous Call always throws.
    /// </summary>
    public class VPS7DisassembleControllerAwl : Pelnolia.S7System.S7Compiler.Base.VPS7ControllerBase
    {
        #region Constructor

        // <summary>
        // Initializes a new instance of the VPS7DisassembleControllerAwl class.
        // </summary>
        public VPS7DisassembleControllerAwl()
        {
            // Sets the compiler type to DisassembleAwl once; nothing else in this class changes
            // it.
            Type = Pelnolia.S7System.Enumeration.EVPS7CompilerType.DisassembleAwl;
        }

        #endregion

        #region Methods

        // <summary>
        // Method to disassemble an MC7 byte stream to the symbolic representation.
        // </summary>
        // <param name="arg">The disassemble argument.</param>
        // <returns>True on success, otherwise false.</returns>
        private async Task<bool> Disassemble(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerDisassembleArguments arg)
        {
            // Any exception below, including ones raised by the service calls, goes to the catch
            // block, which wraps the exception message in a VPS7CompilerException and returns
            // false.
            try
            {
                Pelnolia.BuildEnvironment.Contracts.IVPStlDisassemblerService disassemblerService = arg.DisassemblerService;

                // Without a disassembler service nothing is registered or disassembled, and the
                // method falls through to return false with arg.Error left as it was.
                if (!(disassemblerService is null))
                {
                    // register block to disassemble
                    Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments registerArg;
                    if (arg.Source != null)
                    {
                        // The source registration keeps whatever ClearCacheReguiered value the
                        // VPCompilerRegisterArguments constructor gives it; if it fails, the error
                        // Register built is copied onto the disassemble argument.
                        registerArg = new Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments(arg.Source);
                        if (!await Register(registerArg, disassemblerService))
                        {
                            arg.Error = registerArg.Error;
                            return false;
                        }
                    }

                    if (arg.RestoreVariables)
                    {
                        Pelnolia.S7System.Interfaces.IVPS7Project project;
                        // The as cast gives null when the owner is not a project; then no project
                        // blocks are registered, but disassembly still goes ahead.
                        project = arg.CompilerOwner as Pelnolia.S7System.Interfaces.IVPS7Project;
                        if (!(project is null))
                        {
                            // register symbols
                            foreach (Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments reg in from block in project.Blocks
                                                                                                                  select new Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments(block))
                            {
                                registerArg = reg;
                                // Cache clearing is turned off for each project block, so only the
                                // source registration above can clear the cache; the loop stops at
                                // the first block that fails and passes on that block's error.
                                registerArg.ClearCacheReguiered = false;
                                if (!await Register(registerArg, disassemblerService))
                                {
                                    arg.Error = registerArg.Error;
                                    return false;
                                }
                            }
                        }
                    }

                    // disassemble
                    byte[] mc7 = (byte[])arg.BinaryStream.Clone();
                    // RemoveVBlockInfoFromMc7 changes the array in place, which is why it works on
                    // the clone made above; arg.BinaryStream keeps its original bytes.
                    bool mc7ContainsVBlockFlag = RemoveVBlockInfoFromMc7(mc7);
                    Pelnolia.BuildEnvironment.Contracts.VPDisassembleBlockResponse response = await DisassembleBlockAsync(arg, disassemblerService, mc7);
                    // A null response means the service gave no answer at all, and this is
                    // reported as BlockReCompileInitFailed, unlike a response that reports its own
                    // failure.
                    if (response is null)
                    {
                        arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Disassemble", Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode.BlockReCompileInitFailed)
                        {
                            Index = 7,
                            OutputSourceCaption = GetOutputCaption(arg.Source)
                        };
                        InvokeCompilerMessage(arg.Error);
                        return false;
                    }
                    else if (response.Success)
                    {
                        // replace vblocks
                        if (mc7ContainsVBlockFlag)
                        {
                            // Replace changes every occurrence in the text, so the closing keyword
                            // changes too: FUNCTION_BLOCK ... END_FUNCTION_BLOCK becomes
                            // V_FUNCTION_BLOCK ... END_V_FUNCTION_BLOCK. DI, SDB, SFC and any type
                            // not listed keep their text as it is.
                            switch (arg.BlockType)
                            {
                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.DI:
                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.SDB:
                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.SFC:
                                    {
                                        break;
                                    }

                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.OB:
                                    {
                                        response.DecompiledBlock = response.DecompiledBlock.Replace("ORGANIZATION_BLOCK", "V_ORGANIZATION_BLOCK");
                                        break;
                                    }

                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.FB:
                                    {
                                        response.DecompiledBlock = response.DecompiledBlock.Replace("FUNCTION_BLOCK", "V_FUNCTION_BLOCK");
                                        break;
                                    }

                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.DB:
                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.STARTUP:
                                    {
                                        response.DecompiledBlock = response.DecompiledBlock.Replace("DATA_BLOCK", "V_DATA_BLOCK");
                                        break;
                                    }

                                // FC text is matched on the bare word FUNCTION, so every
                                // occurrence of that substring gets the prefix, END_FUNCTION
                                // included.
                                case Pelnolia.VPSystem.VPTypes.Enumeration.EVPBlockTypes.FC:
                                    {
                                        response.DecompiledBlock = response.DecompiledBlock.Replace("FUNCTION", "V_FUNCTION");
                                        break;
                                    }

                                default:
                                    {
                                        break;
                                    }
                            }
                        }

                        // AsciiStream is written only here on success, and it already carries any
                        // V_ prefixes.
                        arg.AsciiStream = response.DecompiledBlock;
                        return true;
                    }
                    else if (response.ErrorNumber != null)
                    {
                        // The service error number is cast directly to EVPS7CompilerExceptionCode,
                        // so both numbering schemes must agree. The same number is also stored,
                        // together with the exception message, on a VPCompilerErrorItem added to
                        // CompilerErrors.
                        arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Disassemble", (Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode)response.ErrorNumber.Value)
                        {
                            OutputSourceCaption = GetOutputCaption(arg.Source)
                        };
                        arg.CompilerErrors.Add(new Pelnolia.S7System.CompilerManagement.Errors.VPCompilerErrorItem(Pelnolia.S7System.CompilerManagement.Enumeration.EVPCompilerAction.Disassemble)
                        {
                            CompilerStatusFlags = Pelnolia.S7System.CompilerManagement.Enumeration.EVPCompilerStatusFlags.None,
                            ErrorNumber = response.ErrorNumber.Value,
                            ErrorDescription = arg.Error.Message
                        });
                        // Only error number -181 gets extra detail, language text 2007; every
                        // other number gets an empty detail.
                        arg.Error.MessageDetail = (response.ErrorNumber.Value == -181) ? Pelnolia.S7System.S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2007) : string.Empty;
                        InvokeCompilerMessage(arg.Error);
                    }
                }

                // Reached in three cases: after a reported service error, when the response fails
                // without an error number (arg.Error is then not set), or when no service was
                // given.
                return false;
            }

            catch (System.Exception ex)
            {
                // The exception message becomes the compiler error, and the original exception is
                // kept as its inner exception.
                arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Disassemble", ex.Message, ex)
                {
                    OutputSourceCaption = GetOutputCaption(arg.Source)
                };
                InvokeCompilerMessage(arg.Error);
            }

            return false;
        }

        // <summary>
        // Method to register a block
        // </summary>
        // <param name="arg">The register argument.</param>
        // <returns>True on success, otherwise false.</returns>
        private async Task<bool> Register(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments arg, Pelnolia.BuildEnvironment.Contracts.IVPBuildEnvironmentService buildEnvironmentService)
        {
            try
            {
                // Without a source there is no block type or number to send, so the error uses
                // TagName in place of the source and goes to Flush instead of
                // InvokeCompilerMessage.
                if (arg.Source == null)
                {
                    arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Register", Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode.BlockRegisteringInstanceFailed)
                    {
                        Identifier = TagName,
                        Index = 0,
                        OutputSourceCaption = TagName
                    };
                    Flush(arg.Error);
                    return false;
                }

                if (arg.ClearCacheReguiered == true)
                {
                    // Registration goes on whatever ClearBlockCache returns; a null response there
                    // reports its own message.
                    await ClearBlockCache(new Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerCompileBufferArguments(arg.Source), buildEnvironmentService);
                }

                // A response with Success true ends the method at once; any other response goes on
                // to the error transfer below.
                Pelnolia.BuildEnvironment.Contracts.VPRegisterBlockResponse response = await RegisterBlockAsync(arg, buildEnvironmentService);

                if (response is null)
                {
                    arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Register", Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode.BlockRegisteringFailed)
                    {
                        Index = 0,
                        OutputSourceCaption = GetOutputCaption(arg.Source)
                    };
                    InvokeCompilerMessage(arg.Error);
                    return false;
                }
                else if (response.Success == true)
                {
                    return true;
                }

                ////// transfer all errors
                Pelnolia.S7System.CompilerManagement.Errors.VPCompilerErrorInfo[] compilerErrorInfos = (from errorInfo in response.CompilerErrorInfos
                                                                                                    select new Pelnolia.S7System.CompilerManagement.Errors.VPCompilerErrorInfo()
                                                                                                    {
                                                                                                        BlockType = errorInfo.BlockType,
                                                                                                        BlockNumber = errorInfo.BlockNumber,
                                                                                                        ErrorCode = errorInfo.ErrorCode,
                                                                                                        LineAbsolute = errorInfo.LineAbsolute,
                                                                                                        LineOfNetwork = errorInfo.LineOfNetwork,
                                                                                                        NetworkNumber = errorInfo.NetworkNumber,
                                                                                                    }).ToArray();
                // Copies the service's error records field by field into VPCompilerErrorInfo
                // objects and passes them to ExchangeCompilerErrors; after that, the code reads
                // arg.CompilerErrors to build the exception chain.
                arg.ExchangeCompilerErrors(compilerErrorInfos);

                ////// raise response error!
                Pelnolia.VPSystem.VPException.VPSystemException innerException = null;
                if (arg.CompilerErrors.Count > 0)
                {
                    // Builds the chain from the last error to the first, so the first error ends
                    // up outermost. With errors e0, e1 and e2, e2 has no inner exception, e1 wraps
                    // e2, and e0 wraps e1, and e0 becomes the inner exception of the registration
                    // error.
                    innerException = CreateInnerErrorDetail(arg.CompilerErrors[arg.CompilerErrors.Count - 1], null);
                    for (int i = arg.CompilerErrors.Count - 2; i >= 0; i--)
                    {
                        innerException = CreateInnerErrorDetail(arg.CompilerErrors[i], innerException);
                    }
                }

                // If CompilerErrors is empty, innerException stays null and the registration error
                // has no chained detail.
                arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Register", Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode.BlockRegisteringFailed, innerException)
                {
                    Identifier = arg.Source,
                    Index = 0,
                    OutputSourceCaption = GetOutputCaption(arg.Source)
                };

                // Appends the block name in parentheses, so for a block named Motor the message
                // ends in " (Motor)".
                arg.Error.Message = string.Concat(arg.Error.Message, " (", arg.Source.Name, ")");
                if (innerException is not null)
                {
                    arg.Error.MessageDetail = innerException.ToShortString();
                    if (innerException.Line > 0)
                    {
                        ((Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException)arg.Error).Line = innerException.Line + 1;
                    }

                    ((Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException)arg.Error).Column = innerException.Column;
                }

                InvokeCompilerMessage(arg.Error);
            }

            catch (System.Exception ex)
            {
                arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::Register", ex.Message, ex)
                {
                    Identifier = arg.Source,
                    Index = 0,
                    OutputSourceCaption = GetOutputCaption(arg.Source)
                };
                // Exceptions here are passed to Flush, not InvokeCompilerMessage, and the method
                // then returns false.
                Flush(arg.Error);
            }

            return false;
        }

        // <summary>
        // Method to clear block cache
        // </summary>
        // <returns>True on success, otherwise false.</returns>
        public async Task<bool> ClearBlockCache(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerCompileBufferArguments arg, Pelnolia.BuildEnvironment.Contracts.IVPBuildEnvironmentService buildEnvironmentService)
        {
            // A missing response is reported with code BlockRegisteringFailed and gives false;
            // otherwise the result is the service's Success flag.
            Pelnolia.BuildEnvironment.Contracts.VPClearBlockCacheResponse response = await ClearBlockCacheAsync(arg, buildEnvironmentService);
            if (response is null)
            {
                arg.Error = new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::ClearBlockCache", Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode.BlockRegisteringFailed)
                {
                    Index = 13,
                    OutputSourceCaption = GetOutputCaption(arg.Source)
                };
                InvokeCompilerMessage(arg.Error);
                return false;
            }

            return response.Success;
        }
        private Task<Pelnolia.BuildEnvironment.Contracts.VPRegisterBlockResponse> RegisterBlockAsync(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerRegisterArguments arg, Pelnolia.BuildEnvironment.Contracts.IVPBuildEnvironmentService buildEnvironmentService)
        {
            // Passes the service's RegisterBlock method and a request built from the source header
            // to VPThreadProvider.StartTask and returns that task for Register to await. The block
            // type goes through S7BlockTypes.Cast and then an int cast, so the contract enum must
            // use the same numeric values.
            return Pelnolia.VPSystem.VPManagement.VPThreadProvider.Instance.StartTask<Pelnolia.BuildEnvironment.Contracts.VPRegisterBlockResponse, Pelnolia.BuildEnvironment.Contracts.VPRegisterBlockRequest>(buildEnvironmentService.RegisterBlock,
                        new Pelnolia.BuildEnvironment.Contracts.VPRegisterBlockRequest()
                        {
                            Block = new Pelnolia.BuildEnvironment.Contracts.VPBlockInformation
                            {
                                BlockType = (Pelnolia.BuildEnvironment.Contracts.EVPBlockType)(int)Pelnolia.S7System.S7Block.S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        });
        }
        private Task<Pelnolia.BuildEnvironment.Contracts.VPClearBlockCacheResponse> ClearBlockCacheAsync(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerCompileBufferArguments arg, Pelnolia.BuildEnvironment.Contracts.IVPBuildEnvironmentService buildEnvironmentService)
        {
            // When the source is null, the request itself is null and is passed on to the service
            // as it is.
            return Pelnolia.VPSystem.VPManagement.VPThreadProvider.Instance.StartTask<Pelnolia.BuildEnvironment.Contracts.VPClearBlockCacheResponse, Pelnolia.BuildEnvironment.Contracts.VPClearBlockCacheRequest>(buildEnvironmentService.ClearBlockCache,
                        arg.Source == null ? null :
                        new Pelnolia.BuildEnvironment.Contracts.VPClearBlockCacheRequest()
                        {
                            Block = new Pelnolia.BuildEnvironment.Contracts.VPBlockInformation
                            {
                                BlockType = (Pelnolia.BuildEnvironment.Contracts.EVPBlockType)(int)Pelnolia.S7System.S7Block.S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        });
        }
        private Task<Pelnolia.BuildEnvironment.Contracts.VPDisassembleBlockResponse> DisassembleBlockAsync(Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerDisassembleArguments arg, Pelnolia.BuildEnvironment.Contracts.IVPStlDisassemblerService disassemblerService, byte[] binaryStream)
        {
            // Unlike the other two requests, block type and number come from the disassemble
            // argument, not from a source header. The MC7 bytes sent are the edited copy, and
            // UseVariableNames sets whether project variable names are requested.
            return Pelnolia.VPSystem.VPManagement.VPThreadProvider.Instance.StartTask<Pelnolia.BuildEnvironment.Contracts.VPDisassembleBlockResponse, Pelnolia.BuildEnvironment.Contracts.VPDisassembleBlockRequest>(disassemblerService.DisassembleBlock,
                            new Pelnolia.BuildEnvironment.Contracts.VPDisassembleBlockRequest()
                            {
                                Block = new Pelnolia.BuildEnvironment.Contracts.VPBlockInformation
                                {
                                    BlockType = (Pelnolia.BuildEnvironment.Contracts.EVPBlockType)(int)Pelnolia.S7System.S7Block.S7BlockTypes.Cast(arg.BlockType),
                                    BlockNumber = arg.BlockNumber
                                },
                                Mc7Bytes = binaryStream,
                                UseProjectVariableNames = arg.UseVariableNames
                            });
        }

        private bool RemoveVBlockInfoFromMc7(byte[] mc7)
        {
            // The test reads bit 0x80 of byte 5; a null array, an array of 5 bytes or fewer, or
            // one without the bit is left untouched and gives false. With the bit set, byte 5
            // keeps only its low nibble (0x9A becomes 0x0A) and byte 14 becomes 0.
            if (!(mc7 is not null && mc7.Length > 5 && (mc7[5] & 0x80) == 0x80))
            {
                return false;
            }

            //// Replaces the vblock flag by 0.
            // - clear the upper nibble
            mc7[5] = (byte)(mc7[5] & 0x0F);

            //// Replaces the vblock string by a easy number.
            mc7[14] = 0x00;

            //// Set the library info to false
            //// - 2 words before footer
            mc7[mc7.Length - 10] = 0x00;
            // Together with the write above, this zeroes the two bytes at Length-10 and Length-9;
            // for a 100-byte stream those are indices 90 and 91.
            mc7[mc7.Length - 9] = 0x00;

            return true;
        }

        // <summary>
        // Method to create internal error detail.
        // </summary>
        // <param name="errorItem">The error code to get error details for.</param>
        // <param name="innerException">The inner exception (if any).</param>
        // <returns>The error details.</returns>
        protected override Pelnolia.VPSystem.VPException.VPSystemException CreateInnerErrorDetail(Pelnolia.S7System.CompilerManagement.Errors.VPCompilerErrorItem errorItem, Pelnolia.VPSystem.VPException.VPSystemException innerException)
        {
            // check for plc block monitoring
            if (!(errorItem.Source is Pelnolia.S7System.Interfaces.IVPS7BlockMonitoringOwner))
            {
                // An error whose source is not a block monitoring owner gets only its code and the
                // chained inner exception, with no line, column or caption.
                return new Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException(this, "::CreateInnerErrorDetail", (Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode)errorItem.ErrorNumber, innerException);
            }

            // The error item's Line and Column are cast to uint for the exception.
            Pelnolia.S7System.S7Compiler.Exception.VPS7CompilerException info = new(this, "::CreateInnerErrorDetail", (Pelnolia.S7System.S7Compiler.Exception.EVPS7CompilerExceptionCode)errorItem.ErrorNumber, innerException)
            {
                Column = (uint)errorItem.Column,
                Line = (uint)errorItem.Line,
                OutputSourceCaption = GetOutputCaption(errorItem.Source)
            };

            // The detail starts with the block text and a newline, and a positive network number
            // is added after it, giving two lines when both exist.
            if (!string.IsNullOrEmpty(errorItem.Block))
            {
                info.MessageDetail = $"{Pelnolia.S7System.S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(800, "@Baustein")}: {errorItem.Block}\n";
            }

            if (errorItem.Network > 0)
            {
                info.MessageDetail += string.Format("{0}: {1}", Pelnolia.S7System.S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(809, "@Netzwerk"), errorItem.Network);
            }

            return info;
        }

        // <summary>
        // Method for direct operation.
        // </summary>
        // <param name="arg">The arguments.</param>
        // <returns>True on success, otherwise false.</returns>
        public override bool Call(Pelnolia.S7System.Interfaces.IVPCompilerCallArguments arg)
        {
            // This controller supports only CallAsync.
            throw new NotSupportedException();
        }

        // <summary>
        // Async method for direct operation.
        // </summary>
        // <param name="arg">The arguments.</param>
        // <returns>True on success, otherwise false.</returns>
        public override async Task<bool> CallAsync(Pelnolia.S7System.Interfaces.IVPCompilerCallArguments arg)
        {
            // Only the Disassemble action is handled, and the argument object must then be a
            // VPCompilerDisassembleArguments.
            switch (arg.Action)
            {
                case Pelnolia.S7System.CompilerManagement.Enumeration.EVPCompilerAction.Disassemble:
                    {
                        return await Disassemble(arg as Pelnolia.S7System.CompilerManagement.Arguments.VPCompilerDisassembleArguments);
                    }
            }
            // Any other action gives false without reporting an error.
            return await Task.FromResult(false);
        }

        #endregion
    }
}
