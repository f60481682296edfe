/*
 * Defines the user-defined trace telegram, tagged UserDefine, with a minimal dictionary of client
 * id, client name and Message entries.
 */
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types
{
    [DataContract]
    public class VPDiagnosticTraceComUserDefinedTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComUserDefinedTelegram()
        {
            this.TelegramType = EVPTelegramTypeEnum.UserDefine;
            // Only these three keys exist. The base Message property works, but writes through
            // TelegramData[key] for any other key throw KeyNotFoundException.
            this.TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid }},
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } }
            };
        }
    }
}
