/*
 * Defines a drive device item for the PROFINET fieldbus and supplies a factory creator for it.
 * RegisterCreator hands a private creator to the shared item factory, which builds a device only
 * for data whose class is "device", category "driveDevice" and fieldbus type "PROFINET". Init sets
 * icons, the rack type and one component structure before calling the base Init. Two command names
 * launch external tools and are enabled only when each tool's program path exists; other commands
 * go to the base class.
 */
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools;
using Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.WithRegistryEntry.Ixbeza;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.Drives
{
  public class VPProfinetDriveDevice : VPDriveDevice
  {
    public static bool RegisterCreator()
    {
      // Passes back whatever the factory's registration reports.
      return VPItemFactory.Instance.RegisterCreator(new VPProfinetDriveDevice.VPProfinetDriveDeviceCreator());
    }

    protected VPProfinetDriveDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
    {
    }

    public override void Init()
    {
      string icon = this.ItemData.Definitions.GetValue("icon", "value");
      string imageSource;
      // A null or empty icon, or one starting with "images" in any case, uses the default drive
      // icon. Any other value is prefixed, so "component/X.png" becomes
      // "/Pelnolia.Icons;component/X.png".
      if (string.IsNullOrEmpty(icon) || icon.ToLower().StartsWith("images"))
        imageSource = "/Pelnolia.Icons;component/Basic/DriveDevice_48.png";
      else
        imageSource = "/Pelnolia.Icons;" + icon;
      this.ItemUI.ExpandedImageSource = imageSource;
      this.ItemUI.ImageSource = imageSource;
      this.ComponentRackType = EVPDeviceRackType.DriveRack;
      // Fixes the hardware structure at one component structure for every device of this type.
      this.HardwareStructur.CountOfComponentStructurs = 1;
      base.Init();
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
          return VPSigmaWinPlus.Instance.ProgramPathExist;
        case "openDriveManager":
          return VPDriveWizard.Instance.ProgramPathExist;
        default:
          return base.CanExecuteCommand(command, parameter);
      }
    }

    /// <summary>
    /// A null command is ignored without error; the tool commands start their tool here without
    /// checking ProgramPathExist again.
    /// </summary>
    public override void ExecuteCommand(IVPCommand command, object parameter)
    {
      if (command == null)
        return;
      switch (command.Identifier.Name)
      {
        case "openSigmaWinPlus":
          VPSigmaWinPlus.Instance.StartExternalTool();
          break;
        case "openDriveManager":
          VPDriveWizard.Instance.StartExternalTool();
          break;
        default:
          base.ExecuteCommand(command, parameter);
          break;
      }
    }

    private class VPProfinetDriveDeviceCreator : VPItemFactoryCreator
    {
      public VPProfinetDriveDeviceCreator()
      {
      }

      public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      {
        // Null data yields null instead of throwing, like any data that does not match.
        if (data is null)
        {
          return null;
        }

        // All three comparisons are exact and case-sensitive, so a fieldbus type of "profinet" is
        // not matched.
        if (data.ItemClass.Value == "device" && data.ItemCategory.Value == "driveDevice" &&
            data.Definitions.GetValue("fieldbusType", "value") == "PROFINET")
        {
          VPProfinetDriveDevice profinetDriveDevice = new VPProfinetDriveDevice(owner, data, ownerProject);
          // Only a non-null, empty filter is replaced: for a null filter the comparison is null ==
          // 0, which is false, so the filter stays null.
          if (profinetDriveDevice.ComponentFilter?.Length == 0)
          {
            profinetDriveDevice.ComponentFilter = new System.Guid[]
            {
              profinetDriveDevice.GetFilterIdForComponentType(data)
            };
          }

          return profinetDriveDevice;
        }
        return null;
      }
    }
  }
}
