/*
 * Models an EtherCAT drive axis that sits as a slot-numbered MDP module inside a device, where the
 * device's single fieldbus slave carries the EcSlave. A factory creator builds the axis from item
 * data whose base type, type and group read optionModule, optionModuleAxis and EtherCAT.
 * InitAddressValues uses SlotNumber to find this slot's module entry and its PDO lists, then sizes
 * the input and output process images in whole bytes. The motion-control properties forward to the
 * owning device's first component when that component is a VPEthercatSlaveDriveOptionModule, and
 * otherwise return 0, Unknown or null. CloneAndSetAttributes is a separate static helper that
 * classifies a module entry by its Rx/Tx PDOs and writes the type and bit sizes into the cloned
 * item data.
 */
using System;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.Fieldbus.VPEtherCAT.Slaves;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Drives
{
    public class VPEthercatDriveAxis : VPComponentDriveAxis, IVPPhysicalMotionControlAxis, IVPEthercatAddressInitialization, IVPEthercatMdpComponent
    {

        #region IVPEthercatMdpComponent

        /// <summary>
        /// Cache behind Slave: it is filled lazily on the first get, or directly by the setter.
        /// </summary>
        private EcSlave _slaveModel;

        public override bool HasExternalVariablesDefinition
        {
            get { return true; }
        }

        public bool IsEbusSlave
        {
            get { return false; }
        }

        public bool IsMdpSlaveModule
        {
            get { return true; }
        }

        /// <summary>
        /// Defaults to true and can be reassigned.
        /// </summary>
        public bool IsSubModule { get; set; } = true;

        public EcSlave Slave
        {
            get
            {
                // The cast throws if ItemOwner is not an IVPDevice, and Single throws unless there
                // is exactly one fieldbus slave holding exactly one VPEthercatSlaveElement. After
                // the first successful read the value stays cached, so later changes to the owner
                // are not picked up.
                return _slaveModel ?? (_slaveModel =
                           ((IVPItem)((IVPDevice)ItemOwner).FieldbusSlaves.Single()).SubItems.OfType<VPEthercatSlaveElement>().Single().EcSlave);
            }
            set { _slaveModel = value; }
        }

        public EcSlaveCfgMdp.ModuleEntry MdpModuleEntry { get; set; }

        #endregion


        public VPEthercatDriveAxis(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {

        }

        #region Factory

        /// <summary>
        /// Must run before the component factory can produce axes of this type.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPEtherCATDriveAxisCreator());
        }

        private class VPEtherCATDriveAxisCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data != null)
                {
                    // All three strings must match exactly; for any other data, or for null data,
                    // this creator returns null.
                    if (data.ItemBaseType.Value == "optionModule" && data.ItemType.Value == "optionModuleAxis" &&
                        data.ItemGroup.Value == "EtherCAT")
                    {
                        return new VPEthercatDriveAxis(owner, data, ownerProject);
                    }
                }
                return null;
            }
        }

        #endregion


        #region IVPEthercatAddressInitialization Members

        /// <summary>
        /// MdpModuleEntry comes from Slave.MdpData, but the PDO lists come from
        /// Slave.EniSlave.MdpData, so both must hold a slot with this SlotNumber. First throws
        /// InvalidOperationException when no slot matches.
        /// </summary>
        public void InitAddressValues()
        {
            MdpModuleEntry = Slave.MdpData.Slots.First(smp => smp.Nr == SlotNumber).ModuleEntry;
            InitInputImage();
            InitOutputImage();
        }

        private void InitInputImage()
        {
            var pdos = Slave.EniSlave.MdpData.SlotModulePairs
                .First(s => s.Slot.Nr == SlotNumber).EcSlotModulePair.Data.InputPdos;

            // When the list is null or empty, ByteSizeInput is not reset and keeps whatever value
            // it had before.
            if (pdos != null && pdos.Count > 0)
            {
                ByteSizeInput = 0;
                int bitSize = 0;
                foreach (EcInfoPdo pdo in pdos)
                {
                    // Only PDOs assigned to a sync manager and not overwritten by the module count
                    // toward the image size.
                    if (pdo.Sm.HasValue && !pdo.OverwrittenByModule)
                    {
                        bitSize += (int)pdo.BitLen;
                    }
                }
                // Rounds the bit total up to whole bytes, for example 20 bits gives 2 + 1 = 3
                // bytes and 16 bits gives 2. Because the property was reset to 0 just above, the
                // += works as an assignment.
                ByteSizeInput += bitSize / 8 + (bitSize % 8 > 0 ? 1 : 0);
            }
        }

        /// <summary>
        /// Mirrors InitInputImage, but reads OutputPdos and writes ByteSizeOutput with the same
        /// filter and rounding.
        /// </summary>
        private void InitOutputImage()
        {
            var pdos = Slave.EniSlave.MdpData.SlotModulePairs
                .First(s => s.Slot.Nr == SlotNumber).EcSlotModulePair.Data.OutputPdos;

            if (pdos != null && pdos.Count > 0)
            {
                ByteSizeOutput = 0;
                int bitSize = 0;
                foreach (EcInfoPdo pdo in pdos)
                {
                    if (pdo.Sm.HasValue && !pdo.OverwrittenByModule)
                    {
                        bitSize += (int)pdo.BitLen;
                    }
                }
                ByteSizeOutput += bitSize / 8 + (bitSize % 8 > 0 ? 1 : 0);
            }
        }

        #endregion

        #region Set same definitions as in DriveDevice

        /// <summary>
        /// If the owner is not a VPEthercatEsiDevice with an EcSlave, the same data object is
        /// returned untouched. Otherwise all writes go to the object returned by data.Clone().
        /// </summary>
        internal static IVPItemDataObject CloneAndSetAttributes(IVPItemOwner owner, IVPItemDataObject data, EcEniModuleEntry esiObject)
        {
            var vpdevice = owner as VPEthercatEsiDevice;
            if (vpdevice == null || vpdevice.EcSlave == null)
            {
                return data;
            }
            data = data.Clone();

            #region Direction

            data.Tag = data.Tag;
            // RxPdo entries feed bitSizeOutput and TxPdo entries feed bitSizeInput. For example,
            // Rx PDOs of 32 and 16 bits plus a 32-bit Tx PDO, all with Sm, give componentDIO with
            // output 48 and input 32. PDOs without Sm still count toward these Count checks but
            // add nothing to the sums.
            if (esiObject.ModuleType.RxPdo.Count > 0 && esiObject.ModuleType.TxPdo.Count > 0)
            {
                int bitSizeOutput = (from pdo in esiObject.ModuleType.RxPdo where pdo.Sm.HasValue select (int)pdo.BitLen).Sum();
                data.Definitions.SetValue("gsdModuleType", "value", "componentDIO");
                data.Definitions.SetValue("bitSizeOutput", "value", bitSizeOutput);

                int bitSizeInput = (from pdo in esiObject.ModuleType.TxPdo where pdo.Sm.HasValue select (int)pdo.BitLen).Sum();
                data.Definitions.SetValue("bitSizeInput", "value", bitSizeInput);
            }
            else if (esiObject.ModuleType.RxPdo.Count > 0)
            {
                int bitSizeOutput = (from pdo in esiObject.ModuleType.RxPdo where pdo.Sm.HasValue select (int)pdo.BitLen).Sum();
                data.Definitions.SetValue("gsdModuleType", "value", "componentDO");
                data.Definitions.SetValue("bitSizeOutput", "value", bitSizeOutput);
            }
            else if (esiObject.ModuleType.TxPdo.Count > 0)
            {
                int bitSizeInput = (from pdo in esiObject.ModuleType.TxPdo where pdo.Sm.HasValue select (int)pdo.BitLen).Sum();
                data.Definitions.SetValue("gsdModuleType", "value", "componentDI");
                data.Definitions.SetValue("bitSizeInput", "value", bitSizeInput);
            }
            else
            {
                // A module with no Rx and no Tx PDOs is recorded as componentIM, with both bit
                // sizes set to 0.
                data.Definitions.SetValue("gsdModuleType", "value", "componentIM");
                data.Definitions.SetValue("bitSizeOutput", "value", 0);
                data.Definitions.SetValue("bitSizeInput", "value", 0);
            }

            #endregion

            return data;
        }

        #endregion

        #region IVPMotionControlAxis

        public uint ProductCode
        {
            // Returns 0 when the owning device has no drive option module as its first component.
            get { return SlaveDriveOptionModule != null ? SlaveDriveOptionModule.ProductCode : 0; }
        }

        public uint VendorId
        {
            get { return SlaveDriveOptionModule != null ? SlaveDriveOptionModule.VendorId : 0; }
        }
        #endregion

        #region IVPPhysicalMotionControlAxis

        public EVPMcAxisPhysicalType PhysicalMotionControlAxisType
        {
            get { return SlaveDriveOptionModule != null ? SlaveDriveOptionModule.PhysicalMotionControlAxisType : EVPMcAxisPhysicalType.Unknown; }
            // Assignments are discarded, so the getter always reflects the option module.
            set { }
        }

        public IVPDevice AxisDevice
        {
            get { return ((SlaveDriveOptionModule != null) ? SlaveDriveOptionModule.AxisDevice : null); }
        }

        public uint SubModuleSlot
        {
            // Exposes SlotNumber cast to uint; the setter ignores what is assigned.
            get { return (uint)SlotNumber; }
            set { }
        }

        public IVPMcDeviceDefinition DeviceDefinition
        {
            get { return ((SlaveDriveOptionModule != null) ? SlaveDriveOptionModule.DeviceDefinition : null); }
        }

        public IVPElemS7MotionControlMapping MotionControlMapping
        {
            // The mapping is regenerated through VPEthercatMotionAxis.Instance on every read, not
            // cached.
            get { return VPEthercatMotionAxis.Instance.GenerateMotionControlMapping(this, SlaveDriveOptionModule); }
        }

        public bool CheckMotionControlMapping()
        {
            return VPEthercatMotionAxis.Instance.CheckMotionControlMapping(this, SlaveDriveOptionModule);
        }

        public bool MapMotionControlDefaultMapping()
        {
            return VPEthercatMotionAxis.Instance.MapMotionControlDefaultMapping(this, SlaveDriveOptionModule);
        }
        #endregion
        #region Private helper

        /// <summary>
        /// Re-evaluated on each access, and only the device's first component is examined. Yields
        /// null if the owner is not an IVPDevice or that component is of another type.
        /// </summary>
        private VPEthercatSlaveDriveOptionModule SlaveDriveOptionModule
        {
            get
            {
                var dev = ItemOwner as IVPDevice;
                return ((dev != null) ? dev.Components.FirstOrDefault() as VPEthercatSlaveDriveOptionModule : null);
            }
        }


        #endregion

        /// <summary>
        /// Alias for Slave, so it triggers the same lazy lookup. Its setter discards values, so
        /// assign through Slave instead.
        /// </summary>
        public EcSlave MdpSlave
        {
            get
            {
                return Slave;
            }
            set{}
        }
    }
}
