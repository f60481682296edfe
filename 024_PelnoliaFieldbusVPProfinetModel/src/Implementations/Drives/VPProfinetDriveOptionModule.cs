/*
 * Models a Profinet option module plugged into a drive device and ties it to the module's GSDML
 * description. A nested creator, registered with the component factory, decides from the item data
 * and the drive's base type whether to build one, sets the drive's catalog filter, and chooses
 * whether the constructor creates default submodules at once. Init loads the GSDML file, resolves
 * the access point, rebuilds the drive's lists of local slots and subslots and creates the port
 * elements. The access point stored by Init is later used when command-processed and
 * parameter-download messages create submodules on the drive's address manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement;
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives
{
    public class VPProfinetDriveOptionModule : VPComponentDriveOptionModule, IVPProfinetSlaveComponent
    {
        private readonly VPProfinetDriveDevice _driveDevice;
        /// <summary>
        /// Set by Init and read by SendMessageToAllSubItems; it stays null until Init has run, and
        /// for modules of item type optionModuleIo, where Init returns early.
        /// </summary>
        private VPDeviceAccessPointItem _accessPointItem;

        /// <summary>
        /// Must run before the factory can build this type; returns the factory's registration
        /// result.
        /// </summary>
        public static bool RegisterCreator()
        {
            return VPComponentFactory.Instance.RegisterCreator(new VPProfinetDriveOptionModuleCreator());
        }

        #region Implementation of IElemFieldbusSlave

        public IElemParameter ElemParameter
        {
            // First parameter element among the sub items, or null when there is none;
            // ElemVariables works the same way.
            get { return SubItems.OfType<IElemParameter>().FirstOrDefault(); }
        }

        public IElemVariables ElemVariables
        {
            get { return SubItems.OfType<IElemVariables>().FirstOrDefault(); }
        }

        public bool HasExternalVariablesDefinition
        {
            get { return true; } // PelnoliaDrive-Option-Module always have a list of possible variable definitions (virtual slaves)
        }

        public IElemVariablesConfiguration VariablesConfiguration
        {
            get
            {
                return ElemVariables == null ? null : ElemVariables.VariablesConfiguration;
            }
            // Always throws, so the variables configuration can only be read through this member.
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region Overrides of VPDriveElement

        private string _moduleOrderInfo = "";
        public override string ModulOrderInfo
        {
            // Empty until Init copies the owning drive's item name into it.
            get { return _moduleOrderInfo; }
        }

        /// <summary>
        /// Returns empty string
        /// </summary>
        public override string ModulShortInfo
        {
            get { return string.Empty; }
        }

        public VPProfinetGsdmlElementIo MainSubModule
        {
            // Picks the IO submodule with the smallest ChildSlot, e.g. child slots 3, 1 and 2 give
            // the one at 1. With no IO submodules FirstOrDefault never runs the predicate, so Min
            // is not called on an empty sequence and the result is null, which
            // SendMessageToAllSubItems treats as a module that was never configured.
            get { return SubItems.OfType<VPProfinetGsdmlElementIo>().FirstOrDefault(m => m.ChildSlot == SubItems.OfType<VPProfinetGsdmlElementIo>().Min(r => r.ChildSlot)); }
        }
        #endregion
 
        private VPProfinetDriveOptionModule(VPProfinetDriveDevice driveDevice, IVPItemDataObject data, IVPProject ownerProject, bool initializeModule) 
            : base((IVPItemOwner)driveDevice, data, ownerProject)
        {
            _driveDevice = driveDevice;

            // Only the creator's optionModuleIo branches can pass true, and then only when the
            // item data's owner is a catalog item.
            if (initializeModule)
            {
                var profinetComponent = _driveDevice.Components.FirstOrDefault(c => c.Elements.OfType<VPProfinetSlaveElementDrive>().FirstOrDefault() != null);
                if (profinetComponent != null)
                {
                    string str = ItemData.Definitions.GetValue("productCode", "value");
                    // int.Parse throws if the productCode value is not a decimal integer.
                    var profinetModuleId = int.Parse(str);
                    var profinetSlave = profinetComponent.Elements.OfType<VPProfinetSlaveElementDrive>().First();
                    // Matches the product code against each module reference's ident number;
                    // without a match GsdmlModuleRef stays null and no submodules are created.
                    GsdmlModuleRef = profinetSlave.AccessPointItem.ModuleItemReferences.FirstOrDefault(
                        moduleRef => moduleRef.ModuleReference.ModuleIdentNumberAsValue == profinetModuleId);
                    var moduleItem = GsdmlModuleRef?.ModuleReference;
                    if (moduleItem != null)
                    {
                        VPProfinetHelper.CreateDefaultSubModules(this, moduleItem, _driveDevice.AddressManager);
                        // Bit sizes come from the byte sizes the default submodules produced, e.g.
                        // 4 output bytes give 32 bits, and are written to the item definitions.
                        BitSizeOutput = ByteSizeOutput * 8;
                        BitSizeInput = ByteSizeInput * 8;
                        ItemData.Definitions.SetValue("bitSizeInput", "value", BitSizeInput);
                        ItemData.Definitions.SetValue("bitSizeOutput", "value", BitSizeOutput);

                        IsDiagnosticAddress = IsDiagnosticAddress;
                        ItemData.Definitions.SetValue("isDiagnosticAddress", "value", IsDiagnosticAddress ? 1 : 0);
                    }

                }
            }
        }

        public override EVPBusType BusType
        {
            get { return EVPBusType.Profinet; }
        }
        
        /// <summary>
        /// Get-only and never assigned in this class, so ProductCode and VendorId read 0 here.
        /// </summary>
        public override uint ProductCode { get; }

        public override uint VendorId { get; }

        public override IVPElemS7MotionControlMapping MotionControlMapping
        {
            get { throw new NotSupportedException(); }
        }

        public override void Init()
        {
            // Modules of item type optionModuleIo skip all GSDML setup, including base.Init,
            // leaving the access point and the drive's slot lists untouched.
            if(ItemData.ItemType.Value == "optionModuleIo")
                return;                                                                
            _moduleOrderInfo = _driveDevice.ItemData.Name;
            string optionModuleOrderNumber = ItemData.Definitions.GetValue("orderNo", "value");
            VPGsdmlFile gsdmlFile = LoadGsdmlFile(ItemData.Definitions.GetValue("deviceDescriptionFileName", "value"), optionModuleOrderNumber);
            var slaveElement = SubItems.OfType<VPProfinetSlaveElement>().First();
            slaveElement.GsdmlFile = gsdmlFile;
            string productCode = ItemData.Definitions.GetValue("productCode", "value");            
            int profinetModuleId = int.Parse(productCode);
            // Matches by module ident number against the product code first and by order number
            // only as a fallback.
            slaveElement.AccessPointItem = gsdmlFile.Devices.FirstOrDefault(accPointItem => accPointItem.ModuleIdentNumber == profinetModuleId)
                                           ?? gsdmlFile.Devices.FirstOrDefault(accPointItem => accPointItem.ModulInfo.OrderNumber == optionModuleOrderNumber);
            _accessPointItem = slaveElement.AccessPointItem;
            // The drive's lists are replaced, not appended to, so calling Init again does not
            // duplicate entries.
            _driveDevice.ListOfLocalModuls = new List<int>();
            foreach (var item in slaveElement.AccessPointItem.PhysicalSlots.Ranges)
            {
                // Ranges are inclusive on both ends, e.g. a range from 1 to 3 adds slots 1, 2 and
                // 3.
                for (ulong no = item.Item1; no <= item.Item2; no++)
                {
                    _driveDevice.ListOfLocalModuls.Add((int)no);
                }
            }

            _driveDevice.CountOfLocalModuls = _driveDevice.ListOfLocalModuls.Count;

            var fixedInSlot = (int) slaveElement.AccessPointItem.FixedInSlot;
            _driveDevice.ListOfLocalSubmodules = new List<double>();
            // Without subslot ranges the subslot list stays empty.
            if (slaveElement.AccessPointItem.PhysicalSubSlots != null &&
                slaveElement.AccessPointItem.PhysicalSubSlots.Ranges.Any())
            {
                foreach (var item in slaveElement.AccessPointItem.PhysicalSubSlots.Ranges)
                {
                    for (ulong no = item.Item1; no <= item.Item2; no++)
                    {
                        // Each subslot number is converted against the slot the access point is
                        // fixed in; numbers that yield no value are skipped.
                        double? subslotValue = slaveElement.AccessPointItem.ReturnSubslotValue(
                            fixedInSlot, (int)no);
                        if (subslotValue != null)
                            _driveDevice.ListOfLocalSubmodules.Add((double) subslotValue);
                    }
                }
            }

            VPProfinetPortCreator.InitializePortElements(this, slaveElement.AccessPointItem.SystemDefinedSubmoduleItems);
        
            base.Init();
        }
       
        public override void SendMessageToAllSubItems(uint messageId)
        {
            // Both handled ids return without reaching base.SendMessageToAllSubItems, so sub items
            // never see them; every other id is forwarded.
            const uint downloadParameter = 3;
            const uint commandProcessed = 6;
            
            if (messageId == commandProcessed)
            {
                // On command processed, DAP submodules are created from the access point stored by
                // Init whenever the drive has an address manager.
                if (_driveDevice?.AddressManager != null)
                {
                    VPProfinetHelper.CreateDapSubModules(this, _accessPointItem, _driveDevice.AddressManager);
                }
                return;
            }
            if (messageId == downloadParameter)
            {
                // On parameter download, submodules are created only for a module with no IO
                // submodule yet, and the module is then appended to its owner's address manager; a
                // configured module is left untouched.
                if (_driveDevice?.AddressManager != null && MainSubModule==null) //Check, when MainSubmodule == null, module has never been configured, only created
                {
                    VPProfinetHelper.CreateDapSubModules(this, _accessPointItem, _driveDevice.AddressManager);
                    // Only set when the constructor ran with initialization and found a matching
                    // module reference.
                    if (GsdmlModuleItem != null)
                    {
                        VPProfinetHelper.CreateDefaultSubModules(this, GsdmlModuleItem, _driveDevice.AddressManager);
                    }
                    (ItemOwner as IVPDevice)?.AddressManager?.AppendNewItem(this, null);
                }
                return;
            }
            base.SendMessageToAllSubItems(messageId);
        }

        protected static VPGsdmlFile LoadGsdmlFile(string fileName, string orderNumberOfDevice)
        {
            return VPGsdmlFileManager.Instance.ExistsGsdmlFile(fileName, true, orderNumberOfDevice);
        }

        /// <summary>
        /// Get-only, so it is fixed by the constructor and null when initialization was skipped or
        /// found no match.
        /// </summary>
        public VPModuleItemRef GsdmlModuleRef { get; }
        public VPModuleItem GsdmlModuleItem
        {
            get { return GsdmlModuleRef?.ModuleReference; } 
        }


        private class VPProfinetDriveOptionModuleCreator : VPComponentFactoryCreator
        {
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null) return null;
                VPProfinetDriveDevice drive = owner as VPProfinetDriveDevice;
                if (drive == null) return null;

                // Fieldbus option items of the four listed types set the drive's catalog filter
                // and are created without initialization.
                if (data.ItemGroup.Value == "FieldbusOption")
                {
                    if (data.ItemType.Value == "optionModuleSiep3"  
                        || data.ItemType.Value == "optionModuleSGDVOCB03A"
                        || data.ItemType.Value == "optionModuleSigma7Ac"
                        || data.ItemType.Value == "optionModuleSigma7Dc"
                        )
                    {
                        if (data.ItemGroup.Value == "FieldbusOption")
                        {
                            if (drive.ItemData.ItemBaseType.Value == "inverterDrive")
                            {
                                // Inverter drives get the V102 filter when the item name contains
                                // "102" and the V101 filter otherwise; other drive base types keep
                                // their current filter.
                                drive.ComponentFilter = data.Name.Contains("102") ? InverterFilterV102 : InverterFilterV101;
                            }
                            else if (drive.ItemData.ItemBaseType.Value == "sigma5Drive")
                            {
                                drive.ComponentFilter = Sigma5DriveFilter;
                            }
                            else if (drive.ItemData.ItemBaseType.Value == "sigma7Drive")
                            {
                                drive.ComponentFilter = Sigma7DriveFilter;
                            }
    
                            return new VPProfinetDriveOptionModule(drive, data, ownerProject, false);
                        }
                    }
                }

                // IO option items on a Sigma-5 drive or in the optionModuleSiep3 category are
                // initialized only when the data's owner item is a catalog item.
                if (drive.ItemData.ItemBaseType.Value == "sigma5Drive"
                    || data.ItemCategory.Value == "optionModuleSiep3")
                {
                    if (data.ItemType.Value == "optionModuleIo")
                    {
                        return new VPProfinetDriveOptionModule(drive, data, ownerProject, data.OwnerItem is IVPCatalogItem);
                    }
                }

                // Sigma-7 drives accept IO items only from the Sigma7Dc or Sigma7Ac categories,
                // under the same catalog-owner rule.
                if (drive.ItemData.ItemBaseType.Value == "sigma7Drive")
                {
                    var ic = data.ItemCategory.Value;
                    if (ic == "optionModuleSigma7Dc" || ic == "optionModuleSigma7Ac")
                    {
                        if (data.ItemType.Value == "optionModuleIo")
                        {
                            return new VPProfinetDriveOptionModule(drive, data, ownerProject, data.OwnerItem is IVPCatalogItem);
                        }
                    }
                }


                return null;
            }
        }


       
        #region Fields
        
        /// <summary>
        /// Each array holds one catalog filter id and is assigned to the drive's ComponentFilter by
        /// the creator.
        /// </summary>
        private static readonly Guid[] InverterFilterV101 = { VPCatalogItemFilterIds.FilterInverterX1000V101Profinet };
        private static readonly Guid[] InverterFilterV102 = { VPCatalogItemFilterIds.FilterInverterX1000V102Profinet };
        private static readonly Guid[] Sigma5DriveFilter = { VPCatalogItemFilterIds.FilterInverterSigma5Profinet };
        private static readonly Guid[] Sigma7DriveFilter = { VPCatalogItemFilterIds.FilterSigma7Profinet };

        #endregion
        /// <summary>
        /// Explicit interface member that exposes the base class's slave elements under
        /// ICmpFieldbusSlave.
        /// </summary>
        IEnumerable<IElemFieldbusSlave> ICmpFieldbusSlave.SlaveElements => base.SlaveElements;

    }
}
