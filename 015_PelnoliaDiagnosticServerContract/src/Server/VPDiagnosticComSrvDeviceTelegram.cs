/*
 * Defines the device-status trace telegram. Its constructor tags the telegram as a device record
 * and fills TelegramData with one typed, default-valued entry for each device field. Senders
 * overwrite entry values through VPDiagnosticDataItemValue.SetValue, and readers fetch them with
 * GetValue<T>, which converts using the ValueType fixed here. The inherited Message property reads
 * and writes the Message entry of this same dictionary, so both views share one value.
 */
using System.Runtime.Serialization;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Server
{
    /// <summary>
    /// Listed among the base class's known types, so it can be sent wherever a
    /// VPDiagnosticTraceTelegram is declared.
    /// </summary>
    [DataContract]
    public class VPDiagnosticComSrvDeviceTelegram : VPDiagnosticTraceTelegram
    {
        /// <summary>
        /// The protected base constructor runs first and creates an empty dictionary, which this
        /// constructor replaces entirely, so the key set afterwards is exactly the one listed
        /// below.
        /// </summary>
        public VPDiagnosticComSrvDeviceTelegram()
        {
            // The tag is sent as its own data member, so a receiver can tell this record apart
            // from the other telegrams, which share keys such as DiagnosticClientId, Source and
            // Message.
            this.TelegramType = EVPTelegramTypeEnum.SrvDevice;
            // The collection initializer adds each key once, so listing a key twice throws
            // ArgumentException when the telegram is constructed. Each default is boxed in the
            // type that ValueType names, for example (byte)0 for the LED and interval entries,
            // because GetValue converts with Convert.ChangeType to ValueType. DeviceErrorCount
            // holds int 0 under Int32, so GetValue<int> matches directly and returns 0. SetValue
            // never changes ValueType, so later writes should keep the same runtime type. The Guid
            // sub-type entries still hold strings, and GetValue looks at the sub-type only for
            // Array.
            this.TelegramData = new VPClientTelegramDataDictionary
            {
                { EVPDataMemberItemKeyEnum.DiagnosticClientId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String , ValueSubType = EVPDataValueSubTypeCodeEnum.Guid }},
                { EVPDataMemberItemKeyEnum.DiagnosticClientName, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Source, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.Message, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.MessageDetail, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.DeviceType, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.DeviceId, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String ,ValueSubType = EVPDataValueSubTypeCodeEnum.Guid}},
                { EVPDataMemberItemKeyEnum.DeviceCommunicationLineInUse, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.DeviceConnected, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.DeviceAddress, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.DeviceConnectedClientCount, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceErrorCount, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceJobCount, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceHasActiveJob, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.DeviceMinCycleTime, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceActualCycleTime, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceMaxCycleTime, new VPDiagnosticDataItemValue { Value = 0, ValueType = System.TypeCode.Int32 } },
                { EVPDataMemberItemKeyEnum.DeviceBlockStatusState, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.DeviceBus1Led, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceBus1Intervall, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceBus2Led, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceBus2Intervall, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceIsOnceNeeded, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.DeviceIsPause, new VPDiagnosticDataItemValue { Value = false, ValueType = System.TypeCode.Boolean } },
                { EVPDataMemberItemKeyEnum.DeviceLevelPlc, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceSfIntervall, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceSfLed, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceLevelModeSwitch, new VPDiagnosticDataItemValue { Value = (byte)0, ValueType = System.TypeCode.Byte } },
                { EVPDataMemberItemKeyEnum.DeviceModeSwitchPosition, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                { EVPDataMemberItemKeyEnum.State, new VPDiagnosticDataItemValue { Value = string.Empty, ValueType = System.TypeCode.String } },
                 
            };
        }
    }
}
