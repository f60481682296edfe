/*
 * Builds the runtime trace telegram, tagged SrvRuntime, whose TelegramData holds only the identity
 * and text entries it shares with the other server telegrams.
 */
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Server
{
    [DataContract]
    public class VPDiagnosticComSrvRuntimeData : VPDiagnosticTraceTelegram
    {
        /// <summary>
        /// Replaces the base constructor's empty dictionary with five string entries that start
        /// empty, so Message or GetValue&lt;string&gt; on any of them returns an empty string, not
        /// null.
        /// </summary>
        public VPDiagnosticComSrvRuntimeData()
        {
            this.TelegramType = EVPTelegramTypeEnum.SrvRuntime;
            this.TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid }},
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } }
            };
        }
    }
}
