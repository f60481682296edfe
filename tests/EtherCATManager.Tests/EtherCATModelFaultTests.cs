/*
 * Reaches internal or hard-to-build parts of the EtherCAT model through reflection, looking types
 * and members up by their names. Objects whose constructors cannot run here are made with
 * FormatterServices.GetUninitializedObject, so only the fields a test assigns are set. Tests that
 * change shared state undo it in finally: the static parameter model table gets its entry removed,
 * the temporary ESI folders are deleted, and the connected device is disconnected. The online test
 * reuses OnlineTests.ConnectAndScan, so it needs the same native master library and bus.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;

    using EcCore;
    using Pelnolia.Fieldbus.VPEtherCAT.Data;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
    using Pelnolia.VPSystem.VPManagement.Attributes;

    using Xunit;

    /// <summary>
    /// The CoE sequence that tells devices of one identity apart, run on a slave of the master
    /// stand-in; the backup the ESI install makes before it overwrites a referenced file; and
    /// sub-block 2 of system data block 7004, whose creator is internal and whose block and
    /// configuration constructors need WPF, so the test builds them uninitialized.
    /// </summary>
    public class EtherCATModelFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>The internal VPEthercatCoeInterface.ExecuteSequence, as the S7 configuration calls it.</summary>
        private static bool ExecuteSequence(EcDevice device, string sequence, Dictionary<string, byte[]> result)
        {
            // The type is not public, so it is looked up by name in the data manager's assembly;
            // if the name does not match, GetType returns null and the next line throws a
            // NullReferenceException.
            var type = typeof(VPEthercatDataManager).Assembly.GetType("Pelnolia.Fieldbus.VPEtherCAT.Model.VPEthercatCoeInterface");
            // A new instance wraps the device and runs the sequence against its first slave.
            // Upload commands store their bytes in result under their resultVariablesName, which
            // is why the first test reads result["identity"].
            return (bool)type.GetMethod("ExecuteSequence").Invoke(Activator.CreateInstance(type, device), new object[] { device.Slaves[0], sequence, result });
        }

        [Fact]
        public void CoeSequence_UploadsWithCompleteAccess_AndFailsWhenTheSlaveRejectsADownload()
        {
            using (var app = new EcAppInstance(null, null))
            {
                var device = OnlineTests.ConnectAndScan(app);
                try
                {
                    var result = new Dictionary<string, byte[]>();

                    // 0x1018 read whole: subindex 0 padded to two bytes, then vendor, product code, ...
                    Assert.True(ExecuteSequence(device, "<seq><sdoCoeUploadCommand index=\"0x1018\" subIndex=\"0\" completeAccess=\"true\" minSizeToRead=\"18\" resultVariablesName=\"identity\"/></seq>", result));
                    // 18 bytes are the two-byte padded subindex 0 followed by four 32-bit entries,
                    // so vendor ID sits at offset 2 and product code at offset 2 + 4 = 6.
                    Assert.Equal(18, result["identity"].Length);
                    Assert.Equal(EcEniEngineEsiFolder.ProductCode, BitConverter.ToUInt32(result["identity"], 6));

                    // The device type 0x1000 is read only.
                    Assert.False(ExecuteSequence(device, "<seq><sdoCoeDownloadCommand index=\"0x1000\" subIndex=\"0\" completeAccess=\"false\"><parameterValue>0x01,0x00,0x00,0x00</parameterValue></sdoCoeDownloadCommand></seq>", result));
                }
                finally
                {
                    // Runs even when an assertion fails, so the device is not left connected for
                    // the next online test.
                    device.Disconnect();
                }
            }
        }

        /// <summary>
        /// Implements the master element with plain settable properties. The creator reads the
        /// configuration and the two address area sizes from it. Subscribe returns null.
        /// </summary>
        private sealed class Master : IVPEthercatMasterElement
        {
            public IVPEthercatConfiguration EthercatConfiguration { get; set; }
            public uint MaxInputAddressArea { get; set; }
            public uint MaxOutputAddressArea { get; set; }
            public string IpAddressAsString { get; set; }
            public string SubNetMaskAsString { get; set; }
            public string RouterAddressAsString { get; set; }
            public IDisposable Subscribe(IObserver<string> observer) { return null; }
        }

        [Fact]
        public void Sdb7004ImageSubBlockOfAnUncalculatedIoMappingHoldsZeroedAreas()
        {
            // No constructor runs, so the address manager assigned next is the configuration's
            // only populated member set by the test.
            var configuration = (VPEcmEthercatConfiguration)FormatterServices.GetUninitializedObject(typeof(VPEcmEthercatConfiguration));
            configuration.AdressManager = new VPEcmEthercatAdressManager(null);
            var sdb = (VPS7SystemDataBlock7004)FormatterServices.GetUninitializedObject(typeof(VPS7SystemDataBlock7004));
            // With areas of 4 and 2 bytes, the expected block is 2 bytes of ID, 2 of length, 4
            // holding the size 4 plus 4 zero bytes, then 4 holding the size 2 plus 2 zero bytes: 2
            // + 2 + 8 + 6 = 18, all numbers big-endian.
            sdb.MasterElement = new Master { EthercatConfiguration = configuration, MaxInputAddressArea = 4, MaxOutputAddressArea = 2 };
            var creator = typeof(VPS7SystemDataBlock7004).Assembly.GetType("Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockCreators.VPCreatorSdb7004");

            // CreateParameterDataBlock02 is a non-public instance method, so it is invoked on the
            // object held in the creator's public static Instance field.
            var block = (byte[])creator.GetMethod("CreateParameterDataBlock02", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(creator.GetField("Instance").GetValue(null), new object[] { sdb });

            // ID 2, length 18, then each area's size and that many zero bytes.
            Assert.Equal(new byte[] { 0, 2, 0, 18, 0, 0, 0, 4, 0, 0, 0, 0, 0, 0, 0, 2, 0, 0 }, block);
        }

        [Fact]
        public void ConfigurationMembersAreStoredUnderDistinctPersistentKeys()
        {
            // Cycle time and diagnostic address once shared a key, so one overwrote the other.
            var keys = typeof(VPEthercatConfigurationBase).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Select(m => m.GetCustomAttribute<PersistentAttribute>()).Where(a => a != null).Select(a => a.Key).ToList();
            // DeclaredOnly limits the count to members written in VPEthercatConfigurationBase
            // itself; adding or removing a persistent member there changes the expected 8.
            Assert.Equal(8, keys.Count);
            // Distinct count equal to the total means no key is used by two members.
            Assert.Equal(keys.Count, keys.Distinct().Count());
        }

        [Fact]
        public void RemovingAnUncachedModuleWithShiftMovesTheLaterCachedModelsUp()
        {
            // A private static table shared by the whole test run, so the entry added below must
            // be removed again in finally.
            var table = (IDictionary)typeof(VPParameterModelFactory).GetField("ModelMappingTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The key type is a non-public nested class, so its properties are set through
            // reflection.
            var infoType = typeof(VPParameterModelFactory).GetNestedType("VPModuleInformation", BindingFlags.NonPublic);
            // Built without a constructor; it serves only as the OwnerSlave value of the key.
            var slave = (EcSlave)FormatterServices.GetUninitializedObject(typeof(EcSlave));
            var key = Activator.CreateInstance(infoType);
            infoType.GetProperty("OwnerSlave").SetValue(key, slave);
            infoType.GetProperty("UsedSlotNumber").SetValue(key, 3u);
            table.Add(key, FormatterServices.GetUninitializedObject(typeof(VPDeviceParameterModel)));
            try
            {
                // Slot 2 has no cached model; the model of slot 3 now belongs to slot 2.
                VPParameterModelFactory.RemoveModule(slave, 2, true);
                // The same key object is read back, so the test expects RemoveModule to change
                // that key in place, moving slot 3 to 2.
                Assert.Equal(2u, infoType.GetProperty("UsedSlotNumber").GetValue(key));
            }
            finally
            {
                // Removes the entry by the same key object so the table is left as it was.
                table.Remove(key);
            }
        }

        [Fact]
        public void InstallingAReferencedFileBacksUpTheInstalledCopy()
        {
            // A GUID in "N" format gives each run its own folder under the temp path.
            var dir = Path.Combine(Path.GetTempPath(), "EtherCATModelFaultTests" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(dir, "src");
            var manager = new VPEthercatDataManager { EsiPath = Path.Combine(dir, "EsiFiles"), EsiBackupPath = Path.Combine(dir, "EsiBackup") };
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(manager.EsiPath);
            try
            {
                File.WriteAllText(Path.Combine(source, "a.xml"), "esi");
                File.WriteAllText(Path.Combine(source, "b.raw"), "new");
                // An older b.raw already installed means the install has to overwrite a file,
                // which is the case that makes a backup.
                File.WriteAllText(Path.Combine(manager.EsiPath, "b.raw"), "old");

                // The second argument names a file beside a.xml; the test expects it copied into
                // EsiPath.
                Assert.True(manager.AddEsiReference(Path.Combine(source, "a.xml"), "b.raw"));

                Assert.Equal("new", File.ReadAllText(Path.Combine(manager.EsiPath, "b.raw")));
                // The backup path is built with '\', which Linux may keep inside one file name.
                var backup = Directory.GetFiles(dir, "*b.raw", SearchOption.AllDirectories)
                    .Single(f => !f.StartsWith(source) && !f.StartsWith(manager.EsiPath + Path.DirectorySeparatorChar));
                // Excluding source and everything under EsiPath leaves only the backup, whatever
                // folder or file name it was given; Single also fails when there is none or more
                // than one.
                Assert.Equal("old", File.ReadAllText(backup));
            }
            finally
            {
                // Recursive delete removes the source, installed and backup files together.
                Directory.Delete(dir, true);
            }
        }
    }
}
