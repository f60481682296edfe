/*
 * Defines the controller telegram-request trace telegram. Its constructor tags it
 * CtrlTelegramRequest and presets the same five empty string entries as the other controller
 * telegrams.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Controller
{
    [DataContract]
    public class VPDiagnosticTraceComControllerTelegramRequestTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComControllerTelegramRequestTelegram()
        {
            TelegramType = EVPTelegramTypeEnum.CtrlTelegramRequest;

            // The keys are DiagnosticClientId, DiagnosticClientName, Source, Message and
            // MessageDetail. The alias names ClientId, ClientName, DataGuid and DataContext share
            // those values, so they compare equal to these same keys.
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
}
