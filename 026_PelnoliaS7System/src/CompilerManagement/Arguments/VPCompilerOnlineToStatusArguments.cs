/*
 * Arguments for block monitoring: preparing a status request, and parsing the raw status data into
 * StatusLines. Both target the Monitoring compiler, read their owner from Source and carry the
 * block-status service. The monitoring owner reaches the base only if it is an S7Block and as null
 * otherwise. The parse arguments also turn raw error strings into VPCompilerErrorItem entries
 * carrying line, network and error number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPObjects;
using static Pelnolia.S7System.Extension.Compiler.VPCompilerStringExtension;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;


namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    public class VPCompilerBlockStatusParserArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public Byte[] MonitoringRawData { get; private set; }
        /// <summary>
        /// Stored as given. Nothing ties it to the length of MonitoringRawData, so it may count
        /// fewer bytes than the array holds.
        /// </summary>
        public Int32 MonitoringRawDataLength { get; private set; }
        /// <summary>
        /// Has a public setter and is not created by the constructor, so it stays null until
        /// assigned.
        /// </summary>
        public List<VPBlockStatusInfo> StatusLines { get; set; }
        public EVPS7CompilerType CompilerType { get; set; }
        public VPItem CompilerOwner { get { return Source?.CompilerOwner; } }


        public IVPBlockStatusService BlockStatusService { get; private set; }
        public VPCompilerBlockStatusParserArguments(IVPS7BlockMonitoringOwner source, Byte[] monitoringRawData, int monitoringRawDataLength, IVPBlockStatusService blockStatusService)
            : base(source as S7Block.S7Block, EVPCompilerAction.MonitoringParseData)

        {
            CompilerType = EVPS7CompilerType.Monitoring;
            MonitoringRawData = monitoringRawData;
            MonitoringRawDataLength = monitoringRawDataLength;
            BlockStatusService = blockStatusService;
        }

        public override String[] ExtractErrorMessageStream()
        {
            var collectedErrors = base.ExtractErrorMessageStream();

            foreach (var errorEntry in from rawError in collectedErrors
                                       let syntaxError = rawError.GetIntAfterToken("NwLine=")
                                       let network = rawError.GetIntAfterToken("Nw=")
                                       let errorCode = rawError.GetIntAfterToken("Error=")
                                       select new VPCompilerErrorItem(EVPCompilerAction.MonitoringParseData){ Source = Source, Line = syntaxError ?? 1, Network = network ?? 1, ErrorNumber = errorCode ?? 0 })
            {
                CompilerErrors.Add(errorEntry);
            }

            return collectedErrors;
        }
    }

    public class VPCompilerBlockStatusPrepareArguments : VPCompilerBaseArguments, IVPCompilerTargetArguments
    {
        public IVPBlockMonitoringRequest MonitoringRequestInfo { get; set; }
        public IVPBlockStatusCallingInfo MonitoringCallingInfo { get; set; }
        public Boolean PrepareWithEnvironment { get; set; }
        public UInt16 PrepareWithPduSize { get; set; }
        /// <summary>
        /// True only when the stored length is nonzero. The byte array itself is not checked, so a
        /// nonzero length with a null buffer still counts as available.
        /// </summary>
        public Boolean IsStatusAvailable { get { return MonitoringRawDataBufferLenght != 0u; } }
        public Byte[] MonitoringRawDataBuffer { get; set; }
        public UInt32 MonitoringRawDataBufferLenght { get; set; }

        public EVPS7CompilerType CompilerType { get; set; }
        public VPItem CompilerOwner { get{ return Source?.CompilerOwner; }}
        public IVPBlockStatusService BlockStatusService { get; private set; }

        public VPCompilerBlockStatusPrepareArguments(IVPS7BlockMonitoringOwner source, IVPBlockStatusService blockStatusService)
            : base(source as S7Block.S7Block, EVPCompilerAction.MonitoringPrepare)
        {
            CompilerType = EVPS7CompilerType.Monitoring;
            // PrepareWithPduSize starts at 240 and can be changed by the caller before use.
            // PrepareWithEnvironment and the buffer start at their defaults.
            PrepareWithPduSize = 240;
            BlockStatusService = blockStatusService;
        }
    }
}
