using System.Collections.Generic;
using System.Text;

using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7BlockMonitoringOwner
    /// </summary>
    public interface IVPS7BlockMonitoringOwner : IVPGlobalEventCacheOwner, IVPS7BlockStatusSettingsProvider
    {
        /// <summary>
        /// Gets the compiler owner <see cref="IVPS7Project"/>.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        IVPS7Project CompilerOwner { get; }

        /// <summary>
        /// Gets the name of the monitoring source.
        /// </summary>
        /// <value>
        /// The name of the monitoring source.
        /// </value>
        string MonitoringSourceName { get; }

        /// <summary>
        /// Gets or sets the monitoring cache limit in <see cref="System.UInt16"/>.
        /// </summary>
        /// <value>
        /// The monitoring cache limit.
        /// </value>
        ushort MonitoringCacheLimit { get; set; }

        /// <summary>
        /// Gets the monitoring buffer <see cref="IVPS7BlockMonitoringBuffer"/>
        /// </summary>
        /// <value>
        /// The monitoring buffer.
        /// </value>
        IVPS7BlockMonitoringBuffer MonitoringBuffer { get; }

        /// <summary>
        /// Gets or sets the start line index of monitoring.
        /// </summary>
        /// <value>
        /// The start line index of monitoring.
        /// </value>
        int MonitoringStartLineIndex { get; set; }

        /// <summary>
        /// Gets the monitoring end line.
        /// </summary>
        /// <value>
        /// The monitoring end line.
        /// </value>
        uint MonitoringEndLine { get; }

        /// <summary>
        /// Gets the enumeration of code blocks <see cref="IVPS7Code"/>.
        /// </summary>
        /// <value>
        /// The code blocks.
        /// </value>
        IEnumerable<IVPS7Code> CodeBlocks { get; }

        /// <summary>
        /// Gets the ascii stream.
        /// </summary>
        /// <value>
        /// The ascii stream.
        /// </value>
        StringBuilder AsciiStream { get; }

        /// <summary>
        /// Gets the union of code line.
        /// </summary>
        /// <value>
        /// The union of code line.
        /// </value>
        string UnionOfCodeLine { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [in progress scl compiling].
        /// </summary>
        /// <value>
        /// <c>true</c> if [in progress scl compiling]; otherwise, <c>false</c>.
        /// </value>
        bool InProgressSclCompiling { get; set; }

        /// <summary>
        /// Gets the calling environment <see cref="IVPBlockStatusCallingInfo"/>.
        /// </summary>
        /// <typeparam name="TInfo">The type of the information.</typeparam>
        /// <param name="withEnvironment">if set to <c>true</c> [with environment].</param>
        /// <returns></returns>
        TInfo GetCallingEnvironment<TInfo>(bool withEnvironment) where TInfo : IVPBlockStatusCallingInfo, new();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        IVPS7BlockMonitoringOwner Clone();

		/// <summary>
		/// Gets or sets the flag indicating if some changes the hole monitoring source settings are changed
		/// </summary>
		bool IsChanged { get; set; }
    }
}
