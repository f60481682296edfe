/*
 * Carries out Simatic project imports for the compiler by routing each call to the import service
 * carried in the argument object. The asynchronous path handles two actions. ReadStationInfo first
 * reads the station count and then queries each station in turn. Parse first fetches the block
 * list of one station, then reads and disassembles those blocks, converts any compiler errors and
 * initializes the block manager. The synchronous path handles only the symbol file read. Failures
 * set arg.Error or flush a logged exception and send text to CallbackImportMessage, and the method
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using S7Compiler = Pelnolia.S7System.S7Compiler;

namespace Pelnolia.S7System.S7Compiler.Controller
{
    /// <summary>
    /// Importiert den Inhalt einer Simatic Projekt Datei. Hierbei werden Bausteine 
    /// kopiert und disassembliert. Jeder Baustein wird hierbei in ein SIinformationsele
    /// umgewandelt um intern für die Compilierung verarbeitet zu werden.
    /// </summary>
    /// <seealso cref="Pelnolia.S7System.S7Compiler.Base.VPS7ControllerBase" />
    public class VPS7ImportControllerSimatic : VPS7ControllerBase
    {
        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7ImportControllerSimatic" /> class.
        /// </summary>
        public VPS7ImportControllerSimatic()
        {
            // Derived import controllers replace this value in their own constructors, which run
            // after this one, so the library importer ends up with LibraryImport.
            Type = EVPS7CompilerType.SimaticImport;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Calls the asynchronous.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        public override async Task<bool> CallAsync(IVPCompilerCallArguments arg)
        {
            // Only ReadStationInfo and Parse are handled asynchronously; any other action falls
            // through to return false without touching the argument.
            switch (arg.Action)
            {
                case EVPCompilerAction.ReadStationInfo:
                    return await ReadS7ProjectStations(arg as VPCompilerImportStationArguments);
                case EVPCompilerAction.Parse: // Parse the block(s) of the specified station as source for the further compilation steps
                    return await ParseStationContent(arg as VPCompilerImportParseArguments);
            }
            return false;
        }
        
        /// <summary>
        /// Calls the synchronous.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        public override bool Call(IVPCompilerCallArguments arg)
        {
            // The && short-circuits, so the symbol file is read only for ReadSymbolInfo; every
            // other action returns false synchronously.
            return arg.Action == EVPCompilerAction.ReadSymbolInfo && ReadS7ProjectSymbolic(arg as VPCompilerImportSymbolicArguments);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the station count first and then awaits one info request per station, handing each
        /// successful result to CallbackStationInfo so the caller builds its list incrementally.
        /// </summary>
        private async Task<bool> ReadS7ProjectStations(VPCompilerImportStationArguments arg)
        {
            try
            {
                // A missing project name is reported through arg.Error with Index 20 before any
                // service call is made.
                if (string.IsNullOrEmpty(arg.ProjectName))
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectStations", S7Compiler.Exception.EVPS7CompilerExceptionCode.SimaticImportNoProjectSource)
                    { Identifier = TagName, Index = 20, OutputSourceCaption = GetOutputCaption(arg.Source) };
                    return false;
                }

                var simaticImportService = arg.SimaticImportService;
                // A missing service ends the call with false but leaves arg.Error unset, so the
                // caller sees no error object for this case.
                if (simaticImportService == null)
                    return false;
               
                // On success this sets arg.StationCount, which bounds the loop below; on failure
                // it has already set arg.Error or flushed an exception.
                if (ReadS7ProjectStationCount(arg, simaticImportService))
                {
                    arg.CallbackImportMessage.Invoke("Stationen auslesen ...");                    
                    // Stations are numbered from zero, so a count of 3 queries stations 0, 1 and
                    // 2, one after another, each awaited before the next starts.
                    for (var stationNumber = 0; stationNumber < arg.StationCount; stationNumber++)
                    {
                        arg.CallbackImportMessage.Invoke($"Lese Station {stationNumber} ...");
                        var response = await GetInfoAboutStationAsync(simaticImportService, stationNumber);
                        // A station whose response is not successful is skipped without a message,
                        // and the loop carries on with the next number.
                        if (response.Success)
                        {
                            // SdbCount is always reported as 0 rather than read from the response;
                            // all other counts and sizes are copied from it.
                            arg.CallbackStationInfo.Invoke(new SVPSimaticImportStationInfo
                            {
                                Number = stationNumber,
                                Name = response.Name,
                                SymbolicTable = response.SymbolicTable,
                                TotalSizeLoadMemory = response.TotalSizeLoadMemory,
                                TotalSizeRam = response.TotalSizeRam,
                                DbCount = response.CountDB,
                                ObCount = response.CountOB,
                                FbCount = response.CountFB,
                                FcCount = response.CountFC,
                                SdbCount = 0,
                                SfcCount = response.CountSFC,
                                SfbCount = response.CountSFB,
                                UdtCount = response.CountUDT
                            });
                        }
                    }

                    // True means the count was read, even if some or all station queries were
                    // skipped as unsuccessful.
                    return true;
                }
            }
            catch (System.Exception e)
            {
                // Any exception is flushed as a compiler exception and its message is passed to
                // the caller; arg.Error is not set on this path.
                new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectStations", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Parses the station.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        private async Task<bool> ParseStationContent(VPCompilerImportParseArguments arg)
        {
            // Runs two dependent phases: the block list read by ReadBlocks feeds
            // ReadBlockOfStation, and each phase reports start and outcome texts through the
            // callback.
            try
            {
                // Check arguments
                if (arg.StationNumber < 0)
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ParseStationContent", S7Compiler.Exception.EVPS7CompilerExceptionCode.SimaticImportNoStation)
                    { Identifier = TagName, Index = 22, OutputSourceCaption = GetOutputCaption(arg.Source) };
                    return false;
                }
                // The block manager is only used at the very end of ReadBlockOfStation, but it is
                // checked here so no service work starts without it.
                if (arg.BlockManager == null)
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ParseStationContent", S7Compiler.Exception.EVPS7CompilerExceptionCode.SimaticImportInvalidBlockManager)
                    { Identifier = TagName, Index = 22, OutputSourceCaption = GetOutputCaption(arg.Source) };
                    return false;
                }

                var simaticImportService = arg.SimaticImportService;
                if (simaticImportService == null)
                    return false;

                //Read blocks
                arg.CallbackImportMessage.Invoke(VPS7SystemCompilerLanguageManager.Instance.GetText(2001, "@Einlesen der Bausteine ..."));

                // ReadBlocks returns null for every kind of failure, whether a null response, an
                // unsuccessful response or an exception, so a single null check covers them all.
                var blocks = await ReadBlocks(arg, simaticImportService);
                arg.CallbackImportMessage.Invoke(blocks == null
                    ? VPS7SystemCompilerLanguageManager.Instance.GetText(2003, "@Einlesen der Bausteine war nicht erfolgreich.")
                    : VPS7SystemCompilerLanguageManager.Instance.GetText(2002, "@Einlesen der Bausteine war erfolgreich."));
                if (blocks == null)
                    return false;

                // Read blocks of specified station and parse
                arg.CallbackImportMessage.Invoke(VPS7SystemCompilerLanguageManager.Instance.GetText(2006, "@Dissasemblierung der Bausteine ..."));                
                // The result here is the return value of BlockManager.Initialize when disassembly
                // succeeded, otherwise false.
                var result = await ReadBlockOfStation(arg, blocks, simaticImportService);
                arg.CallbackImportMessage.Invoke(result == false
                    ? VPS7SystemCompilerLanguageManager.Instance.GetText(2005, "@Dissasemblierung der Bausteine war nicht erfolgreich.")
                    : VPS7SystemCompilerLanguageManager.Instance.GetText(2004, "@Dissasemblierung der Bausteine war erfolgreich."));

                return result;
            }
            catch (System.Exception e)
            {
                new S7Compiler.Exception.VPS7CompilerException(this, "::ParseStationContent", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the symbol file of one station into arg.TargetFile and returns true only when the
        /// service reports no error number.
        /// </summary>
        private bool ReadS7ProjectSymbolic(VPCompilerImportSymbolicArguments arg)
        {
            try
            {
                // Check arguments
                if (arg.StationNumber < 0)
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ParseStationContent", S7Compiler.Exception.EVPS7CompilerExceptionCode.SimaticImportNoStation)
                    { Identifier = TagName, Index = 22, OutputSourceCaption = GetOutputCaption(arg.Source) };
                    return false;
                }

                var simaticImportService = arg.SimaticImportService;
                if (simaticImportService == null)
                    return false;
                // The service writes the symbol data to the file named in the request; this method
                // only reads back the table name and error number.
                var result = simaticImportService.ReadSymbolicFileOfStation(new VPReadSymbolicFileOfStationRequest { StationNumber = arg.StationNumber, TargetFile = arg.TargetFile });
                // NameOfTables is assigned before the error check, so it is set even when the read
                // fails.
                arg.NameOfTables = result.Name;
                if (!result.ErrorNumber.HasValue)
                    return true;

                // The service error number is cast directly to the compiler exception code enum,
                // so both sides must use the same numbering.
                arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectSymbolic", (S7Compiler.Exception.EVPS7CompilerExceptionCode)result.ErrorNumber.Value)
                { OutputSourceCaption = GetOutputCaption(arg.Source) };
            }
            catch (System.Exception e)
            {
                // As in the other handlers, an exception is flushed and its message passed to the
                // callback, and the method returns false.
                new S7Compiler.Exception.VPS7CompilerException(this, "::ParseStationContent", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the station count.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <param name="simaticImportService">The project.</param>
        /// <returns></returns>
        private bool ReadS7ProjectStationCount(VPCompilerImportStationArguments arg, IVPSimaticImportService simaticImportService)
        {
            try
            {
                arg.CallbackImportMessage.Invoke("Anzahl der Stationen werden ermittelt...");
                var response = simaticImportService.GetNumberOfStations();
                if (response == null)
                {
                    // A null response is turned into an error built from language text 2005,
                    // flushed at once and also shown through the callback.
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectStationCount", S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    arg.Error?.Flush();
                    arg.CallbackImportMessage.Invoke(S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    return false;
                }
                if (!response.ErrorNumber.HasValue)
                {
                    // With a count of zero this still returns true, and the caller's station loop
                    // then does nothing.
                    arg.StationCount = response.CountOfStations;
                    arg.CallbackImportMessage.Invoke($"{arg.StationCount} Station(en) gefunden ...");
                    return true;
                }
                // An error number from the service becomes the exception code of arg.Error, which
                // is set but not flushed here.
                arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectStationCount", (S7Compiler.Exception.EVPS7CompilerExceptionCode)response.ErrorNumber.Value)
                { OutputSourceCaption = GetOutputCaption(arg.Source) };
            }
            catch (System.Exception e)
            {
                new S7Compiler.Exception.VPS7CompilerException(this, "::ReadS7ProjectStationCount", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Fetches the block list of arg.StationNumber on a worker task and returns it, or null on
        /// any failure.
        /// </summary>
        private async Task<List<VPBlockInformation>> ReadBlocks(VPCompilerImportParseArguments arg, IVPSimaticImportService simaticImportService)
        {
            try
            {
                arg.CallbackImportMessage.Invoke(VPS7SystemCompilerLanguageManager.Instance.GetText(2001, "@Einlesen der Bausteine ..."));

                var response = await GetBlocksOfStationAsync(simaticImportService, arg);
                if (response == null)
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReadBlocks", S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    arg.Error?.Flush();
                    arg.CallbackImportMessage.Invoke(S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    return null;
                }
                // An unsuccessful response returns null without setting arg.Error or sending a
                // message.
                if (!response.Success)
                {
                    return null;
                }

                // Bausteine kopieren
                arg.CallbackImportMessage.Invoke(string.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(811, "@Anzahl der eingelesenen Bausteine {0} ..."), response.Blocks.Count));
                // The block count is reported separately so the caller can size progress display
                // before disassembly starts.
                arg.CallbackBlockCount.Invoke(response.Blocks.Count);
                return response.Blocks;
            }
            catch (System.Exception e)
            {
                new VPSystemException(this, "::ReadBlocks", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends the block list to the service for reading and disassembly, carries any compiler
        /// errors into arg, and on success fills the block manager.
        /// </summary>
        private async Task<bool> ReadBlockOfStation(VPCompilerImportParseArguments arg, List<VPBlockInformation> blocks, IVPSimaticImportService simaticImportService)
        {
            try
            {
                arg.CallbackImportMessage.Invoke(VPS7SystemCompilerLanguageManager.Instance.GetText(2006, "@Dissasemblierung der Bausteine ..."));
                var response = await ReadBlocksAsync(simaticImportService, arg, blocks);
                if (response == null)
                {
                    arg.Error = new S7Compiler.Exception.VPS7CompilerException(this, "::ReCompile", S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    arg.Error?.Flush();                    
                    arg.CallbackImportMessage.Invoke(S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetText(2005));
                    return false;
                }
                // Compiler errors are copied even when the overall response is not successful, so
                // the caller can inspect them after a false result.
                if (response.CompilerErrorInfos.Length > 0)
                {
                    // Each service error record is mapped field by field into the compiler
                    // management error type that ExchangeCompilerErrors takes.
                    var compilerErrors = response.CompilerErrorInfos.Select(errorInfo => new Pelnolia.S7System.CompilerManagement.Errors.VPCompilerErrorInfo
                    {
                        BlockNumber = errorInfo.BlockNumber,
                        BlockType = errorInfo.BlockType,
                        ErrorCode = errorInfo.ErrorCode,
                        LineAbsolute = errorInfo.LineAbsolute,
                        LineOfNetwork = errorInfo.LineOfNetwork,
                        NetworkNumber = errorInfo.NetworkNumber
                    })
                        .ToArray();
                    arg.ExchangeCompilerErrors(compilerErrors);

                    // This builds arg.ImportErrors from arg.CompilerErrors, so it must run after
                    // ExchangeCompilerErrors has set that collection.
                    TryParseRecompileErrorStringWrapper(arg);
                }

                // On failure the method returns before Initialize, so the block manager is left as
                // it was.
                if (!response.Success)
                    return false;

                // ImportErrors is passed together with the imported blocks; when there were no
                // compiler errors it keeps whatever value it had before this call.
                return arg.BlockManager.Initialize(response.ImportedBlocks, arg.ImportErrors, VPS7SystemCompilerLanguageManager.Instance);
            }
            catch (System.Exception e)
            {
                new VPSystemException(this, "::ReCompile", e.Message, e).Flush();
                arg.CallbackImportMessage.Invoke(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Runs the service's ReadBlocks through VPThreadProvider so the long disassembly does not
        /// block the caller; the request carries the station number and the block list from
        /// ReadBlocks.
        /// </summary>
        private static Task<VPReadBlocksResponse> ReadBlocksAsync(IVPSimaticImportService simaticImportService, VPCompilerImportParseArguments arg, List<VPBlockInformation> blocks)
        {
            // Launch the long asynchronous task in a separate thread.
            return VPThreadProvider.Instance.StartTask(simaticImportService.ReadBlocks,
                new VPReadBlocksRequest
                {
                    StationNumber = arg.StationNumber,
                    BlocksToRead = blocks
                });
        }

        /// <summary>
        /// Wraps the per-station info query in a task from VPThreadProvider so the station loop can
        /// await each query.
        /// </summary>
        private Task<VPGetInfoAboutStationResponse> GetInfoAboutStationAsync(IVPSimaticImportService simaticImportService, int stationNumber)
        {
            // Launch the long asynchronous task in a separate thread.
            return VPThreadProvider.Instance.StartTask(simaticImportService.GetInfoAboutStation,
                new VPGetInfoAboutStationRequest { StationNumber = stationNumber });
        }

        /// <summary>
        /// Wraps the block list query for arg.StationNumber in a task from VPThreadProvider.
        /// </summary>
        private Task<VPGetBlocksOfStationResponse> GetBlocksOfStationAsync(IVPSimaticImportService simaticImportService, VPCompilerImportParseArguments arg)
        {
            // Launch the long asynchronous task in a separate thread.
            return VPThreadProvider.Instance.StartTask(simaticImportService.GetBlocksOfStation,
                new VPGetBlocksOfStationRequest { StationNumber = arg.StationNumber });
        }

        /// <summary>
        /// Converts arg.CompilerErrors into a new ImportErrors array of the same length, keeping
        /// order, with a text description for each error number.
        /// </summary>
        private static void TryParseRecompileErrorStringWrapper(VPCompilerImportParseArguments arg)
        {
            // With no compiler errors the existing ImportErrors value is left unchanged and no
            // array is created.
            if (arg.CompilerErrors.Count <= 0) return;

            arg.ImportErrors = new VPImportError[arg.CompilerErrors.Count];
            var index = 0;
            foreach (var compilerError in arg.CompilerErrors)
            {
                // The array entry at the current index is filled field by field; index advances
                // once per compiler error, so two errors fill entries 0 and 1.
                arg.ImportErrors[index].Error = compilerError.ErrorNumber;
                arg.ImportErrors[index].Block = compilerError.Block;
                // The description comes from GetTextExplicit on the language manager, looked up by
                // the error number alone.
                arg.ImportErrors[index].ErrorDescription =
                    S7Compiler.Languages.VPS7SystemCompilerLanguageManager.Instance.GetTextExplicit(
                        compilerError.ErrorNumber);
                index++;
            }
        }

        #endregion
    }
}
