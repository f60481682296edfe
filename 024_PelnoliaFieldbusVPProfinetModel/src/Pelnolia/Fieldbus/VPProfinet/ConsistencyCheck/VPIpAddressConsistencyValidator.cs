/*
 * Fails a Profinet bus configuration when an interface on its master's IP subnet has an address
 * outside the master's subnet mask. Any consistency member that is not a bus configuration passes.
 */
using System.Linq;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPProfinet.ConsistencyCheck
{
	public class VPIpAddressConsistencyValidator : IVPConsistencyValidator
	{
		/// <summary> validector execution priority </summary>
		public EVPConsistencyValidatorPriority Priority => EVPConsistencyValidatorPriority.High;

		public bool CheckConsistency(IVPConsistencyMember consistencyMember) {
			if (consistencyMember is IVPFieldbusConfiguration busConfiguration) {
				var pnMaster = ((IVPProfinetMasterElement)busConfiguration.MasterElement).ConnectedIpSubnet.Interfaces.OfType<IVPProfinetMasterElement>().First();
				// Only the first Profinet master listed on the subnet runs this check. The
				// configuration of any other master passes at once.
				if (pnMaster != busConfiguration.MasterElement) {
					return true;
				}
				var ownerElemList = pnMaster.ConnectedIpSubnet.Interfaces.Where(slaveElement => slaveElement != pnMaster).OfType<IVPEthernetIpInterface>().Where(slaveElement => !pnMaster.IpAddress.IsInSameSubnet(slaveElement.IpAddress, pnMaster.SubnetMask)).ToList();
				// Each offending interface's owner device is asked to recheck itself
				// asynchronously before the result is returned.
				ownerElemList.ForEach(x=>x.OwnerDevice.PerformConsistencyCheckAsync());
				if(ownerElemList.Any()){
					return false;
				}
			}
			return true;
		}
	}
}
