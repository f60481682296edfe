using EcCore;
using EcResources.Language;
using EcResources.Logger;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace EcViewModel
{
    public class EcGuiDevice : IDisposable
    {
        #region EVENTS

        //---------------------------------------
        /// <summary>
        /// Processes if there are pending actions that have to be done
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Set while a GUI-thread run is in progress; read and written only under
        /// _lockUpdateOnTimer.
        /// </summary>
        private bool _lastUpdateOnTimerIsRunning;

        private Timer _timerWithNoGuiAccess;
        //timer with _lastUpdateOnTimerIsRunning logic
        private bool _lastUpdateOnTimerWithNoGuiAccessIsRunning;

        //---------------------------------------

        public event GenericNotificationEventHandler GenericNotificationEvent;

        public void SendGenericNotification(object sender, GenericNotificationEventArgs e)
        {
            // With no subscribers the notification is dropped.
            if (GenericNotificationEvent != null)
                GenericNotificationEvent(sender, e);
        }

        #endregion

        #region PROPERTIES

        //---------------------------------------

        /// <summary>
        /// Dynamic wrapper around the main dialog view model for the device
        /// </summary>
        public MainDialogViewModel MainDialogVm { get; private set; }

        /// <summary>
        /// Dynamic wrapper aroung the ec master library device instance
        /// </summary>
        public EcDevice Device { get; private set; }

        /// <summary>
        /// Used to log every job in device worker thread
        /// </summary>
        public JobMonitor JobMon { get; private set; }

        /// <summary>
        /// Hierarchic model of the slaves in the identfied network
        /// </summary>
        public SlaveTreeNode SlavesAsFlatView { get; private set; }

        /// <summary>
        /// Hierarchic model of the slaves in the identfied network
        /// </summary>
        public SlaveTreeNode SlavesAsClassicView { get; private set; }

        //---------------------------------------

        /// <summary>
        /// Access to the current Master State
        /// </summary>
        public EcMasterUnitState State
        {
            get
            {
                // Without a device the state reads as unknown, which also keeps the background
                // queue from being processed.
                if (Device == null)
                    return EcMasterUnitState.EDisconnected;
                return Device.State;
            }
        }

        /// <summary>
        /// Exposes access to the log manager.
        /// </summary>
        public LogManager Logger
        {
            get { return MainDialogVm.Logger; }
        }

        /// <summary>
        /// Exposes access to the emergency object. 
        /// </summary>
        public EcEmi Emi
        {
            get { return Device.Emi; }
        }

        /// <summary>
        /// Convenience access for the language manager.
        /// </summary>
        public EcLanguageManager LangMan
        {
            get
            {
                return EcLanguageManager.Instance;
            }
        }

        #endregion

        #region VARIABLES

        private readonly object _lockUpdateOnTimer = new object();
        private DateTime _lastUpdateOnTimer = DateTime.Now;
        private DateTime _lastUpdateOnTimerWithNoGuiAccess = DateTime.Now;
        private readonly object _lockUpdateOnTimerWithNoGuiAccess = new object();

        //worker thread processing queues
        private List<ActionCache> _actionsWithGuiAccess = new List<ActionCache>();
        private List<ActionCache> _actionsWithoutGuiAccess = new List<ActionCache>();

        //-------

        private readonly object _actionsLockWithGuiAcess = new object();
        private readonly object _actionsLockWithoutGuiAcess = new object();

        #endregion

        #region CONSTRUCTORS/DESTRUCTORS

        public int WorkerSleepTimeMs = 250;

        /// <summary>
        /// Initializes the wrapper object and creates a bunch of additional data structures 
        /// that provides convenience access for the views (like device/master/network).
        /// </summary>
        /// <param name="mainDialogVm">Is the main dialog of the application</param>
        /// <param name="device">Is the underlying device instance to be wrapped</param>
        /// <param name="dispatcher">UI dispatcher to marshal notification processing into gui thread</param>
        public EcGuiDevice(MainDialogViewModel mainDialogVm, EcDevice device, Dispatcher dispatcher)
        {
            MainDialogVm = mainDialogVm;
            Device = device;
            JobMon = new JobMonitor();

            // Notifications can be queued as soon as this line runs. Dispose does not remove this
            // handler; only DetachNotificationHandler does.
            Device.GenericNotificationEvent += GenericNotificationHandlerNoGuiAccess;

            SlavesAsClassicView = SlaveTreeNode.CreateClassicView(Device);
            SlavesAsFlatView = SlaveTreeNode.CreateFlatView(Device);

            // Remote masters use a different worker sleep time from local ones; this overwrites
            // the field's default of 250.
            WorkerSleepTimeMs = Device.SettingsData.Settings.Mode == EcDeviceCfgSettings.MasterMode.ERemote
                ? EcDefaultSettings.MasterUnitRemoteWorkerSleepTimeMs
                : EcDefaultSettings.MasterUnitLocalWorkerSleepTimeMs;

            //GUI thread updates
            _timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher);
            _timer.Tick += UpdateOnTimer;
            // Both timers fire at half the sleep time, and the throttle in the handlers sets the
            // real cadence. The Threading.Timer period uses integer division: 251 gives 125.5 ms
            // here but 125 ms there.
            _timer.Interval = TimeSpan.FromMilliseconds(WorkerSleepTimeMs/2d);
            _timer.Start();

            //NO-GUI THREAD UPDATES
            _timerWithNoGuiAccess = new Timer(UpdateOnTimerWithNoGuiAccess, null, 0,
                                              WorkerSleepTimeMs/2);
        }

        public void DetachNotificationHandler()
        {
            Device.GenericNotificationEvent -= GenericNotificationHandlerNoGuiAccess;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup is done; the finalizer path does nothing.
            if (!disposing)
                return;

            // Timers are stopped first so no further tick processes a queued EOnUpdateTree and
            // recreates the trees after they are disposed.
            OnRemoveFromDevice();

            if (SlavesAsFlatView != null)
            {
                SlavesAsFlatView.Dispose();
                SlavesAsFlatView = null;
            }
            if (SlavesAsClassicView != null)
            {
                SlavesAsClassicView.Dispose();
                SlavesAsClassicView = null;
            }
        }

        public void OnRemoveFromDevice()
        {
            if (_timerWithNoGuiAccess != null)
            {
                // Disposing a Threading.Timer does not wait for a callback that is already
                // running, so one may still finish after this.
                _timerWithNoGuiAccess.Dispose();
                _timerWithNoGuiAccess = null;
            }

            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        #endregion

        #region PROPERTY ACCESSORS

        #endregion

        #region METHODS


        //--------------------------------------------
        // DEVICE/MASTER ACCESS METHODS
        //--------------------------------------------


        public bool Connect()
        {
            if (!Device.Connect())
                return false;

            return true;
        }

        public void Disconnect()
        {
            Device.Disconnect();
        }

        //--------------------------------------------
        // GENERIC NOTIFICATION HANDLING
        //--------------------------------------------

        //necessary to process pending notification in gui thread.
        //since this class is already in softdevicesview model and therefore process these notification.
        //one solution would be to delegate any requests to the softdeviceviewmodel with notification
        //but this would synchronize within all devices to send a notification in gui thread.

        private void GenericNotificationHandlerNoGuiAccess(object sender, GenericNotificationEventArgs e)
        {
            //here we are in the work thread context..
            RescheduleNotificationIntoGuiThread(sender, e);
        }

        //--------------------------------------------
        // UPDATE
        // processes the queues for gui thread and non gui thread
        //--------------------------------------------

        void UpdateOnTimer(object sender, EventArgs e)
        {
            lock (_lockUpdateOnTimer)
            {
                // Guards against re-entry: a tick that arrives while an earlier run is still
                // processing returns at once. The flag is checked and set under the same lock, so
                // only one run is active at a time.
                if (_lastUpdateOnTimerIsRunning)
                    return;

                // Runs are throttled against the end of the previous run, and the check is "<=".
                // With WorkerSleepTimeMs = 250 the timer ticks every 125 ms, so the ticks 125 ms
                // and 250 ms after a run ends are skipped and the one at 375 ms runs.
                if (((DateTime.Now - _lastUpdateOnTimer).TotalMilliseconds) <= WorkerSleepTimeMs)
                    return;

                _lastUpdateOnTimerIsRunning = true;
            }

            try
            {
                // When CheckThreadAccess reports false the GUI queue is not drained, so its
                // actions wait for a later tick.
                if (EcDevice.CheckThreadAccess())
                    ProcessPendingActions(true);
            }
            catch (Exception ex)
            {
                Logger.LogException("EcGuiDevice.UpdateOnTimer()", ex);
            }

            lock (_lockUpdateOnTimer)
            {
                // The timestamp is taken after processing, so the throttle interval counts from
                // the end of a run, not its start.
                _lastUpdateOnTimer = DateTime.Now;
                _lastUpdateOnTimerIsRunning = false;
            }            
        }

        void UpdateOnTimerWithNoGuiAccess(object state)
        {
            lock (_lockUpdateOnTimerWithNoGuiAccess)
            {
                if (_lastUpdateOnTimerWithNoGuiAccessIsRunning)
                    return;

                if (((DateTime.Now - _lastUpdateOnTimerWithNoGuiAccess).TotalMilliseconds) <= WorkerSleepTimeMs)
                    return;

                _lastUpdateOnTimerWithNoGuiAccessIsRunning = true;
            }

            try
            {
                // Background actions stay queued while the master is connecting or in the unknown
                // state (which also covers a null Device), and accumulate until the state changes.
                if (State != EcMasterUnitState.EDisconnecting &&
                    State != EcMasterUnitState.EDisconnected)
                    ProcessPendingActions(false);
            }
            catch (Exception ex)
            {
                Logger.LogException("EcGuiDevice.UpdateOnTimerWithNoGuiAccess()", ex);
            }


            lock (_lockUpdateOnTimerWithNoGuiAccess)
            {
                _lastUpdateOnTimerWithNoGuiAccess = DateTime.Now;
                _lastUpdateOnTimerWithNoGuiAccessIsRunning = false;
            }
        }

        //--------------------------------------------
        // PENDING GUITHREAD NOTIFICATIONS
        // -> handle given notification in gui thread
        //--------------------------------------------

        void ProcessGuiThreadNotification(object[] paramList)
        {
            var sender = paramList[0];
            var e = (GenericNotificationEventArgs)paramList[1];

            if (e.Code == NotificationCode.EOnUpdateTree)
            {
                // Both views are replaced before subscribers are notified, so EOnUpdateTree
                // handlers already see the new trees.
                SlavesAsClassicView = SlaveTreeNode.CreateClassicView(Device);
                SlavesAsFlatView = SlaveTreeNode.CreateFlatView(Device);
            }

            SendGenericNotification(sender, e);
        }

        //rescheduled notifications are better handled within the gui thread context
        protected void RescheduleNotificationIntoGuiThread(object sender, GenericNotificationEventArgs e)
        {
            // Notifications arrive on the device worker thread. Queuing them for the GUI timer
            // makes the slave tree rebuild and the event subscribers run on the dispatcher thread.
            ScheduleAction(true, ProcessGuiThreadNotification, new[] { sender, e });
        }

        //--------------------------------------------
        // PENDING ACTION QUEUES
        // -> registering and processing of actions
        //--------------------------------------------

        public void ScheduleAction(bool forGuiAccess, Action<object[]> action, params object[] paramList)
        {
            if (forGuiAccess)
            {
                lock (_actionsLockWithGuiAcess)
                {
                    _actionsWithGuiAccess.Add(new ActionCache
                    {
                        Action = action,
                        ParamList = paramList
                    });
                }
            }
            else
            {
                lock (_actionsLockWithoutGuiAcess)
                {
                    _actionsWithoutGuiAccess.Add(new ActionCache
                    {
                        Action = action,
                        ParamList = paramList
                    });
                }
            }

        }

        private void ProcessPendingActions(bool forGuiAccess)
        {
            List<ActionCache> actionsCache;

            if (forGuiAccess)
            {
                lock (_actionsLockWithGuiAcess)
                {
                    // The queue is swapped under the lock and run outside it, so actions can call
                    // ScheduleAction without deadlocking. Anything scheduled during the run goes
                    // to the next run. If an action throws, the rest of this batch is skipped and
                    // not requeued, and the caller's handler logs the exception.
                    actionsCache = _actionsWithGuiAccess;
                    // A fresh list is installed rather than cleared, because the old instance is
                    // still iterated below.
                    _actionsWithGuiAccess = new List<ActionCache>();
                }
            }
            else
            {
                lock (_actionsLockWithoutGuiAcess)
                {
                    actionsCache = _actionsWithoutGuiAccess;
                    _actionsWithoutGuiAccess = new List<ActionCache>();
                }
            }

            foreach (var action in actionsCache)
            {
                action.Action(action.ParamList);
            }
        }

        public EcEtherCatState GetMasterState()
        {
            return Device.GetMasterState();
        }

        #endregion

        #region SERVICES

        public void UpdateDependencies(bool force = false)
        {
            Device.UpdateDependencies(force);
        }
        #endregion

        #region PRIVATE/INTERNAL CLASSES

        class ActionCache
        {
            public Action<object[]> Action;
            public object[] ParamList;
        }

        #endregion

        //------------------------------------------------------------------------
        //------------------------------------------------------------------------
        //------------------------------------------------------------------------
        //------------------------------------------------------------------------
        public class JobMonitor
        {
            private static int _jobId;
            private readonly object _lock = new object();

            private void Log(string jobName, string msg)
            {
            }

            public static object Create(string name = "Job")
            {
                // The counter is static, so numbering is shared by all monitors. D4 pads to at
                // least four digits: the first job is "Job_0001", and the ten-thousandth is
                // "Job_10000". Callers only hold the result as an opaque object.
                return new Job() { Name = name + string.Format("_{0:D4}", ++_jobId) };
            }

            public void Start(object job)
            {
                lock (_lock)
                {
                    // Objects that were not created by Create are ignored silently.
                    var j = job as Job;
                    if (j == null)
                        return;

                    j.Started = true;

                    Log(j.Name, "Started");
                }
            }

            public void Stop(object job)
            {
                lock (_lock)
                {
                    var j = job as Job;
                    if (j == null)
                        return;

                    j.Started = false;
                    // LastStopped is kept across restarts, and IsStopped measures the wait from
                    // this time.
                    j.LastStopped = DateTime.Now;
                    Log(j.Name, "Stopped");
                }
            }

            /// <summary>
            /// Returns false for a non-Job handle or a running job, and true for a job that was
            /// never stopped. Otherwise it returns true only strictly after minSeconds have passed
            /// since the last stop. For example, stopped at t with minSeconds = 5, it returns true
            /// once the time is past t + 5 s.
            /// </summary>
            public bool IsStopped(object job, int minSeconds)
            {
                lock (_lock)
                {
                    var j = job as Job;
                    if (j == null)
                        return false;

                    if (j.Started)
                        return false;

                    if (!j.LastStopped.HasValue)
                        return true;

                    var lastStoppedTime = j.LastStopped.Value.AddSeconds(minSeconds);
                    if (DateTime.Now > lastStoppedTime)
                    {
                        return true;
                    }
                    return false;
                }
            }

            //--------------
            private class Job
            {
                public string Name { get; set; }
                public bool Started { get; set; }
                public DateTime? LastStopped { get; set; }
            }
        }
    }
}
