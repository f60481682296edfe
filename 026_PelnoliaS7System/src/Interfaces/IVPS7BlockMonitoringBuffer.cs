using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.CompilerManagement.Arguments;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7BlockMonitoringBuffer
    /// </summary>
    public interface IVPS7BlockMonitoringBuffer : IDisposable
    {
        /// <summary>
        /// Gets the buffer of update times (history).
        /// </summary>
        /// <value>
        /// The update times.
        /// </value>
        IList<DateTime> UpdateTimes { get; }

        /// <summary>
        /// Gets a value indicating whether this monitoring buffer is available and contains monitoring data.
        /// </summary>
        /// <value>
        /// <c>true</c> if monitoring data are available; otherwise, <c>false</c>.
        /// </value>
        bool IsBufferAvailable { get; }

        /// <summary>
        /// Gets the count of monitoring items.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Initializes the buffer with the owner and the given type of buffer items to support monitoring.
        /// </summary>
        /// <typeparam name="TItem">The type of the buffer items.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>
        /// <c>true</c> if initializing was successful, otherwise <c>false</c>.
        /// </returns>
        bool Initialize<TItem>(IVPS7BlockMonitoringOwner source) where TItem : IVPS7BlockMonitoringItem, new();

        /// <summary>
        /// Updates the internal buffer with the given arguemnts <paramref name="monitoringData"/>
        /// </summary>
        /// <param name="monitoringData">The monitoring data.</param>
        /// <returns></returns>
        Task UpdateBufferAsync(IList<VPBlockStatusInfo> monitoringData);

        /// <summary>
        /// Gets a list of buffer items identified by the given network.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <returns></returns>
        IList<IVPS7BlockMonitoringItem> GetBufferRange(ushort network);

        /// <summary>
        /// Gets all buffered monitoring items identified by the time index <paramref name="timeIndex"/>.
        /// </summary>
        /// <param name="timeIndex">Index of the time.</param>
        /// <returns></returns>
        IList<VPBlockStatusInfo> GetBufferedMonitoringDataByTimeIndex(DateTime timeIndex);

        /// <summary>
        /// Clears the buffered monitoring data.
        /// </summary>
        void ClearBufferedMonitoringData();

        /// <summary>
        /// Checks whether at least one network of the buffer has monitor cached monitoring data.
        /// </summary>
        bool HasBufferedMonitoringData();

        /// <summary>
        /// Clears the buffer contents.
        /// </summary>
        void Clear();

        /// <summary>
        /// Marks all buffer entries as invalid.
        /// </summary>
        void SetBufferEntriesInvalid();
    }
}
