using System;
using System.Linq;

namespace EcCore
{
	/// <summary>
	/// Enum with connection states for EcMasterUnit
	/// </summary>
	public enum EcMasterUnitState
	{
		/// <summary>
		/// Is disconnect from master
		/// </summary>
		EDisconnected,

		/// <summary>
		/// Is connected to Master with no bus scanned
		/// </summary>
		EConnected,

		/// <summary>
		/// Is connected to Master with bus scanned
		/// </summary>
		EConnectedAndBusScanned,
		/// <summary>
		/// Is in the state of disconnecting from the master
		/// </summary>
		EDisconnecting
	}
}
