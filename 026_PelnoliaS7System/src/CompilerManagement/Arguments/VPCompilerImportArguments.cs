/*
 * Arguments for three import steps: reading a symbol table for one station, reading station
 * information for a project, and parsing blocks. Each step chooses the SimaticImport compiler when
 * its owner item is an IVPS7Project and LibraryImport otherwise. Each sends progress text to the
 * caller's callback, or to its own TraceMessages list when no callback is given. The parse
 * arguments build on the station arguments through the constructor that sets the Parse action.
 * They add a block manager and a block-count callback, and format collected import errors as text
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.CompilerManagement.Interface;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects;


namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    /// <summary>
    /// Symbol-table import for one station, written to TargetFile, with the action set to
    /// ReadSymbolInfo.
    /// </summary>
    public class VPCompilerImportSymbolicArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public int StationNumber { get; private set; }
        public string TargetFile { get; private set; }
        public string NameOfTables { get; set; }
        public Action<string> CallbackImportMessage { get; private set; }
        public VPItem CompilerOwner { get; private set; }
        public IVPSimaticImportService SimaticImportService { get; private set; }

        /// <summary>
        /// Computed on every read from the current CompilerOwner. A null owner gives LibraryImport.
        /// </summary>
        public EVPS7CompilerType CompilerType
        {
            get
            {
                if (CompilerOwner is IVPS7Project)
                {
                    return EVPS7CompilerType.SimaticImport;
                }

                return EVPS7CompilerType.LibraryImport;
            }
        }

        public IList<string> TraceMessages { get; private set; }

        public VPCompilerImportSymbolicArguments(VPItem compileOwner, int stationNumber, string targetFile, Action<string> callbackMessage, IVPSimaticImportService simaticImportService)
            : base(null, EVPCompilerAction.ReadSymbolInfo)
        {
            CompilerOwner = compileOwner;
            SimaticImportService = simaticImportService;
            Initialize(stationNumber, targetFile, callbackMessage);
        }

        private void Initialize(int stationNumber, string targetFile, Action<string> callbackMessage)
        {
            StationNumber = stationNumber;
            TargetFile = targetFile;
            TraceMessages = new List<string>();
            // A null callbackMessage routes messages to InternalTraceOut, which stores them in
            // TraceMessages. With a caller callback, InternalTraceOut is not used.
            CallbackImportMessage = callbackMessage ?? InternalTraceOut;
        }

        private void InternalTraceOut(string msg)
        {
            // Null and empty messages are dropped, so TraceMessages holds only non-empty text.
            if (!string.IsNullOrEmpty(msg))
            {
                TraceMessages.Add(msg);
            }
        }
    }

    /// <summary>
    /// Uses the base constructor that sets the Parse action and an empty project name and passes no
    /// station-info callback.
    /// </summary>
    public class VPCompilerImportParseArguments : VPCompilerImportStationArguments
    {
        public int StationNumber { get; set; }
        public Action<int> CallbackBlockCount { get; private set; }
        public IVPImportBlockManager BlockManager { get; private set; }
        public VPImportError[] ImportErrors { get; set; }
        public bool HasImportErrors
        {
            // False for both a null array and an empty one.
            get { return ImportErrors != null && ImportErrors.Length > 0; }
        }


        public VPCompilerImportParseArguments(VPItem compileOwner, IVPImportBlockManager blockManager, int stationNumber, Action<string> callbackMessage, Action<int> callbackBlockCount, IVPSimaticImportService simaticImportService)
            : base(compileOwner, callbackMessage, simaticImportService)
        {
            BlockManager = blockManager;
            StationNumber = stationNumber;
            CallbackBlockCount = callbackBlockCount;
        }

        /// <summary>
        /// Builds its lines only from ImportErrors and does not call the base method. With no
        /// errors it returns an empty array, not null.
        /// </summary>
        public override string[] ExtractErrorMessageStream()
        {
            var collectedErrors = new List<string>();

            if (HasImportErrors)
            {
                // PadRight(10) lines the block names up in a column. "OB1" gets seven trailing
                // spaces before ": description [error]". Names longer than ten characters are kept
                // whole.
                collectedErrors.AddRange(ImportErrors.Select(compileError => $"{compileError.Block.PadRight(10)}: {compileError.ErrorDescription} [{compileError.Error}]"));
            }

            return collectedErrors.ToArray();
        }
    }

    /// <summary>
    /// Station-level import arguments and also the base of the parse arguments. The constructor
    /// used decides whether the action is ReadStationInfo or Parse.
    /// </summary>
    public class VPCompilerImportStationArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public int StationCount { get; set; }
        public string ProjectName { get; set; }
        public Action<string> CallbackImportMessage { get; private set; }
        public Action<SVPSimaticImportStationInfo> CallbackStationInfo { get; private set; }
        public VPItem CompilerOwner { get; private set; }
        public IVPSimaticImportService SimaticImportService { get; set; }

        public EVPS7CompilerType CompilerType
        {
            get
            {
                if (CompilerOwner is IVPS7Project)
                {
                    return EVPS7CompilerType.SimaticImport;
                }

                return EVPS7CompilerType.LibraryImport;
            }
        }

        public IList<string> TraceMessages { get; private set; }

        /// <summary>
        /// Reading station information for the named project. Station data is handed out through
        /// callbackStationInfo as SVPSimaticImportStationInfo values.
        /// </summary>
        public VPCompilerImportStationArguments(VPItem compileOwner, string projectName, Action<SVPSimaticImportStationInfo> callbackStationInfo, Action<string> callbackMessage, IVPSimaticImportService simaticImportService)
            : base(null, EVPCompilerAction.ReadStationInfo)
        {
            CompilerOwner = compileOwner;
            Initialize(projectName, callbackStationInfo, callbackMessage, simaticImportService);
        }

        /// <summary>
        /// Parse-mode constructor. ProjectName becomes empty and CallbackStationInfo stays null.
        /// </summary>
        public VPCompilerImportStationArguments(VPItem compileOwner, Action<string> callbackMessage, IVPSimaticImportService simaticImportService)
            : base(null, EVPCompilerAction.Parse)
        {
            CompilerOwner = compileOwner;
            Initialize(string.Empty, null, callbackMessage, simaticImportService);
        }

        private void Initialize(string projectName, Action<SVPSimaticImportStationInfo> callbackStationInfo, Action<string> callbackMessage, IVPSimaticImportService simaticImportService)
        {
            ProjectName = projectName;
            TraceMessages = new List<string>();

            // The station-info callback has no fallback, so CallbackStationInfo can be null and
            // users must check it.
            if (callbackStationInfo != null)
            {
                CallbackStationInfo = callbackStationInfo;
            }

            CallbackImportMessage = callbackMessage ?? InternalTraceOut;

            SimaticImportService = simaticImportService;
        }

        private void InternalTraceOut(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                TraceMessages.Add(msg);
            }
        }
    }
}
