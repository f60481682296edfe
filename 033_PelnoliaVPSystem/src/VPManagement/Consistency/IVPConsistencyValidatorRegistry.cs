/*
 * Looks up a validator by the type given as T and returns it through the base interface.
 */
using System.Collections.Concurrent;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
    public interface IVPConsistencyValidatorRegistry
    {
        #region Public Methods

        IVPConsistencyValidator GetConsistencyValidator<T>() where T : IVPConsistencyValidator;
        #endregion

    }
}
