// ReSharper disable once CheckNamespace
namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines a set of CPU ob parameters.
    /// </summary>
    public interface IVPCpuObParameters
    {
        #region "Properties"

        /// <summary>
        /// Gets the supported obs.
        /// </summary>
        IEnumerable<int> SupportedObs { get; }
        #endregion
    }
}
