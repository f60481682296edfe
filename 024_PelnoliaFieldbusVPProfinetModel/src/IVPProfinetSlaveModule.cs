using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
	/// <summary> Module definition placed on a module slot </summary>
	public interface IVPProfinetSlaveModule
    {
		/// <summary> Accesspoint for the module.Component defines the Submodules and includes the diagnosis and process image </summary>
		IVPComponent Component { get; set;}
    }
}
