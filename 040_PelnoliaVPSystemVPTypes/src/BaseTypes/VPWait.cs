using System;
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// Waits until a predicate holds, checking it again after each interval.
    /// </summary>
    public class VPWait : IVPWait
    {
        private static readonly TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(50);

        public static VPWait Instance { get; } = new VPWait();

        /// <inheritdoc />
        public async Task<bool> UntilAsync(Func<bool> predicate, CancellationToken cancellationToken, TimeSpan? reCheckInterval = null)
        {
            // The predicate is checked before cancellation, so a predicate that already holds
            // returns true even with a cancelled token.
            while (!predicate())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                try
                {
                    // With the 50 ms default, a condition that turns true at 120 ms is seen at the
                    // check after roughly 150 ms.
                    await Task.Delay(reCheckInterval ?? DefaultInterval, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    // Cancellation during the delay ends with false instead of an exception.
                    return false;
                }
            }

            return true;
        }
    }
}
