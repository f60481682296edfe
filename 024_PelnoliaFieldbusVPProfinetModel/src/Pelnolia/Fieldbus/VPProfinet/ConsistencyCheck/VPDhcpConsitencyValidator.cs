using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponentSymbolAttributes;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPParsers.VPLinkReferenceParser;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Models;
using Pelnolia.Fieldbus.VPProfinet.Languages;

namespace Pelnolia.Fieldbus.VPProfinet.ConsistencyCheck
{
    /// <summary>
    /// Checks if the Profinet-Master is set to DHCP or has DHCP-Enabled Profinet-Slaves.
    /// </summary>
    public class VPDhcpConsitencyValidator : IVPConsistencyValidator
    {
        /// <summary>
        /// VERY_HIGH priority places this check ahead of lower-priority validators. This class
        /// defines only the priority; it has no check method of its own.
        /// </summary>
        public EVPConsistencyValidatorPriority Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.VERY_HIGH;
            }
        }
    }
}
