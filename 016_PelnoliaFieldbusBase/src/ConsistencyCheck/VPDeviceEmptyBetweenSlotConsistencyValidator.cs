using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPModuls;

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
    }
}
