using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPElements;

namespace Pelnolia.Fieldbus.Base.Contracts.Elements
{
    /// <summary>
    /// Slave element of a fieldbus whose device is checked by the fieldbus consistency provider.
    /// </summary>
    public interface IVPFieldbusSlaveElement : IElemFieldbusSlave, IVPFieldbusProperties, IVPConsistencyMember
    {
    }
}
