/*
 * Joins a CP element, a fieldbus master and a Profinet controller into one Profinet master that
 * can be observed for (sender, action, event args) notifications. It adds the list of IO cycles it
 * offers and its connected IP subnet. The IP address validator uses that subnet to find the master
 * and its peer interfaces.
 */
using System.Collections.Generic;
using Pelnolia.Fieldbus.Base.Contracts.Controller;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.Fieldbus.VPProfinet.Model.IDevice;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
	/// <summary>
	/// Profinet master element interface
	/// </summary>
	public interface IVPProfinetMasterElement : IVPElementCp, IVPIElemFieldbusMaster, IVPPnController, System.IObservable<System.Tuple<object, EVPObjectAction, System.EventArgs>>
	{
		#region Properties

		List<ushort> IoCycles { get; set; }

		IVPEthernetIpSubnet ConnectedIpSubnet { get; }

		#endregion
	}
}
