using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.VP200;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.Base.ConsistencyCheck
{
    /// <summary>
    /// Implementation of IVPConsistencyValidator - Checks if coupler device has minimum one slave device
    /// </summary>
    public class VPCouplerModuleCountConsistencyValidator : IVPConsistencyValidator
    {
        #region Properties

        /// <inheritdoc/>
        public EVPConsistencyValidatorPriority Priority => EVPConsistencyValidatorPriority.High;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fails for a slave on a coupler device without any module: the message goes to the
        /// provider output and the device shows a consistency warning. Every other member passes.
        /// </summary>
        public bool CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            if (!(consistencyMember is Contracts.Elements.IVPFieldbusProperties slave) ||
                !(slave.OwnerDevice is IVPCouplerSlioDevice || slave.OwnerDevice is IVPCoupler200Device) || slave.HasModules)
                return true;

            string text = string.Format(VPGlobalLanguageManager.Instance.GetText(64500051, "@Der Koppler \"{0}\" enthält kein Modul."), slave.OwnerDevice.Name);
            IVPConsistencyProvider provider = consistencyMember.ConsistencyProvider;
            IVPConsistencyOutputEntry entry = provider.CreateConsistencyMessage(EVPErrorTypes.Warning, text, EVPConsistencyMessageType.Other, true);
            entry.CreateAction(EVPActionTypes.OpenContext, provider.CallbackConsistencyAction);
            provider.AddConsistencyMessage(entry);
            slave.OwnerDevice.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarningHardware(slave.OwnerDevice.Name, text));
            return false;
        }

        #endregion Methods
    }
}
