/*
 * Provides an abstract drive-device base whose slot checks, command icon choice and catalog filter
 * lookup each depend on the device's components. The Commands getter and
 * GetFilterIdForComponentType both look up the first component whose item group is
 * "FieldbusOption", so that component's item type picks both the icon and the filter. TestAddItem
 * decides whether an option module may go into a free slot. The tree view yields the device's tree
 * commands first, then a local-components node that is created on first use.
 */
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Super Class for devices.
    /// </summary>
    public abstract class VPDriveDevice : VPDevice, IVPDriveDevice
    {
        #region Properties
        /// <summary>
        /// May stay null until TreeItems is first enumerated, which creates it.
        /// </summary>
        public VPCpuLocalComponents LocalComponents { get; set; }

        public override IEnumerable<Object> TreeItems
        {
            get
            {
                foreach (var item in Commands.Where(item => item.UiPlacement.IsTree)) yield return item;

                // Reading TreeItems has a side effect: the first enumeration assigns
                // LocalComponents, passing this device to the constructor and also setting
                // OwnerDevice to it.
                if (LocalComponents == null) LocalComponents = new VPCpuLocalComponents(this) { OwnerDevice = this };
                yield return LocalComponents.ItemUI.ItemTree;
            }
        }

        /// <summary>
        /// Returns the template name if set, otherwise the name.
        /// </summary>
        public override string ShortInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(TemplateName))
                    return TemplateName;

                return Name;
            }
        }
        #endregion
        #region constructors

        protected VPDriveDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }



        #endregion

        /// <summary>
        /// Registers This type to the items Repository.
        /// </summary>
        /// <returns>true when sucessfull</returns>
        public static bool RegisterCreator()
        {
            // Always throws NotImplementedException, so any caller must expect this exception.
            throw new NotImplementedException("VPDriveDevice");
        }

        /// <summary>
        /// Checks whether the given option module can be added at the given slot.
        /// </summary>
        public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
        {
            // Only optionModuleIo or optionModuleAxis components are accepted, and only into a
            // slot no component occupies; everything else returns false, and rackNumber is not
            // used.
            if (data.ItemClass.Value == "component")
            {
                if (data.ItemType.Value == "optionModuleIo" || data.ItemType.Value == "optionModuleAxis")
                {
                    if (!Components.Any(x => x.SlotNumber == modulNumber))
                    {
                        // && binds tighter than ||, so the test is (c is in group FieldbusOption
                        // and its type equals the new item's category) or (this device's own type
                        // equals that category). The second part ignores c, so it holds whenever
                        // at least one drive option module exists. Example: device type "A",
                        // category "A", one option module of any group gives true.
                        return Components
                            .OfType<IVPComponentDriveOptionModule>()
                            .Any(
                                c =>
                                    c.ItemData.ItemGroup.Value == "FieldbusOption" &&
                                        c.ItemData.ItemType.Value == data.ItemCategory.Value
                                    ||
                                    ItemData.ItemType.Value == data.ItemCategory.Value
                                    );
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns all Item commands that can be execute on the item. (incl. Option specific Commands)
        /// </summary>
#pragma warning disable 1591
        public override IVPCommands Commands
#pragma warning restore 1591
        {
            get
            {
                var commands = base.Commands;

                // Nothing to adjust when the base list is empty.
                if (commands.Any())
                {
                    var busPropertiesCommand = commands.FirstOrDefault(c => c.Parameter == "busPropertiesSlave");

                    if (busPropertiesCommand != null)
                    {
                        // Only the first FieldbusOption component counts if several exist.
                        var optionModule = Components.FirstOrDefault(c => c.ItemData.ItemGroup.Value == "FieldbusOption");

                        if (optionModule != null)
                        {
                            // Sets the icon on the command found above; unlisted module types
                            // leave the icon as it was.
                            switch (optionModule.ItemData.ItemType.Value)
                            {
                                case "optionModuleSip3":
                                    busPropertiesCommand.Title.ImagePath =
                                        "/Pelnolia.Icons;component/Basic/DpConfiguration_16.png";
                                    break;
                                case "optionModuleSiep3":
                                case "optionModuleSGDVOCB03A":
                                case "optionModuleSigma7Ac":
                                case "optionModuleSigma7Dc":
                                    busPropertiesCommand.Title.ImagePath =
                                        "/Pelnolia.Icons;component/Basic/PnConfiguration_16.png";
                                    break;
                                default:
                                    if (optionModule.ItemData.ItemType.Value == "optionModuleEtherCAT")
                                        busPropertiesCommand.Title.ImagePath =
                                            "/Pelnolia.Icons;component/Basic/EcConfiguration_16.png";
                                    break;
                            }
                        }
                    }
                }

                // Returns the base collection, with the bus-properties icon possibly changed.
                return commands;
            }
        }

        /// <summary>
        /// Maps the first FieldbusOption component's type, refined by the item's name or type, to a
        /// catalog filter id. Guid.Empty means no filter: null item, no fieldbus component,
        /// unlisted type, or EtherCAT with any item type but sigma7DoubleAxisRotaryServo.
        /// </summary>
        protected Guid GetFilterIdForComponentType(IVPItemDataObject item)
        {
            if (item != null)
            {
                var component = Components.FirstOrDefault(c => c.ItemData.ItemGroup.Value == "FieldbusOption");
                if (component == null)
                    return Guid.Empty;

                switch (component.ItemData.ItemType.Value)
                {
                    case "optionModuleSip3":
                        return VPCatalogItemFilterIds.FilterInverterX1000Profibus;
                    case "optionModuleSiep3":
                        // Substring match on the name: an item named "Drive102" gets the V102
                        // filter, while any name without "102" falls back to V101.
                        if (item.Name.Contains("102"))
                            return VPCatalogItemFilterIds.FilterInverterX1000V102Profinet;
                       
                        return VPCatalogItemFilterIds.FilterInverterX1000V101Profinet;

                    case "optionModuleSGDVOCB03A":
                        return VPCatalogItemFilterIds.FilterInverterSigma5Profinet;
                    case "optionModuleSigma7Ac":
                    case "optionModuleSigma7Dc":
                        return VPCatalogItemFilterIds.FilterSigma7Profinet;
                    case "optionModuleEtherCAT":
                        if ("sigma7DoubleAxisRotaryServo" == item.ItemType.Value)
                        {
                            return VPCatalogItemFilterIds.FilterSigma7DoubleAxisEtherCAT;
                        }
                        break;
                }
            }
            return Guid.Empty;
        }

    }
}
