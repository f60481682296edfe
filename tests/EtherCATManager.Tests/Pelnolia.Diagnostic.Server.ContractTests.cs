namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    using Pelnolia.Diagnostic.Server.Contract.Types;
    using Pelnolia.Diagnostic.Server.Contract.Types.Controller;
    using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
    using Pelnolia.Diagnostic.Server.Contract.Types.Factory;
    using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;

    using Xunit;

    public class PelnoliaDiagnosticServerContractTests
    {
        [Fact]
        public void ControllerLogTelegramCarriesItsPresetKeysAcrossTheWire()
        {
            var client = new VPDiagnosticClientInfo { Name = "Online controller" };
            // The RecievedLog preset already holds DataGuid and DataContext. Those entries are
            // therefore set through the indexer rather than added.
            var telegram = (IVPDiagnosticTraceTelegram)VPDiagnosticTelegramFactory.Instance()
                .CreateDataInstance(EVPTelegramTypeEnum.RecievedLog, client);
            telegram.Message = "Telegram successful received";
            telegram.TelegramData[EVPDataMemberItemKeyEnum.DataGuid].SetValue("ReceiveTelegram()");
            telegram.TelegramData[EVPDataMemberItemKeyEnum.DataContext].SetValue("Return Code: 0");
            // JobId is not in the preset, so it has to be added.
            telegram.TelegramData.Add(EVPDataMemberItemKeyEnum.JobId, new VPDiagnosticDataItemValue { Value = (ushort)7, ValueType = TypeCode.UInt16 });

            // The serializer is built for the base type. Reading back must still give the
            // controller runtime subtype.
            var serializer = new DataContractSerializer(typeof(VPDiagnosticTraceTelegram));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, telegram);
            stream.Position = 0;
            var received = (VPDiagnosticTraceTelegram)serializer.ReadObject(stream);

            // A telegram created as RecievedLog comes back as a CtrlRuntime telegram.
            Assert.IsType<VPDiagnosticTraceComControllerRuntimeTelegram>(received);
            Assert.Equal(EVPTelegramTypeEnum.CtrlRuntime, received.TelegramType);
            Assert.Equal("Online controller", received.ClientInfo.Name);
            Assert.Equal("Telegram successful received", received.Message);
            // The values set under DataGuid and DataContext are expected back under Source and
            // MessageDetail.
            Assert.Equal("ReceiveTelegram()", received.TelegramData[EVPDataMemberItemKeyEnum.Source].GetValue<string>());
            Assert.Equal("Return Code: 0", received.TelegramData[EVPDataMemberItemKeyEnum.MessageDetail].GetValue<string>());
            Assert.Equal((ushort)7, received.TelegramData[EVPDataMemberItemKeyEnum.JobId].GetValue<ushort>());
        }

        [Fact]
        public void FactoryRefusesAKindWithoutPreset()
        {
            // DiagCommands has no preset, so the factory throws instead of returning an empty
            // telegram.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                VPDiagnosticTelegramFactory.Instance().CreateTelegramInstance(EVPTelegramTypeEnum.DiagCommands));
        }

        [Fact]
        public void DataItemValueConvertsToItsTypeCodeAndDefaultsWhenEmpty()
        {
            // The value is stored as an int. GetValue converts it by ValueType, so 42 with UInt16
            // gives (ushort)42.
            var item = new VPDiagnosticDataItemValue { Value = 42, ValueType = TypeCode.UInt16 };
            Assert.Equal((ushort)42, item.GetValue<ushort>());
            // An item without a value returns default(T), which is null for string.
            Assert.Null(new VPDiagnosticDataItemValue { ValueType = TypeCode.String }.GetValue<string>());
        }
    }
}
