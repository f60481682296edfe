using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
	/// <summary>
	/// Provides helper methods to work with <see cref="IVPDeviceCommunicationInterface"/>.
	/// </summary>
	public static class VPDeviceCommunicationInterfaceExtensions
	{
		/// <summary>
		/// Returns an enumeration of all valid <see cref="EVPPduSize"/> elements for the FLI.
		/// </summary>
		/// <param name="deviceCommunicationInterface">The FLI that needs the list of valid Pdu sizes</param>
		/// <returns>An enumerable of all valid <see cref="EVPPduSize"/> elements.</returns>
		public static IEnumerable<EVPPduSize> ValidPduSizes(this IVPDeviceCommunicationInterface deviceCommunicationInterface)
		{
			// 240 bytes is always offered, even when no configuration or toggle manager is
			// available.
			yield return EVPPduSize.Bytes240;
			// TOGGLE_PDU_480_960
			if (VPBindingManager.Instance.ConfigurationManager != null && VPBindingManager.Instance.ConfigurationManager.ToggleManager != null)
			{
				// Sizes are collected first and yielded afterwards, so the toggle callbacks never
				// run inside the iterator's yield.
				List<EVPPduSize> toggleOnPduSizes = new List<EVPPduSize>();
				var toggle = VPBindingManager.Instance.ConfigurationManager.ToggleManager.GetFeatureToggle("device", "pduSize480");
				// 480 and 960 are offered only when their toggle exists and is on.
				// Order is 240, then 480, then 960.
				toggle?.RunActionIfOn(() => toggleOnPduSizes.Add(EVPPduSize.Bytes480));
				toggle = VPBindingManager.Instance.ConfigurationManager.ToggleManager.GetFeatureToggle("device", "pduSize960");
				toggle?.RunActionIfOn(() => toggleOnPduSizes.Add(EVPPduSize.Bytes960));
				foreach (EVPPduSize pduSize in toggleOnPduSizes)
				{
					yield return pduSize;
				}
			}
			// TOGGLE_PDU_480_960
		}
	}
}
