/*
 * Tracks a countable run of work and reports its progress as a whole-number percentage. Callers
 * turn Active on, set ProgressCount and the notification interval, then call
 * IncrementProgressValue once per item. Each report raises ProgressChanged and queues a background
 * call to a fixed dynamic handler with the current percentage. Turning Active off resets the
 * counters and queues a zero report, and Dispose drops all subscribers.
 */
using System;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public class VPProgressExtension : IVPProgressExtension, IDisposable
    {
        bool _active;

        bool _disposedValue;

        public event EventHandler ProgressChanged;

        protected virtual void OnOnProgressChanged()
        {
            // The queued lambda reads ProgressValue and ProgressCount when it runs, not when it is
            // queued; Math.Max keeps a zero count from dividing by zero, so 30 of 120 gives 25.
            ProgressChanged?.Invoke(this, EventArgs.Empty);

            // Invoke handler when progress value changed
            VPApplicationDispatcherContainer.BackgroundActionAsync(() => VPDynamicEventManager.Instance
                .InvokeHandler(VPBindingManager.Instance, "{1E33B79E-EE0D-4A84-A329-4EA9FDF8CC16}",
                ProgressValue * 100 / Math.Max(ProgressCount, 1)));
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // Deactivating resets to 0 of 1 so the next run starts clean; any set, on or off,
                // clears a pending cancellation and raises a report.
                if (!_active)
                {
                    ProgressValue = 0;
                    ProgressCount = 1;

                    // Invoke handler when process ended
                    VPApplicationDispatcherContainer.BackgroundActionAsync(() => VPDynamicEventManager.Instance
                        .InvokeHandler(VPBindingManager.Instance, "{1E33B79E-EE0D-4A84-A329-4EA9FDF8CC16}", 0));
                }
                IsPendingCancellation = false;
                OnOnProgressChanged();
            }
        }

        public int ProgressCount { get; set; }
        public int ProgressValue { get; set; }
        public IVPItemDataObject ProgressInfo { get; set; }
        public string ProgressText
        {
            get
            {
                // The getter changes state: an overrun raises the count to the value, so 7 of 5
                // becomes 7 of 7 and shows 100%, even while inactive.
                if (ProgressCount < ProgressValue)
                {
                    ProgressCount = ProgressValue;
                }

                int value = ProgressValue * 100 / Math.Max(ProgressCount, 1);
                if (!Active)
                {
                    return string.Empty;
                }
                return $"{value:D}%";
            }
        }

        public int IntervalOfProgressValueNotification { get; set; }

        /// <summary>
        /// To show the context where progress extension is used
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Determines is there any busy procees so the progress must be cancled
        /// </summary>
        public bool IsPendingCancellation { get; set; }

        public void IncrementProgressValue()
        {
            if (!Active)
            {
                return;
            }
            ProgressValue = ProgressValue + 1;
            // With a count of 1000 and an interval of 10, items 10, 20, 30 and so on report, and
            // so does every item from 995 on.
            if (ProgressValue >= ProgressCount - 5 ||
                (ProgressValue % Math.Max(IntervalOfProgressValueNotification, 1) == 0))
            {
                OnOnProgressChanged();
            }
        }

        public void SetIntervalOfNotification(int countOfData)
        {
            // Aims at about 100 reports per run: 250 items give an interval of 2, and fewer than
            // 100 give 1, so every item reports.
            var value = countOfData / 100;
            if (value <= 0)
            {
                value = 1;
            }
            IntervalOfProgressValueNotification = value;
        }

        /// <summary>
        /// The explicit interface member forwards to the protected virtual, so subclass overrides
        /// also apply through the interface.
        /// </summary>
        void IVPProgressExtension.OnOnProgressChanged()
        {
            OnOnProgressChanged();
        }

        #region IDisposable Support

        private void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    ProgressChanged = null;
                    IsPendingCancellation = false;
                }

                _disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
