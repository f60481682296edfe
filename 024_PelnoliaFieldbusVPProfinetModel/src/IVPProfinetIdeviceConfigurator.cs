/*
 * Gives read-only access to the iDevice configuration held by an object that configures an
 * iDevice.
 */
using Pelnolia.Fieldbus.VPProfinet.Model.Implementations;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
	/// <summary>
	/// iDevice configuration object
	/// </summary>
	public interface IVPProfinetIdeviceConfigurator
	{
		VPProfinetIdeviceConfiguration ProfinetIdeviceConfiguration { get;}
	}
}
