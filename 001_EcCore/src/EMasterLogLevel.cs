namespace EcCore
{
	/// <summary>
	/// Defines the log levels in construction EcMaster.
	/// </summary>
	public enum EMasterLogLevel
	{
		/// <summary>
		/// Disable logging
		/// </summary>
		EOff,

		/// <summary>
		/// critical defines that the component have a critical system error and are not able to recover.
		/// </summary>
		ECritical,

		/// <summary>
		/// ERROR defines a failed API response cause by a fatal error.
		/// </summary>
		EError,

		/// <summary>
		/// Warning defines a non fatal error or an error cause by wrong argument 
		/// input in API. an example of a non fatal errors is port failed to read slave 
		/// configuration (MDP).
		/// </summary>
		EWarning,

		/// <summary>
		/// Info defines a notification about state change or other information. 
		/// </summary>
		EInfo,

		/// <summary>
		/// Verbose defines an debug message thar needed when debugging problems.
		/// this shall be filtered out before releasing product.
		/// </summary>
		EVerbose
	}
}
