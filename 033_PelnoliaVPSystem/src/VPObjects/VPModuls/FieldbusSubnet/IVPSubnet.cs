using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet
{
    /// <summary>
    /// A subnet of one fieldbus system, identified by its bus name, its bus number and an S7 subnet
    /// identifier that is split into a high word and a low word. Device interfaces join it through
    /// AddInterface and leave through RemoveInterface, and Interfaces enumerates the current
    /// members. Initialize takes a base number for the subnet numbering and the bus system name.
    /// </summary>
    public interface IVPSubnet
    {
        /// <summary>
        /// Gets or sets the name of the bussystem.
        /// </summary>
        /// <value>
        /// The name of the bussystem.
        /// </value>
        string NameOfBussystem { get; set; }

        /// <summary>
        /// Gets or sets the number of bussystem.
        /// </summary>
        /// <value>
        /// The number of bussystem.
        /// </value>
        int NumberOfBussystem { get; set; }

        /// <summary>
        /// Gets or sets the S7 sub net identifier high word.
        /// </summary>
        /// <value>
        /// The S7 sub net identifier high word.
        /// </value>
        int S7SubnetIdHiWord { get; set; }

        /// <summary>
        /// Gets or sets the S7 sub net identifier low word.
        /// </summary>
        /// <value>
        /// The S7 sub net identifier low word.
        /// </value>
        int S7SubnetIdLoWord { get; set; }

        /// <summary>
        /// Gets the interfaces.
        /// </summary>
        /// <value>
        /// The interfaces.
        /// </value>
        IEnumerable<IVPSubnetInterface> Interfaces { get; }

        /// <summary>
        /// Adds the interface.
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        void AddInterface(IVPSubnetInterface subnetInterface);

        /// <summary>
        /// Removes the interface.
        /// </summary>
        /// <param name="subnetInterface">The subnet interface.</param>
        void RemoveInterface(IVPSubnetInterface subnetInterface);

        /// <summary>
        /// Initializes the specified subnet number base.
        /// </summary>
        /// <param name="subnetNumberBase">The subnet number base.</param>
        /// <param name="nameOfBusSystem">Name of the bus system.</param>
        void Initialize(int subnetNumberBase, string nameOfBusSystem);
    }
}
