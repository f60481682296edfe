using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.Base.Subnet
{
    /// <summary>
    /// Represents a fieldbus subnet
    /// </summary>
    /// <seealso cref="IVPSubnet" />
    internal abstract class VPFieldbusSubnet : IVPSubnet
    {
        /// <summary>
        /// Gets or sets the name of bussystem.
        /// </summary>
        /// <value>The name of bussystem.</value>
        public string NameOfBussystem { get; set; }

        /// <summary>
        ///     Hi-word of subnet_id.
        /// </summary>
        /// <value>
        ///     The s7_ subnet identifier hi word.
        /// </value>
        public int S7SubnetIdHiWord { get; set; }

        /// <summary>
        ///     Low-word of subnet-id.
        /// </summary>
        /// <value>
        ///     The s7_ subnet id lo word.
        /// </value>
        public int S7SubnetIdLoWord { get; set; }

        /// <summary>
        /// Gets or sets the number of bussystem.
        /// </summary>
        /// <value>The number of bussystem.</value>
        public int NumberOfBussystem { get; set; } = -1;

        /// <summary>
        /// Gets the interfaces.
        /// </summary>
        /// <value>The interfaces.</value>
        public abstract IEnumerable<IVPSubnetInterface> Interfaces { get; }

        /// <summary>
        /// Adds the interface.
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        public abstract void AddInterface(IVPSubnetInterface subnetInterface);

        /// <summary>
        /// Removes the interface.
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        public abstract void RemoveInterface(IVPSubnetInterface subnetInterface);

        /// <summary>
        /// Initializes the fieldbus subnet. This function must be called after interface has been added.
        /// </summary>
        public abstract void Initialize(int numberOfBusSystemBase, string nameOfBusSystem);
    }
}
