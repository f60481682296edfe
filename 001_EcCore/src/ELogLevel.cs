using System;

namespace EcCore
{
	/// <summary>
	/// Enum for log levels
	/// </summary>
	public enum ELogLevel
	{
		/// <summary>
		/// Disable logging
		/// </summary>
		EOff,

		/// <summary>
		/// Log only error in case of API calls failed
		/// </summary>
		EError,

		/// <summary>
		/// additional log information is printed in case api call are done.
		/// </summary>
		EFull
	}
}
