/*
 * Holds the fixed string keys that name the values carried by each communication request and
 * reply. There is one nested struct per message, and reply structs are prefixed Return. Every
 * struct holds only const strings and no instance state, so each one is just a naming scope:
 * SVPCommunicationKeys.Login.PDU_SIZE, for example, compiles to the literal "PduSize". Because
 * const text is copied into every assembly that refers to it at compile time, changing a value
 * here also means rebuilding those assemblies. Many request and reply structs repeat the same
 * text, so their keys compare equal as strings, and editing one breaks that equality unless the
 * partner key is edited too.
 */
using System;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Outer scope for all the key groups. It declares nothing but nested structs, so a default
    /// instance carries no data and the struct is only ever used as a type name.
    /// </summary>
    public struct SVPCommunicationKeys
    {
        /// <summary>
        /// ALIVE_TIMEOUT has the same text, "AliveTimeout", as ReturnGetDeviceStatus.ALIVE_TIMEOUT,
        /// so the two compare equal.
        /// </summary>
        public struct ChangeAliveTimeOut
        {
            public const string ALIVE_TIMEOUT = "AliveTimeout";
        }

        /// <summary>
        /// START_MONITORING_JOB_ID repeats, with identical text, in ReturnCheckMonitoringActive,
        /// where the reply adds BLOCK_NAME, MONITORING_ACTIVE and ORDER_ID.
        /// </summary>
        public struct CheckMonitoringActive
        {
            public const string START_MONITORING_JOB_ID = "StartMonitoringJobId";
        }

        /// <summary>
        /// COMMAND is "Command" here, in SendCommand and in ReturnSendCommand. Since all three are
        /// const strings with equal text, any of them can serve as a switch case label for the
        /// others.
        /// </summary>
        public struct Compress
        {
            public const string COMMAND = "Command";
        }

        /// <summary>
        /// FOLDER_NAME and FOLDER_TYPE share their text with DeleteFolder, ReturnCreateFolder and
        /// ReturnDeleteFolder. FOLDER_OPTIONS appears only in this struct.
        /// </summary>
        public struct CreateFolder
        {
            public const string FOLDER_NAME = "FolderName";
            public const string FOLDER_TYPE = "FolderType";
            public const string FOLDER_OPTIONS = "FolderOptions";
        }

        /// <summary>
        /// The FileType, FileName and FileLocation trio recurs, with identical text, in
        /// GetFileList, ReadFile, WriteFile and their Return structs. The declaration order differs
        /// between structs, but order has no effect on const values.
        /// </summary>
        public struct DeleteFile
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }

        public struct DeleteFolder
        {
            public const string DELETE_ONLY_CONTENT_FROM_FOLDER = "DeleteOnlyContentFromFolder";
            public const string DELETE_FOLDER_ONLY_IF_EMPTY = "DeleteFolderOnlyIfEmpty";
            public const string FOLDER_NAME = "FolderName";
            public const string FOLDER_TYPE = "FolderType";
        }

        /// <summary>
        /// Each of these 17 keys has the same name and the same text in ReadValues. ReadValues adds
        /// four keys of its own: READ_ATTRIBUTE, READ_CYCLIC, READ_DATA_TYPE and READ_TIME_STAMP.
        /// Editing a key in one struct leaves the two sets out of step.
        /// </summary>
        public struct DeleteValuesFromList
        {
            public const string HAS_DISCRET_LIST = "HasDiscretList";
            public const string HAS_VALUE_ID_IDX_BLOCK = "HasValueIdIdxBlock";
            /// <summary>
            /// The four begin keys here, byte, bit, index 3 and index 4, are mirrored by four end
            /// keys that differ only in the "End" suffix of their text.
            /// </summary>
            public const string BYTE_INDEX_BEGIN = "ByteIndexBegin";
            public const string BIT_INDEX_BEGIN = "BitIndexBegin";
            public const string INDEX3_BEGIN = "Index3Begin";
            public const string INDEX4_BEGIN = "Index4Begin";
            public const string BYTE_INDEX_END = "ByteIndexEnd";
            public const string BIT_INDEX_END = "BitIndexEnd";
            public const string INDEX3_END = "Index3End";
            public const string INDEX4_END = "Index4End";
            public const string VALUE_LENGTH = "ValueLength";
            public const string OPERANT = "Operant";
            public const string VALUE_TYPE = "ValueType";
            public const string HASH_CODE = "HashCode";
            /// <summary>
            /// DB_NUMBER is "DBNumber" with both letters upper case. GetDataBlockLength,
            /// ReturnGetDataBlockLength and ReadValues use the same text, and ordinary string
            /// equality in .NET is case-sensitive.
            /// </summary>
            public const string DB_NUMBER = "DBNumber";
            public const string DATA_TYPE = "DataType";
            public const string VALUES = "Values";
        }

        public struct EndBlockMonitoring
        {
            public const string ORDER_ID = "OrderId";
        }

        /// <summary>
        /// IS_CYCLIC is "IsCyclic" here, in GetErrorLeds and in GetProtectionLevel. It is a
        /// different key from ReadValues.READ_CYCLIC and ReturnReadValues.READ_CYCLIC, which use
        /// "ReadCyclic".
        /// </summary>
        public struct GetCycleData
        {
            public const string IS_CYCLIC = "IsCyclic";
        }

        public struct GetDataBlockLength
        {
            public const string DB_NUMBER = "DBNumber";
        }

        public struct GetDiagnosticBuffer
        {
            public const string ALL_ITEMS_EVEN_PLC_IS_IN_RUN = "AllItemsEvenPlcIsInRun";
            public const string MAX_ITEMS = "MaxItems";
        }

        public struct GetErrorLeds
        {
            public const string IS_CYCLIC = "IsCyclic";
        }

        public struct GetFileList
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }

        /// <summary>
        /// All three keys reappear with identical text in ReturnGetLStack, which adds L_STACK_DATA.
        /// </summary>
        public struct GetLStack
        {
            public const string B_STACK_LEVEL = "BStackLevel";
            public const string BLOCK_STR = "BlockStr";
            public const string PRIO_CLASS = "PrioClass";
        }

        public struct GetProtectionLevel
        {
            public const string IS_CYCLIC = "IsCyclic";
        }

        /// <summary>
        /// RECORD_NUMBER's text is "RecordNr", not the constant name spelled out. PDU_SIZE is
        /// "PduSize", the same text as Login.PDU_SIZE and ReturnLogin.PDU_SIZE.
        /// </summary>
        public struct GetRecordData
        {
            public const string RECORD_NUMBER = "RecordNr";
            public const string RECORD_ADDRESS = "RecordAddress";
            public const string PDU_SIZE = "PduSize";
        }

        /// <summary>
        /// RACK and SLOT match ReturnGetSmDiagInfo.RACK and ReturnGetSmDiagInfo.SLOT. They differ
        /// from Login.RACK_NUMBER ("RackNumber") and Login.SLOT_NUMBER ("SlotNumber").
        /// </summary>
        public struct GetSmDiagData
        {
            public const string RACK = "Rack";
            public const string SLOT = "Slot";
        }

        /// <summary>
        /// Has the same two keys, IS_INPUT and ADDRESS with identical text, as GetSmDiagInfo below.
        /// </summary>
        public struct GetSmDiagDataLog
        {
            public const string IS_INPUT = "IsInput";
            public const string ADDRESS = "Address";
        }

        public struct GetSmDiagInfo
        {
            public const string IS_INPUT = "IsInput";
            public const string ADDRESS = "Address";
        }

        public struct GetSzlData
        {
            public const string SZL_ID = "SzlId";
            public const string SZL_INDEX = "SzlIndex";
        }

        /// <summary>
        /// REQUESTED_PRIO_CLASS is "RequestedPrioClass". It does not equal
        /// ReturnGetUStack.RETURNED_PRIO_CLASS or the "PrioClass" key of GetLStack, so the three
        /// never match one another.
        /// </summary>
        public struct GetUStack
        {
            public const string REQUESTED_PRIO_CLASS = "RequestedPrioClass";
        }

        /// <summary>
        /// Largest request group, with 21 keys in two blocks. PORT, PG_ADDRESS, HIGHEST_MPI_ADDRESS
        /// and BAUD_RATE have the same text as the four keys of ScanDevicesMpi. The CLIENT_ keys
        /// have counterparts named SERVER_ in ReturnLogin.
        /// </summary>
        public struct Login
        {
            public const string PORT = "Port";
            public const string PG_ADDRESS = " PgAddress";
            public const string HIGHEST_MPI_ADDRESS = "HighestMpiAddress";
            public const string BAUD_RATE = "BaudRate";
            public const string SLOT_NUMBER = "SlotNumber";
            public const string PROTOCOL_TYPE = "ProtocolType";
            public const string MPI_ADDRESS = "MpiAddress";
            public const string PDU_SIZE = "PduSize";
            public const string PORT_TYPE = "PortType";
            public const string CLIENT_VERSION = "ClientVersion";
            public const string CLIENT_BLOCK_LENGTH = "ClientBlockLength";
            public const string CLIENT_BUFFER_SIZE = " ClientBufferSize";
            public const string DEVICE_TYPE = "DeviceType";

            /// <summary>
            /// Second block of Login keys. IPV4 is "IpV4", the same text as in ReturnScanDevicesTcp
            /// and SetIpAdress. PORT_ADDRESS ("PortAddress") and PORT_TYPE ("PortType") are
            /// distinct from PORT ("Port").
            /// </summary>
            public const string IPV4 = "IpV4";
            public const string RACK_NUMBER = "RackNumber";
            public const string PORT_ADDRESS = "PortAddress";
            public const string IP_ADDRESS_NETWORK_ADAPTER = "IpAddressNetworkAdapter";
            public const string USER = "User";
            /// <summary>
            /// PASSWORD has the same text, "Password", as SendPassword.PASSWORD.
            /// </summary>
            public const string PASSWORD = "Password";
            public const string AUTO_BAUDRATE = "AutoBaudrate";
            public const string IS_PROFIBUS_DP = "IsProfibusDp";
        }

        /// <summary>
        /// MODUS equals ReturnPasswordRequired.MODUS, and the reply adds PASSWORD_REQUIRED.
        /// </summary>
        public struct PasswordRequired
        {
            public const string MODUS = "Modus";
        }

        /// <summary>
        /// MAC, ADAPTER_ID and PROTOCOL_TYPE use the same text here, in SetIpAdress and in
        /// SetProfinetDeviceName. ADAPTER_ID also appears in ScanDevicesOverTcp.
        /// </summary>
        public struct ProfinetFactoryReset
        {
            public const string MAC = "Mac";
            public const string ADAPTER_ID = "AdapterId";
            public const string PROTOCOL_TYPE = "ProtocolType";
        }

        public struct ReadFile
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }

        /// <summary>
        /// The reply struct ReturnReadPlcClock holds DT_STRING and CLOCK. Its CLOCK has the same
        /// text, "Clock", as SetPlcClock.CLOCK.
        /// </summary>
        public struct ReadPlcClock
        {
            public const string READ_CLOCK_KIND = "ReadClockKind";
        }

        /// <summary>
        /// Holds the 17 keys of DeleteValuesFromList plus four READ_ keys. WriteValue has WRITE_
        /// counterparts to READ_ATTRIBUTE, READ_DATA_TYPE and READ_TIME_STAMP but none to
        /// READ_CYCLIC.
        /// </summary>
        public struct ReadValues
        {
            public const string HAS_DISCRET_LIST = "HasDiscretList";
            public const string HAS_VALUE_ID_IDX_BLOCK = "HasValueIdIdxBlock";
            public const string READ_ATTRIBUTE = "ReadAttribute";
            /// <summary>
            /// READ_CYCLIC is repeated with the same text in ReturnReadValues.
            /// </summary>
            public const string READ_CYCLIC = "ReadCyclic";
            public const string READ_DATA_TYPE = "ReadDataType";
            public const string READ_TIME_STAMP = "ReadTimeStamp";
            public const string BYTE_INDEX_BEGIN = "ByteIndexBegin";
            public const string BIT_INDEX_BEGIN = "BitIndexBegin";
            public const string INDEX3_BEGIN = "Index3Begin";
            public const string INDEX4_BEGIN = "Index4Begin";
            public const string BYTE_INDEX_END = "ByteIndexEnd";
            public const string BIT_INDEX_END = "BitIndexEnd";
            public const string INDEX3_END = "Index3End";
            public const string INDEX4_END = "Index4End";
            public const string VALUE_LENGTH = "ValueLength";
            public const string OPERANT = "Operant";
            public const string VALUE_TYPE = "ValueType";
            public const string HASH_CODE = "HashCode";
            public const string DB_NUMBER = "DBNumber";
            public const string DATA_TYPE = "DataType";
            public const string VALUES = "Values";
        }

        /// <summary>
        /// DEVICE_STATE is "DeviceState", identical to ReturnGetDeviceStatus.DEVICE_STATE. It is a
        /// separate key from Login.DEVICE_TYPE.
        /// </summary>
        public struct ReturnChangeDeviceState
        {
            public const string DEVICE_STATE = "DeviceState";
        }

        public struct ReturnCheckIdentificationData
        {
            public const string PLC_CAN_SEND_DATA = "PlcCanSendData";
        }

        public struct ReturnCheckIfLogin
        {
            public const string IS_LOGIN = "IsLogin";
        }

        /// <summary>
        /// ORDER_ID is "OrderId" here, in EndBlockMonitoring, in ReturnEndBlockMonitoring, in
        /// UpdateBlockMonitoring, and in the Return structs for starting and updating block
        /// monitoring.
        /// </summary>
        public struct ReturnCheckMonitoringActive
        {
            public const string START_MONITORING_JOB_ID = "StartMonitoringJobId";
            public const string BLOCK_NAME = "BlockName";
            public const string MONITORING_ACTIVE = "MonitoringActive";
            public const string ORDER_ID = "OrderId";
        }

        public struct ReturnCreateFolder
        {
            public const string FOLDER_NAME = "FolderName";
            public const string FOLDER_TYPE = "FolderType";
        }

        public struct ReturnDeleteFile
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }

        public struct ReturnDeleteFolder
        {
            public const string FOLDER_NAME = "FolderName";
            public const string FOLDER_TYPE = "FolderType";
        }

        public struct ReturnDeleteValuesFromList
        {
            public const string VALUES = "Values";
        }

        public struct ReturnEndBlockMonitoring
        {
            public const string ORDER_ID = "OrderId";
        }

        public struct ReturnGetBStack
        {
            public const string STACK = "Stack";
        }

        /// <summary>
        /// Five list keys, each paired with a size key. The casing of the text is not uniform, for
        /// example "DBs" with "DBSize" but "OBs" with "ObSize" and "SdBs" with "SdbSize".
        /// Case-sensitive comparisons match only the exact spelling given.
        /// </summary>
        public struct ReturnGetBlockNumbers
        {
            public const string DBS = "DBs";
            public const string DB_SIZE = "DBSize";
            public const string OBS = "OBs";
            public const string OB_SIZE = "ObSize";
            public const string FBS = "FBs";
            public const string FB_SIZE = "FbSize";
            public const string FCS = "FCs";
            public const string FC_SIZE = "FcSize";
            public const string SDBS = "SdBs";
            public const string SDB_SIZE = "SdbSize";
        }

        /// <summary>
        /// These 11 keys are shared with no other struct.
        /// </summary>
        public struct ReturnGetCommunicationData
        {
            public const string ACTIVE_OP_CONNECTIONS = "ActiveOpConnections";
            public const string ACTIVE_PG_CONNECTIONS = "ActivePgConnections";
            public const string ACTUAL_OCCUPIED_CONFIGURED_CONNECTIONS = "ActualOccupiedConfiguredConnections";
            public const string ACTUAL_OCCUPIED_NON_RESERVED_CONNECTIONS = "ActualOccupiedNonReservedConnections";
            public const string CONFIGURED_CONNECTIONS = "ConfiguredConnections";
            public const string MAX_CONNECTIONS = "MaxConnections";
            public const string NUMBER_NON_RESERVED_CONNECTIONS = "NumberNonReservedConnections";
            public const string RESERVED_OP_CONNECTIONS = "ReservedOpConnections";
            public const string RESERVED_PG_CONNECTIONS = "ReservedPgConnections";
            public const string RESERVED_S7_BASE_COMMUNICATIONS = "ReservedS7BaseCommunications";
            /// <summary>
            /// The percent unit appears only in this key's name and text. Nothing in this type
            /// limits the value stored under it.
            /// </summary>
            public const string SCAN_CYCLE_LOAD_FROM_COMMUNICATE_IN_PERCENT = "ScanCycleLoadFromCommunicateInPercent";
        }

        /// <summary>
        /// Reply partner of GetCycleData. None of the four cycle time keys states a unit.
        /// </summary>
        public struct ReturnGetCycleData
        {
            public const string ACTUAL_CYCLE_TIME = "ActualCycleTime";
            public const string MAX_CYCLE_TIME = "MaxCycleTime";
            public const string MAX_PARAMETERIZED_CYCLE_TIME = "MaxParameterizedCycleTime";
            public const string MIN_CYCLE_TIME = "MinCycleTime";
        }

        public struct ReturnGetDataBlockCount
        {
            public const string DB_COUNT = "DBCount";
        }

        /// <summary>
        /// Echoes the requested DB_NUMBER and adds COUNT_BYTE. ReturnGetDataBlockList uses the
        /// plural "DBNumbers", which is a different key.
        /// </summary>
        public struct ReturnGetDataBlockLength
        {
            public const string DB_NUMBER = "DBNumber";
            public const string COUNT_BYTE = "CountByte";
        }

        public struct ReturnGetDataBlockList
        {
            public const string DB_NUMBERS = "DBNumbers";
        }

        /// <summary>
        /// DEVICE_STATE is shared with ReturnChangeDeviceState, and ALIVE_TIMEOUT with
        /// ChangeAliveTimeOut. The other six keys are unique to this struct.
        /// </summary>
        public struct ReturnGetDeviceStatus
        {
            public const string CONTROLLER_TYPE = "ControllerType";
            public const string SOFTWARE_TYPE = "SoftwareType";
            public const string SOFTWARE_ID = "SoftwareId";
            public const string CONFIG_VERSION = "ConfigVersion";
            public const string POWER_TYPE = "PowerType";
            public const string DEVICE_STATE = "DeviceState";
            public const string ALIVE_TIMEOUT = "AliveTimeout";
            public const string MAX_LIST_VALUE = "MaxListValue";
        }

        public struct ReturnGetDiagnosticBuffer
        {
            public const string BUFFER = "Buffer";
        }

        /// <summary>
        /// Three LED groups (SF, BUS1_F and BUS2_F), each with a status key and a frequency key.
        /// </summary>
        public struct ReturnGetErrorLeds
        {
            public const string SF_STATUS = "SfStatus";
            public const string SF_FREQUENCY = "SfFrequency";
            public const string BUS1_F_STATUS = "Bus1FStatus";
            public const string BUS1_F_FREQUENCY = "Bus1FFrequency";
            public const string BUS2_F_STATUS = "Bus2FStatus";
            public const string BUS2_F_FREQUENCY = "Bus2FFrequency";
        }

        /// <summary>
        /// FILE_LIST carries the listing. The other three keys echo the file trio of GetFileList
        /// with the same text.
        /// </summary>
        public struct ReturnGetFileList
        {
            public const string FILE_LIST = "FileList";
            public const string FILE_TYPE = "FileType";
            public const string FILE_LOCATION = "FileLocation";
            public const string FILE_NAME = "FileName";
        }

        /// <summary>
        /// ORDER_NR is "OrderNr", as in ReturnGetOrderNumber and ReturnGetPlcInfos. MODUL_NAME
        /// ("ModulName") differs from ReturnGetPlcInfos.MODUL_TYPE ("ModulType").
        /// </summary>
        public struct ReturnGetIdentificationData
        {
            public const string PLC_NAME = "PlcName";
            public const string MODUL_NAME = "ModulName";
            public const string PLANT_DESIGNATION = "PlantDesignation";
            public const string ORDER_NR = "OrderNr";
            public const string LOCAL_IDENTIFIER = "LocalIdentifier";
            public const string SERIAL_NR_PLC = "SerialNrPlc";
            public const string MMC_IDENT_NR = "MmcIdentNr";
        }
        public struct ReturnGetLStack
        {
            public const string L_STACK_DATA = "LStackData";
            public const string PRIO_CLASS = "PrioClass";
            public const string B_STACK_LEVEL = "BStackLevel";
            public const string BLOCK_STR = "BlockStr";
        }

        public struct ReturnGetMemoryData
        {
            public const string BACK_UP_MEMORY = "BackUpMemory";
            public const string INTERNAL_LOAD_MEMORY = "InternalLoadMemory";
            public const string PLUGABLE_LOAD_MEMORY = "PlugableLoadMemory";
            public const string PLUGED_LOAD_MEMORY = "PlugedLoadMemory";
            public const string WORK_MEMORY = "WorkMemory";
        }

        public struct ReturnGetNetworkAdapters
        {
            public const string ADAPTERS = "Adapters";
        }

        public struct ReturnGetOrderNumber
        {
            public const string ORDER_NR = "OrderNr";
        }

        public struct ReturnGetPlcInfos
        {
            public const string FIRMWARE_VERSION = "FirmwareVersion";
            public const string MODUL_TYPE = "ModulType";
            public const string ORDER_NR = "OrderNr";
            public const string SECOND_NAME_PLC = "SecondNamePlc";
            public const string VERSION_MODULE = "VersionModule";
            public const string VERSION_PG_FILE = "VersionPgFile";
        }

        public struct ReturnGetProtectionLevel
        {
            public const string LEVEL_MODE_SWITCH = "LevelModeSwitch";
            public const string PARA_PROTECTION_LEVEL = "ParaProtectionLevel";
            public const string LEVEL_PLC = "LevelPlc";
            public const string MODE_SWITCH_POSITION = "ModeSwitchPosition";
        }

        /// <summary>
        /// DATA_LENGTH and DATA appear with identical text in ReturnGetSmDiagData,
        /// ReturnGetSmDiagDataLog and ReturnGetSzlData.
        /// </summary>
        public struct ReturnGetRecordData
        {
            public const string DATA_LENGTH = "DataLength";
            public const string DATA = "Data";
        }

        public struct ReturnGetSmDiagData
        {
            public const string DATA_LENGTH = "DataLength";
            public const string DATA = "Data";
        }

        public struct ReturnGetSmDiagDataLog
        {
            public const string DATA_LENGTH = "DataLength";
            public const string DATA = "Data";
        }

        public struct ReturnGetSmDiagInfo
        {
            public const string RACK = "Rack";
            public const string SLOT = "Slot";
            public const string SUB_MODUL_SLOT = "SubModulSlot";
            public const string STATUS_WORD = "StatusWord";
        }

        public struct ReturnGetSupportedObs
        {
            public const string SUPPORTED_OBS = "SupportedObs";
        }

        public struct ReturnGetSystemValues
        {
            public const string COUNT_BIT_MEMORY = "CountBitMemory";
            public const string COUNT_COUNTER = "CountCounter";
            public const string COUNT_LOCAL_DATA = "CountLocalData";
            public const string COUNT_PROCESS_IMAGE_INPUTS = "CountProcessImageInputs";
            public const string COUNT_PROCESS_IMAGE_OUTPUTS = "CountProcessImageOutputs";
            public const string COUNT_TIMER = "CountTimer";
            public const string COUNT_WORK_MEMORY = "CountWorkMemory";
        }

        /// <summary>
        /// Starts with the shared DATA_LENGTH and DATA keys, followed by 16 keys found in no other
        /// struct. Unlike the rest of the file, their constant names drop underscores. STATUS
        /// ("Status") and STATUSCODE ("StatusCode") are separate keys.
        /// </summary>
        public struct ReturnGetSzlData
        {
            public const string DATA_LENGTH = "DataLength";
            public const string DATA = "Data";
            public const string VERSIONNUMBER = "Versionnumber";
            public const string HTTPPORTNUMBER = "HttpPortnumber";
            public const string HTTPSPORTNUMBER = "HttpsPortnumber";
            public const string STATUS = "Status";
            public const string ACTIVESESSIONS = "ActiveSessions";
            public const string MAXACTIVESESSIONS = "MaxActiveSessions";
            public const string NUMBEROFSUBSCRIBEDVARIABLES = "NumberOfSubscribedVariables";
            public const string MAXNUMBEROFSUBSCRIBEDVARIABLES = "MaxNumberOfSubscribedVariables";
            public const string NUMBEROFSUBSCRIBEDBIGVARIABLES = "NumberOfSubscribedBigVariables";
            public const string MAXNUMBEROFSUBSCRIBEDBIGVARIABLES = "MaxNumberOfSubscribedBigVariables";
            public const string PROJECTSIZE = "ProjectSize";
            public const string MAXPROJECTSIZE = "MaxProjectSize";
            /// <summary>
            /// HTTP and HTTPS have upper-case text. HTTPPORTNUMBER and HTTPSPORTNUMBER use "Http"
            /// and "Https", so a case-sensitive comparison treats these as unrelated strings.
            /// </summary>
            public const string HTTP = "HTTP";
            public const string HTTPS = "HTTPS";
            public const string PASSWORDAUTHENTICATION = "PasswordAuthentication";
            public const string STATUSCODE = "StatusCode";
        }

        /// <summary>
        /// STATUS_WORD is "StatusWord", the same text as ReturnGetSmDiagInfo.STATUS_WORD. The four
        /// AKKU keys and the two AR keys differ only by their trailing digit.
        /// </summary>
        public struct ReturnGetUStack
        {
            public const string AKKU1 = "Akku1";
            public const string AKKU2 = "Akku2";
            public const string AKKU3 = "Akku3";
            public const string AKKU4 = "Akku4";
            public const string AR1 = "Ar1";
            public const string AR2 = "Ar2";
            public const string DB_REG1 = "DBReg1";
            public const string DB_REG2 = "DBReg2";
            public const string INTERRUPTED_BLOCK_STR = "InterruptedBlockStr";
            public const string LAST_REL_BYTE_ADDRESS = "LastRelByteAddress";
            public const string NEXT_BLOCK_STR = "NextBlockStr";
            public const string NEXT_REL_BYTE_ADDRESS = "NextRelByteAddress";
            public const string RETURNED_PRIO_CLASS = "ReturnedPrioClass";
            public const string STATUS_WORD = "StatusWord";
        }

        public struct ReturnGetWorkMemoryType
        {
            public const string CODE_AND_DATA_SEPARATED = "CodeAndDataSeparated";
            public const string FREE_CODE_MEMORY = "FreeCodeMemory";
            public const string FREE_DATA_MEMORY = "FreeDataMemory";
            public const string OCCUPIED_CODE_MEMORY = "OccupiedCodeMemory";
            public const string OCCUPIED_DATA_MEMORY = "OccupiedDataMemory";
        }

        /// <summary>
        /// PDU_SIZE has the same text as Login.PDU_SIZE and GetRecordData.PDU_SIZE. The three
        /// SERVER_ keys have counterparts named CLIENT_ in Login.
        /// </summary>
        public struct ReturnLogin
        {
            public const string SERVER_VERSION = "ServerVersion";
            public const string SERVER_BLOCK_LENGTH = "ServerBlockLength";
            public const string SERVER_BUFFER_SIZE = "ServerBufferSize";
            public const string PDU_SIZE = "PduSize";
        }

        public struct ReturnPasswordRequired
        {
            public const string MODUS = "Modus";
            public const string PASSWORD_REQUIRED = "PasswordRequired";
        }

        /// <summary>
        /// FILE_DATA equals WriteFile.FILE_DATA. The other three keys are the same file trio used
        /// by ReadFile.
        /// </summary>
        public struct ReturnReadFile
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_DATA = "FileData";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }
        public struct ReturnReadPlcClock
        {
            public const string DT_STRING = "DtString";
            public const string CLOCK = "Clock";
        }

        /// <summary>
        /// VALUES is "Values" here and in DeleteValuesFromList, ReadValues,
        /// ReturnDeleteValuesFromList, ReturnWriteValues and WriteValue.
        /// </summary>
        public struct ReturnReadValues
        {
            public const string VALUES = "Values";
            public const string READ_CYCLIC = "ReadCyclic";
        }

        /// <summary>
        /// PORTS is the plural "Ports" and does not equal ScanDevicesMpi.PORT or Login.PORT.
        /// </summary>
        public struct ReturnScanDevicesMpi
        {
            public const string PORTS = "Ports";
        }

        /// <summary>
        /// IPV4, MAC and PROTOCOL_TYPE match SetIpAdress. SUB_NET_MASK and GATEWAY do not: their
        /// text here is "SubnetMask" and "Gateway", while SetIpAdress uses "SubNetMask" and
        /// "GateWay". Under case-sensitive comparison these are therefore different keys.
        /// </summary>
        public struct ReturnScanDevicesTcp
        {
            public const string DESCRIPTION = "Description";
            public const string SUB_NET_MASK = "SubnetMask";
            public const string GATEWAY = "Gateway";
            public const string IPV4 = "IpV4";
            public const string MAC = "Mac";
            public const string TYPE = "Type";
            public const string PROTOCOL_TYPE = "ProtocolType";
        }

        public struct ReturnSendCommand
        {
            public const string COMMAND = "Command";
        }

        public struct ReturnSendPassword
        {
            public const string PASSWORD_CORRECT = "PasswordCorrect";
        }

        /// <summary>
        /// No request struct here shares a name with this reply, and its two keys appear in no
        /// other struct.
        /// </summary>
        public struct ReturnServerError
        {
            public const string ERROR_MESSAGE = "ErrorMessage";
            public const string RETURN_CODE = "ReturnCode";
        }

        /// <summary>
        /// BLOCK_MONITORING_ARRAY and BLOCK_MONITORING_ARRAY_LENGTH travel as a pair. Both,
        /// together with BLOCK_NAME, ORDER_ID, V2_MONITORING_POSSIBLE and REQUEST_INFO, also appear
        /// with the same text in UpdateBlockMonitoring.
        /// </summary>
        public struct ReturnStartBlockMonitoring
        {
            public const string BLOCK_MONITORING_ARRAY = "BlockMonitoringArray";
            public const string BLOCK_MONITORING_ARRAY_LENGTH = "BlockMonitoringArrayLength";
            public const string BLOCK_NAME = "BlockName";
            public const string ORDER_ID = "OrderId";
            public const string V2_MONITORING_POSSIBLE = "V2MonitoringPossible";
            public const string REQUEST_INFO = "RequestInfo";
        }

        /// <summary>
        /// Carries four of the six keys of ReturnStartBlockMonitoring, leaving out BLOCK_NAME and
        /// V2_MONITORING_POSSIBLE.
        /// </summary>
        public struct ReturnUpdateBlockMonitoring
        {
            public const string BLOCK_MONITORING_ARRAY = "BlockMonitoringArray";
            public const string BLOCK_MONITORING_ARRAY_LENGTH = "BlockMonitoringArrayLength";
            public const string ORDER_ID = "OrderId";
            public const string REQUEST_INFO = "RequestInfo";
        }

        public struct ReturnWriteFile
        {
            public const string FILE_TYPE = "FileType";
            public const string FILE_NAME = "FileName";
            public const string FILE_LOCATION = "FileLocation";
        }

        public struct ReturnWriteValues
        {
            public const string VALUES = "Values";
        }
        /// <summary>
        /// All four keys have the same text as the first four keys of Login.
        /// </summary>
        public struct ScanDevicesMpi
        {
            public const string PORT = "Port";
            public const string PG_ADDRESS = " PgAddress";
            public const string HIGHEST_MPI_ADDRESS = "HighestMpiAddress";
            public const string BAUD_RATE = "BaudRate";
        }

        /// <summary>
        /// ADAPTER_ID has the same text as the ADAPTER_ID key in SetIpAdress, SetProfinetDeviceName
        /// and ProfinetFactoryReset.
        /// </summary>
        public struct ScanDevicesOverTcp
        {
            public const string COUNT = "Count";
            public const string ADAPTER_ID = "AdapterId";
            public const string ONLY_PN = "OnlyPn";
        }

        public struct SendCommand
        {
            public const string COMMAND = "Command";
        }

        public struct SendPassword
        {
            public const string PASSWORD = "Password";
        }

        /// <summary>
        /// SUB_NET_MASK and GATE_WAY use "SubNetMask" and "GateWay". These differ from
        /// ReturnScanDevicesTcp's "SubnetMask" and "Gateway".
        /// </summary>
        public struct SetIpAdress
        {
            public const string MAC = "Mac";
            public const string SUB_NET_MASK = "SubNetMask";
            public const string GATE_WAY = "GateWay";
            public const string ADAPTER_ID = "AdapterId";
            public const string IPV4 = "IpV4";
            public const string PROTOCOL_TYPE = "ProtocolType";
        }

        public struct SetPlcClock
        {
            public const string CLOCK = "Clock";
        }

        public struct SetProfinetDeviceName
        {
            public const string MAC = "Mac";
            public const string ADAPTER_ID = "AdapterId";
            public const string PROTOCOL_TYPE = "ProtocolType";
            public const string DEVICE_NAME = "DeviceName";
        }

        /// <summary>
        /// Holds the only OVERWRITE_IF_ANOTHER_MONITORING_IS_ACTIVE key. The other five keys
        /// reappear in UpdateBlockMonitoring, which adds ORDER_ID and V2_MONITORING_POSSIBLE.
        /// </summary>
        public struct StartBlockMonitoring
        {
            public const string OVERWRITE_IF_ANOTHER_MONITORING_IS_ACTIVE = "OverwriteIfAnotherMonitoringIsActive";
            public const string BLOCK_MONITORING_ARRAY = "BlockMonitoringArray";
            public const string BLOCK_MONITORING_ARRAY_LENGTH = "BlockMonitoringArrayLength";
            public const string BLOCK_NAME = "BlockName";
            public const string REQUEST_INFO = "RequestInfo";
            public const string STATUS_CALLING_INFO = "StatusCallingInfo";
        }

        public struct UpdateBlockMonitoring
        {
            public const string ORDER_ID = "OrderId";
            public const string V2_MONITORING_POSSIBLE = "V2MonitoringPossible";
            public const string BLOCK_MONITORING_ARRAY_LENGTH = "BlockMonitoringArrayLength";
            public const string BLOCK_MONITORING_ARRAY = "BlockMonitoringArray";
            public const string BLOCK_NAME = "BlockName";
            public const string REQUEST_INFO = "RequestInfo";
            public const string STATUS_CALLING_INFO = "StatusCallingInfo";
        }

        /// <summary>
        /// Eight keys. NEED_PLC_IN_STOP has the text "NeedPlcInStopMode", longer than its name.
        /// FILE_OPTION ("FileOption") is singular, unlike CreateFolder.FOLDER_OPTIONS.
        /// </summary>
        public struct WriteFile
        {
             public const string FILE_OPTION = "FileOption";
             public const string FILE_TYPE = "FileType";
             public const string FILE_DATA = "FileData";
             public const string FILE_NAME = "FileName";
             public const string FILE_LOCATION = "FileLocation";
             public const string FILE_PATH = "FilePath";
             public const string NEED_PLC_IN_STOP = "NeedPlcInStopMode";
             public const string IS_FILE_ON_FILESYSTEM = "IsFileOnFileSystem";
        }

        /// <summary>
        /// The struct name is singular, while its reply ReturnWriteValues is plural. The two share
        /// only VALUES.
        /// </summary>
        public struct WriteValue
        {
            public const string WRITE_TIME_STAMP = "WriteTimeStamp";
            public const string WRITE_ATTRIBUTE = "WriteAttribute";
            public const string WRITE_DATA_TYPE = "WriteDataType";
            public const string VALUES = "Values";
        }
    }
}
