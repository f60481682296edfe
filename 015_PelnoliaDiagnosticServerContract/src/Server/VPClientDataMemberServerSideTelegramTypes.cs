/*
 * Defines the server-side telegram answer and request trace telegrams. Each constructor tags its
 * instance SrvTelegramAnswer or SrvTelegramRequest and presets the same five entries the
 * controller telegrams use, all holding empty strings. As a result, the same keys exist whichever
 * of these classes the factory builds.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Server
{
    #region ComSrvTelegramAnswerTelegram
    [DataContract]
    public class VPDiagnosticTraceComSrvTelegramAnswerTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComSrvTelegramAnswerTelegram()
        {
            // The factory switches on this same tag to build this class, so tag and class stay
            // paired.
            TelegramType = EVPTelegramTypeEnum.SrvTelegramAnswer;

            // Client id alone carries the Guid subtype while its value type stays String. The
            // Source entry, which the DataGuid alias also reaches, has no subtype.
            TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String, ValueSubType = EVPDataValueSubTypeCodeEnum.Guid } },
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue() { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } }
            };
        }
    }
    #endregion

    #region ComSrvTelegramRequestTelegram
    [DataContract]
    public class VPDiagnosticTraceComSrvTelegramRequestTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComSrvTelegramRequestTelegram()
        {
            // SrvTelegramRequest is the tag the factory maps to this class.
            TelegramType = EVPTelegramTypeEnum.SrvTelegramRequest;

            // This is the same entry set as the answer telegram, so the two classes differ only in
            // their type tag.
            TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String, ValueSubType = EVPDataValueSubTypeCodeEnum.Guid } },
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue() { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = TypeCode.String } }
            };
        }
    }
    #endregion
}
