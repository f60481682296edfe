/*
 * Lists the keys that name entries in a telegram's data dictionary, serialized under the contract
 * name DataMemberItemKey. Every member up to TelegramType carries EnumMember, so the data contract
 * writes it by name, and the values are implicit, counting from 0 in declaration order. The last
 * four members are aliases that reuse earlier values instead of adding keys. Blank lines split the
 * keys into groups: general, Device, Client, Job, telegram value details, monitoring, telegram
 * data, status record, command, user fields and a trailing mixed group.
 */
using System.Runtime.Serialization;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Enumeration
{
    [DataContract(Name = "DataMemberItemKey")]
    public enum EVPDataMemberItemKeyEnum
    {
        /// <summary>
        /// DiagnosticClientId is 0 and each following EnumMember key is one more, so MessageDetail,
        /// the sixth, is 5.
        /// </summary>
        [EnumMember] DiagnosticClientId,
        [EnumMember] DiagnosticClientName,
        [EnumMember] Source,
        [EnumMember] State,
        [EnumMember] Message,
        [EnumMember] MessageDetail,
        [EnumMember] IpAddress,
        [EnumMember] PduSize,
        [EnumMember] ErrorStack,
        [EnumMember] Result,

        [EnumMember] DeviceConnected,
        [EnumMember] DeviceId,
        [EnumMember] DeviceAddress,
        [EnumMember] DeviceCommunicationLineInUse,
        [EnumMember] DeviceConnectedClientCount,
        [EnumMember] DeviceType,
        [EnumMember] DeviceErrorCount,
        [EnumMember] DeviceHasActiveJob,
        [EnumMember] DeviceIsOnceNeeded,
        [EnumMember] DeviceIsPause,
        [EnumMember] DeviceModeSwitchPosition,
        [EnumMember] DeviceLevelModeSwitch,
        [EnumMember] DeviceLevelPlc,
        [EnumMember] DeviceMaxCycleTime,
        [EnumMember] DeviceActualCycleTime,
        [EnumMember] DeviceMinCycleTime,
        [EnumMember] DeviceSfLed,
        [EnumMember] DeviceSfIntervall,
        [EnumMember] DeviceBus1Led,
        [EnumMember] DeviceBus1Intervall,
        [EnumMember] DeviceBus2Led,
        [EnumMember] DeviceBus2Intervall,
        [EnumMember] DeviceBlockStatusState,
        [EnumMember] DeviceJobCount,

        [EnumMember] ClientConnectionId,
        [EnumMember] ClientIsTempClient,
        [EnumMember] ClientAliveTimeOut,
        [EnumMember] ClientLoginTime,
        [EnumMember] ClientLastAccessTime,
        [EnumMember] ClientSubDeviceId,
        [EnumMember] ClientDeviceType,
        [EnumMember] ClientTelegramCount,
        [EnumMember] ClientBufferSize,
        [EnumMember] ClientBlockLength,
        [EnumMember] ClientIsChannel,
        [EnumMember] ClientIsFirstGetErrorLeds,
        [EnumMember] ClientIsFirstGetCyclicData,
        [EnumMember] ClientIsFirstGetProtectionLevel,
        [EnumMember] ClientJobCount,

        [EnumMember] JobId,
        [EnumMember] JobIsCyclicJob,
        [EnumMember] JobType,
        [EnumMember] JobIsActive,
        [EnumMember] JobIsFinish,
        [EnumMember] JobJobData,
        [EnumMember] JobAnswer,
        [EnumMember] JobClientId,

        [EnumMember] TelegramId,
        [EnumMember] Value,
        [EnumMember] HashCode,
        [EnumMember] Operand,
        [EnumMember] DataType,

        [EnumMember] MonitoringStartLine,
        [EnumMember] CallingInfo,
        [EnumMember] OverCallingEnvironment,
        [EnumMember] MonitoringHandle,

        [EnumMember] TelegramDataLength,
        [EnumMember] TelegramDataRawFormat,
        [EnumMember] TelegramDataStream,
        [EnumMember] TelegramDataStruct,

        [EnumMember] StatusRecordNetwork,
        [EnumMember] StatusRecordLine,
        [EnumMember] StatusRecordAccu1,
        [EnumMember] StatusRecordAccu2,

        [EnumMember] StatusRecordAr1,
        [EnumMember] StatusRecordAr2,
        [EnumMember] StatusRecordDBRegister1,
        [EnumMember] StatusRecordDBRegister2,
        [EnumMember] StatusRecordStatusWord,

        [EnumMember] StatusRecordIsWorking,
        [EnumMember] StatusRecordIsEmptyLine,
        [EnumMember] StatusRecordIsLineBlockCall,
        [EnumMember] StatusRecordHasInParameter,
        [EnumMember] StatusRecordInParameterValue,
        [EnumMember] StatusRecordHasOutParameter,
        [EnumMember] StatusRecordOutParameterValue,

        [EnumMember] CommandType,
        [EnumMember] CommandName,
        [EnumMember] CommandParamCount,

        /// <summary>
        /// UserField1 to UserField10 are consecutive values, so UserField1 plus 3 gives UserField4
        /// as long as no key is inserted among them.
        /// </summary>
        [EnumMember] UserField1,
        [EnumMember] UserField2,
        [EnumMember] UserField3,
        [EnumMember] UserField4,
        [EnumMember] UserField5,
        [EnumMember] UserField6,
        [EnumMember] UserField7,
        [EnumMember] UserField8,
        [EnumMember] UserField9,
        [EnumMember] UserField10,

        /// <summary>
        /// New keys placed just before the aliases keep every earlier number. Inserting one higher
        /// up shifts all later values, which changes any number stored or compared outside the
        /// named contract.
        /// </summary>
        [EnumMember] IpV4,
        [EnumMember] JobExecStackTrace,
        [EnumMember] ResponseText,
        [EnumMember] TelegramJobType,
        [EnumMember] TelegramType,

        /// <summary>
        /// Names the online controller uses for the preset entries. They carry the values of the
        /// keys they stand for and no EnumMember, so the wire keeps the preset names.
        /// </summary>
        ClientId = DiagnosticClientId,
        /// <summary>
        /// ClientName is 1, equal to DiagnosticClientName, so both names are the same key.
        /// </summary>
        ClientName = DiagnosticClientName,
        /// <summary>
        /// DataGuid equals Source (2). The Source entry preset by the telegram constructors has no
        /// Guid subtype, unlike DiagnosticClientId.
        /// </summary>
        DataGuid = Source,
        /// <summary>
        /// DataContext equals MessageDetail (5), by the same count from 0.
        /// </summary>
        DataContext = MessageDetail
    }
}
