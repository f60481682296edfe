using System.Collections.Generic;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7CodeNetworks
    /// </summary>
    public interface IVPS7CodeNetworks
    {
        /// <summary>
        /// Gets an Enumeration of Code Networks.
        /// </summary>
        /// <value>
        /// All code networks.
        /// </value>
        IEnumerable<IVPS7CodeNetwork> GetCodeNetworks { get; }

        /// <summary>
        /// Gets a set of jump labels for all networks.
        /// A label is a jump target if it is prefixed with # or
        /// if the block compile option refbasedjumps is set and the label is prefixed with - or +.
        /// </summary>
        /// <returns></returns>
        ISet<string> GetJumpMarkNames();
    }
}
