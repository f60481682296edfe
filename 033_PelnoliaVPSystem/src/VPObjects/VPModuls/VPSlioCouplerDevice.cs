/*
 * Represents a SLIO coupler device. A nested creator builds the device from catalog data and gives
 * it a one-entry component filter, and RegisterCreator hands that creator to the shared item
 * factory. Before a component is added, TestAddItem runs a chain of checks that compare the
 * component with the device's category and filter and with the byte limits of the first
 * VPComponentSlioCoupler in Components. When a parameter-byte or I/O-byte limit is exceeded, a
 * warning dialog is shown. The Commands getter also sets the icon of the bus-properties command,
 * and TreeItems ends with a local-components tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
  public class VPSlioCouplerDevice : VPDevice, IVPCouplerSlioDevice
  {
    #region class VPSlioDeviceCreator
    /// <summary>
    /// This is an internal class only to allow a creation of a dedicated Slio coupler element
    /// </summary>
    private class VPSlioDeviceCreator : VPItemFactoryCreator
    {
      /// <summary>
      /// Returns a device only for class "device" with category slioDevice or slioDeviceCoating and
      /// a type other than slioDeviceEC; null data and every other combination yield null.
      /// </summary>
      public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      {
        if (data is null)
          return null;

        if (data.ItemClass.Value == "device")
        {
          if (data.ItemCategory.Value == "slioDevice" || data.ItemCategory.Value == "slioDeviceCoating")
          {
            if (data.ItemType.Value != "slioDeviceEC") //EC Variant is an plugin extended variant ! 
            {
              IVPCatalogItem catalogItem = data.OwnerItem as IVPCatalogItem;
              var device = new VPSlioCouplerDevice(owner, data, ownerProject);

              // The owning catalog item's Id is preferred when it exists and is non-empty;
              // otherwise the filter follows the category, e.g. slioDeviceCoating with no catalog
              // owner gets FilterSLIOC.
              if (catalogItem != null && catalogItem.Id != Guid.Empty)
                device.ComponentFilter = new Guid[] { catalogItem.Id };
              else
              {
                Guid filter = data.ItemCategory.Value == "slioDeviceCoating" ? VPCatalogItemFilterIds.FilterSLIOC : VPCatalogItemFilterIds.FilterSLIO;
                device.ComponentFilter = new Guid[] { filter };
              }
              return device;
            }
          }
        }
        return null;
      }
    }
    #endregion

    #region RegisterCreator
    public static bool RegisterCreator()
    {
      return (VPItemFactory.Instance.RegisterCreator(new VPSlioDeviceCreator()));
    }
    #endregion

    #region private member vars
    private VPCpuLocalComponents _localComponents;
    #endregion

    public VPCpuLocalComponents LocalComponents
    {
      get { return _localComponents; }
      set { _localComponents = value; }
    }

    public override IEnumerable<object> TreeItems
    {
      get
      {
        //just fetch the tree commands
        foreach (var cmd in Commands)
        {
          if (cmd.UiPlacement.IsTree)
            yield return cmd;
        }

        //Specials for this device type
        if (_localComponents == null)
          _localComponents = new VPCpuLocalComponents(this) { OwnerDevice = this };

        // _localComponents is created on first enumeration unless one was assigned through
        // LocalComponents, and it is reused on later enumerations; its tree always comes after the
        // tree commands.
        yield return _localComponents.ItemUI.ItemTree;
      }
    }

    protected VPSlioCouplerDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      : base(owner, data, ownerProject)
    {
      // Fixes the device to one component structure, the SLIO rack type and 64 local modules.
      HardwareStructur.CountOfComponentStructurs = 1;
      ComponentRackType = EVPDeviceRackType.Slio;
      CountOfLocalModuls = 64;

      string imagePath = "/" + "Pelnolia.Icons" + ";component/" + "Basic/CouplerSlio_16.png";
      ItemUI.ExpandedImageSource = imagePath;
      ItemUI.ImageSource = imagePath;
    }

    public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
    {
      // The checks short-circuit in this order, so IsInIoByteRange, the only check here that shows
      // a dialog, runs only after every earlier check has passed.
      return base.TestAddItem(data, modulNumber, rackNumber) &&
            IsSlioComponent(data) &&
            IsCategoryEqual(data) &&
            IsCouplerInSlotZero(data, modulNumber) &&
            IsSupportedFieldbusMatches(data) &&
            IsInIoByteRange(data);
    }

    private bool IsCategoryEqual(IVPItemDataObject data)
    {
      // Coating devices accept only coating components and plain devices accept only plain ones;
      // every other pairing, including unknown categories, is rejected.
      if (ItemData.ItemCategory.Value == "slioDeviceCoating" && data.ItemCategory.Value == "componentSLIOCoating" ||
          ItemData.ItemCategory.Value == "slioDevice" && data.ItemCategory.Value == "componentSLIO")
        return true;

      return false;
    }

    protected override bool CheckIfMaxParameterBytesExceeded(VPComponent newCmp)
    {
      // Only I/O components carry parameter bytes, so any other component is reported as
      // not exceeding, i.e. false is returned for it.
      if (!(newCmp is VPComponentIo))
        return false;

      // Without a coupler component there is no limit to check, so false is returned.
      var coupleCom = Components.OfType<VPComponentSlioCoupler>().FirstOrDefault();

      if (coupleCom != null)
      {
        var maxParameterLengthSum = (int)coupleCom.ParameterByteRange;

        // Sums the first-group parameter lengths of the I/O components already in Components that
        // have a parameter configuration. Only a total strictly greater than the coupler's
        // ParameterByteRange counts as exceeded, which shows the warning and returns true.
        if (Components.OfType<VPComponentIo>().ToList().Where(cmp => cmp.ElemParameter?.ParameterConfiguration != null)
            .Sum(componentIo => componentIo.ElemParameter.ParameterConfiguration.GetParameterLengthFirsGroup()) > maxParameterLengthSum)
        {
          VPDialogProviderFactory.ShowSystemWarningDialog(new VPException.VPSystemException(this, "CheckIfMaxParameterBytesExceeded", VPSystemLanguageManager.Instance.GetText(5000097, "@Überschreitungen der Parameter Byte Begrenzungen.")));
          return true;
        }
      }
      return false;
    }
    
    private bool IsSlioComponent(IVPItemDataObject data)
    {
      if (data.ItemClass.Value != "component" || (data.ItemCategory.Value != "componentSLIO" && data.ItemCategory.Value != "componentSLIOCoating"))
      {
        return false;
      }
      return true;
    }

    private bool IsCouplerInSlotZero(IVPItemDataObject data, int modulNumber)
    {
      // Coupler-type components are accepted only at module 0; every other base type passes
      // regardless of slot.
      if (data.ItemBaseType.Value == "componentCoupler" && modulNumber != 0)
        return false;
      return true;
    }

    private bool IsSupportedFieldbusMatches(IVPItemDataObject data)
    {
      var value = data.Definitions.GetValue("supportedFieldBus", "value");

      if (!string.IsNullOrEmpty(value))
      {
        // A device whose first filter is the EC filter requires "EC" in supportedFieldBus; any
        // other device accepts "PB" or "PN". A missing or empty value rejects the component.
        if (VPCatalogItemFilterIds.FilterSLIOEC == ComponentFilter[0])
          return value.Contains("EC");

        return value.Contains("PB") || value.Contains("PN");
      }
      return false;
    }

    private bool IsInIoByteRange(IVPItemDataObject data)
    {
      // Without a coupler component no byte limit applies, so the component is accepted.
      var coupleCom = Components.OfType<VPComponentSlioCoupler>().FirstOrDefault();
      if (coupleCom != null)
      {
        var inputBytes = Components.OfType<VPBusComponent>().Sum(busCmp => busCmp.ByteSizeInput);
        var outputBytes = Components.OfType<VPBusComponent>().Sum(busCmp => busCmp.ByteSizeOutput);
        var bitsizeInput = data.Definitions.GetValue<int>("bitSizeInput", "value");
        // Bit sizes are rounded up to whole bytes, e.g. 12 bits gives 1 + 1 = 2 bytes and 16 bits
        // gives 2 + 0 = 2.
        var bitInBeforeComma = (bitsizeInput / 8);
        var bitInAfterComma = (bitsizeInput % 8 == 0) ? 0 : 1;
        var moduleInputs = bitInBeforeComma + bitInAfterComma;
        
        var bitsizeOutput = data.Definitions.GetValue<int>("bitSizeOutput", "value");
        var bitOutBeforeComma = (bitsizeOutput / 8);
        var bitOutAfterComma = (bitsizeOutput % 8 == 0) ? 0 : 1;
        var moduleOutputs = bitOutBeforeComma + bitOutAfterComma;
        // Both the input total and the output total, each existing sum plus the new module, must
        // not exceed IoByteRange, e.g. 30 + 2 = 32 passes a range of 32 while 31 + 2 fails.
        var isp = (inputBytes + moduleInputs <= coupleCom.IoByteRange) && !(outputBytes + moduleOutputs > coupleCom.IoByteRange);
        if (!isp)
        {
          VPDialogProviderFactory.ShowSystemWarningDialog(new VPException.VPSystemException(this, "IsInIoByteRange", VPSystemLanguageManager.Instance.GetText(5000096, "@Exceeding the I/O byte boundaries.")));
        }
        return isp;
      }
      return true;
    }

    public override IVPCommands Commands
    {
      get
      {
        var cmdList = base.Commands;
        if (cmdList.Any())
        {
          // Only the busPropertiesSlave command is changed. Its icon is chosen by ShortInfo, and
          // any other ShortInfo falls back to ItemData.Image. The command's title is set again on
          // every read of this property.
          var cmd = cmdList.FirstOrDefault(c => c.Identifier.Name == "busPropertiesSlave");
          if (cmd != null)
          {
            if (ShortInfo == "053-1PN00")
              cmd.Title.ImagePath = "/" + "Pelnolia.Icons" + ";component/" + "Basic/PnConfiguration_16.png";
            else if (ShortInfo == "053-1DP00")
              cmd.Title.ImagePath = "/" + "Pelnolia.Icons" + ";component/" + "Basic/DpConfiguration_16.png";
            else if (ShortInfo == "053-1EC00")
              cmd.Title.ImagePath = "/" + "Pelnolia.Icons" + ";component/" + "Basic/EcConfiguration_16.png";
            else
              cmd.Title.ImagePath = "/" + "Pelnolia.Icons" + ";component/" + ItemData.Image;
          }
        }

        return cmdList;
      }
    }

    #region DEBUG 
    /// <summary>
    /// Numbers each debug line; the pre-increment makes the first logged change 1.
    /// </summary>
    private uint _propChangedCount;
    public override void OnPropertyChanged(string propertyName)
    {
      VPDebugProvider.WriteLine(String.Format("Device Property Change: {0} -- {1} , IsStateOnAddToProject: {2}", ++_propChangedCount ,propertyName, IsStateOnAddToProject));

      base.OnPropertyChanged(propertyName);
    }
    #endregion
  }
}
