namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Threading;

	/// <summary>
	/// Provides an efficient universal timer.
	/// </summary>
	/// <remarks>
	/// <para>The UniversalTimer was developed to provide an efficient universal timer engine within an application.</para>
	/// <para>The timer engine is designed to stop when not used to save resources. The most efficient way to use this class is to have a single instance of it.</para>
	/// <para>This API supports the infrastructure and is not intended to be called directly from your code.</para>
	/// </remarks>
	internal class UniversalTimer {

		/// <summary>
		/// Represents the caret.
		/// </summary>
		internal const int Caret = 0;
		/// <summary>
		/// These are handler slot indices into the shared table. HandlerTypeCount must stay one
		/// past the highest of them.
		/// </summary>
		internal const int EditorViewMouseSelection = 1;
		internal const int EditorViewMouseHover = 2;
		internal const int DescriptionTip = 3;
		internal const int UserInterfaceUpdate = 4;
		internal const int DelimiterHighlightUpdate = 5;
		internal const int HandlerTypeCount = 6;

		#region Constructors and Destructor

		/// <summary>
		/// Creates a new <see cref="UniversalTimer"/>.
		/// </summary>
		public UniversalTimer() {
			Create();
		}

		/// <summary>
		/// Creates the timer.
		/// </summary>
		private void Create() {
			timer = new DispatcherTimer();
			timer.Tick += OnTimerTick;

			handlers = new HandlerData[UniversalTimer.HandlerTypeCount];
			for (int i = 0; i < UniversalTimer.HandlerTypeCount; i++) {
				HandlerData handlerData = new HandlerData();
				handlers[i] = handlerData;
			}
		}

		#endregion

		#region Public Methods

		#region IsEnabled()

		/// <summary>
		/// Returns a value indicating if a handler is enabled.
		/// </summary>
		/// <value>
		/// If true, the timer has been started; otherwise, false.
		/// </value>
		internal bool IsEnabled(int handlerIndex) {
			return ((handlers != null) && (handlers[handlerIndex].Interval > 0));
		}

		#endregion

		#region OnTimerTick()

		/// <summary>
		/// Occurs when the timer interval elapses.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The event data.</param>
		private void OnTimerTick(object sender, EventArgs e) {
			ProcessUniversalTimerTick();
		}

		#endregion

		#region ProcessUniversalTimerTick()

		/// <summary>
		/// Processes a timer tick, executing handlers as necessary and
		/// ensuring that the timer interval is scheduled for the next
		/// timer tick.
		/// </summary>
		private void ProcessUniversalTimerTick() {
			// Start and Stop skip their own pass while this is nonzero. Handlers that call them
			// during a tick therefore don't re-enter this loop.
			processingCount++;
			try {

				int minInterval = int.MaxValue;
				for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
					HandlerData handlerData = handlers[handlerIndex];
					if (handlerData.Interval > 0) {

						// Execute the handler if its time has expired
						int elapsedTime = (int)DateTime.Now.Subtract(handlerData.StartTime).TotalMilliseconds;
						if (elapsedTime >= handlerData.Interval) {
							// Interval is cleared before the call, so each Start fires the handler
							// once. A handler that wants to repeat calls Start again, and the
							// check below then reschedules it.
							handlerData.Interval = 0;
							if (handlerData.Handler != null) {
								if (handlerData.Handler.IsAlive) {
									TickHandler t = handlerData.Handler.Target as TickHandler;
									if (t != null)
										t(this);
								} else
									handlerData.Handler = null;
							}
						}
						if (handlerData.Interval > 0) {
							elapsedTime = (int)DateTime.Now.Subtract(handlerData.StartTime).TotalMilliseconds;
							// The remaining time is floored at 50 ms so the timer is never
							// rescheduled tighter than that. For example, an interval of 500 with
							// 480 elapsed gives 50, not 20.
							minInterval = Math.Min(minInterval, Math.Max(50, handlerData.Interval - elapsedTime));
						}
					}
				}

				// Handlers may have started slots already passed above, so include every pending slot
				for (int i = 0; i < handlers.Length; i++) {
					if (handlers[i].Interval > 0)
						minInterval = Math.Min(minInterval, Math.Max(50, handlers[i].Interval - (int)DateTime.Now.Subtract(handlers[i].StartTime).TotalMilliseconds));
				}

				// Automatically restart the timer at the correct interval (if it is
				// enabled and there are handlers to execute)
				if ((minInterval > 0) && (minInterval != int.MaxValue))
					timer.Interval = TimeSpan.FromMilliseconds(minInterval);
				// int.MaxValue means no handler is pending, so the shared timer stops until a
				// later Start.
				if ((minInterval > 0) && (minInterval != int.MaxValue)) {
					if (timer.IsEnabled == false)
						timer.Start();
				}
				else {
					if (timer.IsEnabled)
						timer.Stop();
				}
			}
			finally {
				processingCount--;
			}
		}
		#endregion

		#region RegisterHandler()

		/// <summary>
		/// Registers a handler for the event.
		/// </summary>
		/// <param name="handlerIndex">The handler index to service the event.</param>
		/// <param name="handler">A TickHandler to call when the event occurs.</param>
		internal void RegisterHandler(int handlerIndex, TickHandler handler) {
			if ((handlers != null) && (handler != null)) {
				// Only a weak reference is held, so the delegate can be collected unless the
				// registrant keeps it alive. A dead reference is dropped the next time its slot
				// expires.
				handlers[handlerIndex].Handler = new WeakReference(handler);
			}
		}

		#endregion

		#region Start()

		#region Start(handlerIndex)

		/// <summary>
		/// Starts a handler to occur during processing of the next universal timer tick.
		/// </summary>
		internal void Start(int handlerIndex) {
			// This reuses the interval of the last Start. If none was given, LastInterval is 0 and
			// the handler stays disabled.
			Start(handlerIndex, handlers[handlerIndex].LastInterval);
		}

		#endregion

		#region Start(handlerIndex, interval)

		/// <summary>
		/// Starts a handler.
		/// </summary>
		/// <param name="handlerIndex">The index of the handler.</param>
		/// <param name="interval">The desired interval between handler calls.</param>
		internal void Start(int handlerIndex, int interval) {
			// The slot is reset first and the start time is taken now. Restarting an active
			// handler therefore pushes its expiry back by a full interval.
			Stop(handlerIndex);
			// Intervals are stored as short, so values above 32767 ms are clamped to that.
			handlers[handlerIndex].Interval = (short)Math.Min(Int16.MaxValue, interval);
			handlers[handlerIndex].LastInterval = handlers[handlerIndex].Interval;
			handlers[handlerIndex].StartTime = DateTime.Now;

			if (processingCount == 0)
				ProcessUniversalTimerTick();
		}

		#endregion

		#endregion

		#region Stop()

		/// <summary>
		/// Stops the specified handler.
		/// </summary>
		/// <param name="handlerIndex">A handler index.</param>
		internal void Stop(int handlerIndex) {
			if (!IsEnabled(handlerIndex)) return;
			handlers[handlerIndex].Interval = 0;

			if (processingCount == 0)
				ProcessUniversalTimerTick();
		}

		#endregion

		#region UnregisterHandler()

		/// <summary>
		/// Unregisters a handler for the event.
		/// </summary>
		/// <param name="handlerIndex">The handler index to service the event.</param>
		internal void UnregisterHandler(int handlerIndex) {
			if (handlers != null)
				handlers[handlerIndex].Handler = null;
		}

		#endregion

		#endregion

		/// <summary>
		/// A data structure for a universal timer handler.
		/// </summary>
		private class HandlerData {
			internal WeakReference Handler;
			internal short Interval;
			internal short LastInterval;
			internal DateTime StartTime;
		}

		/// <summary>
		/// Occurs when a tick ends.
		/// </summary>
		/// <param name="timer">The UniversalTimer associated with the event.</param>
		internal delegate void TickHandler(UniversalTimer timer);

		private HandlerData[] handlers;
		private int processingCount;

		/// <summary>
		/// The actual DispatcherTimer to which the UniversalTimer is bound.
		/// </summary>
		private DispatcherTimer timer;
	}
}
