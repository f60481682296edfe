using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External
{
	/// <summary> Gsdml Module which is connected to an Component  </summary>
	public interface IVPProfinetGsdmlModule : ICmpIo, IVPBusComponent
    {
        /// <summary> Module Reference in the GsdmlFile </summary>
		VPModuleItemRef GsdmlModuleRef { get; }

		/// <summary> Module Item in the GsdmlFile </summary>
		VPModuleItem GsdmlModuleItem { get; }

        /// <summary> Module main submodule(Dynamic Submodule order is before fixed submodules) </summary>
        VPProfinetGsdmlElementIo MainSubModule { get; }        
	}
}
