using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.Base.ConsistencyCheck
{
    /// <summary>
    /// Implementation of IVPConsistencyValidator - Checks if device has Empty can exists between slave modules
    /// </summary>
    public class VPDeviceEmptyBetweenSlotConsistencyValidator : IVPConsistencyValidator
    {
        #region Properties

        /// <inheritdoc/>
        public EVPConsistencyValidatorPriority Priority => EVPConsistencyValidatorPriority.High;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fails for a slave whose device has an empty slot between its modules: the message goes
        /// to the provider output and the device shows a consistency warning. Every other member
        /// passes.
        /// </summary>
        public bool CheckConsistency(IVPConsistencyMember consistencyMember)
        {
            if (!(consistencyMember is Contracts.Elements.IVPFieldbusProperties slave) || !(slave.OwnerDevice is IVPDevice device) ||
                !slave.HasEmptyBetweenSlot())
                return true;

            string text = string.Format(VPGlobalLanguageManager.Instance.GetText(64500052, "@Zwischen den Modulen des Geräts \"{0}\" ist ein Steckplatz leer."), device.Name);
            IVPConsistencyProvider provider = consistencyMember.ConsistencyProvider;
            IVPConsistencyOutputEntry entry = provider.CreateConsistencyMessage(EVPErrorTypes.Warning, text, EVPConsistencyMessageType.Other, true);
            entry.CreateAction(EVPActionTypes.OpenContext, provider.CallbackConsistencyAction);
            provider.AddConsistencyMessage(entry);
            device.SetObjectConsistencyWarningAsync(new VPItemInfoStatusInfoConsistencyWarningHardware(device.Name, text));
            return false;
        }

        #endregion Methods
    }
}
