/*
 * Tests for the ENI engine and for the V15 upgrade types: custom property lists and their groups,
 * building the upgrade task tree, comparing property lists, moving MDP modules, grouping slaves
 * into sync units, and converting CoE and SoE values. Slaves are created from the device
 * description that the class fixture supplies.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using EcEniEngine;

    using Xunit;

    using EcCustomPropertyListV1 = EcCore.UpgradeV15.EcCustomPropertyList;

    /// <summary>
    /// The fixture supplies the VendorId, ProductCode and RevisionNo used to create every slave
    /// here.
    /// </summary>
    public class UpgradeAndEniEngineFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        [Fact]
        public void UpgradeCustomProperties_AddOverwritesARead_AndAGroupClearsOnlyItself()
        {
            var list = new EcCustomPropertyListV1();
            // Reading a missing key gives an empty string. The Add that follows must still succeed
            // and set the value.
            Assert.Equal("", list["Name"]);
            list.Add("Name", "Drive");
            Assert.Equal("Drive", list["Name"]);

            var group = EcCustomPropertyListV1.CreateMdpSlavesHelper(list, 7);
            group["Slot"] = "3";
            // ClearAll empties only the group.
            group.ClearAll();
            Assert.False(group.ContainsKey("Slot"));
            // After ClearAll, the parent list still holds only its own key, Name.
            Assert.Equal(new[] { "Name" }, list.Keys);
        }

        [Fact]
        public void UpgradeTaskTree_TwoDeviceTasksOfOneSlave_BothGoToItsGroup()
        {
            // The upgrade task list is internal, so it is reached by name, together with its
            // nested EType enum and its non-public constructor.
            var listType = typeof(EcCustomPropertyListV1).Assembly.GetType("EcCore.UpgradeV15.EcTaskList");
            var append = Enum.Parse(listType.GetNestedType("EType"), "EAppendSlaveById");
            var list = Activator.CreateInstance(listType, true);
            var add = listType.GetMethod("Add", new[] { append.GetType(), typeof(object[]) });
            // The two argument lists differ in their first value and share the last value, 5. The
            // test expects the built tree to hold one slave with both tasks.
            add.Invoke(list, new[] { append, new object[] { 0u, 0u, 5u } });
            add.Invoke(list, new[] { append, new object[] { 5u, 0u, 5u } });

            var tree = listType.GetMethod("BuildTree").Invoke(list, null);
            var slaves = (IList)tree.GetType().GetProperty("Slaves").GetValue(tree);
            Assert.Equal(1, slaves.Count);
            Assert.Equal(2, ((IList)slaves[0].GetType().GetProperty("Tasks").GetValue(slaves[0])).Count);
        }

        [Fact]
        public void PropertiesEquals_ComparesTheStringsOfANestedList()
        {
            var names = new { Names = new List<string> { "In0", "In1" } };

            // The two lists are separate instances, so a true result means the elements are
            // compared, not the references.
            Assert.True(EcListHelper.PropertiesEquals(names, new { Names = new List<string> { "In0", "In1" } }));
            Assert.False(EcListHelper.PropertiesEquals(names, new { Names = new List<string> { "In0", "Out" } }));
        }

        [Fact]
        public void MdpMoveModule_KeepsTheCustomName()
        {
            var slave = new EcEniFile().Device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            var info = slave.SlaveConfig.Information;
            // The slot list is restored in finally, so that later tests that create the same slave
            // see the slots as loaded.
            var cached = info.Slots;
            try
            {
                // A single slot definition that allows two instances, which the test then uses as
                // slots[0] and slots[1].
                info.Slots = new EcInfoSlotList { new EcInfoSlot { MaxInstances = 2 } };
                var slots = new EcEniMdpSlotList(slave);
                Assert.True(slots.AssignSlot(1, new EcEniModuleEntry(new EcInfoModule { Name = "AI4" }, null), "Drive"));
                slots.GetSlotModulePairs(slave.SlaveConfig.Settings.SlotModulePairs);

                // An empty index map is passed to the move.
                Assert.True(slots.MoveModule(slots[0], slots[1], new Dictionary<uint, uint>()));
                Assert.Equal("Drive", slots[1].SlotData.Name);
            }
            finally
            {
                info.Slots = cached;
            }
        }

        [Fact]
        public void GroupAdd_MoreMembersThanSlavesBehindTheHead_PairsTheSlavesThereAre()
        {
            var device = new EcEniFile().Device;
            var first = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            var second = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
            Assert.True(device.AddSlave(first));
            Assert.True(device.AddSlave(first, null, second));

            // The member count of 3 is more than the slaves there are: only second follows the
            // head slave.
            var group = new EcEniDevice.GroupMember { HeadSlave = first, GroupMemberCnt = 3 };
            Assert.True(device.GroupAdd(group));

            Assert.NotEqual(0, group.MsuId);
            // The pairs for the new sync unit must name exactly the two slaves that exist, each
            // address once.
            var paired = device.CyclicTasksData.SyncUnitPairs.Where(p => p.SyncUnit == group.MsuId).Select(p => p.SlaveAddress).Distinct();
            Assert.Equal(new[] { first.Address, second.Address }, paired.OrderBy(a => a));
        }

        [Fact]
        public void CreateNewCoeOdValue_Boolean_TakesTheListPositionOfTrueOrFalse()
        {
            var entry = new EcEniCoeOdEntry { BitSize = 1 };
            entry.Value.Type = EcEniCoeOdDataType.EBoolean;

            // The number is taken as a position in a list with true first: 0 gives true and 1
            // gives false.
            Assert.True(EcTypeConverter.CreateNewCoeOdValue(entry, 0).BooleanValue);
            Assert.False(EcTypeConverter.CreateNewCoeOdValue(entry, 1).BooleanValue);
        }

        [Fact]
        public void CreateNewCoeOdValue_MoreHexBytesThanTheOctetStringHolds_IsRejected()
        {
            var entry = new EcEniCoeOdEntry { BitSize = 16 };
            entry.Value.Type = EcEniCoeOdDataType.EOctetString;

            // 16 bits hold two bytes: "1F 0A" fits, and a third byte makes the result null.
            Assert.Equal(new byte[] { 0x1F, 0x0A }, EcTypeConverter.CreateNewCoeOdValue(entry, "1F 0A").RawValue);
            Assert.Null(EcTypeConverter.CreateNewCoeOdValue(entry, "1F 0A 01"));
        }

        [Fact]
        public void CreateNewOdValue_ValueTooLargeForTheType_IsRejected()
        {
            var coe = new EcEniCoeOdEntry { BitSize = 8 };
            coe.Value.Type = EcEniCoeOdDataType.EUnsigned8;
            var soe = new EcEniSoeOdObject(null) { BitSize = 8 };
            soe.Value.Type = EcEniSoeOdDataType.EUnsigned8;
            var octets = new EcEniCoeOdEntry { BitSize = 40 };
            octets.Value.Type = EcEniCoeOdDataType.EOctetString;

            // 300 exceeds 255, the largest 8-bit unsigned value, so both the CoE and the SoE
            // conversions return null.
            Assert.Null(EcTypeConverter.CreateNewCoeOdValue(coe, "300"));
            Assert.Null(EcTypeConverter.CreateNewSoeOdValue(soe, "300"));
            Assert.Null(EcTypeConverter.CreateNewCoeOdValue(octets, "0102030405"));
        }
    }
}
