/*
 * One check against a consistency member that returns a bool. Its Priority runs from VeryLow, 0,
 * to VeryHigh, 4.
 */
using System.Collections.Concurrent;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyValidator
    {
        #region Propperties

        EVPConsistencyValidatorPriority Priority { get; }

        #endregion

        #region Public Methods

        bool CheckConsistency(IVPConsistencyMember consistencyMember);

        #endregion

    }
}
