using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Interface for containing validation values
    /// </summary>
    public interface IVPValidValuesList
    {
        /// <summary>
        /// Gets the valid values as a list of integers
        /// </summary>
        IEnumerable<int> ValidValues { get; }
    }
}
