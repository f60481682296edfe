/*
 * Extends the generic subnet manager with factories for Ethernet IP subnets, built around a
 * controller interface, and PROFIBUS DP subnets. It also adds name and id checks, which
 * VPEthernetIpSubnet.Initialize calls.
 */
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.Fieldbus.Base.Subnet.Ethernet;
using Pelnolia.Fieldbus.Base.Subnet.PROFIBUS;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.Base.Subnet
{
    public interface IVPFieldbusSubnetManager : IVPSubnetManager
    {
        #region public methods

        IVPEthernetIpSubnet CreateEthernetIpSubnet(IVPEthernetIpControllerInterface ethernetInterface);

        IVPProfibusDpSubnet CreateProfibusDpSubnet();

        void CheckAndAdjustSubNetName(IVPSubnet subnet);

        void CheckAndAdjustSubNetId(IVPSubnet subnet);

        #endregion
    }
}
