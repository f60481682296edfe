using System;

namespace EcEniEngine
{
  #region ECmdId
  /// <summary>
  /// Command identifier
  /// </summary>
  public enum ECmdId
  {
    EUndefined = 0,
    EPdLogical = 1,
    EPdFixed = 2,
    EDcRecvTime = 3,
    EDcSystemTime1 = 4,
    EDcSystemTime2 = 5,
    EDcSystemTimeDifference = 6,
    EAlStatus = 7,
    EMboxState = 8,
    ETraceData = 9
  }
  #endregion
  #region EcVersionCheckType
  /// <summary>
  /// Type of slave revision check
  /// </summary>
  internal enum EcVersionCheckType
  {
    /// <summary>
    /// No check
    /// </summary>
    ENone = 0,
    /// <summary>
    /// Check objects for equality with expected versions of slave
    /// </summary>
    EEq = 1,
    /// <summary>
    /// Check low word for equality with expected version of slave
    /// </summary>
    ELwEq = 2,
    /// <summary>
    /// Check high word for equality with expected version of slave
    /// </summary>
    EHwEq = 3,
    /// <summary>
    /// Check object for equality with expected version of slave
    /// or the expected version is greater or equal.
    /// </summary>
    EEqOrG = 4,
    /// <summary>
    /// Check low word for equality with expected versionof slave or the
    /// expected low word version is greater or equal.
    /// </summary>
    ELwEqHwEqOrG = 5,
    /// <summary>
    /// Check high word for equality with expected version of slave
    /// or the expected high word version is greater or equal.
    /// </summary>
    EHwEqLwEqOrG = 6
  }
  #endregion
  #region EcStandardVpPelnoliaProductType
  /// <summary>
  /// Pelnolia product line type
  /// </summary>
  public enum EVPPelnoliaProductType
  {
    None = 0,
    EtherCATManager = 1,
    Speed7Studio = 2,
    /// <summary>
    /// Names used by the data IO of the framework plug-in for the same products.
    /// </summary>
    NotDefined = None,
    Ecm = EtherCATManager,
    S7Framework = Speed7Studio
  }
  #endregion
  #region EEoeFrameType
  public enum EEoeFrameType
  {
    /// <summary>
    /// The values are not contiguous: 3 is absent, so a cast from a raw 3 yields an undefined
    /// member rather than EUnknown.
    /// </summary>
    EUnknown = -1,
    EFragmentRequest = 0,
    ETimestampResponse = 1,
    EIpParameterRequest = 2,
    ESetMacAddressFilterRequest = 4
  }
  #endregion
  #region EcRequiresType
  /// <summary>
  /// Hardware type for Master requirements
  /// </summary>
  public enum EcRequiresType
  {
    EUndefined = 0,
    EFrame = 1,
    ECycle = 2
  }
  #endregion
  #region EcStateType
  /// <summary>
  /// Enum representing commmand type
  /// </summary>
  public enum EcStateType
  {
    /// <summary>
    /// EUnknown is 4, above the four real states, so a numeric comparison such as state &gt;= EOp
    /// also matches it.
    /// </summary>
    EInit = 0,
    EPreop = 1,
    ESafeop = 2,
    EOp = 3,
    EUnknown = 4
  }
  #endregion
  #region EcMboxStateModeType
  /// <summary>
  /// Enum representing mbox state mode type
  /// Mailbox state either via read polling (SyncManger, read) or
  /// via interrupt polling (AL_Event, DIRQ)
  /// </summary>
  public enum EcMboxStateModeType
  {
    EMboxState = 0,
    EPolling = 1,
    /// <summary>
    /// The mailbox state is read cyclically (same as EMboxState).
    /// </summary>
    ECyclic = EMboxState
  }
  #endregion
  #region EcFmmuType
  /// <summary>
  /// Enum representing fmmu type configuration
  /// </summary>
  public enum EcFmmuType
  {
    EUndefined = 0,
    EOutputs = 1,
    EInputs = 2,
    EMboxstate = 3
  }
  #endregion
  #region EcSyncManagerType
  /// <summary>
  /// Enum representing SyncManager type configuration
  /// </summary>
  public enum EcSyncManagerType
  {
    EUndefined = 0,
    EMboxOut = 1,
    EMboxIn = 2,
    EOutputs = 3,
    EInputs = 4
  }
  #endregion
  #region EcPdoType
  /// <summary>
  /// Enum representing SyncManager PDO type in Enistream
  /// </summary>
  public enum EcPdoType
  {
    EInput = 0,
    EOutput = 1,
    EBoth = 2,
    ESafetyParaMapping = 3
  }
  #endregion
  #region EcSoeOpCode
  /// <summary>
  /// SoE opcode
  /// </summary>
  public enum EcSoeOpCode : byte
  {
    /// <summary>
    /// Backed by byte so it can be written directly as a single protocol byte.
    /// </summary>
    EReadReq = 1,
    EReadRsp = 2,
    EWriteReq = 3,
    EWriteRsp = 4
  }
  #endregion
  #region EcSoeAttrDataEncoding
  /// <summary>
  /// Dataypy encoding type
  /// </summary>
  internal enum EcSoeAttrDataEncoding : byte
  {
    EUnknown = 0,
    E16BitFix = 1,
    E32BitFix = 2,
    E64BitFix = 3,
    E8BitVar = 4,
    E16BitVar = 5,
    E32BitVar = 6,
    E64BitVar = 7
  }
  #endregion
  #region EcSoeAttrDisplayFormat
  /// <summary>
  /// Datatype and display format
  /// </summary>
  internal enum EcSoeAttrDisplayFormat : byte
  {
    /// <summary>
    /// Declared first but valued 7, so the members are not in numeric order; code that casts a raw
    /// field value gets EUnknown only for 7.
    /// </summary>
    EUnknown = 7,
    EBin = 0,
    EUintDec = 1,
    EIntDec = 2,
    EUintHex = 3,
    EString = 4,
    EIdn = 5,
    EFloat = 6
  }
  #endregion
  #region EcStandardIdn
  /// <summary>
  /// Standard SoE IDNs
  /// </summary>
  internal enum EcStandardIdn : ushort
  {
    ENcCycleTime = 1,
    ECommCycleTime = 2,
    ETelegramType = 15,
    EAt = 16,
    EMdt = 24,
    EMasterControlWord = 134,
    EDriveStatusWord = 135
  }
  #endregion
  #region EcSoeAttributeMask
  /// <summary>
  /// SoE Attribute mask bit values
  /// </summary>
  [Flags()]
  internal enum EcSoeAttributeMask : uint
  {
    /// <summary>
    /// Bits 0 to 15; a masked value needs no shift. Overlaps no other member, so each field can be
    /// isolated with a single AND.
    /// </summary>
    EConversionFactor = 0x0000ffff,
    /// <summary>
    /// Bits 16 to 18; shift right by 16 after masking to get an EcSoeAttrDataEncoding value, e.g.
    /// 0x00020000 gives 2, E32BitFix.
    /// </summary>
    EDataEncoding = 0x00070000,
    /// <summary>
    /// Single bit 19, between the encoding and display format fields.
    /// </summary>
    EProcedureCommand = 0x00080000,
    /// <summary>
    /// Bits 20 to 22; shift right by 20 after masking to get an EcSoeAttrDisplayFormat value, e.g.
    /// 0x00400000 gives 4, EString.
    /// </summary>
    EDataTypeAndDisplayFormat = 0x00700000,
    /// <summary>
    /// Bits 24 to 27; shift right by 24 after masking, giving 0 to 15.
    /// </summary>
    EDecimalPoint = 0x0f000000,
    /// <summary>
    /// Bits 28 to 30 are single write-protect flags and may be set together.
    /// </summary>
    EWriteProtectCp2 = 0x10000000,
    EWriteProtectCp3 = 0x20000000,
    EWriteProtectCp4 = 0x40000000
  }
  #endregion
  #region EcEscReg
  /// <summary>
  /// ESC register addresses
  /// </summary>
  internal enum EcEscReg : ushort
  {
    EAlControl = 0x120,
    EAlStatus = 0x130,
    EAlStatusCode = 0x134,
  }
  #endregion
  #region EcPdoEntrySwapDataType
  /// <summary>
  /// Datatypes that requires bit-swapping
  /// </summary>
  internal enum EcPdoEntrySwapDataType
  {
    ENoSwap = 0,
    ESwapHbLb = 1,
    ESwapHwLw = 2,
    ESwapBoth = 3,
  }
  #endregion
  #region EcSoeElementFlags
  /// <summary>
  /// SoE element flags
  /// </summary>
  [Flags()]
  public enum EcSoeElementFlags : byte
  {
    EDataState = 0x01,
    EName = 0x02,
    EAttribute = 0x04,
    EUnit = 0x08,
    EMin = 0x10,
    EMax = 0x20,
    EValue = 0x40,
    EDefaultValue = 0x80
  }
  #endregion
  #region EcTreeviewType
  /// <summary>
  /// Type of Xml node
  /// </summary>
  public enum EcTreeviewType
  {
    ESlotgroup = 0,
    ESlot = 1,
    EPdo = 2
  }
  #endregion
  #region EcEniPortPhysics
  /// <summary>
  /// Physical port type
  /// </summary>
  public enum EcEniPortPhysics
  {
    EUnused = 0,
    EEbus = 1,
    EEthernet = 2,
    EBackplane = 3,
    EHotConnect = 4
  }
  #endregion
  #region EcEniPort
  public enum EcEniPort
  {
    /// <summary>
    /// Values are not contiguous: A to D are 10 to 13 and backplane is 187, so they cannot index an
    /// array directly.
    /// </summary>
    EPortUndef = -1,
    EPortA = 10,
    EPortB = 11,
    EPortC = 12,
    EPortD = 13,
    EPortBackplane = 187,
  }
  #endregion
  #region EcEniPortIdx
  /// <summary>
  /// v1.10 array index of supported Ports.
  /// Array has fix order: first phyics (logically first in scan order)
  /// than backplane. Summarize ports with same physic.
  /// </summary>
  internal enum EcEniPortIdx
  {
    /// <summary>
    /// Used as array indices, so the values must stay 0, 1, 2 with no gaps; note the order is D, B,
    /// C rather than alphabetical.
    /// </summary>
    EPortDIdx = 0,
    EPortBIdx = 1,
    EPortCIdx = 2
  }
  #endregion
  #region EcEniPortNumber
  /// <summary>
  /// Se '/...ml-instance/p:Lan9252MdbSegmentPorts'
  /// 
  /// Required for common memory access
  /// (e.g. additional ports)
  /// </summary>
  internal enum EcPortNumber
  {
    /// <summary>
    /// Starts at 1 for port A, unlike EcEniPort where A is 10; do not cast one enum to the other.
    /// </summary>
    EPortUndef = 0,
    EPortA = 1,
    EPortB = 2,
    EPortC = 3,
    EPortD = 4
  }
  #endregion
  #region EcTransitionType
  /// <summary>
  /// State transition type for mailbox accessing
  /// </summary>
  public enum EcTransitionType
  {
    EUndef = 0,
    EIp = 1,
    EPs = 2,
    EPi = 3,
    ESp = 4,
    ESo = 5,
    ESi = 6,
    EOs = 7,
    EOp = 8,
    EOi = 9,
    EIb = 10,
    EBi = 11,
    EIi = 12,
    EPp = 13,
    ESs = 14
  }
  #endregion
  #region EcEniEngineCode
  /// <summary>
  /// Res Codes
  /// </summary>
  public enum EcEniEngineCode
  {
    /// <summary>
    /// Codes are grouped by hundreds: 100s status, 200s info, 300s warning, 400s error. Each
    /// group's base value marks its start, so severity can be taken from the value divided by 100.
    /// </summary>
    EDebug = 0,
    EStatBase = 100,
    EStatUpdateDependenciesStarted = 101,
    EStatUpdateDependenciesStopped = 102,
    EStatEniErrorsOccurred = 103,
    EInfBase = 200,
    EInfEniErrorsSolved = 201,
    EInfUnableToHandleCoeOdObject = 202,
    EInfDatatypeNotFound = 203,
    EInfDuplicateEsiDeviceFound = 204,
    EWrnBase = 300,
    EWrnProcessingExtModuleFailed = 301,
    EWrnAddingEsiFileFailed = 302,
    EWrnDeletingEsiFileFailed = 303,
    EWrnExportingEsiFileFailed = 304,
    EWrnDuplicateOdObj = 305,
    EWrnAddingEsiReferenceFailed = 306,
    EWrnDcOversamplingNotSupported = 307,
    EWrnEsiDeviceGroupNotFound = 308,
    EWrnParsingEsiFileFailed = 309,
    EWrnDuplicateEsiDeviceInEsiFound = 310,
    EWrnEniImportCheckSettings = 311,
    EWrnCoeOdDatatypeIsNotDeclared = 312,
    EWrnCoeOdBaseTypeNameIsNotDeclared = 313,
    EWrnEniImportCheckSlaves = 314,
    EWrnInSyncMgrNotDef = 315,
    EWrnOutSyncMgrNotDef = 316,
    EWrnParsingExtModuleFailed = 317,
    EWrnMaxSyncManagerSize = 318,
    EWrnMinSyncManagerSize = 319,
    /// <summary>
    /// New error codes go after 427; inserting in the middle would shift no values, but reusing a
    /// number would merge two errors.
    /// </summary>
    EErrBase = 400,
    EErrFileNotFound = 401,
    EErrWritingEniFileFailed = 402,
    EErrNoMailboxInSyncMgrConfigured = 403,
    EErrNoMailboxOutSyncMgrConfigured = 404,
    EErrCreateAlignPdoUndefInSyncMgr = 405,
    EErrCreateAlignPdoUndefOutSyncMgr = 406,
    EErrMailBoxInSyncMgrNotDef = 407,
    EErrSyncMgrIdxOfFmmuIsOutOfBounds = 408,
    EErrInvalidSyncMgrConfig = 409,
    EErrProcessingXMLSchemaFailed = 410,
    EErrCompilingXMLSchemaFailed = 411,
    EErrReadingEsiFileFailed = 412,
    EErrLoadingEsiFileCacheFailed = 413,
    EErrReadingEsiDirectoryFailed = 414,
    EErrEvalVersionExpired = 415,
    EErrRestrictedVersionWithoutEniExport = 416,
    EErrOverlappingOffsets = 417,
    EErrMasterHasNoDcSupport = 418,
    EErrParsingEniFileFailed = 419,
    EErrLrwActivatedForSlaveOfGroup = 420,
    EErrSlaveCfgData = 421,
    EErrNoEsiEntryFoundInCache = 422,
    EErrSlavesWithSamePhyAddressFound = 423,
    EErrVariableWithSameNameFound = 424,
    EErrSlavesWithSameNameFound = 425,
    EErrCopySlaveFailed = 426,
    EErrSlavesWithSameStationAliasAddressFound = 427
  }
  #endregion
  #region EcEniCoeOdAccessFlags
  public enum EcEniCoeOdAccessFlags
  {
    ENoAccess = 0,
    EReadOnly = 1,
    EWriteOnly = 2,
    EReadWrite = 3
  }
  #endregion
  #region EcEniSoeOdAccessFlags
  public enum EcEniSoeOdAccessFlags
  {
    ENoAccess = 0,
    EReadOnly = 1,
    EWriteOnly = 2,
    EReadWrite = 3
  }
  #endregion
  #region EcEniCoeOdDataType
  public enum EcEniCoeOdDataType
  {
    EUnknown = 0,
    ENoEntry = 1,
    EBoolean = 2,
    EBit = 3,
    EByte = 4,
    EWord = 5,
    EDword = 6,
    EBit1 = 7,
    EBit2 = 8,
    EBit3 = 9,
    EBit4 = 10,
    EBit5 = 11,
    EBit6 = 12,
    EBit7 = 13,
    EBit8 = 14,
    EBitArr8 = 15,
    EBitArr16 = 16,
    EBitArr32 = 17,
    EInteger8 = 18,
    EInteger16 = 19,
    EInteger24 = 20,
    EInteger32 = 21,
    EInteger40 = 22,
    EInteger48 = 23,
    EInteger56 = 24,
    EInteger64 = 25,
    EUnsigned8 = 26,
    EUnsigned16 = 27,
    EUnsigned24 = 28,
    EUnsigned32 = 29,
    EUnsigned40 = 30,
    EUnsigned48 = 31,
    EUnsigned56 = 32,
    /// <summary>
    /// From here on this enum and EcEniSoeOdDataType diverge: the SoE enum has no time types, so
    /// the same name has a different value, e.g. EReal32 is 36 here and 34 there. Convert between
    /// the two by name, not by casting.
    /// </summary>
    ETimeOfDay = 33,
    ETimeDifference = 34,
    EUnsigned64 = 35,
    EReal32 = 36,
    EReal64 = 37,
    EVisibleString = 38,
    EOctetString = 39,
    EUnicodeString = 40,
    EArrayOfInteger16 = 41,
    EArrayOfInteger8 = 42,
    EArrayOfInteger32 = 43,
    EArrayOfUnsigned32 = 44,
    /// <summary>
    /// Data of the entry is kept as raw bytes only.
    /// </summary>
    RawDataType = 45,
    /// <summary>
    /// The type is an enum type of the dictionary; its constants are read separately.
    /// </summary>
    EnumDataType = 46
  }
  #endregion
  #region EcEniSoeOdDataType
  public enum EcEniSoeOdDataType
  {
    EUnknown = 0,
    ENoEntry = 1,
    EBoolean = 2,
    EBit = 3,
    EByte = 4,
    EWord = 5,
    EDword = 6,
    EBit1 = 7,
    EBit2 = 8,
    EBit3 = 9,
    EBit4 = 10,
    EBit5 = 11,
    EBit6 = 12,
    EBit7 = 13,
    EBit8 = 14,
    EBitArr8 = 15,
    EBitArr16 = 16,
    EBitArr32 = 17,
    EInteger8 = 18,
    EInteger16 = 19,
    EInteger24 = 20,
    EInteger32 = 21,
    EInteger40 = 22,
    EInteger48 = 23,
    EInteger56 = 24,
    EInteger64 = 25,
    EUnsigned8 = 26,
    EUnsigned16 = 27,
    EUnsigned24 = 28,
    EUnsigned32 = 29,
    EUnsigned40 = 30,
    EUnsigned48 = 31,
    EUnsigned56 = 32,
    /// <summary>
    /// Two less than the matching CoE member from here on, because ETimeOfDay and ETimeDifference
    /// are absent.
    /// </summary>
    EUnsigned64 = 33,
    EReal32 = 34,
    EReal64 = 35,
    EVisibleString = 36,
    EOctetString = 37,
    EUnicodeString = 38,
    EArrayOfInteger16 = 39,
    EArrayOfInteger8 = 40,
    EArrayOfInteger32 = 41,
    EArrayOfUnsigned32 = 42
  }
  #endregion
  #region EcEniCoeOdEthercatState
  public enum EcEniCoeOdEthercatState
  {
    /// <summary>
    /// Starts at 0 for preop, whereas EcStateType.EPreop is 1; the two do not cast directly.
    /// </summary>
    EPreop = 0,
    ESafeop = 1,
    EOp = 2
  }
  #endregion
  #region EcEniSoeOdEthercatState
  public enum EcEniSoeOdEthercatState
  {
    EPreop = 0,
    ESafeop = 1,
    EOp = 2
  }
  #endregion
  #region EcProcessDataCommandType
  /// <summary>
  /// EtherCAT Frame-types for cpu process data command (LRD, LWR, LRW) 
  ///  or peripheral process data command (FPWR, FPRD, NOP)
  /// </summary>
  public enum EcProcessDataCommandType
  {
    ENone = 0,
    ELrw = 1,
    ELwr = 2,
    ELrd = 3,
    EFpwr = 4,
    EFprd = 5
  }
  #endregion
  #region EcCommandType
  /// <summary>
  /// Possible ehtercat commands
  /// </summary>
  public enum EcCommandType
  {
    ENop = 0,
    EAprd = 1,
    EApwr = 2,
    EAprw = 3,
    EFprd = 4,
    EFpwr = 5,
    EFprw = 6,
    EBrd = 7,
    EBwr = 8,
    EBrw = 9,
    ELrd = 10,
    ELwr = 11,
    ELrw = 12,
    EArmw = 13,
    EFrmw = 14
  }
  #endregion
  #region EcInfoProfileId
  /// <summary>
  /// Profile IDs
  /// </summary>
  public enum EcInfoProfileId
  {
    /// <summary>
    /// Members have no explicit values, so they are numbered in declaration order from 0;
    /// reordering changes any stored numbers.
    /// </summary>
    ENoProfile,
    ECia402,
    EMdp5001,
  }
  #endregion
  #region EcInfoOdCategory
  /// <summary>
  /// Implicit values from 0 in declaration order; reordering changes stored numbers.
  /// </summary>
  public enum EcInfoOdCategory { EOptional, EMandatory, EConditional }
  #endregion
  #region EcInfoOdPdoMapping
  public enum EcInfoOdPdoMapping { ENone, ETxPdo, ERxPdo, ETxOrRxPdo }
  #endregion
  #region EcInfoOdAccessRestrictions
  public enum EcInfoOdAccessRestrictions
  {
    /// <summary>
    /// Implicit values from 0; each member names the set of states in which access is allowed, not
    /// a single state.
    /// </summary>
    ENoRestrictions,
    EPreOp,
    EPreOpSafeOp,
    EPreOpOp,
    ESafeOp,
    ESafeOpOp,
    EOp
  }
  #endregion
  #region EcInfoOdAccessFlags
  public enum EcInfoOdAccessFlags { ERo, ERw, EWo }
  #endregion
}
