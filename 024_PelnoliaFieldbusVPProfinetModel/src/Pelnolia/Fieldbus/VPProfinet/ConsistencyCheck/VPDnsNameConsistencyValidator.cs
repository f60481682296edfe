/*
 * Fails a Profinet fieldbus configuration when two or more Profinet slaves on its master's IP
 * subnet have the same DNS device name. Only the configuration whose master is the first master on
 * that subnet runs the check, so a shared subnet is checked once. Any member that is not a
 * fieldbus configuration passes.
 */
using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.Fieldbus.VPProfinet.Languages;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPProfinet.ConsistencyCheck
{
    /// <summary>
    /// Checks if the DNS-Name is unique
    /// </summary>
    public class VPDnsNameConsistencyValidator : IVPConsistencyValidator
    {
        public EVPConsistencyValidatorPriority Priority
        {
            get
            {
                return EVPConsistencyValidatorPriority.VERY_HIGH;
            }
        }

        public Boolean CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            
            if (consistencyMember is IVPFieldbusConfiguration)
            {
                IVPFieldbusConfiguration fieldbusConfiguration = (IVPFieldbusConfiguration)consistencyMember;
                // The cast throws if the master element is not a Profinet master, and First throws
                // if the subnet lists no Profinet master.
                IVPProfinetMasterElement pnMaster =
                    ((IVPProfinetMasterElement)fieldbusConfiguration.MasterElement).ConnectedIpSubnet.Interfaces
                        .OfType<IVPProfinetMasterElement>().First();

                // Only the first master of the subnet checks the subnet.
                if (!ReferenceEquals(pnMaster, fieldbusConfiguration.MasterElement))
                {
                    return true;
                }

                Boolean dnsNameDuplicated = false;

                // For each distinct name, every slave is counted again. Example: names A, B, A
                // give distinct {A, B}; A is counted twice, which is more than one, so the check
                // fails.
                pnMaster.ConnectedIpSubnet.Interfaces.OfType<IVPProfinetSlaveElement>()
                        .Select(slaveElement => ((IVPPnDevice) slaveElement).DnsDeviceName)
                        .Distinct().ToList().ForEach(
                            dnsName =>
                            {
                                // No DNS-Name-Duplication allowed.
                                if (
                                    pnMaster.ConnectedIpSubnet.Interfaces.OfType<IVPProfinetSlaveElement>()
                                        .Where(slaveElement => ((IVPPnDevice) slaveElement).DnsDeviceName == dnsName)
                                        .ToList().Count > 1)
                                {
                                    // The flag only ever goes from false to true, so one
                                    // duplicated name is enough to fail.
                                    dnsNameDuplicated = true;
                                }
                            });

                if (dnsNameDuplicated)
                {
                    return false;
                }
            }

            // Reached by non-fieldbus members and by subnets without duplicate names.
            return true;
        }
    }
}
