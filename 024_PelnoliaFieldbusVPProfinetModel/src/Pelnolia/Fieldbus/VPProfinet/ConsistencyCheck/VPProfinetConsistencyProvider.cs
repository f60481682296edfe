/*
 * Profinet consistency provider that registers the IP address, DNS name and DHCP validators.
 * Before the base check runs, it clears consistency warnings on the owner device of each fieldbus
 * slave on the subnet. A context message about a slave opens that device's command named
 * busPropertiesSlave.
 */
using System.Linq;
using Pelnolia.Fieldbus.Base.ConsistencyCheck;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.VPProfinet.Model;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Fieldbus.VPProfinet.ConsistencyCheck
{
    public class VPProfinetConsistencyProvider : VPFieldbusConsistencyProviderBase
    {
        #region ctor

		public VPProfinetConsistencyProvider(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext)
            : base(owner, consistencyEngineContext)
        {
            RegisterConsistencyValidator<VPIpAddressConsistencyValidator>();
	        RegisterConsistencyValidator<VPDnsNameConsistencyValidator>();
			RegisterConsistencyValidator<VPDhcpConsitencyValidator>();
        }
        #endregion
        #region Public Functions

        public override bool CheckConsistency()
        {
	        var busConfiguration = Owner as IVPFieldbusConfiguration;
            // Owners that are not bus configurations skip the warning reset and go straight to the
            // base check.
            if (busConfiguration != null)
            {
				var ownerElemList = busConfiguration.Subnet.Interfaces.OfType<IVPFieldbusSlaveElement>().Select(slaveElement => slaveElement.OwnerDevice).ToList();
				ownerElemList.ForEach(x=>x.ResetConsistencyWarningAsync());
			}
            return base.CheckConsistency();
        }

        #endregion

        protected override void OpenContextCommand(object contextMessageObject)
	    {
			// An object that is not a fieldbus slave, or whose owner device is not a command
			// executer, yields null, and no command runs.
			var componentConfigurator = (contextMessageObject as IVPFieldbusSlaveElement)?.OwnerDevice as IVPCommandExecuter;
			var command = componentConfigurator?.Commands.FirstOrDefault(item => item.Identifier.Name == "busPropertiesSlave"); 
			if (command != null)
		    {
				// The slave element is handed to the command as its parameters before the command
				// executes.
				command.ActivParameters = contextMessageObject;
				command.Execute();
			}
		}
	}
}
