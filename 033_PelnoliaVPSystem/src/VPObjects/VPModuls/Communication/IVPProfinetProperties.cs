namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
	/// <summary>
	/// Interface for profinet properties of a PC communication module
	/// </summary>
	public interface IVPProfinetProperties
	{
		/// <summary>
		/// Gets or sets the name of the Profinet device.
		/// </summary>
		/// <value>
		/// The DNS device name.
		/// </value>
		string DnsDeviceName { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the Profinet device.
        /// </summary>
        /// <value>
        /// The ip addresss.
        /// </value>
        string DeviceIpAddress { get; set; }

		/// <summary>
		/// Validates the name of the DNS device.
		/// </summary>
		/// <param name="dnsDeviceName">Name of the DNS device.</param>
		/// <returns>return 0 if error is free, if <returns>return -1 if dnsDeviceName is null or empty, if < return -2 if the dnsDeviceName is 
        /// to long</returns>
		int ValidateDnsDeviceName(string dnsDeviceName);
	}
}
