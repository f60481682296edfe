using System;
using System.Collections.Generic;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.CompilerManagement.Arguments;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7BlockMonitoringItem
    /// </summary>
    public interface IVPS7BlockMonitoringItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether this monitoring data is still valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the monitoring time <see cref="System.DateTime"/>.
        /// </summary>
        /// <value>
        /// The monitoring time.
        /// </value>
        DateTime MonitoringTime { get; set; }

        /// <summary>
        /// Gets the monitoring cache <see cref="System.Collections.Generic.IDictionary{System.DateTime, VPBlockStatusInfo}"/>.
        /// </summary>
        /// <value>
        /// The monitoring cache.
        /// </value>
        IDictionary<DateTime, VPBlockStatusInfo> MonitoringCache { get; }

        /// <summary>
        /// Gets or sets the monitoring cache limit in <see cref="System.UInt16"/>.
        /// </summary>
        /// <value>
        /// The monitoring cache limit.
        /// </value>
        ushort MonitoringCacheLimit { get; set; }

        /// <summary>
        /// Gets the trend from the monitoring item <see cref="Pelnolia.S7System.Enumeration.EVPValueTrends"/>.
        /// </summary>
        /// <value>
        /// The trend.
        /// </value>
        EVPValueTrends Trend { get; }

        /// <summary>
        /// Gets or sets the number of the stl network represented by the monitoring item <see cref="System.UInt16"/>.
        /// </summary>
        /// <value>
        /// The network number.
        /// </value>
        ushort NetworkNumber { get; set; }

        /// <summary>
        /// Gets or sets the display line.
        /// </summary>
        /// <value>
        /// The display line.
        /// </value>
        uint DisplayLine { get; set; }

        /// <summary>
        /// Gets or sets the source line.
        /// </summary>
        /// <value>
        /// The source line.
        /// </value>
        uint SourceLine { get; set; }

        /// <summary>
        /// Gets or sets the code line stream in plain text.
        /// </summary>
        /// <value>
        /// The code line stream.
        /// </value>
        string CodeLineStream { get; set; }

        /// <summary>
        /// Gets or sets the source code line stream in plain text.
        /// </summary>
        /// <value>
        /// The source code line stream.
        /// </value>
        string SourceCodeLineStream { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [update required].
        /// </summary>
        /// <value>
        /// <c>true</c> if [update required]; otherwise, <c>false</c>.
        /// </value>
        bool UpdateRequired { get; set; }

        /// <summary>
        /// Gets the actual status information <see cref="VPBlockStatusInfo"/>.
        /// </summary>
        /// <returns></returns>
        VPBlockStatusInfo GetActualStatusInfo();

        /// <summary>
        /// Appends the status information <see cref="VPBlockStatusInfo"/> to the internal monitoring cache and stores the last update time.
        /// </summary>
        /// <param name="newStatusInfo">The new status information.</param>
        /// <param name="lastUpdatetime">The last updatetime.</param>
        void AppendStatusInfo(VPBlockStatusInfo newStatusInfo, DateTime lastUpdatetime);

    }
}
