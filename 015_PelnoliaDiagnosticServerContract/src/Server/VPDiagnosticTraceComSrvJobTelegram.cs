/*
 * Defines the job trace telegram, tagged SrvJobs, which describes one job of the communication
 * server. Its constructor fills TelegramData with the shared identity and text entries plus the
 * job fields. SetValue and GetValue<T> later write and read these entries using the TypeCode and
 * sub-type set here.
 */
using System;
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Server
{
    [DataContract]
    public class VPDiagnosticTraceComSrvJobTelegram : VPDiagnosticTraceTelegram
    {
        /// <summary>
        /// Discards the base constructor's empty dictionary, so only the keys below exist
        /// afterwards.
        /// </summary>
        public VPDiagnosticTraceComSrvJobTelegram()
        {
            this.TelegramType = EVPTelegramTypeEnum.SrvJobs;
            // JobId is boxed as ushort to match UInt16, so GetValue<ushort> converts directly.
            // JobJobData and JobAnswer carry the Array sub-type. When the requested type's
            // TypeCode differs from their Byte ValueType, as it does for any array type, GetValue
            // falls through to TryChangeType. That method casts Value directly instead of
            // converting it, and returns default if the cast fails.
            this.TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid }},
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.JobClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String ,ValueSubType = EVPDataValueSubTypeCodeEnum.Guid}},
                { EVPDataMemberItemKeyEnum.JobId, new VPDiagnosticDataItemValue { Value = (ushort)0, ValueType = System.TypeCode.UInt16 } },
                { EVPDataMemberItemKeyEnum.JobType, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.JobIsActive, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.JobIsFinish, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.JobIsCyclicJob, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.JobJobData, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = System.TypeCode.Byte,ValueSubType = EVPDataValueSubTypeCodeEnum.Array } },
                { EVPDataMemberItemKeyEnum.JobAnswer, new VPDiagnosticDataItemValue { Value = String.Empty, ValueType = System.TypeCode.Byte ,ValueSubType = EVPDataValueSubTypeCodeEnum.Array} }
            };
        }
    }
}
