using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.Base.Subnet.PROFIBUS
{
    /// <summary>
    /// A PROFIBUS DP subnet; the subnet manager lists these apart from the Ethernet/IP subnets.
    /// </summary>
    public interface IVPProfibusDpSubnet : IVPSubnet
    {
    }
}
