using System;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Interface for serial properties of a PC communication module
    /// </summary>
    public interface IVPPcSerialInterface : IVPPcCommunicationInterface
    {
        /// <summary>
        /// Com port of communication module (PC side)
        /// </summary>
        ushort ComPort { get; set; }

        /// <summary>
        /// Baudratevalue of compunication module (PC side)
        /// </summary>
        VPBaudrate ComBaudrate { get; set; }

        /// <summary>
        /// Get the Device side interface
        /// </summary>
        IVPDeviceSerialInterface SerialDeviceInterface { get; }

        /// <summary>
        /// COM port changed event
        /// </summary>
        event EventHandler<EventArgs> ComPortChanged;
    }
}
