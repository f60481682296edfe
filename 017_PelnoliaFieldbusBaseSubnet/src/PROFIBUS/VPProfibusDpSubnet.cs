using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.Base.Subnet.PROFIBUS
{
    /// <summary>
    /// Profibus subnet
    /// </summary>
    /// <seealso cref="VPFieldbusSubnet" />
    /// <seealso cref="IVPProfibusDpSubnet" />
    internal class VPProfibusDpSubnet : VPFieldbusSubnet, IVPProfibusDpSubnet
    {

        /// <summary>
        /// Contains all subordinated devices
        /// </summary>
        /// <value>The interfaces.</value>
        public override IEnumerable<IVPSubnetInterface> Interfaces => _subentDevices;

        /// <summary>
        /// Initializes the fieldbus subnet. This function must be called after interface has been added.
        /// </summary>
        public override void Initialize(int numberOfBusSystemBase, string nameOfBusSystem)
        {
            // Order matters: number first, since the ID step below uses the final bus number as
            // its lo word; the name step runs in between.
            NameOfBussystem = nameOfBusSystem;
            NumberOfBussystem = numberOfBusSystemBase;
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetNumber(this);
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetName(this);
            VPSubnetToolbox.SubnetFactoryManagerInstance.CheckAndAdjustSubNetId(this);
        }

        /// <summary>
        /// Add a new sub-ordinated device
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        public override void AddInterface(IVPSubnetInterface subnetInterface)
        {
            // Duplicates are ignored, so adding the same interface twice leaves one entry and
            // never throws.
            if (!_subentDevices.Contains(subnetInterface))
            {
                _subentDevices.Add(subnetInterface);
            }
        }

        /// <summary>
        ///  Removes sub-ordinated device
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        public override void RemoveInterface(IVPSubnetInterface subnetInterface)
        {
            // Removing an interface that is not present does nothing.
            if (_subentDevices.Contains(subnetInterface))
            {
                _subentDevices.Remove(subnetInterface);
            }
        }

        private readonly List<IVPSubnetInterface> _subentDevices = new List<IVPSubnetInterface>();
    }
}
