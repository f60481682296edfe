/*
 * Presents an EtherCAT master's IP settings to a WPF view and validates them through
 * IDataErrorInfo, with every property reading and writing straight through to the master element.
 * The view model subscribes to the master as an observer of property names. Any notification
 * re-raises change for all six displayed properties, whichever name arrives. The subnet ID words
 * are read from the first available of three sources: the master's virtual Ethernet interface, the
 * S7S configuration's subnet, or the Ecm configuration. Validating IpAddress or SubnetMask raises
 * a RouterAddress change, so the view queries the router check again after either value changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Pelnolia.Fieldbus.Base.Contracts;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
  class VPEcMasterIpConfigurationViewModel : VPViewModelBase, IDataErrorInfo, IObserver<string>
  {
    private readonly IVPEthercatMasterElement _masterElement;
    private IVPDeviceEthernetInterface _correspondingEthernetInterface;

    /// <summary>
    /// The master of the hardware configuration and the stand-alone program's master both serve;
    /// only a master that is an item of a device has a virtual Ethernet interface beside it.
    /// </summary>
    public VPEcMasterIpConfigurationViewModel(IVPEthercatMasterElement masterElement)
    {
      _masterElement = masterElement;
      _masterElement.Subscribe(this);
      // The lookup yields null when the master is not an IVPItem, has no owner, or the owner has
      // no virtual interface. SingleOrDefault throws if the owner holds more than one virtual
      // interface.
      _correspondingEthernetInterface = (masterElement as IVPItem)?.ItemOwner?.SubItems.OfType<IVPDeviceEthernetInterface>().SingleOrDefault(p => p.IsVirtual);
    }

    #region Properties

    public string IpAddress
    {
      get { return _masterElement.IpAddressAsString; }
      set
      {
        var oldIpString = _masterElement.IpAddressAsString;
        _masterElement.IpAddressAsString = value;
        if (oldIpString == RouterAddress)
        {
          RouterAddress = value;
        }
      }
    }

    public string SubnetMask
    {
      get { return _masterElement.SubNetMaskAsString; }
      set { _masterElement.SubNetMaskAsString = value; }
    }

    public string RouterAddress
    {
      get { return _masterElement.RouterAddressAsString; }
      set { _masterElement.RouterAddressAsString = value; }
    }

    /// <summary>
    /// The property name is ignored. Every displayed property is refreshed on each notification
    /// from the master.
    /// </summary>
    public void OnNext(string propertyName)
    {
      RaisePropertyChanged("IpAddress");
      RaisePropertyChanged("SubnetMask");
      RaisePropertyChanged("RouterAddress");
      RaisePropertyChanged("SubnetIdHiWord");
      RaisePropertyChanged("SubnetIdLoWord");
      RaisePropertyChanged("NameOfBussystem");
    }

    public string NameOfBussystem => _masterElement.EthercatConfiguration.NameOfBussystem;

    public string SubnetIdHiWord
    {
      get
      {
        if (_correspondingEthernetInterface != null)
        {
          // X4 gives four upper-case hex digits, zero-padded, so a word of 0x1A shows as "001A".
          return string.Format("{0:X4}", _correspondingEthernetInterface.S7SubnetIdHiWord);
        }
        if (_masterElement is IVPS7SEthercatMasterElement s7Master)
        {
          return string.Format("{0:X4}", s7Master.S7SEthercatConfiguration.Subnet.S7SubnetIdHiWord);
        }
        // This branch takes any master that is neither backed by an interface nor S7S to be an Ecm
        // master. The cast throws for any other type.
        return string.Format("{0:X4}", ((IVPEcmEthercatMasterElement)_masterElement).EcmEthercatConfiguration.S7SubnetIdHiWord);
      }
    }

    public string SubnetIdLoWord
    {
      get
      {
        if (_correspondingEthernetInterface != null)
        {
          return string.Format("{0:X4}", _correspondingEthernetInterface.S7SubnetIdLoWord);
        }
        if (_masterElement is IVPS7SEthercatMasterElement s7Master)
        {
          return string.Format("{0:X4}", s7Master.S7SEthercatConfiguration.Subnet.S7SubnetIdLoWord);
        }
        return string.Format("{0:X4}", ((IVPEcmEthercatMasterElement)_masterElement).EcmEthercatConfiguration.S7SubnetIdLoWord);
      }
    }

    /// <summary>
    /// Errors and completion from the master are ignored; only OnNext drives updates.
    /// </summary>
    public void OnError(Exception error)
    {
    }

    public void OnCompleted()
    {
    }

    /// <summary>
    /// Returning null means the property is valid. IPAddress.Parse throws for a value that is not a
    /// parseable address.
    /// </summary>
    private string GetValidationError(string propertyName)
    {
      switch (propertyName)
      {
        case "IpAddress":
          var newIpAddress = IPAddress.Parse(IpAddress);
          if (!newIpAddress.Equals(IPAddress.Any))
          {
            // The duplicate search runs only when the subnet ID cannot be assigned to a new
            // subnet. It skips the master itself and its virtual interface, which share the
            // address. Only a master of the hardware configuration is in such a subnet.
            if (_masterElement is IVPS7SEthercatMasterElement s7Master &&
                !VPSubnetToolbox.SubnetFactoryManagerInstance.CanAssignSubnetIdToSubnet(SubnetIdLoWord, SubnetIdHiWord))
            {
              var usingIEthernetInterface =
                VPSubnetToolbox.SubnetFactoryManagerInstance.GetSubnet<IVPEthernetIpSubnet>(
                  (IVPS7SEthercatConfiguration)s7Master.FieldbusConfiguration)
                  .Interfaces.OfType<IVPEthernetIpInterface>()
                  .Where(i => (i != s7Master) && !ReferenceEquals(i, _correspondingEthernetInterface))
                  .FirstOrDefault(p => p.IpAddress.Equals(newIpAddress));


              // The message names the new address and the owner device of the first interface that
              // already holds it.
              if (usingIEthernetInterface != null)
              {
                return String.Format(
                  VPEtherCATLanguageManager.Instance.GetText(
                    61500055,
                    String.Format(
                      "@The IP address {0} is already assigned in this subnet to device &quot;{1}&quot;", 0, 1
                      )),
                  IpAddress,
                  usingIEthernetInterface.OwnerDeviceName);
              }
            }

            // recheck the router address
            RaisePropertyChanged("RouterAddress");
          }
          else
          {
            RaisePropertyChanged("RouterAddress");
          }
          break;

        case "SubnetMask":
          RaisePropertyChanged("RouterAddress");
          break;

        case "RouterAddress":
          // An empty router address is accepted. Otherwise the router, IP and mask are all parsed,
          // and the router must lie in the IP's subnet under that mask.
          if (!string.IsNullOrEmpty(RouterAddress))
          {
            if (
              !IPAddress.Parse(RouterAddress).IsInSameSubnet(IPAddress.Parse(IpAddress), IPAddress.Parse(SubnetMask)))
            {
              return VPEtherCATLanguageManager.Instance.GetText(61500056, "@Die Gateway-IP-Adresse liegt nicht im richtigen Subnetz");
            }
          }
          break;
      }
      return null;
    }

    /// <summary>
    /// WPF bindings with data-error validation query this indexer per property; it only delegates
    /// to GetValidationError.
    /// </summary>
    public string this[string propertyName]
    {
      get
      {
        return this.GetValidationError(propertyName);
      }
    }

    public string Error
    {
      get
      {
        // An empty string reports no object-level error; all checks are per property.
        return string.Empty;
      }
    }


    #endregion
  }
}
