using System.Linq;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.Fieldbus.VPProfinet.Languages;

namespace Pelnolia.Fieldbus.VPProfinet.ConsistencyCheck
{
    /// <summary>
    /// Checks if the Profinet-Master is set to DHCP or has DHCP-Enabled Profinet-Slaves.
    /// </summary>
    public class VPDhcpConsitencyValidator : IVPConsistencyValidator
    {
        /// <summary>
        /// VERY_HIGH priority places this check ahead of lower-priority validators.
        /// </summary>
        public EVPConsistencyValidatorPriority Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.VERY_HIGH;
            }
        }

        /// <summary>
        /// Fails when the Profinet master of the configuration, or any Profinet slave on its
        /// subnet, gets its IP address by DHCP; other members always pass.
        /// </summary>
        public bool CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            var pnMaster = (consistencyMember as IVPFieldbusConfiguration)?.MasterElement as IVPProfinetMasterElement;
            if (pnMaster == null)
            {
                return true;
            }

            if ((pnMaster as IVPDeviceEthernetInterface)?.IsDhcpActivated == true)
            {
                return false;
            }

            return pnMaster.ConnectedIpSubnet?.Interfaces.OfType<IVPProfinetSlaveElement>()
                       .All(slave => (slave as IVPDeviceEthernetInterface)?.IsDhcpActivated != true) ?? true;
        }
    }
}
