using System;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// For the grafical of the progress bar.
    /// </summary>
    public interface IVPProgressExtension : IDisposable
    {
        /// <summary>
        /// Occurs when progress value was changed.
        /// </summary>
        event EventHandler ProgressChanged;

        /// <summary>
        /// Sends the on progress changed event.
        /// </summary>
        void OnOnProgressChanged();

        /// <summary>
        /// Gets or sets the context which is shown in progress bar.
        /// If no context is set, then the default context from the
        /// language resources in progress extension is shown.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        string Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the extension show no progress or a indetermediate one.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Gets or sets the max. progress count.
        /// </summary>
        int ProgressCount { get; set; }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        /// <value>
        /// The progress value.
        /// </value>
        int ProgressValue { get; set; }

        /// <summary>
        /// Gets or sets the IVPItemDataObject which contains detailed progress info.
        /// </summary>
        /// <value>
        /// The IVPItemDataObject.
        /// </value>
        IVPItemDataObject ProgressInfo { get; set; }

        /// <summary>
        /// Gets the progress text: "Progress data: a/b"
        /// </summary>
        /// <value>
        /// The progress text.
        /// </value>
        string ProgressText { get; }

        /// <summary>
        /// Indicates whether is pending cancellation done via StatusBarExtension-Progress-Cancel-Button.
        /// This is the central point of canceled operations.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is pending cancellation; otherwise, <c>false</c>.
        /// </value>
        bool IsPendingCancellation { get; set; }

        /// <summary>
        /// Gets or sets the interval of progress value notification.
        /// So e.g when its value is 100, then only notify for 100, 200, 300 progress done.
        /// </summary>
        /// <value>
        /// The interval of progress value notification.
        /// </value>
        int IntervalOfProgressValueNotification { get; set; }

        /// <summary>
        /// For each finished content the method increments the progress value.
        /// </summary>
        void IncrementProgressValue();

        /// <summary>
        /// Sets the interval of progress noticifation that depends on countOfData.
        /// If the count of data grows to, then the interval grows too.
        /// </summary>
        /// <param name="countOfData">Count of data.</param>
        void SetIntervalOfNotification(int countOfData);
    }
}
