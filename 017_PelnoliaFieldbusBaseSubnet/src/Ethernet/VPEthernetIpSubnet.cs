/*
 * Holds the controller and device interfaces of one Ethernet IP subnet in two lists and answers
 * address questions against them. AddInterface and RemoveInterface sort each interface into a list
 * by its type, and Interfaces joins both lists. Free-address checks, the next-address search and
 * the uniqueness check all scan both lists. The search starts from the first controller's network.
 * Initialize sets number and name, then lets the factory manager adjust number, name and id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Language;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.Base.Subnet.Ethernet
{
    internal class VPEthernetIpSubnet : VPFieldbusSubnet, IVPEthernetIpSubnet
    {
        /// <summary>
        /// The first entry matters most: its address and mask seed GetNextFreeIpAddress.
        /// </summary>
        private readonly List<IVPEthernetIpControllerInterface> _networkController = new List<IVPEthernetIpControllerInterface>();
        private readonly List<IVPEthernetIpDeviceInterface> _subnetDevices = new List<IVPEthernetIpDeviceInterface>();

        /// <summary>
        /// Builds a new list on every get, controllers first and then devices, so changing the
        /// returned list does not change the subnet.
        /// </summary>
        public override IEnumerable<IVPSubnetInterface> Interfaces
        {
            get
            {
                List<IVPSubnetInterface> subnetInterfaces = new List<IVPSubnetInterface>();
                subnetInterfaces.AddRange(_networkController);
                subnetInterfaces.AddRange(_subnetDevices);
                return subnetInterfaces;
            }
        }

        public VPEthernetIpSubnet(IVPEthernetIpControllerInterface controllerInterface)
        {
            _networkController.Add(controllerInterface);
        }

        /// <summary>
        /// Appends directly, with no Contains check as in AddInterface.
        /// </summary>
        public void AddNetworkController(IVPEthernetIpControllerInterface controllerInterface)
        {
            _networkController.Add(controllerInterface);
        }

        /// <summary>
        /// Any interface that is not a controller is cast to a device interface. A failed cast
        /// becomes a VPSystemException. A duplicate controller is silently skipped, but a duplicate
        /// device throws.
        /// </summary>
        public override void AddInterface(IVPSubnetInterface subnetInterface)
        {
            try
            {
                if (subnetInterface is IVPEthernetIpControllerInterface controllerInterface)
                {
                    if (!_networkController.Contains(controllerInterface))
                    {
                        _networkController.Add(controllerInterface);
                    }
                }
                else
                {
                    IVPEthernetIpDeviceInterface device = (IVPEthernetIpDeviceInterface)subnetInterface;
                    if (!_subnetDevices.Contains(device))
                    {
                        _subnetDevices.Add(device);
                    }
                    else
                    {
                        throw new VPSystemException(this, "VPEthernetIpSubnet::AddDevice",
                            "Device already added to the subnet");
                    }
                }
            }
            catch (InvalidCastException e)
            {
                throw new VPSystemException(this, "VPEthernetIpSubnet::AddDevice",
                    "Invalid parameter. Subnet is not an EthernetIPSubnet", e);
            }
        }

        /// <summary>
        /// Mirrors AddInterface: a missing controller is ignored, a missing device throws, and a
        /// non-device, non-controller argument ends in a wrapped InvalidCastException.
        /// </summary>
        public override void RemoveInterface(IVPSubnetInterface subnetInterface)
        {
            try
            {
                if (subnetInterface is IVPEthernetIpControllerInterface controllerInterface)
                {
                    if (_networkController.Contains(controllerInterface))
                    {
                        _networkController.Remove(controllerInterface);
                    }
                }
                else
                {
                    IVPEthernetIpDeviceInterface device = (IVPEthernetIpDeviceInterface)subnetInterface;
                    if (_subnetDevices.Contains(device))
                    {
                        _subnetDevices.Remove(device);
                    }
                    else
                    {
                        throw new VPSystemException(this, "VPEthernetIpSubnet::AddDevice",
                            "There is no device in the subnet");
                    }
                }
            }
            catch (InvalidCastException e)
            {
                throw new VPSystemException(this, "VPEthernetIpSubnet::AddDevice",
                    "Invalid parameter. Subnet is not an EthernetIPSubnet", e);
            }
        }

        public override void Initialize(int numberOfBusSystemBase, string nameOfBusSystem)
        {
            NumberOfBussystem = numberOfBusSystemBase;
            NameOfBussystem = nameOfBusSystem;

            // Runs after the assignments above, so the factory manager sees the values just passed
            // in; it adjusts number, name and id in that order.
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetNumber(this);
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetName(this);
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetId(this);
        }

        /// <summary>
        /// True only if no device and no controller holds an equal address; IPAddress equality
        /// compares values, not references.
        /// </summary>
        public bool IsIpAddressFreeInsideSubnet(IPAddress ipAddress)
        {
            return !_subnetDevices.Any(s => s.IpAddress.Equals(ipAddress)) &&
                   !_networkController.Any(nc => Equals(nc.IpAddress, ipAddress));
        }

        public VPValidationResult CheckIfIpIsInSameSubnet(IPAddress firstIpAddress, IPAddress secondIpAddress,
            IPAddress subnetMask)
        {
            bool isValid = firstIpAddress.IsInSameSubnet(secondIpAddress, subnetMask);
            // The failure text comes from language text 64500004, formatted in the current culture
            // with both addresses.
            return !isValid
                ? new VPValidationResult(false,
                    String.Format(
                        CultureInfo.CurrentCulture,
                        VPFieldbusSubnetLanguageManager.Instance.GetText(64500004),
                        firstIpAddress,
                        secondIpAddress))
                : new VPValidationResult(true);
        }

        public IPAddress GetNextFreeIpAddress()
        {
            IPAddress ipAddress = IPAddress.Any;
            // With a controller, the search starts at the first usable address of the first
            // controller's network, using that controller's mask.
            if (_networkController.Any())
            {
                IPAddress subnetMask = _networkController.First().SubnetMask;
                ipAddress = _networkController.First().IpAddress
                    .GetFirstUsableIpAddress(subnetMask);
                if (IsIpAddressFreeInsideSubnet(ipAddress))
                {
                    return ipAddress;
                }
            }
            else
            {
                ipAddress = _subnetDevices.FirstOrDefault()?.IpAddress ?? IPAddress.Parse("192.168.0.1");
            }

            int occupiedCount = _subnetDevices.Count + _networkController.Count;
            for (int i = 0; i < occupiedCount; i++)
            {
                ipAddress = ipAddress.IncrementIpAddress(1U);
                if (IsIpAddressFreeInsideSubnet(ipAddress))
                {
                    return ipAddress;
                }
            }

            // Reached when no tried candidate was free, or when there are no interfaces at all;
            // the last address tried is returned.
            return ipAddress;
        }

        public VPValidationResult CheckIfAddressIsUniqueWithinPnBus(IPAddress address)
        {
            if (Equals(address, IPAddress.None))
            {
                return new VPValidationResult(false, String.Format(
                    CultureInfo.CurrentCulture,
                    VPFieldbusSubnetLanguageManager.Instance.GetText(64500002),
                    address));
            }

            // Controllers are checked before devices, and the first match decides the message;
            // text 64500001 gets the address and an owner device name.
            if (_networkController.Any(c => Equals(c.IpAddress, address)))
            {
                return new VPValidationResult(false, String.Format(
                    CultureInfo.CurrentCulture,
                    VPFieldbusSubnetLanguageManager.Instance.GetText(64500001),
                    address, _networkController.First().OwnerDeviceName));
            }

            var device = _subnetDevices.FirstOrDefault(d => Equals(d.IpAddress, address));
            if (device != null)
            {
                return new VPValidationResult(
                    false,
                    String.Format(
                        CultureInfo.CurrentCulture,
                        VPFieldbusSubnetLanguageManager.Instance.GetText(64500001),
                        address, device.OwnerDeviceName));
            }

            return new VPValidationResult(true);
        }
    }
}
