/*
 * Describes one connected client of the communication server as a trace telegram tagged
 * SrvClients. The constructor seeds TelegramData with the common identity and text entries plus
 * the client connection fields. Each entry carries a TypeCode, and identifier and time entries
 * also carry a sub-type. Values are later replaced through SetValue and read through GetValue<T>,
 * which converts by the ValueType recorded here.
 */
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Server
{
    [DataContract]
    public class VPDiagnosticTraceComSrvClientTelegram : VPDiagnosticTraceTelegram
    {
        /// <summary>
        /// The base constructor's empty dictionary is discarded below. Code that writes through
        /// TelegramData[key] throws KeyNotFoundException for any key not listed here.
        /// </summary>
        public VPDiagnosticTraceComSrvClientTelegram()
        {
            this.TelegramType = EVPTelegramTypeEnum.SrvClients;
            // Some defaults are boxed in a narrower type than ValueType names. ClientBlockLength
            // and ClientBufferSize hold int 0 under UInt32, yet GetValue<uint> returns 0u, because
            // the TypeCodes match and Convert.ChangeType turns the int into UInt32 before the
            // cast. ClientAliveTimeOut, ClientLoginTime and ClientLastAccessTime store plain
            // double and long values. Their TimeSpan and DateTime sub-types only label the
            // meaning, since GetValue ignores them and converts by ValueType. ClientConnectionId,
            // like DiagnosticClientId, keeps its Guid as a string.
            this.TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid }},
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.ClientBlockLength, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.UInt32 } },
                { EVPDataMemberItemKeyEnum.ClientBufferSize, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.UInt32 } },
                { EVPDataMemberItemKeyEnum.ClientConnectionId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid } },
                { EVPDataMemberItemKeyEnum.ClientDeviceType, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.ClientIsChannel, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.ClientIsFirstGetCyclicData, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.ClientIsFirstGetErrorLeds, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.ClientIsFirstGetProtectionLevel, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.ClientIsTempClient, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.ClientAliveTimeOut, new VPDiagnosticDataItemValue { Value = (double)0, ValueType = System.TypeCode.Double, ValueSubType = EVPDataValueSubTypeCodeEnum.TimeSpan } },
                { EVPDataMemberItemKeyEnum.ClientLoginTime, new VPDiagnosticDataItemValue { Value = (long)0, ValueType = System.TypeCode.Int64, ValueSubType = EVPDataValueSubTypeCodeEnum.DateTime } },
                { EVPDataMemberItemKeyEnum.ClientLastAccessTime, new VPDiagnosticDataItemValue { Value = (long)0, ValueType = System.TypeCode.Int64, ValueSubType = EVPDataValueSubTypeCodeEnum.DateTime } },
                { EVPDataMemberItemKeyEnum.ClientSubDeviceId, new VPDiagnosticDataItemValue { Value = (ushort)0, ValueType = System.TypeCode.UInt16 } },
                { EVPDataMemberItemKeyEnum.ClientTelegramCount, new VPDiagnosticDataItemValue { Value = (long)0, ValueType = System.TypeCode.Int64 } },
                { EVPDataMemberItemKeyEnum.ClientJobCount, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.State, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
            };
        }
    }
}
