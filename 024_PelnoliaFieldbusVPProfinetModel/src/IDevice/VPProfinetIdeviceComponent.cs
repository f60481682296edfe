using System;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.Fieldbus.VPProfinet.Model.IDevice
{
    /// <summary>
    /// Transfer region of an i-device: an IO module with one IO submodule, either on the i-device
    /// side or as its counterpart in the supervising controller (definition IDEVICE_COMPONENT_TYPE).
    /// </summary>
    public class VPProfinetIdeviceComponent : VPComponentIo, IVPProfinetIdeviceComponent
    {
        private sealed class VPProfinetIdeviceComponentCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                // All three values must match; null data or any other combination yields null.
                if (data != null && data.ItemClass.Value == "component" && data.ItemBaseType.Value == "profinetComponent" &&
                    data.ItemType.Value == "profinetIDeviceComponent")
                    return new VPProfinetIdeviceComponent(owner, data, ownerProject);

                return null;
            }
        }

        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPProfinetIdeviceComponentCreator());
        }

        protected VPProfinetIdeviceComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        private string ComponentType => ItemData.Definitions.GetValue("IDEVICE_COMPONENT_TYPE", "value");

        /// <summary>
        /// Neither flag is true when the definition is missing or holds some other value.
        /// </summary>
        public bool IsIDeviceComponent => ComponentType == "ProfinetIDeviceTransferRegionComponent";

        public bool IsControllerDeviceComponent => ComponentType == "ProfinetControllerTransferRegionComponent";

        /// <summary>
        /// Slot of the counterpart in the controller; -1 while it has none.
        /// </summary>
        public int SlotNumberController
        {
            get { return GetSlot("slotNumberController"); }
            set { ItemData.Configurations.SetValue("slotNumberController", "value", value); }
        }

        public int TransferRegionSlotNumber
        {
            get { return GetSlot("transferRegionSlotNumber"); }
            set { ItemData.Configurations.SetValue("transferRegionSlotNumber", "value", value); }
        }

        private int GetSlot(string key)
        {
            // A missing or non-numeric value reads as -1, so "" and "abc" both give -1.
            return int.TryParse(ItemData.Configurations.GetValue(key, "value"), out var slot) ? slot : -1;
        }

        /// <summary>
        /// Null when the component has no IO element among its sub-items.
        /// </summary>
        public IVPElementIo MainSubModule => SubItems.OfType<IVPElementIo>().FirstOrDefault();

        /// <summary>
        /// GSDML module of the region, built from its submodule, which sits in subslot 1.
        /// </summary>
        public VPModuleItem ModuleItem
        {
            // Builds a new item on every get, so changes made to the returned item are not kept.
            get
            {
                // Null unless the main submodule is a VPProfinetIdeviceElementIo; the module is
                // then built with a null file and no default submodule.
                var subModule = (MainSubModule as VPProfinetIdeviceElementIo)?.GsdmlSubModule;
                var moduleItem = new VPModuleItem(subModule?.OwnerGsdmlFile)
                {
                    ModuleId = "IDM_" + SlotNumber,
                    IoLengthInput = (ushort)ByteSizeInput,
                    IoLengthOutput = (ushort)ByteSizeOutput,
                    ModulType = HasInput ? (HasOutput ? EVPModulType.Both : EVPModulType.Input) : (HasOutput ? EVPModulType.Output : EVPModulType.NoDataModule)
                };
                if (subModule != null)
                    moduleItem.DefaultSubModuleItems.Add(Tuple.Create(1, subModule));
                return moduleItem;
            }
        }
    }
}
