namespace Pelnolia.VPSystem.VPTypes.Enumeration.Communication
{
    /// <summary>
    /// Enumeration of all available states for an device.
    /// </summary>
    public enum EVPDeviceStates
    {
        /// <summary>
        /// The offline
        /// </summary>
        Offline = 0x001,
        /// <summary>
        /// The online
        /// </summary>
        Online = 0x002,
        /// <summary>
        /// The stop
        /// </summary>
        Stop = 0x004,
	    /// <summary>
	    /// The run
	    /// </summary>
        Run = 0x008,
        /// <summary>
        /// The run state reading
        /// </summary>
        StateReading = 0x010,
        /// <summary>
        /// The error
        /// </summary>
        Error = 0x020,
	    /// <summary>
	    /// The ok macro
	    /// </summary>
        Ok = 0x030,

        Connected = Online
    }
}
