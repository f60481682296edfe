/*
 * Tests drive the EtherCAT core model through an EcAppInstance, and the class fixture's identity
 * is used to create slaves. They cover removing a custom property group and loading a saved
 * configuration whose format version is rewritten to 16.0. They also check which tab notifications
 * an added group raises, the types in the PD layout export, and the FoE progress percentage taken
 * from a mailbox notification. The last test reads slave states by station address after going
 * online. Each app instance is disposed by its using block, and the online test also disconnects
 * in finally.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    using EcCore;
    using EcEniEngine;
    using EcMasterDotNet;

    using Xunit;

    /// <summary>
    /// Core model jobs: custom property groups, the upgrade of an old configuration, tab
    /// notifications, the PD layout export and the slave state query by station address on the
    /// master stand-in.
    /// </summary>
    public class CoreModelFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void CustomProperties_ClearAllOfAGroup_RemovesTheGroupAndKeepsTheParentsKeys()
        {
            var list = new EcCustomPropertyList();
            list["Top"] = "1";
            var group = new EcCustomPropertyList.NestedList(list, "VARIABLES");
            group["a"] = "x";

            // Clearing the nested VARIABLES group must empty only that group: the group itself
            // goes, and the parent's own key Top stays.
            group.ClearAll();

            Assert.Empty(group.Keys);
            Assert.Equal(new[] { "Top" }, list.Keys);
        }

        [Fact]
        public void ConfigurationV16_TwoDevicesWithCyclicTasks_FirstWithADuplicateTaskId_IsUpgraded()
        {
            string xml;
            using (var app = new EcAppInstance())
            {
                // Two devices: the first has task id 1 twice, the second has it once.
                foreach (var ids in new[] { new[] { "1", "1" }, new[] { "1" } })
                {
                    var device = EcDevice.CreateDevice(app.Configuration);
                    app.Configuration.AddDevice(device);
                    device.SettingsData.Settings.CyclicTasks.AddRange(ids.Select(id => new EcDeviceCfgSettings.CyclicTask { TaskId = id }));
                    // Write stores the edited settings back into the device's settings data before
                    // the configuration is saved.
                    device.SettingsData.Write(device.SettingsData.Settings);
                }
                using (var saved = new MemoryStream())
                {
                    Assert.True(app.Configuration.Save(saved));
                    // The saved configuration is gzip-compressed XML, so it is unpacked to text
                    // before the version is edited.
                    using (var unzip = new GZipStream(new MemoryStream(saved.ToArray()), CompressionMode.Decompress))
                    using (var reader = new StreamReader(unzip))
                        xml = reader.ReadToEnd();
                }
            }
            // Replaces whatever version text stands before the next tag with 16.0, so that loading
            // treats the file as old and runs the upgrade.
            xml = Regex.Replace(xml, "<FileFormatVersion>[^<]*<", "<FileFormatVersion>16.0<");

            using (var app = new EcAppInstance())
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                Assert.True(app.Configuration.Load(stream, "old", out bool upgraded));
                Assert.True(upgraded);
                // Each device keeps its default task 0 and one task 1.
                Assert.Equal(new[] { "0,1", "0,1" }, app.Configuration.Devices.Select(d => string.Join(",", d.SettingsData.Settings.CyclicTasks.Select(t => t.TaskId))));
            }
        }

        [Fact]
        public void Notifier_AnAddedGroup_RefreshesTheVariablesSettingsAndCyclicTasksTabs()
        {
            using (var app = new EcAppInstance())
            {
                var device = EcDevice.CreateDevice(app.Configuration);
                var codes = new List<NotificationCode>();
                // GetAllNotifications splits one raised code and its data into separate
                // notifications, so the list collects each of them.
                device.GenericNotificationEvent += (s, e) => codes.AddRange(EcNotifier.GetAllNotifications(e.Code, e.Data).Select(n => n.Code));

                // The group code is added to the notifier, and Notify then raises it through
                // GenericNotificationEvent.
                device.Notifier.Add(NotificationCode.EOnAddGroup);
                device.Notifier.Notify();

                Assert.Contains(NotificationCode.EOnHcTabChanged, codes);
                Assert.Contains(NotificationCode.EOnVariablesTabChanged, codes);
                Assert.Contains(NotificationCode.EOnSettingsTabChanged, codes);
                Assert.Contains(NotificationCode.EOnCyclicTasksTabChanged, codes);
            }
        }

        [Fact]
        public void PdLayoutExport_A16BitBitArrayIsTwoBytes_AndALintIsSigned()
        {
            using (var app = new EcAppInstance())
            {
                var device = EcDevice.CreateDevice(app.Configuration);
                var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
                Assert.True(device.AppendSlave(slave));
                var pdo = slave.VariablesData.Variables.Single(v => v.Name == "In0").Pdo;
                var types = EcEniSlaveCoe.CoeGenOdDataTypes(slave.EniSlave);
                // Both variables are added at offset 0 of the PDO that holds In0.
                Assert.True(slave.VariablesData.AddVariable(pdo, "Flags", types.First(t => t.Name == "BITARR16"), 0));
                Assert.True(slave.VariablesData.AddVariable(pdo, "Count", types.First(t => t.Name == "LINT"), 0));

                // GetTempFileName creates an empty file, and the export writes into it. The
                // finally block deletes it whether or not the asserts pass.
                var file = Path.GetTempFileName();
                try
                {
                    Assert.True(EcExportVariables.Export(device, "PDLAYOUT", file));
                    var lines = File.ReadAllLines(file);
                    // 16 bits are two bytes, so every BITARR16 line must declare a two-element
                    // array.
                    Assert.All(lines.Where(l => l.Contains("Datatype: BITARR16")), l => Assert.Contains("[2];", l));
                    Assert.All(lines.Where(l => l.Contains("Datatype: LINT")), l => Assert.StartsWith("  EC_T_INT64 ", l));
                    // The count of four pins exactly how many lines the export writes for the two
                    // added variables.
                    Assert.Equal(4, lines.Count(l => l.Contains("Datatype: BITARR16") || l.Contains("Datatype: LINT")));
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FoeProgress_AnEmptyFile_OrOneAbove42MB_ReportsItsPercentage()
        {
            using (var app = new EcAppInstance())
            using (var bar = EcProgressBar.Create(100))
            {
                var unit = EcDevice.CreateDevice(app.Configuration).MasterUnit;
                // The progress bar and a non-zero mailbox handle are set by reflection, since the
                // handler reads these fields.
                typeof(EcMasterUnit).GetField("_curProgressBar", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(unit, bar);
                typeof(EcMasterUnit).GetField("_curMbx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(unit, new IntPtr(1));
                // With size 0 and 0 bytes transferred, the expected result is 0. With 100 << 20 =
                // 104,857,600 bytes, half is 52,428,800, so the expected result is 50.
                foreach (var (size, percent) in new[] { (0u, 0), (100u << 20, 50) })
                {
                    var foe = new DN_EC_T_MBX_DATA_FOE { dwFileSize = size, dwTransferredBytes = size / 2 };
                    // Calls the timer notification handler directly, with a mailbox-received FoE
                    // download notification.
                    unit.OnNotificationFromTimer(DN_NotifyType.EC_NOTIFYTYPE_INFO, DN_NotifyCode.EC_E_NOTIFY_MBOXRCV,
                        new DN_EC_T_MBOXRCV { eMbxTferType = DN_EC_T_MBXTFER_TYPE.eMbxTferType_FOE_DOWNLOAD, MbxData = foe }, null);
                    Assert.Equal(percent, EcProgress.Current.Value);
                }
            }
        }

        [Fact]
        public void Online_SlaveStateByStationAddress_WithRequestedState()
        {
            using (var app = new EcAppInstance(null, null))
            {
                // OnlineTests.ConnectAndScan connects the master and scans the bus, so this test
                // needs a live network.
                var device = OnlineTests.ConnectAndScan(app);
                try
                {
                    Assert.True(device.VerifyMasterState(EcEtherCatState.EOp), device.LastErrorText);
                    foreach (var slave in device.Slaves)
                    {
                        // The query takes a ushort station address. It must report both the
                        // current and the requested state as Op for every scanned slave.
                        Assert.True(device.MasterUnit.GetSlaveStateByAddress((ushort)slave.Address, out var cur, out var req));
                        Assert.Equal(EcEtherCatState.EOp, cur);
                        Assert.Equal(EcEtherCatState.EOp, req);
                    }
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }
    }
}
