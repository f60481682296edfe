/*
 * Drives the compilation of STL blocks in an S7 project by forwarding each request to two
 * build-environment services taken from the project, a compiler service and a syntax-check
 * service, and turning their responses into block state and error reports. Calls arrive through
 * Call or CallAsync, which pick register, compile, cache clear, line syntax check, call-parameter
 * check or array initial-value check by the action on the argument object. Each operation fills
 * arg.Error through SetCompilerErrorInfo and then flushes it, shows it as a compiler message, or
 * leaves it on the argument for the caller. Compile patches the returned byte stream with
 * timestamps, optional V-block flags and a CRC16, in that order. The field _lastMnemonic is shared
 * state: CheckMnemonic resends the syntax language to the service when the selected mnemonic
 * changes, and disables the compile cache for that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Extension.VariableTable;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.S7System.S7Variable;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.VPCryptography;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Controller
{
    /// <summary>
    /// Controller for the Awl compiler type; the two dispatcher overrides at the end route each
    /// action to one of the internal methods below.
    /// </summary>
    public class VPS7CompileControllerAwl : VPS7ControllerBase
    {
        /// <summary>
        /// Mnemonic most recently applied by this controller; CheckMnemonic compares it with
        /// VPS7TokenProvider.SelectedMnemonic to detect a switch between German and international
        /// syntax.
        /// </summary>
        private EVPMnemonicId _lastMnemonic;

        #region Ctor./Dtor.

        /// <summary>
        ///     Initializes a new instance of the <see cref="VPS7CompileControllerAwl" /> class.
        /// </summary>
        public VPS7CompileControllerAwl()
        {
            Type = EVPS7CompilerType.Awl;
            // Seeding the field with the current selection means no language is pushed to the
            // service until the selection changes after construction.
            _lastMnemonic = VPS7TokenProvider.SelectedMnemonic;
        }

        #endregion Ctor./Dtor.

        /// <summary>
        /// Registers the block with both services and returns true only when both accept it; every
        /// failure path returns false, with or without an error report.
        /// </summary>
        internal bool Register(VPCompilerRegisterArguments arg)
        {
            try
            {
                // False means the source was null and the error was already flushed.
                if (!CanRegister(arg)) return false;

                // Cached service state for the block is dropped before it is registered again; the
                // result of the clear is ignored.
                ClearBlockCache(new VPCompilerCompileBufferArguments(arg.Source));
                if (!(CompilerOwner is IVPS7Project s7Project)) return false;

                // The list holds the compiler service first and the syntax-check service second;
                // the ?. operator turns a missing service into a null response.
                var registerBlockResponse = new List<IVPBuildEnvironmentService>
                    {
                        s7Project.CompilerServiceManager.GetService(), s7Project.SyntaxCheckServiceManager.GetService()
                    }
                    .Select(x => 
                        x?.RegisterBlock(new VPRegisterBlockRequest
                        {
                            Block = new VPBlockInformation
                            {
                                BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        })).ToList();
                // A null response ends the call with false and no error report.
                if (registerBlockResponse.Any(x => x == null)) return false;
                // The assignment marks the header as registered and its value, true, is what the
                // method returns.
                if (registerBlockResponse.All(x => x.Success))
                    return arg.Source.Header.IsRegistered = true;

                // Failed or mixed responses are turned into compiler errors; the method still
                // returns false afterwards.
                HandleRegisterError(arg, registerBlockResponse);
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported under index 0, the register action, and flushed at once.
                var compilerException = new VPS7CompilerException(this, "::Register", ex.Message, ex);
                SetCompilerErrorInfo(arg, compilerException, 0);
                Flush(arg.Error);
            }
            return false;
        }

        /// <summary>
        /// Same flow as Register, but service lookup and registration run as VPThreadProvider
        /// tasks, and the block cache is not cleared first.
        /// </summary>
        internal async Task<bool> RegisterAsync(VPCompilerRegisterArguments arg)
        {
            try
            {
                if (!CanRegister(arg)) return false;
                if (!(CompilerOwner is IVPS7Project s7Project)) return false;

                var buildEnvironmentServices = await GetBuildEnvironmentServices(s7Project);
                var registerBlockResponses = await RegisterBlockAsync(arg, buildEnvironmentServices);

                // A missing service gives a null entry, which ends the call with false and no
                // report.
                if (registerBlockResponses.Any(x => x == null))
                    return false;
                if (registerBlockResponses.All(x => x.Success))
                    return arg.Source.Header.IsRegistered = true;

                HandleRegisterError(arg, registerBlockResponses);
            }
            catch (System.Exception ex)
            {
                var compilerException = new VPS7CompilerException(this, "::Register", ex.Message, ex);
                SetCompilerErrorInfo(arg, compilerException, 0);
                Flush(arg.Error);
            }
            return false;
        }

        /// <summary>
        /// Converts the service error infos into the argument's compiler errors and builds one
        /// compiler exception whose detail chain, line, network and column come from those errors.
        /// </summary>
        private void HandleRegisterError(VPCompilerRegisterArguments arg, List<VPRegisterBlockResponse> registerBlockResponses)
        {
            // Errors from both responses are flattened into one array, in service order, and
            // replace the argument's compiler errors.
            var compilerErrors = registerBlockResponses.SelectMany(x => x.CompilerErrorInfos)
                .Select(errorInfo => new VPCompilerErrorInfo
                {
                    BlockType = errorInfo.BlockType,
                    BlockNumber = errorInfo.BlockNumber,
                    ErrorCode = errorInfo.ErrorCode,
                    LineAbsolute = errorInfo.LineAbsolute,
                    LineOfNetwork = errorInfo.LineOfNetwork,
                    NetworkNumber = errorInfo.NetworkNumber
                })
            .ToArray();

            arg.ExchangeCompilerErrors(compilerErrors);

            // Each CreateInnerErrorDetail call receives the previous result, so the chain is built
            // from first to last and the final value belongs to the last error; with errors A, B,
            // C the last call handles C and receives the result built from A and B.
            VPSystemException functionContextInformation = null;
            var network = 0;
            if (arg.CompilerErrors.Count > 0)
            {
                // The network is taken from the first error, while line and column later come from
                // the detail of the last error.
                network = arg.CompilerErrors[0].Network;
                functionContextInformation = CreateInnerErrorDetail(arg.CompilerErrors[0], null);
                for (var index = 1; index < arg.CompilerErrors.Count; index++)
                    functionContextInformation = CreateInnerErrorDetail(arg.CompilerErrors[index], functionContextInformation);
            }

            // The detail chain, or null when there were no errors, becomes the inner information
            // of the registering-failed exception.
            var compilerException = new VPS7CompilerException(this, "::Register", EVPS7CompilerExceptionCode.BlockRegisteringFailed, functionContextInformation);
            SetCompilerErrorInfo(arg, compilerException, 0);

            if (functionContextInformation != null)
            {
                // The short form of the detail chain becomes the visible message detail.
                arg.Error.MessageDetail = functionContextInformation.ToShortString();
                // Program blocks get the line shifted by one, e.g. a detail line of 4 is reported
                // as 5; line and network stay unset for other block types, while the column is
                // always copied.
                if (IsProgramBlock(arg.Source) && functionContextInformation.Line > 0)
                    ((VPS7CompilerException)arg.Error).Line = functionContextInformation.Line + 1;
                if (IsProgramBlock(arg.Source))
                    ((VPS7CompilerException)arg.Error).Network = (uint)network;
                ((VPS7CompilerException)arg.Error).Column = functionContextInformation.Column;
            }

            // Error code -192 leaves the error in arg.Error but suppresses the message; a null
            // detail still produces a message because null differs from -192.
            if (functionContextInformation?.ErrorCode != -192)
                InvokeCompilerMessage(arg.Error);
        }

        #region Compile

        /// <summary>
        ///     Starts the compilation of a block on an IAwlS7BlockType to transform the awl code into a stream.
        /// </summary>
        /// <returns>True if the block was successfully compiled; false if an error occurred.</returns>
        internal bool Compile(VPCompilerCompileArguments arg)
        {
            // Clearing old output is best effort: any exception here is swallowed so that
            // compilation still runs.
            try
            {
                ClearOutput(TagName);
                ClearOutput(GetOutputCaption(arg.Source));
                // Removes output entries whose string identifier starts with the block's caption
                // followed by a dot.
                OutputController?.ClearOutput(c => c.Identifier is string && ((string)c.Identifier).StartsWith(GetOutputCaption(arg.Source) + "."));
                ClearOutput(GetOutputCaption(arg.Source), "{EFC7B562-EED2-4FB8-A729-FB7E3C887BCF}");
            }
            catch (System.Exception)
            {
            }

            try
            {
                VPS7CompilerException compilerException;
                // A missing source is reported under index 1, the compile action, and flushed.
                if (arg.Source == null)
                {
                    compilerException = new VPS7CompilerException(this, "::Compile", EVPS7CompilerExceptionCode.BlockCompileInstanceFailed);
                    SetCompilerErrorInfo(arg, compilerException, 1, GetOutputCaption(arg.Source), TagName);
                    Flush(arg.Error);
                    return false;
                }

                // Error and warning flags are reset before the service result is known; this
                // method does not set them again.
                arg.Source.HasCompileError = false;
                arg.Source.HasCompileWarning = false;

                if (!(CompilerOwner is IVPS7Project s7Project)) return false;
                // UseCache is false only when CheckMnemonic has just switched the syntax language,
                // so a changed mnemonic forces a compile without cached results.
                arg.UseCache = CheckMnemonic(s7Project);

                var response = s7Project.CompilerServiceManager.GetService().CompileBlock(new VPCompileBlockRequest
                {
                    Block = new VPBlockInformation
                    {
                        BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                        BlockNumber = arg.Source.Header.BlockNumber
                    },
                    UseCache = arg.UseCache
                });

                // A missing or silent compiler service yields no response and a flushed compile
                // failure.
                if (response == null)
                {
                    compilerException = new VPS7CompilerException(this, "::Compile", EVPS7CompilerExceptionCode.BlockCompileFailed);
                    SetCompilerErrorInfo(arg, compilerException, 1);
                    Flush(arg.Error);
                    return false;
                }

                // Success needs both a successful service response and no collected errors other
                // than those numbered 1073756827; other errors already on the argument block the
                // result even when the service succeeds.
                if (response.Success && (!arg.CompilerErrors.Any() || arg.CompilerErrors.All(x => x.ErrorNumber == 1073756827)))
                {
                    // Timestamps are written into the returned bytes first, then V-block flags,
                    // then the CRC, so the checksum covers both earlier changes.
                    UpdateBinaryTimestamps(arg.Source as IVPCodeUnit, response.CompiledBlock);
                    arg.Source.Stream = response.CompiledBlock;

                    var isVBlock = false;
                    if (arg.Source is IVPS7BlockTypeV blockTypeV)
                    {
                        isVBlock = true;
                        SetVBlockFlags(arg.Source.Stream, blockTypeV);
                    }

                    CalculateAndUpdateCrc(arg.Source.Stream, isVBlock);

                    // Offline blocks are always marked changed; online blocks keep their previous
                    // changed state.
                    arg.Source.IsChanged = !arg.Source.IsOnline || arg.Source.IsChanged;

                    // The success notice carries debug details of the binary and ASCII streams as
                    // inner information.
                    var successMessage = new VPS7CompilerException(this, "::Compile", VPS7SystemCompilerLanguageManager.Instance.GetText(802, "@Kompilierung des Baustein erfolgreich abgeschlossen."),
                        CreateDebugBinaryException(arg.Source.Stream, CreateDebugAsciiStreamException(arg.Source.AsciiStream, arg.Source)))
                    {
                        Identifier = arg.Source,
                        ModelSource = arg.Source,
                        Index = 1,
                        OutputSourceCaption = GetOutputCaption(arg.Source)
                    };
                    successMessage.Type = EVPErrorTypes.Info;
                    // The detail states the stream length, e.g. a 120-byte stream gives the length
                    // text, 120 and the byte text.
                    successMessage.MessageDetail = string.Format("{0}: {1} {2}", VPS7SystemCompilerLanguageManager.Instance.GetText(807, "@Länge"), arg.Source.Stream.Length, VPS7SystemCompilerLanguageManager.Instance.GetText(808, "@Byte(s)"));
                    successMessage.Device = arg.Source.GetCpuDeviceOwner();
                    InvokeCompilerMessage(successMessage);
                    // Only the success path clears IsCompileRequired; every path below sets it.
                    arg.Source.IsCompileRequired = false;
                    return true;
                }

                // On service success this path is reached only through leftover errors; entries
                // numbered 1073756827 are removed so that only the blocking ones remain to be
                // reported.
                if (response.Success)
                    foreach (var compilerError in arg.CompilerErrors.ToList())
                        if (compilerError.ErrorNumber == 1073756827)
                            arg.CompilerErrors.Remove(compilerError);
                arg.Source.IsCompileRequired = true;

                // When the service fails, its errors are added to the ones already collected
                // rather than replacing them.
                if (!response.Success)
                {
                    var compilerErrorInfos = new List<VPCompilerErrorInfo>();

                    foreach (var compilerErrorInfo in response.CompilerErrorInfos)
                    {
                        // The key is the parsed block type name followed by the block number, so a
                        // service error is skipped when an item for the same block and network
                        // already exists.
                        var block = $"{S7BlockTypes.Parse(S7BlockTypes.Cast((byte)compilerErrorInfo.BlockType))}{compilerErrorInfo.BlockNumber}";
                        if (!arg.CompilerErrors.Any(x => x.Block == block && x.Network == compilerErrorInfo.NetworkNumber))
                        {
                            var errorInfo = new VPCompilerErrorInfo
                            {
                                BlockType = compilerErrorInfo.BlockType,
                                BlockNumber = compilerErrorInfo.BlockNumber,
                                ErrorCode = compilerErrorInfo.ErrorCode,
                                LineAbsolute = compilerErrorInfo.LineAbsolute,
                                LineOfNetwork = compilerErrorInfo.LineOfNetwork,
                                NetworkNumber = compilerErrorInfo.NetworkNumber
                            };
                            compilerErrorInfos.Add(errorInfo);
                        }
                    }

                    // The filtered service errors are handed to the argument in one exchange.
                    arg.ExchangeCompilerErrors(compilerErrorInfos.ToArray());
                }

                // Errors are chained from last to first, so the final detail belongs to the first
                // error; with errors A, B, C the last call handles A and receives the result built
                // from C and B.
                VPSystemException functionContextInformation = null;
                if (arg.CompilerErrors.Any())
                    foreach (var compilerErrorItem in arg.CompilerErrors.ToArray().Reverse())
                        functionContextInformation = CreateInnerErrorDetail(compilerErrorItem, functionContextInformation);

                compilerException = new VPS7CompilerException(this, "::Compile", EVPS7CompilerExceptionCode.BlockCompileFailed, functionContextInformation);
                SetCompilerErrorInfo(arg, compilerException, 1);
                if (functionContextInformation != null)
                {
                    // The message detail only asks the user to expand the message, since the chain
                    // holds the real information.
                    arg.Error.MessageDetail = VPS7SystemCompilerLanguageManager.Instance.GetText(1073751864, "@Expand message to show more information");
                    // Unlike the register path, the line is taken unchanged and the network comes
                    // from the detail itself.
                    if (IsProgramBlock(arg.Source) && functionContextInformation.Line > 0)
                        ((VPS7CompilerException)arg.Error).Line = functionContextInformation.Line;
                    if (IsProgramBlock(arg.Source))
                        ((VPS7CompilerException)arg.Error).Network = functionContextInformation.Network;
                    ((VPS7CompilerException)arg.Error).Column = functionContextInformation.Column;
                    // The argument's error is flushed only when detail information exists; the
                    // compiler message below is raised in both cases.
                    arg.FlushError();
                }

                InvokeCompilerMessage(arg.Error);

                // The element's UI error info is reset to a single fixed error number with an
                // empty description.
                var elementErrorInfo = ((VPElement)arg.Source)?.ItemUI?.ItemInfo?.ErrorInfo;
                if (elementErrorInfo != null)
                {
                    elementErrorInfo.LanguageIndependentErrorNumbers.Clear();
                    elementErrorInfo.LanguageIndependentErrorNumbers.Add(20011004);
                    elementErrorInfo.Description = string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported under the compile index and flushed; every path except
                // the success branch ends with false.
                var innerException = new VPS7CompilerException(this, "::Compile", ex.Message, ex);
                SetCompilerErrorInfo(arg, innerException, 1);
                Flush(arg.Error);
            }

            return false;
        }

        /// <summary>
        /// Marks the stream as a V-block by adding 0x80 to byte 5 and storing the block's memory
        /// usage behaviour in byte 14. The two CRC bytes are zeroed because CalculateAndUpdateCrc
        /// checksums the whole stream for V-blocks, so the old CRC must not feed into the new one.
        /// </summary>
        private void SetVBlockFlags(byte[] stream, IVPS7BlockTypeV blockTypeV)
        {
            stream[5] += 0x80; // Set v-block flag
            stream[14] = (byte)blockTypeV.MemoryUsageBehavior;
            stream[stream.Length - 10] = 0x00; // CRC
            stream[stream.Length - 9] = 0x00; // CRC
        }

        /// <summary>
        /// Byte Length-5 is set to 0x0a before the checksum so that it is covered. A V-block is
        /// checksummed in full; other blocks skip their first 28 bytes.
        /// </summary>
        private void CalculateAndUpdateCrc(byte[] stream, bool vBlock)
        {
            stream[stream.Length - 5] = 0x0a;
            var bytes = BitConverter.GetBytes(((IVPCyclicRedundancyCheck<ushort>)new VPCRC16()).ComputeCheckSum(vBlock ? stream : stream.Skip(28).ToArray()));
            // BitConverter returns bytes in machine order; on a little-endian machine bytes[1] is
            // the high byte, so a checksum of 0x1234 stores 0x12 at Length-10 and 0x34 at
            // Length-9.
            stream[stream.Length - 10] = bytes[1]; // Write high order crc value
            stream[stream.Length - 9] = bytes[0]; // Write low order crc value
        }

        #endregion Compile

        #region CheckSyntax

        internal async Task<bool> CheckSyntaxAsync(VPCompilerSyntaxCheckArguments arg)
        {
            // Runs CheckSyntax as a VPThreadProvider task and passes its result through.
            return await VPThreadProvider.Instance.StartTask(CheckSyntax, arg);
        }

        /// <summary>
        /// Checks one STL code line through the syntax-check service; returns true when the line is
        /// valid, with the formatted line stored back in arg.CodeLine, or when the service answers
        /// with error 128.
        /// </summary>
        internal bool CheckSyntax(VPCompilerSyntaxCheckArguments arg)
        {
            try
            {
                // A missing source or header is recorded in arg.Error under index 2 but neither
                // flushed nor shown.
                if (arg.Source?.Header == null)
                {
                    var innerException = new VPS7CompilerException(this, "::CheckSyntax", EVPS7CompilerExceptionCode.BlockSyntaxCheckInstanceFailed);
                    SetCompilerErrorInfo(arg, innerException, 2, GetOutputCaption(arg.Source), TagName);
                    return false;
                }

                var s7Project = arg.Source.GetS7Project();

                // Without a syntax-check service the method returns false and records nothing.
                var stlSyntaxCheckService = s7Project.SyntaxCheckServiceManager.GetService();
                if (stlSyntaxCheckService != null)
                {
                    var errorNumber = 0;
                    // Line breaks are stripped so the service sees a single line; the block-call
                    // test runs on the cleaned text.
                    arg.CodeLine = arg.CodeLine.Replace("\r", "").Replace("\n", "");
                    arg.IsBlockCall = arg.CodeLine.IsBlockCallSequence();

                    if (arg.IsBlockCall)
                    {
                        // Calls of function blocks are checked locally first: an FB with no
                        // variables in its symbol table gives error 1027, one without instance
                        // reference gives 1028, and either skips the service call. An FB not found
                        // by the compile manager goes on to the service.
                        var s7Type = arg.CodeLine.GetCallTokenInstanceInfo();
                        if (s7Type != null && s7Type.BlockType == EVPBlockTypes.FB)
                        {
                            if ((CompilerOwner as IVPCompileManagerOwner).CompileManager
                                .GetBlock(this, EVPBlockTypes.FB, (int)s7Type.BlockNumber) is IVPCodeUnitDI fb)
                            {
                                if (!fb.SymbolTable.UnionOfVariables<S7Variable.S7Variable>().Any())
                                    errorNumber = 1027;
                                else if (fb.InstanceReference == null)
                                    errorNumber = 1028;
                            }
                        }
                    }

                    VPCheckLineSyntaxResponse response = null;
                    if (errorNumber == 0)
                    {
                        // The result is ignored here; the call only brings the service language in
                        // line with the selected mnemonic.
                        CheckMnemonic(s7Project);

                        // Block-call lines are indented by seven spaces after trimming; trimming
                        // first keeps the indentation from growing when the method retries itself.
                        if (arg.IsBlockCall)
                            arg.CodeLine = $"       {arg.CodeLine.TrimStart()}";

                        response = stlSyntaxCheckService.CheckLineSyntax(new VPCheckLineSyntaxRequest
                        {
                            Block = new VPBlockInformation
                            {
                                BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            },
                            Line = arg.CodeLine
                        });

                        // No response gives false without an error record.
                        if (response == null) return false;
                        if (response.IsValid)
                        {
                            // The service's formatted line replaces the input, and IsFormated and
                            // the return value are both true.
                            arg.CodeLine = response.FormattedLine;
                            return arg.IsFormated = true;
                        }

                        // A service error on the first request triggers exactly one retry;
                        // RequestCount stops further retries, and the retry re-runs the whole
                        // method on the already cleaned line.
                        if (response.ErrorNumber == SVPGlobalConstants.CompilerServiceError && arg.RequestCount == 0)
                        {
                            arg.RequestCount++;
                            return CheckSyntax(arg);
                        }

                        errorNumber = response.ErrorNumber;
                        // Error 128 counts as success, but the line is not replaced by a formatted
                        // one.
                        if (errorNumber == 128)
                            return true;
                        // A service error on the retry gives false without an error record.
                        if (response.ErrorNumber == SVPGlobalConstants.CompilerServiceError)
                            return false;
                    }

                    // Line and network are reported only for program blocks. The column is the
                    // service's invalid position minus one, clamped at zero: 5 gives 4, while 0 or
                    // a missing response, as after the local FB checks, gives 0.
                    var compilerException = new VPS7CompilerException(this, "::CheckSyntax", (EVPS7CompilerExceptionCode)errorNumber)
                    {
                        Line = IsProgramBlock(arg.Source) ? arg.Line : 0,
                        Network = IsProgramBlock(arg.Source) ? arg.Network : 0,
                        Column = (uint)Math.Max((response?.InvalidPosInLine ?? 0) - 1, 0)
                    };
                    SetCompilerErrorInfo(arg, compilerException, 2);
                    // Status flags start empty and gain operand or operation bits from the
                    // response; both stay clear after the local FB checks.
                    var flags = (EVPCompilerStatusFlags)0;
                    if (response?.IsOperandInvalid == true)
                        flags |= EVPCompilerStatusFlags.OperandInvalid;
                    if (response?.IsOperationInvalid == true)
                        flags |= EVPCompilerStatusFlags.OperationInvalid;
                    // The item takes its description from arg.Error just set, so the message and
                    // the error item carry the same text.
                    arg.CompilerErrors.Add(new VPCompilerErrorItem(EVPCompilerAction.CheckSyntax)
                    {
                        CompilerStatusFlags = flags,
                        Column = Math.Max((response?.InvalidPosInLine ?? 0) - 1, 0),
                        ErrorNumber = errorNumber,
                        ErrorDescription = arg.Error.Message
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are recorded under the syntax-check index without flushing, and the
                // method returns false.
                var innerException = new VPS7CompilerException(this, "::CheckSyntax", ex.Message, ex);
                SetCompilerErrorInfo(arg, innerException, 2);
            }
            return false;
        }

        #endregion CheckSyntax

        #region CheckParameter

        internal async Task<bool> CheckParameterAsync(VPCompilerParameterCheckArguments arg)
        {
            // Runs CheckParameter as a VPThreadProvider task and passes its result through.
            return await VPThreadProvider.Instance.StartTask(CheckParameter, arg);
        }

        /// <summary>
        /// Checks one actual-parameter line of a block call against the called block; the value
        /// after := is normalised locally before the service validates and formats the line.
        /// </summary>
        internal bool CheckParameter(VPCompilerParameterCheckArguments arg)
        {
            try
            {
                VPS7CompilerException compilerException;
                // A missing source or header gives an error under index 3, recorded but not
                // flushed.
                if (arg.Source?.Header == null)
                {
                    compilerException = new VPS7CompilerException(this, "::CheckParameter", EVPS7CompilerExceptionCode.BlockParameterCheckInstanceFailed);
                    SetCompilerErrorInfo(arg, compilerException, 3, GetOutputCaption(arg.Source), TagName);
                    return false;
                }
                // A missing called block is reported as a message-type entry with the caller's
                // network and line.
                if (arg.CalledBlock?.Header == null)
                {
                    compilerException = new VPS7CompilerException(this, "::CheckParameter", EVPS7CompilerExceptionCode.BlockParameterCheckCalledInstanceFailed)
                    {
                        Type = EVPErrorTypes.Message,
                        Network = arg.Network,
                        Line = arg.Line
                    };
                    SetCompilerErrorInfo(arg, compilerException, 3, GetOutputCaption(arg.Source), TagName);
                    return false;
                }

                /*
                 *  following modifications to the original value will be made
                 *   :=SA_NW#Test    -> :=#SA_NW#Test    Prefix '#' before and after a structure
                 *   :=TEST_s        -> :=#TEST_s        Prefix '#' in front of variable 
                 *   :=Elephant      -> :=ELEPHANT       Upper case letters for constants
                 *   :=10            -> :=10             No changing for numbers
                 *   :=NOT TRUE      -> :=NOT TRUE       No changing for digital operations
                 */

                var codeLine = arg.CodeLine.Trim();
                // Line breaks are removed and tabs become spaces, so the value after := is found
                // on one plain line.
                codeLine = codeLine.Replace("\r", "");
                codeLine = codeLine.Replace("\n", "");
                codeLine = codeLine.Replace("\t", " ");

                // For example, IN1 := speed with a variable named Speed becomes IN1 := #Speed, IN1
                // := fast_mode without such a variable becomes IN1 := FAST_MODE, and a quoted
                // value is left as it is.
                var parameterExpression = codeLine.GetSequenceAfterToken(":=");
                if (!string.IsNullOrEmpty(parameterExpression))
                {
                    parameterExpression = parameterExpression.GetCodeLineWithoutComment();
                    parameterExpression = parameterExpression.Trim();
                    // The lookup ignores every '#' in the value, so prefixed and unprefixed names
                    // find the same variable.
                    var exists = ((IVPCodeUnit)arg.Source).SymbolTable.ExistsVariableByName(parameterExpression.Replace("#", ""));

                    if (!parameterExpression.StartsWith("#") & exists)
                    {
                        var textInCodeLineWithoutPrefix = parameterExpression;
                        var variable = ((IVPCodeUnit)arg.Source).SymbolTable.VariableByName<S7Variable.S7Variable>(parameterExpression.Replace("#", ""));
                        // The name is taken from the symbol table, so the casing of the
                        // declaration replaces the typed casing.
                        if (variable != null)
                            parameterExpression = variable.Name;
                        parameterExpression = "#" + parameterExpression;
                        codeLine = codeLine.Replace(textInCodeLineWithoutPrefix, parameterExpression);
                        // A '#' that ends up at the start of the line is removed, so only text
                        // after := keeps the new prefix.
                        if (codeLine.StartsWith("#")) codeLine = codeLine.Substring(1);
                    }
                    else if (!parameterExpression.StartsWith("#") && !exists && !string.IsNullOrEmpty(parameterExpression) && !parameterExpression.TrimStart().StartsWith("'"))
                    {
                        var textInCodeLineWithoutPrefix = parameterExpression;
                        parameterExpression = parameterExpression.ToUpper();
                        codeLine = codeLine.Replace(textInCodeLineWithoutPrefix, parameterExpression);
                    }
                }

                // The line is sent with one leading space.
                codeLine = $" {codeLine}";

                var s7Project = arg.Source.GetS7Project();
                CheckMnemonic(s7Project);
                // A missing service makes the response null, so the method returns false without
                // an error record.
                var response = s7Project.SyntaxCheckServiceManager.GetService()?.CheckParameterLine(new VPCheckParameterLineRequest
                {
                    CallingBlock = new VPBlockInformation
                    {
                        BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                        BlockNumber = arg.Source.Header.BlockNumber
                    },
                    CalledBlock = new VPBlockInformation
                    {
                        BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.CalledBlock.Header.BlockType),
                        BlockNumber = arg.CalledBlock.Header.BlockNumber
                    },
                    ParameterLine = codeLine
                });

                if (response == null) return false;
                if (response.IsValid)
                {
                    // On a valid line, the service's formatted parameter line replaces
                    // arg.CodeLine.
                    arg.CodeLine = response.FormattedParameterLine;
                    return arg.IsFormated = true;
                }

                // Here error 128 is tested before the retry, so it returns true even on the first
                // request.
                if (response.ErrorNumber == 128)
                    return true;
                // A service error on the first request triggers exactly one retry through
                // RequestCount; a service error on the retry returns false without a record.
                if (response.ErrorNumber == SVPGlobalConstants.CompilerServiceError && arg.RequestCount == 0)
                {
                    arg.RequestCount++;
                    return CheckParameter(arg);
                }

                if (response.ErrorNumber == SVPGlobalConstants.CompilerServiceError)
                    return false;
                // Parameter errors are reported as messages with column 0, and line and network
                // only for program blocks.
                compilerException = new VPS7CompilerException(this, "::CheckParameter", (EVPS7CompilerExceptionCode)response.ErrorNumber)
                {
                    Type = EVPErrorTypes.Message,
                    Line = IsProgramBlock(arg.Source) ? arg.Line : 0,
                    Network = IsProgramBlock(arg.Source) ? arg.Network : 0,
                    Column = 0
                };
                SetCompilerErrorInfo(arg, compilerException, 3);
                arg.CompilerErrors.Add(new VPCompilerErrorItem(EVPCompilerAction.CheckParameter)
                {
                    CompilerStatusFlags = EVPCompilerStatusFlags.CallParameterInvalid,
                    ErrorNumber = response.ErrorNumber,
                    ErrorDescription = arg.Error.Message
                });
            }
            catch (System.Exception ex)
            {
                // Exceptions are recorded under the parameter-check index without flushing.
                var innerException = new VPS7CompilerException(this, "::CheckParameter", ex.Message, ex);
                SetCompilerErrorInfo(arg, innerException, 3);
            }
            return false;
        }

        #endregion CheckParameter

        #region CheckInitialValueOfArray

        /// <summary>
        /// Asks the syntax-check service whether an initial value fits a data type; true only for a
        /// valid answer, and every failure reports under index 12.
        /// </summary>
        internal bool CheckInitialValueOfArray(VPCompilerInitialValueArguments arg)
        {
            try
            {
                // A missing source or data type is flushed immediately with the tag name as
                // caption and identifier.
                if (arg.Source == null)
                {
                    FlushCheckInitialValueException(arg, EVPS7CompilerExceptionCode.BlockValueCheckInstanceFailed);
                    return false;
                }
                if (arg.DataType == null)
                {
                    FlushCheckInitialValueException(arg, EVPS7CompilerExceptionCode.BlockValueCheckDataTypeInstanceFailed);
                    return false;
                }

                // Old output for this data type is cleared, matching the identifier a failure uses
                // below.
                ClearOutput(arg.DataType);
                // The data type is sent as its ToString text together with the initial value; a
                // missing service gives a null response and false.
                var response = arg.Source.GetS7Project().SyntaxCheckServiceManager.GetService()?.IsInitialValueValid(new VPIsInitialValueValidRequest
                {
                    TypeDefinition = arg.DataType.ToString(),
                    InitialValue = arg.InitValue
                });

                if (response == null) return false;
                if (response.IsValid) return true;

                // A service error on the first request triggers one retry, limited by
                // RequestCount.
                if (response.ErrorNumber == SVPGlobalConstants.CompilerServiceError && arg.RequestCount == 0)
                {
                    arg.RequestCount++;
                    return CheckInitialValueOfArray(arg);
                }

                // Every other invalid result, including a service error on the retry, is reported
                // as an invalid array initial value and shown as a compiler message.
                var compilerException = new VPS7CompilerException(this, "::CheckInitialValueOfArray", EVPS7CompilerExceptionCode.ArrayOfTypeInitialValueInvalid);
                SetCompilerErrorInfo(arg, compilerException, 12, GetOutputCaption(arg.Source), arg.DataType);
                InvokeCompilerMessage(arg.Error);
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported under index 12 and flushed.
                var innerException = new VPS7CompilerException(this, "::CheckInitialValueOfArray", ex.Message, ex);
                SetCompilerErrorInfo(arg, innerException, 12);
                Flush(arg.Error);
            }
            return false;
        }

        #endregion CheckInitialValueOfArray

        #region ClearBlockCache

        /// <summary>
        /// Clears the cached state of both services for the block, or sends a null request when
        /// there is no source; true only when both responses exist and succeed.
        /// </summary>
        internal bool ClearBlockCache(VPCompilerCompileBufferArguments arg)
        {
            try
            {
                if (!(CompilerOwner is IVPS7Project s7Project)) return false;

                var clearBlockCacheResponses = new List<IVPBuildEnvironmentService>
                    {
                        s7Project.CompilerServiceManager.GetService(), s7Project.SyntaxCheckServiceManager.GetService()
                    }
                    .Select(x =>
                        x.ClearBlockCache(arg.Source == null ? null : new VPClearBlockCacheRequest
                        {
                            Block = new VPBlockInformation
                            {
                                BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        })).ToList();
                if (clearBlockCacheResponses.Any(x => x == null)) return false;
                return clearBlockCacheResponses.All(x => x.Success);
            }
            catch (System.Exception ex)
            {
                // Exceptions are reported under index 1 and flushed through the shared helper.
                FlushClearBlockCacheException(arg, ex);
            }
            return false;
        }

        /// <summary>
        /// Same result as ClearBlockCache, but service lookup and cache clearing run as
        /// VPThreadProvider tasks.
        /// </summary>
        internal async Task<bool> ClearBlockCacheAsync(VPCompilerCompileBufferArguments arg)
        {
            try
            {
                if (!(CompilerOwner is IVPS7Project s7Project)) return false;

                var buildEnvironmentServices = await GetBuildEnvironmentServices(s7Project);
                var clearBlockCacheResponses = await ClearBlockCacheAsync(arg, buildEnvironmentServices);

                if (clearBlockCacheResponses.Any(x => x == null))
                    return false;
                return clearBlockCacheResponses.All(x => x.Success);
            }
            catch (System.Exception ex)
            {
                FlushClearBlockCacheException(arg, ex);
            }
            return false;
        }

        #endregion ClearBlockCache

        #region Helper

        /// <summary>
        /// Builds the service list, compiler service first and syntax-check service second, inside
        /// a VPThreadProvider task.
        /// </summary>
        private Task<List<IVPBuildEnvironmentService>> GetBuildEnvironmentServices(IVPS7Project s7Project)
        {
            return VPThreadProvider.Instance.StartTask<List<IVPBuildEnvironmentService>, IVPS7Project>(project => new List<IVPBuildEnvironmentService>
                {
                    project.CompilerServiceManager.GetService(), project.SyntaxCheckServiceManager.GetService()
                }, s7Project);
        }

        private Task<List<VPClearBlockCacheResponse>> ClearBlockCacheAsync(VPCompilerCompileBufferArguments arg, List<IVPBuildEnvironmentService> buildEnvironmentServices)
        {
            return VPThreadProvider.Instance.StartTask(services =>
            {
                // lock(this) serialises cache clearing and registration on this controller, so
                // concurrent async calls do not interleave their requests to the services; both
                // helpers share this lock.
                lock (this)
                    return services.Select(x =>
                        x.ClearBlockCache(arg.Source == null ? null : new VPClearBlockCacheRequest
                        {
                            Block = new VPBlockInformation
                            {
                                BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        })).ToList();
            }, buildEnvironmentServices);
        }

        private Task<List<VPRegisterBlockResponse>> RegisterBlockAsync(VPCompilerRegisterArguments arg, List<IVPBuildEnvironmentService> buildEnvironmentServices)
        {
            return VPThreadProvider.Instance.StartTask(services =>
            {
                // Same lock as ClearBlockCacheAsync; with no source a null request is sent to each
                // service.
                lock (this)
                    return services.Select(x =>
                        x.RegisterBlock(arg.Source == null ? null : new VPRegisterBlockRequest
                        {
                            Block = new VPBlockInformation
                            {
                                BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
                                BlockNumber = arg.Source.Header.BlockNumber
                            }
                        })).ToList();
            }, buildEnvironmentServices);
        }

        /// <summary>
        /// Writes the block's code and header timestamps into the compiled bytes: six bytes each,
        /// the code timestamp at offsets 16 to 21 and the header timestamp at 22 to 27. A null
        /// block or stream, or a stream shorter than 34 bytes, is left untouched.
        /// </summary>
        private static void UpdateBinaryTimestamps(IVPCodeUnit s7Block, byte[] bytes)
        {
            if (s7Block == null || bytes == null || bytes.Length < 34)
                return;

            // The code timestamp is renewed only when the block or its consistency provider asks
            // for it, and the block's request flag is then cleared.
            if (s7Block.CodeTimestampRecalcRequired ||
                s7Block.ConsistencyProvider.IsNewCodeTimestampNeeded)
            {
                s7Block.Header.CodeTimeStamp.CalcTimeStampNow();
                s7Block.CodeTimestampRecalcRequired = false;
            }

            // The header timestamp is renewed when the symbol table asks for it or when its year
            // is before 2000.
            if (s7Block.SymbolTable.RecalcHeaderTimeStampRequired ||
                s7Block.Header.HeaderTimeStamp.Year < 2000)
            {
                s7Block.Header.HeaderTimeStamp.CalcTimeStampNow();
                s7Block.SymbolTable.RecalcHeaderTimeStampRequired = false;
            }

            // An instance data block takes the header timestamp of its referenced block,
            // overriding any value computed above.
            var db = s7Block as IVPCodeUnitDI;
            if (db?.InstanceReference != null)
                db.Header.HeaderTimeStamp.SetTimeStamp(db.InstanceReference.Header.HeaderTimeStamp);

            var byteOffset = 0x10;
            var codeTimeStampStream = s7Block.Header.CodeTimeStamp.CreateStream();
            // A timestamp stream of any length other than six is skipped, leaving those bytes as
            // the service produced them.
            if (codeTimeStampStream != null && codeTimeStampStream.Length == 6)
                foreach (var value in codeTimeStampStream)
                    Buffer.SetByte(bytes, byteOffset++, value);

            byteOffset = 0x16;
            var headerTimeStampStream = s7Block.Header.HeaderTimeStamp.CreateStream();
            if (headerTimeStampStream != null && headerTimeStampStream.Length == 6)
                foreach (var value in headerTimeStampStream)
                    Buffer.SetByte(bytes, byteOffset++, value);
        }

        /// <summary>
        /// Returns false only when it has just pushed a new syntax language; true for a null
        /// project, an unchanged mnemonic, or a failure, which is logged. The German mnemonic maps
        /// to German syntax and every other mnemonic to international.
        /// </summary>
        private bool CheckMnemonic(IVPS7Project s7Project)
        {
            if (s7Project == null)
                return true;

            try
            {
                if (_lastMnemonic != VPS7TokenProvider.SelectedMnemonic)
                {
                    var service = s7Project.SyntaxCheckServiceManager.GetService();
                    service.SetSyntaxLanguage(VPS7TokenProvider.SelectedMnemonic == EVPMnemonicId.German ?
                        EVPSyntaxLanguage.German :
                        EVPSyntaxLanguage.International);
                    // Updated after the service call, so a failed call keeps the old value and the
                    // next call tries again.
                    _lastMnemonic = VPS7TokenProvider.SelectedMnemonic;
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                VPLoggingFunctions.Error(this, ex.Message + "\n" + ex.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Fills routing data on the exception and stores it as arg.Error, replacing any earlier
        /// error. The index groups messages by action: 0 register, 1 compile and cache clear, 2
        /// syntax check, 3 parameter check, 12 initial value.
        /// </summary>
        private void SetCompilerErrorInfo(VPCompilerBaseArguments arg, VPS7CompilerException compilerException, uint index,
                                          string outputSourceCaption = null, object identifier = null)
        {
            // The identifier defaults to the source and the caption to the source's output
            // caption.
            compilerException.Identifier = identifier ?? arg.Source;
            compilerException.ModelSource = arg.Source;
            compilerException.Index = index;
            compilerException.OutputSourceCaption = outputSourceCaption ?? GetOutputCaption(arg.Source);
            compilerException.Device = arg.Source?.GetCpuDeviceOwner();
            arg.Error = compilerException;
        }

        /// <summary>
        /// A missing source is reported and flushed here, so callers only return false.
        /// </summary>
        private bool CanRegister(VPCompilerRegisterArguments arg)
        {
            if (arg.Source == null)
            {
                var innerException = new VPS7CompilerException(this, "::Register", EVPS7CompilerExceptionCode.BlockRegisteringInstanceFailed);
                SetCompilerErrorInfo(arg, innerException, 0, TagName, TagName);
                Flush(arg.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds, records and flushes an initial-value error for a missing source or data type,
        /// using the tag name as caption and identifier.
        /// </summary>
        private void FlushCheckInitialValueException(VPCompilerInitialValueArguments arg, EVPS7CompilerExceptionCode exceptionCode)
        {
            var innerException = new VPS7CompilerException(this, "::CheckInitialValueOfArray", exceptionCode);
            SetCompilerErrorInfo(arg, innerException, 12, TagName, TagName);
            Flush(arg.Error);
        }

        /// <summary>
        /// Reports a cache-clear exception under index 1, the compile index, and flushes it.
        /// </summary>
        private void FlushClearBlockCacheException(VPCompilerCompileBufferArguments arg, System.Exception ex)
        {
            var innerException = new VPS7CompilerException(this, "::ClearBlockCache", ex.Message, ex);
            SetCompilerErrorInfo(arg, innerException, 1);
            Flush(arg.Error);
        }

        #endregion Helper

        #region IVPS7CompilerDispatcher

        /// <summary>
        /// Routes by action; the argument is cast with as, so it must be the argument type matching
        /// the action. Unknown actions return false.
        /// </summary>
        public override bool Call(IVPCompilerCallArguments arg)
        {
            switch (arg.Action)
            {
                case EVPCompilerAction.Register:
                    return Register(arg as VPCompilerRegisterArguments);
                case EVPCompilerAction.Compile:
                    return Compile(arg as VPCompilerCompileArguments);
                case EVPCompilerAction.ClearBuffer:
                    return ClearBlockCache(arg as VPCompilerCompileBufferArguments);
                case EVPCompilerAction.CheckSyntax:
                    return CheckSyntax(arg as VPCompilerSyntaxCheckArguments);
                case EVPCompilerAction.CheckParameter:
                    return CheckParameter(arg as VPCompilerParameterCheckArguments);
                case EVPCompilerAction.CheckInitialValue:
                    return CheckInitialValueOfArray(arg as VPCompilerInitialValueArguments);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only register, cache clear, syntax check and parameter check have async forms here;
        /// compile and initial-value checks fall to the default and return false.
        /// </summary>
        public override async Task<bool> CallAsync(IVPCompilerCallArguments arg)
        {
            switch (arg.Action)
            {
                case EVPCompilerAction.Register:
                    return await RegisterAsync(arg as VPCompilerRegisterArguments);
                case EVPCompilerAction.ClearBuffer:
                    return await ClearBlockCacheAsync(arg as VPCompilerCompileBufferArguments);
                case EVPCompilerAction.CheckSyntax:
                    return await CheckSyntaxAsync(arg as VPCompilerSyntaxCheckArguments);
                case EVPCompilerAction.CheckParameter:
                    return await CheckParameterAsync(arg as VPCompilerParameterCheckArguments);
                default:
                    return false;
            }
        }

        #endregion IVPS7CompilerDispatcher
    }
}
