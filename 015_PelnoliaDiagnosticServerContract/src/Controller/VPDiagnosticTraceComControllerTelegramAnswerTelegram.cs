/*
 * Defines the controller telegram-receive trace telegram. Its constructor tags it
 * CtrlTelegramReceive and presets five empty string entries: client id with the Guid subtype,
 * client name, source, message and message detail.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Controller
{
    [DataContract]
    public class VPDiagnosticTraceComControllerTelegramAnswerTelegram : VPDiagnosticTraceTelegram
    {
        public VPDiagnosticTraceComControllerTelegramAnswerTelegram()
        {
            // The factory builds this class for CtrlTelegramReceive, so the type tag says Receive
            // while the class name says Answer.
            TelegramType = EVPTelegramTypeEnum.CtrlTelegramReceive;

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
