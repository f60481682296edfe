using System.Linq;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.Base.ConsistencyCheck
{
    /// <summary>
    /// Provides a consistency checks for fieldbus configuration
    /// </summary>
    public class VPFieldbusConsistencyProvider : VPFieldbusConsistencyProviderBase
    {
        /// <inheritdoc />
        public VPFieldbusConsistencyProvider(IVPConsistencyMember owner, IVPConsistencyEngineContext consistencyEngineContext) : base(owner, consistencyEngineContext)
        {
            // Registration order sets the order in which validators are registered; both have high
            // priority.
            RegisterConsistencyValidator<VPCouplerModuleCountConsistencyValidator>();
            RegisterConsistencyValidator<VPDeviceEmptyBetweenSlotConsistencyValidator>();
        }

        /// <inheritdoc />
        public override bool CheckConsistency()
        {
            // The device resets are only done when the owner implements IVPFieldbusProperties;
            // OwnerDevice is not checked for null here.
            if (Owner is Contracts.Elements.IVPFieldbusProperties owner)
            {
                // The resets are started but not awaited, so they may finish after the base check
                // has produced new results.
                owner.OwnerDevice.ResetConsistencyErrorAsync();
                owner.OwnerDevice.ResetConsistencyWarningAsync();
            }

            return base.CheckConsistency();
        }

        /// <summary>
        /// Opens the device view of the device that the message names (the engine context), where
        /// its modules are placed. Nothing happens when it has no such command.
        /// </summary>
        protected override void OpenContextCommand(object contextMessageObject)
        {
            var command = (contextMessageObject as IVPCommandExecuter)?.Commands.FirstOrDefault(item => item.Identifier.Name == "hwConfiguration");
            if (command != null)
            {
                command.ActivParameters = contextMessageObject;
                command.Execute();
            }
        }
    }
}
