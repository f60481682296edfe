/*
 * Defines the device item for EtherCAT drives, built by a factory creator for device/driveDevice
 * data whose fieldbusType definition is EtherCAT. The creator also makes sure the item has a
 * component filter, taken from the catalog item or derived from the data. The constructor sets the
 * icon and rack type, and for multi-axis drives it sets the local module count and numbers the
 * axis components' slots. The tree shows tree-placed commands followed by a lazily created
 * local-components node. Two commands start external tools, enabled only when the matching tool's
 * program path exists, and all other commands fall through to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools;
using Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Drives
{
    public class VPEthercatDriveDevice : VPDriveDevice
    {
        private const string DriveTypeMdpServo = "sigma5mdpServo";

        #region Factory

        public static bool RegisterCreator()
        {
            return VPItemFactory.Instance.RegisterCreator(new VPEthercatDriveDeviceCreator());
        }

        private class VPEthercatDriveDeviceCreator : VPItemFactoryCreator
        {
            public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data != null)
                {
                    if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "driveDevice" &&
                        data.Definitions.GetValue("fieldbusType", "value") == "EtherCAT")
                    {
                        // The catalog item behind the data, if any, supplies the component filter
                        // id used below.
                        var iCustomData = (data.OwnerItem as IVPCatalogItem);

                        var item = new VPEthercatDriveDevice(owner, data, ownerProject);
                        // A filter that already contains any non-empty Guid is kept as is.
                        // Otherwise a non-empty catalog id is used, and failing that, an id
                        // derived from the data.
                        if (item.ComponentFilter != null && item.ComponentFilter.Any(i => i != Guid.Empty))
                        {
                            return item;
                        }

                        if (iCustomData != null && iCustomData.Id != Guid.Empty)
                        {
                            item.ComponentFilter = new[] { iCustomData.Id };
                        }
                        else
                        {
                            item.ComponentFilter = new[] { item.GetFilterIdForComponentType(data) };
                        }
                        return item;
                    }
                }
                return null;
            }
        }

        #endregion

        #region public properties

        public VPCpuLocalComponents LocalComponents { get; set; }


        /// <summary>
        /// This is an iterator, so LocalComponents is created only when enumeration gets past the
        /// commands, and it is reused on later enumerations.
        /// </summary>
        public override IEnumerable<object> TreeItems
        {
            get
            {
                foreach (var cmd in Commands.Where(cmd => cmd.UiPlacement.IsTree))
                {
                    yield return cmd;
                }

                if (LocalComponents == null)
                {
                    LocalComponents = new VPCpuLocalComponents(this) { OwnerDevice = this };
                }

                yield return LocalComponents.ItemUI.ItemTree;
            }
        }

        public override string ShortInfo
        {
            get
            {
                // Prefers TemplateName and falls back to Name when it is null or empty.
                return string.IsNullOrEmpty(TemplateName) ? Name : TemplateName;
            }
        }

        #endregion

        protected VPEthercatDriveDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            var icon = data.Definitions.GetValue("icon", "value");
            // An empty icon, or one starting with "images" in any case, gets the default drive
            // image. Any other value is appended to the icon assembly prefix, for example
            // "component/X.png" becomes "/Pelnolia.Icons;component/X.png".
            var source = (string.IsNullOrEmpty(icon) || icon.ToLower().StartsWith("images")) ? "/Pelnolia.Icons;component/Basic/DriveDevice_48.png" : "/Pelnolia.Icons;" + icon;
            ItemUI.ExpandedImageSource = source;
            ItemUI.ImageSource = source;

            ComponentRackType = EVPDeviceRackType.EthercatValue;
            HardwareStructur.CountOfComponentStructurs = 1;
            var isMultiAxisDrive = false;
            // Only the value 1 marks a multi-axis drive. A non-numeric value makes int.Parse
            // throw.
            var filterIsMultiAxisDrive = ItemData.Definitions.GetValue("isMultiAxisDrive", "value");
            if (!string.IsNullOrEmpty(filterIsMultiAxisDrive))
            {
                isMultiAxisDrive = 1 == int.Parse(filterIsMultiAxisDrive);
            }
            if (isMultiAxisDrive)
            {
                // For multi-axis drives, maxCountAxis must be present and numeric, or int.Parse
                // throws.
                CountOfLocalModuls = int.Parse(ItemData.Definitions.GetValue("maxCountAxis", "value"));
                int slot = 1;
                // Axis components are numbered 1, 2, 3 and so on in Components order. Single-axis
                // drives keep their existing slot numbers.
                foreach (var subitem in Components.Where(cmp => cmp is VPComponentDriveAxis))
                    subitem.SlotNumber = slot++;
            }
            else
                CountOfLocalModuls = 0;

        }

        /// <summary>
        /// A null command is never executable.
        /// </summary>
        public override bool CanExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
                return false;

            switch (command.Identifier.Name)
            {
                case "openSigmaWinPlus":
                    return ((IVPExternalTools)VPSigmaWinPlus.Instance).ProgramPathExist;
                case "openDriveManager":
                    var value = ((IVPExternalTools)VPDriveWizard.Instance).ProgramPathExist;
                    // For GA700 and GA500 inverters, the trend wizard's path decides instead of
                    // the standard wizard's.
                    if (ItemData.ItemType.Value == "inverterGA700" || ItemData.ItemType.Value == "inverterGA500")
                    {
                        value = ((IVPExternalTools)VPDriveWizardTrend.Instance).ProgramPathExist;
                    }
                    return value;
            }
            return base.CanExecuteCommand(command, parameter);
        }

        public override void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command == null)
                return;

            switch (command.Identifier.Name)
            {
                case "openSigmaWinPlus":
                    ((IVPExternalTools)VPSigmaWinPlus.Instance).StartExternalTool();
                    break;
                case "openDriveManager":
                    // Chooses the same tool as CanExecuteCommand, so the enabled state matches the
                    // program that is launched.
                    if (ItemData.ItemType.Value == "inverterGA700" || ItemData.ItemType.Value == "inverterGA500")
                    {
                        ((IVPExternalTools)VPDriveWizardTrend.Instance).StartExternalTool();
                    }
                    else
                    {
                        ((IVPExternalTools)VPDriveWizard.Instance).StartExternalTool();
                    }
                    break;
                default:
                    base.ExecuteCommand(command, parameter);
                    break;
            }
        }
    }
}
