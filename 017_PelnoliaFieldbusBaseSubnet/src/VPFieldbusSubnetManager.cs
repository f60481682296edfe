using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.Fieldbus.Base.Subnet.PROFIBUS;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.Base.Subnet
{
    /// <summary>
    /// Factory for creating new ethernet ip subnets
    /// </summary>
    public class VPFieldbusSubnetManager : IVPGlobalEventCacheOwner, IVPFieldbusSubnetManager, IVPSubnetManager
    {

        /// <summary>
        /// List of all fieldbus subnets in the system
        /// </summary>
        /// <value>The subnets.</value>
        public IEnumerable<IVPSubnet> Subnets => _subNets;

        /// <summary>
        /// List of all ethernet subnets in the system.
        /// </summary>
        /// <value>The ethernet subnets.</value>
        public IEnumerable<IVPEthernetIpSubnet> EthernetSubnets => _subNets.OfType<IVPEthernetIpSubnet>();

        /// <summary>
        /// List of all profibus subnets in the system
        /// </summary>
        /// <value>The profinbs dp interfaces.</value>
        public IEnumerable<IVPProfibusDpSubnet> ProfinbsDpInterfaces => _subNets.OfType<IVPProfibusDpSubnet>();

        /// <summary>
        /// Initializes the subnet manager. Must be called instantly after the instance has been
        /// created.
        /// </summary>
        public void Init()
        {
            // The handler is keyed by a fixed event GUID; when that event fires the subnet list is
            // emptied, so subnets never outlive the project that created them.
            VPDynamicEventManager.Instance.RegisterHandler(this, "{5ADCF698-5EB0-4FA7-B792-40DA2E78F538}",
                new Action(OnProjectClosed));
        }

        /// <summary>
        /// Creates a new ethernetIp subnet and binds it to a given interface.
        /// </summary>
        /// <param name="controllerInterface">The controller interface.</param>
        /// <returns>IVPEthernetIpSubnet.</returns>
        /// <exception cref="VPSystemException"></exception>
        /// <exception cref="VPSystemException">interface already added to subnet</exception>
        public IVPEthernetIpSubnet CreateEthernetIpSubnet(IVPEthernetIpControllerInterface controllerInterface)
        {
            // An interface may belong to at most one subnet; the lookup compares interface
            // references, so an equal but separate instance would not be found.
            var subNet = _subNets.FirstOrDefault(i => i.Interfaces.Any(f => f == controllerInterface));
            if (subNet == null)
            {
                // No subnets exist with this interface
                return CreateEthernetIpSubnetInternal(controllerInterface);
            }

            throw new VPSystemException(this, "VPEthernetSubnetFactory::CreateEthernetSubnet",
                "interface already added to subnet");
        }

        /// <summary>
        /// Deletes the subnet. If there are interfaces assigend to the given subnet exception is
        /// thrown
        /// </summary>
        public void DeleteSubnet(IVPSubnet subnet)
        {
            // Subnets are matched by their hi/lo ID pair rather than by reference, so passing any
            // object with the same IDs removes the stored subnet; an unknown ID pair is ignored
            // without error.
            var subNet = _subNets.FirstOrDefault(i => i.S7SubnetIdLoWord == subnet.S7SubnetIdLoWord && i.S7SubnetIdHiWord == subnet.S7SubnetIdHiWord);
            if (subNet != null)
            {
                _subNets.Remove(subNet);
            }
        }

        /// <summary>
        /// Gets an existing subnet which matches the current settings of the remote device
        /// </summary> 
        /// <returns></returns>
        public T GetSubnet<T>(IVPS7NetworkPropertiesHolder networkPropertiesHolder) where T : IVPSubnet
        {
            // The cast runs on the matched element, so a subnet with matching IDs but a different
            // type throws InvalidCastException; no match returns null (default for reference
            // types).
            return (T)_subNets.FirstOrDefault(i => i.S7SubnetIdLoWord == networkPropertiesHolder.S7SubnetIdLoWord && i.S7SubnetIdHiWord == networkPropertiesHolder.S7SubnetIdHiWord);
        }

        /// <summary>
        /// Merges the subnets. This means that fromSubnet will be deleted (if deleteFromSubnet = true) The interface will be added to the toSubnet
        /// </summary>
        /// <param name="fromSubnet">From subnet.</param>
        /// <param name="toSubnet">To subnet.</param>
        /// <param name="deleteFromSubnet">Delete from subnet.</param>
        /// <exception cref="VPSystemException">
        /// </exception>
        public void MergeSubnets(IVPSubnet fromSubnet, IVPSubnet toSubnet, bool deleteFromSubnet = true)
        {
            // Subnets must have the same type
            if (fromSubnet.GetType() != toSubnet.GetType())
            {
                throw new VPSystemException(this, "VPFieldbusSubnetManager::MergeSubnets",
                    "Thy type of the subnet parameters are not equal");
            }

            // Contains given subnets?
            if (!_subNets.Any(i => i.S7SubnetIdLoWord == fromSubnet.S7SubnetIdLoWord && i.S7SubnetIdHiWord == fromSubnet.S7SubnetIdHiWord) ||
                !_subNets.Any(i => i.S7SubnetIdLoWord == toSubnet.S7SubnetIdLoWord && i.S7SubnetIdHiWord == toSubnet.S7SubnetIdHiWord))
            {
                throw new VPSystemException(this, "VPFieldbusSubnetManager::MergeSubnets",
                    "One of the given subnets does not exist");
            }

            // Every interface of fromSubnet is moved, whatever its kind, before all are detached
            // below.
            var devicesToMerge = fromSubnet.Interfaces.ToList();

            // Tracks what was added so a failure part way can undo exactly those additions and
            // leave toSubnet as it was.
            List<IVPSubnetInterface> assignedInterfaces = new List<IVPSubnetInterface>();
            foreach (var controllerInterface in devicesToMerge)
            {
                try
                {
                    toSubnet.AddInterface(controllerInterface);
                    assignedInterfaces.Add(controllerInterface);
                }
                catch (Exception e)
                {
                    //Revert changes
                    foreach (var assignedInterface in assignedInterfaces)
                    {
                        toSubnet.RemoveInterface(assignedInterface);
                    }
                    throw new VPSystemException(this, "VPFieldbusSubnetManager::MergeSubnets",
                        "Adding the device to the target subnet failed. Revert changes", e);
                }
            }

            // Unassigned merged interfaces.
            foreach (var subnet in fromSubnet.Interfaces.ToList())
            {
                fromSubnet.RemoveInterface(subnet);
            }

            // With deleteFromSubnet false the source stays registered but with no interfaces,
            // keeping its name, number and ID reserved.
            if (deleteFromSubnet)
            {
                _subNets.Remove(fromSubnet);
            }
        }

        /// <summary>
        /// Creates a new profibus subnet
        /// </summary>
        /// <returns>IVPProfibusDpSubnet.</returns>
        public IVPProfibusDpSubnet CreateProfibusDpSubnet()
        {
            // The new subnet starts with number -1 and zero IDs; Initialize must be called to give
            // it a unique number, name and ID.
            var subNet = new VPProfibusDpSubnet();
            _subNets.Add(subNet);
            return subNet;
        }

        /// <summary>
        /// Creates a new ethernetIp subnet
        /// </summary>
        /// <returns>IVPEthernetIpSubnet.</returns>
        private IVPEthernetIpSubnet CreateEthernetIpSubnetInternal(IVPEthernetIpControllerInterface controllerInterface)
        {
            var subNet = new VPEthernetIpSubnet(controllerInterface);
            _subNets.Add(subNet);
            return subNet;
        }

        /// <summary>
        /// Don't be confused - the name can not be assigend to multiple subnets, but it can be assigend to the one subnet which already swre it
        /// </summary>
        public bool CanAssignFieldbusNumberToSubnet(int numberOfBussystem, IVPSubnet subnet)
        {
            if (subnet == null)
            {
                // With no subnet given, the number is free only if no registered subnet uses it.
                return _subNets.All(bus => bus.NumberOfBussystem != numberOfBussystem);
            }
            // A subnet whose number is still -1 is treated as not assignable, so
            // CheckAndAdjustSubNetNumber steps it up from -1 to 0 and onward.
            if (-1 == subnet.NumberOfBussystem)
            {
                return false;
            }
            // Another subnet blocks the number unless both of its ID words equal this subnet's;
            // a subnet sharing only one word is still a conflict.
            return !_subNets.Any(bus =>
                bus != subnet && bus.NumberOfBussystem == numberOfBussystem &&
                (bus.S7SubnetIdHiWord != subnet.S7SubnetIdHiWord ||
                bus.S7SubnetIdLoWord != subnet.S7SubnetIdLoWord));
        }

        /// <summary>
        /// Checks and adjust subnet number
        /// </summary>
        /// <param name="subnet">The subnet.</param>
        public void CheckAndAdjustSubNetNumber(IVPSubnet subnet)
        {
            if (!CanAssignFieldbusNumberToSubnet(subnet.NumberOfBussystem, subnet))
            {
                // At most 100 increments; if none is free the last tried value stays, e.g. 5 may
                // end as 105.
                for (int i = 0; i < 100; i++)
                {
                    subnet.NumberOfBussystem++;
                    if (CanAssignFieldbusNumberToSubnet(subnet.NumberOfBussystem, subnet))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Don't be confused - the name can not be assigend to multiple subnets, but it can be assigend to the one subnet which already swre it
        /// </summary>
        /// <param name="nameOfBussystem">Name of the bussystem.</param>
        public bool CanAssignFieldbusNameToSubnet(string nameOfBussystem, IVPSubnet subnet)
        {
            // If the given subnet contains only devices like thin clients, we allow a 
            // duplication of subnet names. This is for the scenario if old subnets,
            // were not deleted and the user is trying to configure a new.
            bool containsOnlyNonRelatedIOField = _subNets
                .Where(bus => bus.NameOfBussystem == nameOfBussystem)
                .ToList()
                .All(f =>
                    f.Interfaces.All(i =>
                        i is IVPElementCpEthernet)
                    );

            if (containsOnlyNonRelatedIOField)
            {
                return true;
            }

            // With no subnet given, the name must be unused by every registered subnet.
            if (subnet == null)
            {
                return _subNets.All(bus => bus.NameOfBussystem != nameOfBussystem);
            }
            else
            {
                // If not unique found in list, everything is fine
                return _subNets.FirstOrDefault(bus => bus.NameOfBussystem == nameOfBussystem && bus != subnet) == null;
            }
        }

        /// <summary>
        /// Checks and adjust subnet name
        /// </summary>
        /// <param name="subnet">The subnet.</param>
        public void CheckAndAdjustSubNetName(IVPSubnet subnet)
        {
            if (!CanAssignFieldbusNameToSubnet(subnet.NameOfBussystem, subnet))
            {
                for (int i = 0; i < 100; i++)
                {
                    // Suffix is the base name plus a three-digit counter, e.g. "Bus" becomes
                    // "Bus001", "Bus002"; the counter is appended to the current name, not to a
                    // stripped base.
                    string newName = $"{subnet.NameOfBussystem}{i + 1:000}";
                    if (CanAssignFieldbusNameToSubnet(newName, subnet))
                    {
                        subnet.NameOfBussystem = newName;
                        break;
                    }
                }
            }
        }

        public bool CanAssignSubnetIdToSubnet(string subnetIdLoWord, string subnetIdHighWord)
        {
            // Both words are parsed as hex without a prefix, e.g. "1A" gives 26; any parse failure
            // yields false.
            return int.TryParse(subnetIdHighWord, System.Globalization.NumberStyles.HexNumber,
                       System.Globalization.CultureInfo.InvariantCulture, out var hiWord)
                   && int.TryParse(subnetIdLoWord, System.Globalization.NumberStyles.HexNumber,
                       System.Globalization.CultureInfo.InvariantCulture, out var loWord)
                   && CanAssignSubnetIdToSubnet(hiWord, loWord);
        }

        public bool CanAssignSubnetIdToSubnet(int subnetIdHighWord, int subnetIdLowWord)
        {
            return !_subNets.Any(bus =>
                bus.S7SubnetIdHiWord == subnetIdHighWord && bus.S7SubnetIdLoWord == subnetIdLowWord);
        }

        public void CheckAndAdjustSubNetId(IVPSubnet subnet)
        {
            // Assign some values if still uninitialized
            // Since the user may be unfamiliar with
            // setting a valid id we adjust them with
            // same behaviour as setting the name with
            // CheckAndAdjustSubnetName
            var hiId = _subNets.Count() + 11;
            var loId = subnet.NumberOfBussystem;

            // Only an all-zero ID counts as unset; an ID with one nonzero word is kept and only
            // adjusted on conflict.
            if (subnet.S7SubnetIdHiWord == 0 &&
                subnet.S7SubnetIdLoWord == 0)
            {
                subnet.S7SubnetIdHiWord = hiId;
                subnet.S7SubnetIdLoWord = loId;
            }

            if (CanAssignSubnetIdToSubnet(subnet))
                return;
            
            // Each retry raises only the hi word and keeps lo at the bus number; after 100 tries
            // without a free pair the last candidate remains.
            for (int i = 0; i < 100; i++)
            {
                hiId++;
                subnet.S7SubnetIdHiWord = hiId;
                subnet.S7SubnetIdLoWord = loId;
                if (CanAssignSubnetIdToSubnet(subnet))
                {
                    break;
                }
            }
        }

        private bool CanAssignSubnetIdToSubnet(IVPSubnet subnet)
        {
            // Excludes the subnet itself so a registered subnet does not collide with its own ID.
            return !_subNets.Any(bus =>
                (bus.S7SubnetIdHiWord == subnet.S7SubnetIdHiWord) && (bus.S7SubnetIdLoWord == subnet.S7SubnetIdLoWord) &&
                bus != subnet);
        }

        /// <summary>
        /// Is this object a child element for the current project
        /// If true, this objects will not be serialized
        /// </summary>
        /// <returns><c>true</c> if this instance is project children; otherwise, <c>false</c>.</returns>
        public bool IsProjectChildren => false;

        private void OnProjectClosed()
        {
            _subNets.Clear();
        }

        private readonly List<IVPSubnet> _subNets = new List<IVPSubnet>();
    }
}
