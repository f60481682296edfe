/*
 * Server states under the contract name DiagnosticType, numbered implicitly from Alive as 0 to
 * Failure_No_TraceConnection as 9, so reordering changes their numbers.
 */
using System.Runtime.Serialization;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Enumeration
{
    [DataContract(Name = "DiagnosticType")]
    public enum EVPDiagnosticServerStateEnum
    {
        [EnumMember] Alive,
        [EnumMember] Running,
        [EnumMember] Stopped,
        [EnumMember] Faulted,
        [EnumMember] ShutDown,
        [EnumMember] Active,
        [EnumMember] Unknown,
        [EnumMember] Failure,
        [EnumMember] Failure_Ping_SCL,
        [EnumMember] Failure_No_TraceConnection
    }
}
