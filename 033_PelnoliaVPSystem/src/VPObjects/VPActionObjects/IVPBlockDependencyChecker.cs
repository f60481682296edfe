namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPElements;

    /// <summary>
    /// Interface to check block dependencies for a list of elements
    /// </summary>
    public interface IVPBlockDependencyChecker
    {
        /// <summary>
        /// Check if the is at least one element with block dependencies. If true then method UI level should check further if
        /// it needs a question when the elements will be deleted.
        /// </summary>
        /// <param name="elements">List of elements to be checked</param>
        /// <returns>True if at least one element has dependecies</returns>
        bool HasBlockDependencies(IList<IVPElement> elements);
    }
}
