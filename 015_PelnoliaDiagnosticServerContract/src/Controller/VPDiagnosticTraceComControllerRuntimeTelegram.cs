/*
 * Defines the controller runtime trace telegram: its constructor tags the instance with
 * CtrlRuntime and fills TelegramData with five preset entries, all starting as empty strings.
 * Callers then update these entries by key instead of adding them.
 */
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Controller
{
    [DataContract]
    public class VPDiagnosticTraceComControllerRuntimeTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComControllerRuntimeTelegram()
        {
            // RecievedLog has the same value as CtrlRuntime, so a telegram tagged here also
            // compares equal to that name.
            TelegramType = EVPTelegramTypeEnum.CtrlRuntime;

            // Only the client id entry carries the Guid subtype, and its value type is still
            // String.
            TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String, ValueSubType = EVPDataValueSubTypeCodeEnum.Guid } },
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue() { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } }
            };
        }
    }
}
