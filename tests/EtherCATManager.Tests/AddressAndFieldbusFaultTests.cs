/*
 * Tests model calls that run during fieldbus element notifications and address calculation, plus
 * two PROFINET system data block checks. Where a constructor needs a project tree or WPF, the test
 * builds the object uninitialized and sets only the private field that the call reads, by
 * reflection. Private methods are invoked the same way. The class fixture is created once for the
 * class, and its vendor id, product code and revision number are what CreateSlave uses to build a
 * slave.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;

    using EcCore;
    using EcEniEngine;
    using Pelnolia.Fieldbus.Base.Elements;
    using Pelnolia.Fieldbus.VPEtherCAT.Data;
    using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
    using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;
    using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks;
    using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

    using Xunit;

    /// <summary>
    /// Model calls under the fieldbus element notifications and the address tab: observers that
    /// leave while notified and the output start address; and the PROFINET system data blocks.
    /// </summary>
    public class AddressAndFieldbusFaultTests : IClassFixture<EcEniEngineEsiFolder>
    {
        /// <summary>
        /// Subclass whose only job is to let the test call the protected UpdateObservers. Its
        /// private constructor is never run, because Create bypasses it.
        /// </summary>
        class Element : VPFieldbusSlaveElement
        {
            Element() : base(null, null, null) { }
            public override bool HasModules => false;
            public override int SlaveId => 1;
            /// <summary>
            /// Raises one Inserted notification with the element itself as the object.
            /// </summary>
            public void Notify() => UpdateObservers(this, EVPObjectAction.Inserted);

            // The element constructor needs a project tree; the observer list is all the
            // notification uses.
            public static Element Create()
            {
                var element = (Element)FormatterServices.GetUninitializedObject(typeof(Element));
                // The field is looked up on VPFieldbusSlaveElement rather than Element, because
                // GetField on a derived type does not return its base's private fields. Without
                // this step the uninitialized element's observer list would stay null.
                typeof(VPFieldbusSlaveElement).GetField("_observers", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(element, new List<IObserver<Tuple<object, EVPObjectAction>>>());
                return element;
            }
        }

        /// <summary>
        /// Counts its notifications and, when LeaveOnNext is set, disposes its own subscription
        /// inside the first OnNext.
        /// </summary>
        class Observer : IObserver<Tuple<object, EVPObjectAction>>
        {
            public IDisposable Subscription;
            public bool LeaveOnNext;
            public int Calls;
            public void OnNext(Tuple<object, EVPObjectAction> value)
            {
                Calls++;
                // Subscription must already be assigned before the first notification arrives,
                // which is why the test stores it right after Subscribe.
                if (LeaveOnNext) Subscription.Dispose();
            }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void ObserverLeavingDuringANotification_OthersAreStillNotified()
        {
            var element = Element.Create();
            var leaving = new Observer { LeaveOnNext = true };
            var staying = new Observer();
            leaving.Subscription = element.Subscribe(leaving);
            staying.Subscription = element.Subscribe(staying);

            // First pass: leaving counts 1 and removes itself, and staying must still count 1 in
            // that same pass. Second pass reaches only staying, so the counts end at 1 and 2.
            element.Notify();
            element.Notify();

            Assert.Equal(1, leaving.Calls);
            Assert.Equal(2, staying.Calls);
        }

        [Fact]
        public void OutputStartAddressSkipsAnAssignedOutputPdoWithoutEntries()
        {
            using (var app = new EcAppInstance())
            {
                var device = EcDevice.CreateDevice(app.Configuration);
                var slave = device.CreateSlave(EcEniEngineEsiFolder.VendorId, EcEniEngineEsiFolder.ProductCode, EcEniEngineEsiFolder.RevisionNo);
                Assert.True(device.AppendSlave(slave));
                // The second output PDO carries one entry. The first, assigned before it in the
                // list, has none.
                var outputs = new EcInfoPdo(EcPdoType.EOutput) { Index = 0x1600, Sm = 0 };
                outputs.PdoEntries.Add(new EcInfoPdoEntry());
                var vm = new VPEcSlaveVm
                {
                    Configuration = slave,
                    CountOfOutputPdo = 2,
                    OutputPdos = new List<EcInfoPdo> { new EcInfoPdo(EcPdoType.EOutput) { Index = 0x1601, Sm = 0 }, outputs }
                };

                // The method is non-public on the base class, so it is fetched from
                // VPEtherCatAdressManagerBase and invoked on a manager built with a null argument.
                var start = typeof(VPEtherCatAdressManagerBase).GetMethod("GetEtherCatStartAdressOuputs", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(new VPEcmEthercatAdressManager(null), new object[] { vm });

                // The expected start is the absolute bit offset of the slave's variable named
                // Out0, so the PDO without entries must add nothing ahead of it.
                Assert.Equal((int)EcSlaveCfgVariables.CalcAbsoluteBitOffsetOfVariable(slave.VariablesData.Variables.Single(v => v.Name == "Out0")), start);
            }
        }

        [Fact]
        public void NetworkBlock_DetachesItsController()
        {
            // The block and controller constructors need WPF; the setter uses only the field.
            var sdb = (VPS7SystemDataBlock2002)FormatterServices.GetUninitializedObject(typeof(VPS7SystemDataBlock2002));
            // A non-null controller is put in place first, so that the null assignment below has
            // something to replace.
            typeof(VPS7SystemDataBlock2002).GetField("_pnController", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(sdb, FormatterServices.GetUninitializedObject(typeof(VPProfinetMasterElement)));

            sdb.PnController = null;

            Assert.Null(sdb.PnController);
        }

        [Fact]
        public void MrpBlockProperties_LeaveOutAnEmptyInstanceList()
        {
            var adjust = new PDInterfaceMrpDataAdjust(Guid.Empty);
            // A block built with no MRP instances added must not list MrpInstanceDataAdjustBlock
            // among its property keys.
            Assert.DoesNotContain("MrpInstanceDataAdjustBlock", VPSdbPropertiesHelper.ReturnPropertiesAsDictionary(adjust).Keys);
        }
    }
}
