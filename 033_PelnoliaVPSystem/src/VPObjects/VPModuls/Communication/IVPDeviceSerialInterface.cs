using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Described serial communication settings for communication with a PELNOLIA CPU
    /// </summary>
    public interface IVPDeviceSerialInterface : IVPDeviceCommunicationInterface
    {
        #region Properties

        /// <summary>
        /// Gets or sets the MPI Address of the PG
        /// </summary>
        /// <value>The MPI address of the PG</value>
        ushort PgMpiAddress { get; set; }

        /// <summary>
        /// Gets or sets the MPI Address of the CPU
        /// </summary>
        /// <value>The mpi address.</value>
        ushort MpiAddress { get; set; }

        /// <summary>
        /// Gets or sets the MPI target address.
        /// </summary>
        /// <value>The MPI target address.</value>
        ushort TargetMpiAddress { get; set; }

        /// <summary>
        /// Gets or sets the highest MPI address.
        /// </summary>
        /// <value>The highest MPI address.</value>
        ushort HighestMpiAddress { get; set; }

        /// <summary>
        /// The MPI addresses that may be chosen, up to HighestMpiAddress.
        /// </summary>
        List<ushort> ValidMpiAddresses { get; }

        /// <summary>
        /// Slot of the serial interface in the rack.
        /// </summary>
        byte SlotNumber { get; set; }

        /// <summary>
        /// Display name of the serial interface.
        /// </summary>
        string InterfaceName { get; }

        #endregion
    }
}
