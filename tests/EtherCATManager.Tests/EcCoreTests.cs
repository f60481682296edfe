// The ESI cache and the engine's IO manager are process-wide: classes that build them must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EtherCATManager.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using EcCore;
    using EcEniEngine;
    using EcMasterDotNet;

    using Xunit;

    using EcConfigurationV1 = EcCore.UpgradeV15.EcConfigurationV1;

    public class EcCoreTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>
        /// Counts how often the error states report that earlier errors were solved.
        /// </summary>
        class SolvedListener : EcErrorStates.INotifier
        {
            public int Solved;

            public void EcErrorStatesOnSolved() => Solved++;
        }

        [Fact]
        public void ErrorStates_ReportSolvedOnlyWhenARunWithErrorsIsFollowedByAClean()
        {
            var listener = new SolvedListener();
            var states = new EcErrorStates(listener);
            // Codes 0, 1 and 2 are mapped to run start, run stop and an overlapping-process-data
            // error.
            states.Add(3, 0, EcErrorStates.EErrorState.EStarted);
            states.Add(3, 1, EcErrorStates.EErrorState.EStopped);
            states.Add(3, 2, EcErrorStates.EErrorState.EOverlappingProcessData);

            states.Handle(3, 0);
            states.Handle(3, 2);
            states.Handle(3, 1);
            Assert.True(states.IsErrorStateSet());
            Assert.False(states.IsErrorStateSet(EcErrorStates.EErrorState.EOverlappingProcessData));
            Assert.Equal(0, listener.Solved);

            // A clean run after the faulty one clears the errors and tells the listener once.
            states.Handle(3, 0);
            states.Handle(3, 1);
            Assert.False(states.IsErrorStateSet(null));
            Assert.Equal(1, listener.Solved);

            // Unknown codes are ignored; another clean run is no news.
            states.Handle(3, 9);
            states.Handle(3, 0);
            states.Handle(3, 1);
            Assert.Equal(1, listener.Solved);
        }

        [Fact]
        public void CustomProperties_NestedGroupsStayApart_AndASlaveLoadsOnlyItsOwnBlock()
        {
            var list = new EcCustomPropertyList();
            list["Top"] = "1";
            // The group's key is stored in the parent under the prefix "INTERNAL@VARIABLES@", yet
            // the parent's Keys lists only "Top" and the group's Keys only "a".
            var group = new EcCustomPropertyList.NestedList(list, "VARIABLES");
            group["a"] = "x";
            Assert.Equal(new[] { "Top" }, list.Keys);
            Assert.Equal(new[] { "a" }, group.Keys);
            Assert.True(list.ContainsKey("INTERNAL@VARIABLES@a"));

            // Slave 7's block must be skipped. Slave 5 has two blocks, and its first block holds
            // "k" twice, the second time with an empty value.
            var stored = new List<EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>>
            {
                Block(7, ("k", "other")),
                Block(5, ("k", "v"), ("k", ""), ("n", "1")),
                Block(5, ("k", "later"))
            };
            list.DeserializeXml(5u, stored);

            // An empty duplicate does not blank the value, and a second block of the slave is ignored.
            Assert.Equal(new[] { "k", "n" }, list.Keys.OrderBy(k => k));
            Assert.Equal("v", list["k"]);
        }

        /// <summary>
        /// Builds one stored block: a slave number with its key/value pairs in the given order.
        /// </summary>
        static EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>> Block(uint slave, params (string, string)[] items)
        {
            return new EcConfiguration.KeyValue<uint, List<EcConfiguration.KeyValue<string, string>>>(
                slave, items.Select(i => new EcConfiguration.KeyValue<string, string>(i.Item1, i.Item2)).ToList());
        }

        [Fact]
        public void MasterDataTypes_MapToEngineTypesAndBack()
        {
            Assert.Equal(EcEniCoeOdDataType.EUnsigned8, EcMasterUnit.EcMasterTypeConverter.ConvertDataType(EDataTypes.eUINT8));
            Assert.Equal(EcEniCoeOdDataType.EReal32, EcMasterUnit.EcMasterTypeConverter.ConvertDataType(EDataTypes.eREAL32));
            Assert.Equal(EcEniCoeOdDataType.EArrayOfInteger16, EcMasterUnit.EcMasterTypeConverter.ConvertDataType(EDataTypes.eARRAY_OF_INT));
            Assert.Equal(EDataTypes.eINT32, EcMasterUnit.EcMasterTypeConverter.ConvertDataType(EcEniCoeOdDataType.EInteger32));
            Assert.Equal(EcEtherCatState.ESafeop, EcMasterUnit.EcMasterTypeConverter.ConvertState(DN_EC_T_STATE.eEcStateSafeop));
        }

        /// <summary>
        /// Records each helper call in order, together with the value that the call reads from its
        /// node.
        /// </summary>
        class V1Recorder : EcConfigurationV1.IHelper
        {
            public readonly List<string> Calls = new List<string>();

            public void OnDeserializeConfigDevice(EcSerializationInfo serInfo, XPathNavigator settingsNode, EcEniDevice device)
                => Calls.Add("settings " + device.Name + " " + settingsNode.SelectSingleNode("CycleTimeUs").Value);

            public void OnDeviceLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniDevice device)
                => Calls.Add("ui " + device.Name);

            public void OnSlaveLoadUiConfiguration(EcSerializationInfo serInfo, XPathNavigator uiNode, EcEniSlave slave)
                => Calls.Add("slave " + slave.Address + " " + uiNode.SelectSingleNode("CustomProperties/Property/@Value").Value);
        }

        [Fact]
        public void ConfigurationV1_ImportsEachDeviceWithItsSlaves_AndHandsOnTheStoredSettings()
        {
            var source = new EcEniFile().Device;
            var first = source.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            var second = source.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(source.AddSlave(first));
            Assert.True(source.AddSlave(first, null, second));
            XElement config;
            using (var eni = new MemoryStream())
            {
                Assert.True(source.GenerateEni(eni));
                // The ENI may start with a byte order mark, which GetString keeps as U+FEFF.
                config = XDocument.Parse(System.Text.Encoding.UTF8.GetString(eni.ToArray()).TrimStart('\uFEFF')).Root.Element("Config");
            }
            var slaves = config.Elements("Slave").ToList();
            // Only the second ENI slave gets an Engine block, so the recorder expects exactly one
            // slave call, for address 2, with "v2".
            slaves[1].Add(XElement.Parse("<Engine><Settings><CustomProperties><Property Key='k' Value='v2'/></CustomProperties></Settings></Engine>"));
            // The old layout is Configuration, then Device with its Name and Engine/Settings,
            // followed by the ENI slave elements.
            var project = new XElement("Configuration",
                new XElement("Device", new XElement("Name", "Dev"),
                    XElement.Parse("<Engine><Settings><CycleTimeUs>2000</CycleTimeUs></Settings></Engine>"), slaves));

            var recorder = new V1Recorder();
            var v1 = new EcConfigurationV1(new EcEniFile(), "old") { Helper = recorder };
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(project.ToString())))
                Assert.True(v1.LoadConfiguration(stream, false));

            Assert.Equal(2, v1.Devices.Single().Slaves.Count);
            // Device settings are handed on before the device UI, and the device UI before any
            // slave.
            Assert.Equal(new[] { "settings Dev 2000", "ui Dev", "slave 2 v2" }, recorder.Calls);

            // Three bytes that are not XML make the load return false rather than throw.
            using (var broken = new MemoryStream(new byte[] { 1, 2, 3 }))
                Assert.False(v1.LoadConfiguration(broken, false));
        }
    }
}
