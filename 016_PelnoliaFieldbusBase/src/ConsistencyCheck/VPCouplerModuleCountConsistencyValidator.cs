using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;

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
    }
}
