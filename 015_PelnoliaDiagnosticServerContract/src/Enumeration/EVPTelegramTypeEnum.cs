using System.Runtime.Serialization;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Enumeration
{
    /// <summary>
    /// Values are numbered by position, from UnSpecified = 0 up to CtrlTelegramReceive = 12.
    /// Reordering the members changes those numbers.
    /// </summary>
    [DataContract(Name = "TelegramType")]
    public enum EVPTelegramTypeEnum
    {
        [EnumMember] UnSpecified,
        [EnumMember] UserDefine,
        [EnumMember] ClientToClient,
        /// <summary>
        /// The telegram factory has no case for this kind and throws if it is passed.
        /// </summary>
        [EnumMember] DiagCommands,

        // generated in server side
        [EnumMember] SrvRuntime,
        [EnumMember] SrvDevice,
        [EnumMember] SrvClients,
        [EnumMember] SrvJobs,
        [EnumMember] SrvTelegramRequest,
        [EnumMember] SrvTelegramAnswer,

        // generated in controller side
        [EnumMember] CtrlRuntime,
        [EnumMember] CtrlTelegramRequest,
        [EnumMember] CtrlTelegramReceive,

        /// <summary>
        /// The online controller's log telegrams: another name for CtrlRuntime, without a value
        /// or contract name of its own.
        /// </summary>
        RecievedLog = CtrlRuntime,
    }
}
