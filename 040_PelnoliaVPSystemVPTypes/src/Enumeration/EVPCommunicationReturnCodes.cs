/*
 * Int result codes for communication actions, with RCNoError as 0. The codes are listed in runs by
 * value: from 0x1 to 0x9FF the third hex digit from the right marks the run, such as 0x4xx for
 * names about values; above that come runs at 0x1000, 0x2000 and 0x3000, and a separate set from
 * 0xD042 up.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Int-based, so a code can be stored or passed as a plain int and cast back.
    /// </summary>
    public enum EVPCommunicationReturnCodes
    {
        /// <summary>
        /// 0 is the default of an int-based enum, so an unset code reads as no error.
        /// </summary>
        RCNoError = 0x00000000,
        /// <summary>
        /// The first run, 0x1 to 0x6, holds general link faults such as a wrong CRC or address.
        /// </summary>
        RCUnknownOption = 0x00000001,
        RCWrongCrc = 0x00000002,
        RCWrongAddress = 0x00000003,
        RCCommunicationObjectFaulted = 0x00000004,
        RCEndpointNotFound = 0x00000005,
        RCUnkownGateWayError = 0x00000006,

        /// <summary>
        /// 0x100 run: missing access rights, for files then values, each in write, read, delete
        /// order.
        /// </summary>
        RCNoAccessToWriteFile = 0x00000100,
        RCNoAccessToReadFile = 0x00000101,
        RCNoAccessToDeleteFile = 0x00000102,
        RCNoAccessToWriteValue = 0x00000103,
        RCNoAccessToReadValue = 0x00000104,
        RCNoAccessToDeleteValue = 0x00000105,

        /// <summary>
        /// 0x200 run: memory shortage and an unknown save target or place.
        /// </summary>
        RCNotEnoughMemoryForAction = 0x00000200,
        RCNotEnoughMemoryOnTargetDevice = 0x00000201,
        RCUnknownSaveTarget = 0x00000202,
        RCUnknownSavePlace = 0x00000203,

        /// <summary>
        /// 0x300 run: file and block transfer faults; RCCouldNotDeleteBlock here is 0x305, a
        /// different value from RCDeleteBlockError at 0x673, so a check for one misses the other.
        /// </summary>
        RCFileNotExists = 0x00000300,
        RCWrongFileName = 0x00000301,
        RCFileAllreadyExists = 0x00000302,
        RCCouldNotReadBlock = 0x00000303,
        RCCouldNotWriteBlock = 0x00000304,
        RCCouldNotDeleteBlock = 0x00000305,
        RCBufferTooSmall = 0x00000306,
        RCWrongBlockType = 0x00000307,
        RCFileDataIsEmpty = 0x00000308,
        RCFileNumberOutOfBounds = 0x00000309,

        /// <summary>
        /// 0x400 run: value faults. RCValueReadError (0x40C) and RCReadValueError (0x605) have near
        /// names but different values.
        /// </summary>
        RCValueNotExists = 0x00000400,
        RCValueTooLarge = 0x00000401,
        RCValueTooSmall = 0x00000402,
        RCWrongValueContent = 0x00000403,
        RCWrongValueCount = 0x00000404,
        RCWrongAreaSpecification = 0x00000405,
        RCValueWriteProtected = 0x00000406,
        RCValueNotEditable = 0x00000407,
        RCIndexError = 0x00000408,
        RCValueError = 0x00000409,
        RCValueWasNotInList = 0x0000040A,
        RCDeleteValueError = 0x0000040B,
        RCValueReadError = 0x0000040C,

        /// <summary>
        /// 0x500 run: unknown commands and too few parameters.
        /// </summary>
        RCCommandNotExists = 0x00000500,
        RCNotEnoughCommandParameter = 0x00000501,

        /// <summary>
        /// The largest run, 0x600 to 0x6B0, covers device and PLC actions: opening and closing the
        /// line, sockets, passwords, block and file transfer, FTP, monitoring, reading device data
        /// and loading blocks.
        /// </summary>
        RCTargetDevciceAllreadyAllocated = 0x00000600,
        RCTargetDeviceNotReachable = 0x00000601,
        RCCommunicationCloseError = 0x00000602,
        RCCommunicationOpenError = 0x00000603,
        RCWriteValueError = 0x00000604,
        RCReadValueError = 0x00000605,
        RCWriteFileError = 0x00000606,
        RCReadFileError = 0x00000607,
        RCCommunicationLineAllreadyInUse = 0x00000608,
        /// <summary>
        /// RCCheckPlcStateError, RCPlcInRun, RCCouldNotStopPlc and RCActionNotAvailableInRun
        /// (0x659) are distinct codes spread across this run.
        /// </summary>
        RCCheckPlcStateError = 0x00000609,
        RCNoPorts = 0x0000060A,
        RCPlcInRun = 0x0000060B,
        RCGetFileListError = 0x0000060C,
        RCGetMpiListError = 0x0000060D,
        RCHandleAllreadyUsed = 0x0000060E,
        RCDeleteFileError = 0x0000060F,
        RCCouldNotStopPlc = 0x00000610,
        RCCouldNotRestartPlc = 0x00000611,
        RCCouldNotCopyRamToRom = 0x00000612,
        RCGetRealFromError = 0x00000613,
        RCGetSystemValuesError = 0x00000614,
        RCGetLevelOfProtectionError = 0x00000615,
        RCGetPlcOrderNrError = 0x00000616,
        RCCheckIdentDataError = 0x00000617,
        RCGetIdentDataError = 0x00000618,
        RCCheckPasswordRequiredError = 0x00000619,
        RCSendPasswordError = 0x0000061A,
        RCGetErrorLedsError = 0x0000061B,
        RCGetDBCountError = 0x0000061C,
        RCGetDBListError = 0x0000061D,
        RCGetDBLengthError = 0x0000061E,
        /// <summary>
        /// Lowercase hex digits, as in 0x61f, give the same number as uppercase ones; the run goes
        /// on with 0x620.
        /// </summary>
        RCCmdNotAllowed = 0x0000061f,
        RCDataOfDBNotRead = 0x00000620,
        RCPlcStopWhileStatusmode = 0x00000621,
        RCMemoryCouldNotAllocated = 0x00000622,
        RCCommunicationError = 0x00000623,
        RCWrongTransferParameter = 0x00000624,
        RCCheckInfoDataError = 0x00000625,
        RCOpenInterfaceError = 0x00000626,
        RCCloseInterfaceError = 0x00000627,
        RCScanDeviceError = 0x00000628,
        RCBlockTooBigForBuffer = 0x00000629,
        RCCheckNetlinkDataError = 0x0000062A,
        RCCreateWinSocketError = 0x0000062B,
        RCBindingWinSocketError = 0x0000062C,
        RCSetWinSocketNonBlockingError = 0x0000062D,
        RCConnectWinSocketError = 0x0000062E,
        RCSetSockOptWinSocketError = 0x0000062F,
        /// <summary>
        /// RFC 1006 carries ISO transport over TCP; these codes are for sending and reading such
        /// frames and for a device scan where that transport can't be used.
        /// </summary>
        RCSendRfc1006Error = 0x00000630,
        RCReadRfc1006Error = 0x00000631,
        RCScanDeviceRfc1006NotPossible = 0x00000632,
        RCBusError = 0x00000633,
        RCReadNetLinkPeekError = 0x00000634,
        /// <summary>
        /// RCBlockNotExist (0x635), RCBlockNotExistInCpu (0x652), RCBlockNotExistOnAg (0x66B) and
        /// RCBlockNotFound (0xD209) are four separate values; a caller that treats a missing block
        /// alike has to test each.
        /// </summary>
        RCBlockNotExist = 0x00000635,
        RCTranslatePasswordError = 0x00000636,
        RCPasswordTooLong = 0x00000637,
        RCCheckStatusVarDataError = 0x00000638,
        RCStatusOperantNotExist = 0x00000639,
        RCActionAbortedByUser = 0x0000063a,
        RCWriteParaInNetLinkProError = 0x0000063b,
        RCWriteParaInNetLinkProWrongSerial = 0x0000063c,
        RCWriteParaInNetLinkProWrongLength = 0x0000063d,
        RCWriteParaInNetLinkProWrongPassword = 0x0000063e,
        RCParametrizingTimeExpired = 0x0000063f,
        RCWriteParaInNetLinkProIsBusy = 0x00000640,
        RCWriteParaInNetLinkProUdp = 0x00000641,
        RCBusParaNotAutoGenerated = 0x00000642,
        RCWriteNetLinkProError = 0x00000643,
        RCReadNetLinkError = 0x0000ECE4,
        RCTooManyNetLinkInNetwork = 0x00000645,
        RCOperantsCouldNotControled = 0x00000646,
        RCOperantNotAllowed = 0x00000647,
        RCOperantsCouldNotRead = 0x00000648,
        RCBlockTooBig = 0x00000649,
        /// <summary>
        /// Names with Wld appear only in this stretch, 0x64A to 0x65D.
        /// </summary>
        RCWldDataOperationError = 0x0000064A,
        RCBlockNotExistInWld = 0x0000064B,
        RCWldNotExist = 0x0000064C,
        RCBlockAllreadyExistInCpu = 0x0000064D,
        RCDetectBlockError = 0x0000064E,
        RCWriteBlockError = 0x0000064F,
        RCFileNotCorrectWld = 0x00000650,
        RCBlockAllreadyExistInWld = 0x00000651,
        RCBlockNotExistInCpu = 0x00000652,
        RCTooManyDBInWld = 0x00000653,
        RCControlValueError = 0x00000654,
        RCMaxCountInternAnypointerTooHigh = 0x00000655,
        RCSaveStatusInfoError = 0x00000656,
        RCIncorrectSendByteCount = 0x00000657,
        /// <summary>
        /// From here to 0x65B the names speak of actions refused for this CPU or in the current
        /// mode, and of a failed mode switch.
        /// </summary>
        RCServiceNotAvailableForThisCpu = 0x00000658,
        RCActionNotAvailableInRun = 0x00000659,
        RCActionNotAvailableInThisMode = 0x0000065a,
        RCModeSwitchError = 0x0000065b,
        RCSetS71200ModeError = 0x0000065c,
        RCWldAllreadyExist = 0x0000065d,
        RCReadDBFromCpuError = 0x0000065e,
        RCCompressError = 0x0000065F,
        RCActionNotAvailableWithDB = 0x00000660,
        RCWrongHandle = 0x00000661,
        RCMemoryAllocateError = 0x00000662,
        RCDb0NotCorrectBlock = 0x00000663,
        RCUnknownBlockTyp = 0x00000664,
        /// <summary>
        /// Names from 0x665 to 0x676 speak of refusals: partner, address, resources, state,
        /// reservation and protection level.
        /// </summary>
        RCPartnerDenyCommunication = 0x00000665,
        RCAgMemberAddressTooHigh = 0x00000666,
        RCMpiAddressAllreadyTaken = 0x00000667,
        RCAgRessourceLack = 0x00000668,
        RCDeviceRessourceLack = 0x00000669,
        RCActionNotAvailableCauseWrongAgState = 0x0000066a,
        RCBlockNotExistOnAg = 0x0000066b,
        RCAgParameterError = 0x0000066c,
        RCFunctionNotAvailableCauseEquipmentAllreadyReserved = 0x0000066d,
        RCFunctionModeSwitchError = 0x0000066e,
        RCActionNotAvailableCauseWrongProtectionlevel = 0x0000066f,
        RCSecondJobNotAvailable = 0x00000670,
        RCBlockNotAllowedOnAg = 0x00000671,
        RCSdbNotAllowedOnAg = 0x00000672,
        RCDeleteBlockError = 0x00000673,
        RCPgSendBlockWhichNotOnStart = 0x00000674,
        RCFunctionNotAvailableCauseProtectionlevel = 0x00000675,
        RCInfoNotAvailableOnAg = 0x00000676,
        /// <summary>
        /// These FTP codes, 0x677 to 0x67D, differ from the later FTP codes (0x683, 0x69D, 0x6A2,
        /// 0x6A3) only by number; no bit marks a code as FTP.
        /// </summary>
        RCFtpConnectionError = 0x00000677,
        RCFtpWriteFileError = 0x00000678,
        RCFtpGetFileListError = 0x00000679,
        RCFtpReadFileError = 0x0000067A,
        RCFtpCreateFolderError = 0x0000067B,
        RCFtpDeleteFolderError = 0x0000067C,
        RCFtpDeleteFileError = 0x0000067D,
        /// <summary>
        /// Block monitoring has start, update and end codes 0x67E to 0x680, plus 0x681 when another
        /// monitoring is active; RCBlockMonitoringComError (0x69E) and RCBlockMonitoringError
        /// (0x81B) are further distinct codes.
        /// </summary>
        RCStartBlockMonitoringError = 0x0000067E,
        RCUpdateBlockMonitoringError = 0x0000067f,
        RCEndBlockMonitoringError = 0x00000680,
        RCAnotherMonitoringIsActive = 0x00000681,
        RCNoValidIpAddress = 0x00000682,
        RCFtpWrongIpAddress = 0x00000683,
        RCFileInDeviceNotFileToBeWritten = 0x00000684,
        RCGetBlockHeaderError = 0x00000685,
        RCGetMaxNumberOfBlocksError = 0x00000686,
        RCGetOrderNrAndVersionInfoError = 0x00000687,
        RCGetCommunicationDataError = 0x00000688,
        RCGetPlcMemoryDataError = 0x00000689,
        RCGetWorkMemoryTypeError = 0x0000068A,
        RCGetDiagnosticBufferError = 0x0000068B,
        RCGetCycleDataError = 0x0000068C,
        RCGetBStackError = 0x0000068D,
        RCGetUStackError = 0x0000068E,
        RCGetLStackError = 0x0000068F,
        RCGetSupportedObsError = 0x00000690,
        RCSetPlcClockError = 0x00000691,
        RCResetPlcError = 0x00000692,
        RCGetSmDiagInfoError = 0x00000693,
        RCGetSmDiagDataError = 0x00000694,
        RCWrongLogicalAddress = 0x00000695,
        /// <summary>
        /// RCSetPlcClock and RCResetPlc (0x696, 0x697) are separate from RCSetPlcClockError (0x691)
        /// and RCResetPlcError (0x692).
        /// </summary>
        RCSetPlcClock = 0x00000696,
        RCResetPlc = 0x00000697,
        RCBlockInUse = 0x00000698,
        RCCommunicationInitTcpError = 0x00000699,
        RCCommunicationInitFtpError = 0x0000069A,
        RCCommunicationInitMpiError = 0x0000069B,
        RCGetPlcClockError = 0x0000069C,
        RCFtpWriteFileRemoteError = 0x0000069D,
        RCBlockMonitoringComError = 0x0000069E,
        RCGetFileListParseError = 0x0000069F,
        RCGetSzlDataError = 0x000006A0,
        RCSdbNeedCompile = 0x000006A1,
        RCFtpNotLogin = 0x000006A2,
        /// <summary>
        /// The literal carries extra leading zeros but equals 0x6A3, right after RCFtpNotLogin.
        /// </summary>
        RCFtpFileNotFound = 0x00000006A3,
        /// <summary>
        /// The get and load codes follow one block-kind order, OB, FC, FB, DB, SDB, with SFC and
        /// SFB only in the get codes.
        /// </summary>
        RCGetBlocksObError = 0x000006A4,
        RCGetBlocksFcError = 0x000006A5,
        RCGetBlocksFbError = 0x000006A6,
        RCGetBlocksDbError = 0x000006A7,
        RCGetBlocksSdbError = 0x000006A8,
        RCGetBlocksSfcError = 0x000006A9,
        RCGetBlocksSfbError = 0x000006AA,
        RCLoadBlocksObError = 0x000006AB,
        RCLoadBlocksFcError = 0x000006AC,
        RCLoadBlocksFbError = 0x000006AD,
        RCLoadBlocksDbError = 0x000006AE,
        RCLoadBlocksSdbError = 0x000006AF,
        RCDeleteHardwareConfigError  = 0x000006B0,
        /// <summary>
        /// 0x700 run: client sessions and parts of a request telegram found null or wrong, ending
        /// with Profinet name, reset and IP settings.
        /// </summary>
        RCMaxClientsConnected = 0x00000700,
        RCWrongVersion = 0x00000701,
        RCClientNotLogin = 0x00000702,
        RCClientAllreadyLogin = 0x00000703,
        RCAnswerTelegramIsNull = 0x00000704,
        RCTelegramHeaderNull = 0x00000705,
        RCHeaderParameterNull = 0x00000706,
        RCCommandParameterNull = 0x00000707,
        RCValueListNull = 0x00000708,
        RCValueListItemNull = 0x00000709,
        RCFileNameEmpty = 0x0000070A,
        RCConvertFileNameError = 0x0000070B,
        RCWrongCommand = 0x0000070C,
        RCSetProfinetDeviceNameError = 0x0000070D,
        RCProfinetFactoryResetError = 0x0000070E,
        RCSetProfinetIp = 0x0000070F,

        /// <summary>
        /// Written with seven hex digits, this is 0x800, the start of the run for server jobs,
        /// ports and the connection to the server.
        /// </summary>
        RCConnectionToServerLost = 0x0000800,
        RCOpenComportError = 0x00000801,
        RCJobWasNotCyclic = 0x00000802,
        RCJobAllreadyTerminated = 0x00000803,
        RCUnkownJob = 0x00000804,
        RCCommunicationAllreadyEstablished = 0x00000805,
        RCCommunicationNotEstablished = 0x00000806,
        RCServerReconnectPlc = 0x00000807,
        RCCouldNotReconnectPlc = 0x00000808,
        RCWrongComPortNr = 0x00000809,
        RCOpenTcpipError = 0x0000080A,
        RCUnknownServerError = 0x0000080B,
        RCWrongPortInfo = 0x0000080C,
        RCJobIdAllreadyExist = 0x0000080D,
        RCListIsEmpty = 0x0000080E,
        RCValueIsNull = 0x0000080F,
        RCPortNotAvailable = 0x00000810,
        RCProtocolTypeNotAvailable = 0x00000811,
        RCServerRestart = 0x00000812,
        /// <summary>
        /// RCMaxCrcError (0x813) and RCWrongCrc (0x2) are separate codes.
        /// </summary>
        RCMaxCrcError = 0x00000813,
        RCDataStreamNull = 0x00000814,
        RCTelegramHeaderError = 0x00000815,
        RCWrongAdapterId = 0x00000816,
        RCCreateFolderError = 0x00000817,
        RCDeleteFolderError = 0x00000818,
        RCTelegramTransmitError = 0x00000819,
        RCTelegramAnswerError = 0x0000081A,
        RCBlockMonitoringError = 0x0000081B,
        RCClientDeleteCauseInactivity = 0x0000081C,
        RCErrorCountToHigh = 0x0000081D,
        RCOpenNetLinkError = 0x0000081E,
        RCPacketNull = 0x0000081F,
        RCDuplicatedIp = 0x00000820,
        /// <summary>
        /// RCCommunicationErrorNotFixed and RCCommunicationErrorFixed are adjacent numbers, 0x821
        /// and 0x822, not a flag, so the fixed state can't be masked off.
        /// </summary>
        RCCommunicationErrorNotFixed = 0x00000821,
        RCCommunicationErrorFixed = 0x00000822,
        RCNotProfinet = 0x00000823,
        RCConnectionInterrupted = 0x00000824,


        /// <summary>
        /// The 0x900 and 0x1000 runs each hold one code.
        /// </summary>
        RCDatalengthNotCorrect = 0x00000900,

        RCModelIsNull = 0x00001000,

        /// <summary>
        /// 0x2000 run: names that mirror .NET exceptions and null objects, plus device list,
        /// cancel, answer and log-out results.
        /// </summary>
        RCOverflowException = 0x00002000,
        RCNullPointerException = 0x00002001,
        RCIndexOutOfRangeException = 0x00002002,
        RCClientIsNull = 0x00002003,
        RCDeviceIsNull = 0x00002004,
        RCNoValues = 0x00002005,
        RCDeviceNotInList = 0x00002006,
        RCCancelProgress = 0x00002007,
        RCWrongAnswer = 0x00002008,
        RCSetProfinetError = 0x00002009,
        RCForcedLogout = 0x00002010,

        /// <summary>
        /// 0x3000 run: soft PLC setup and TCP data, ending with 0x300a for a Winsock error.
        /// </summary>
        RCSoftPlcNotInstalled = 0x00003000,
        RCCouldNotReadIp = 0x00003001,
        RCCouldNotReadPort = 0x00003002,
        RCTcpInterfaceNotActive = 0x00003003,
        RCCouldNotGetConnectionData = 0x00003004,
        RCCouldNotSetIpAddress = 0x00003005,
        RCReadWriteDataAmountToHigh = 0x00003006,
        RCDataBufferToSmall = 0x00003007,
        RCNumberOfSzlMessagesToHigh = 0x00003008,
        RCFunctionOnlyForTcp = 0x00003009,
        RCWsaError = 0x0000300a,

        /// <summary>
        /// From 0xD042 up lies a separate sparse set on block loading, protection levels,
        /// parameters and SZL reads; the numbers between its members have no names here.
        /// </summary>
        RCUnknownVarID = 0x0000D042,
        RCCodingerrorInDatapart = 0x0000D05F,
        RCCurrentlyNoCyclicRessource = 0x0000D064,
        RCContractCreatedByAnotherFunction = 0x0000D0AE,
        RCSyntaxFailureFunctionsparam = 0x0000D202,
        RCBlockNotFoundInStorageMedium = 0x0000D204,
        RCBlockAlreadyExistRam = 0x0000D205,
        RCBlockAlreadyExistEprom = 0x0000D206,
        RCMaxBlockCountExceeeded = 0x0000D208,
        /// <summary>
        /// RCBlockNotFound (0xD209) and RCBlockNotFound2 (0xD20E) are different values, as are
        /// RCToMuchBlocks and RCToMuchBlocks2, RCCannotCopyOB and RCCannotCopyOB2, and
        /// RCDataFailureBlock and RCDataFailureBlock2; a comparison with one name never matches its
        /// pair.
        /// </summary>
        RCBlockNotFound = 0x0000D209,
        RCToMuchBlocks = 0x0000D20A,
        RCToMuchBlocks2 = 0x0000D20B,
        RCCannotCopyOB = 0x0000D20C,
        RCSDBNotEvaluable = 0x0000D20D,
        RCBlockNotFound2 = 0x0000D20E,
        RCBlockToBig = 0x0000D20F,
        RCInvalidBlockNumber = 0x0000D210,
        RCDefectiveHeaderAttribut = 0x0000D212,
        RCTOMuchSDBs = 0x0000D213,
        RCInvalidUserprogram = 0x0000D216,
        RCInvalidProtectionLevelModuleProperty = 0x0000D217,
        RCDefectiveAttribut = 0x0000D218,
        RCDefectiveBlockLength = 0x0000D219,
        RCDefectiveLocalDataLength = 0x0000D21A,
        RCUnableToCompressModule = 0x0000D21B,
        RCGivenDynamicVolumeNotAllowed = 0x0000D21D,
        RCCannotSetParameterModule = 0x0000D21E,
        RCProhibitedCreationLanguage = 0x0000D220,
        RCInvalidSystemDataConnections = 0x0000D221,
        RCInvalidParameterGlobalDataDefinition = 0x0000D222,
        RCFailureInstanceDB = 0x0000D223,
        RCInvalidParameterScan = 0x0000D224,
        RCInvalidParameterDP = 0x0000D225,
        RCDataFailureBlock = 0x0000D226,
        RCDataFailureBlock2 = 0x0000D230,
        RCCannotCopyOB2 = 0x0000D231,
        RCProhibitedBlockNumber = 0x0000D232,
        RCBlockExistTwice = 0x0000D234,
        RCBlockDefectiveChecksum = 0x0000D235,
        RCBlockNoChecksum = 0x0000D236,
        RCBlockShouldLoadedTwice = 0x0000D237,
        RCBlockIsNoDB = 0x0000D238,
        RCDBIsNoChainedVariant = 0x0000D239,
        RCDBIsDifferent = 0x0000D23A,
        RCBrokenCoordinationRules = 0x0000D240,
        RCFunctionInProtectionLevelNotAllowed = 0x0000D241,
        RCSegmentationFaultEditingFBlocks = 0x0000D242,
        RCUpdateLabelNotMatch = 0x0000D250,
        RCWrongOrder = 0x0000D251,
        RCChecksumFailure = 0x0000D252,
        RCNoExecutableLoader = 0x0000D253,
        RCStorageErrorOS = 0x0000D254,
        RCBlockTranslationFailure = 0x0000D280,
        RCFurtherBlockFunctionActive = 0x0000D2A1,
        RCTriggerOnBlockActive = 0x0000D2A2,
        RCBlockIsNotActivated = 0x0000D2A3,
        RCBlockIsChangedByOtherBlockFunction = 0x0000D2A4,
        RCSaveAndChangeNotAllowedAtSameTime = 0x0000D2A6,
        RCBlockNotProcessed = 0x0000D2A7,
        RCWorkingTestFunctionPreventedCpuParameterized = 0x0000D2A8,
        RCCpuIsNewParameterized = 0x0000D2A9,
        RCModuleIsNewParameterized = 0x0000D2AA,
        RCChangeOfVolumeIsActive = 0x0000D2AB,
        RCRunningActivatingOrder = 0x0000D2AC,
        RCConfigurationInRunThrowFailure = 0x0000D2B0,
        RCVolumeOfTechnologieobjectsIsExceeded = 0x0000D2C0,
        RCSimiliarTechnologieDBAlreadyExists = 0x0000D2C1,
        RCUserprogramLoadingImpossible = 0x0000D2C2,
        RCReadSzlIdUnknown = 0x0000D402,
        RCReadSzlIndexUnknown = 0x0000D406,
        RCInternalSzlError = 0x0000D4FF,
        /// <summary>
        /// RcWrongPassword, 0xD602, is separate from the password codes in the 0x600 run such as
        /// RCSendPasswordError and RCPasswordTooLong.
        /// </summary>
        RcWrongPassword = 0x0000D602,
        /// <summary>
        /// Casting an int that no member holds still gives an enum value; its ToString prints the
        /// number, and Enum.IsDefined returns false for it.
        /// </summary>
        RCNoMoreVarListEntry = 0x0000D805,
    }
}
