using System;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    /// <summary>
    /// Interface for accessing of symbol usages e.g compare AWS.Vpd.SymbolConnectors.S7.BuildConfigUsage class
    /// </summary>
    public interface IVPSymbolCacheUsage
    {
        /// <summary>
        /// Network name string e.g "Network 1"
        /// </summary>
        string NetworkName { get; }

        /// <summary>
        /// Network title string e.g. "Write an open file to the 'DB101'" */
        /// </summary>
        string NetworkTitle { get; }

        /// <summary>
        /// Network comment string
        /// </summary>
        string NetworkComment { get; }

        /// <summary>
        /// Network number e.g 19 for Network 19
        /// </summary>
        UInt16 NetworkNumber { get; }

        /// <summary>
        /// Gets and sets the network address and tag (symbolic) string.
        /// </summary>
        Dictionary<int, string> Symbolic(Guid symbolId);
    }
}
