using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Interface for waiting until the predicate is valid or the cancellationToken is signaled for cancel.
    /// </summary>
    public interface IVPWait
    {
        /// <summary>
        /// Wait until the predicate is valid or the cancellationToken is signaled for cancel.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="reCheckInterval">This interval is used to check the state of the predicate periodically.</param>
        /// <returns>Returns true if predicate is valid. If the CancellationToken is signaled then false is returned false</returns>
        /// <remarks>
        /// The predicate is evaluated in a fast loop. The frequency of the loop is dependent on the processor. On an
        /// Pentium 4 M with 1.6 GHz the evaluation matching the predicate takes about 2000 cycles.
        /// <para>
        /// To avoid a forever loop with this function the predicate is evaluated only for the given reCheckIntervall span.
        /// </para>
        /// </remarks>
        Task<bool> UntilAsync(Func<bool> predicate, CancellationToken cancellationToken, TimeSpan? reCheckInterval = null);
    }
}
