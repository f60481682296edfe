/*
 * Turns the master's performance counters into bound values and chart series. The constructor and
 * every EOnPerformanceMeasured notification received while the view is active and the bus is
 * connected and scanned call UpdatePerfInfo. It copies the latest MasterInfo into the cycle-time
 * and byte properties, then refills three one-point collections for the charts. A zero cycle time
 * stops before the charts are refilled, so they keep their previous values.
 */
using System;
using System.Collections.ObjectModel;
using EcCore;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// This class is the view model for the master performance diagram view.
    /// </summary>
    public class DiagMasterPerformanceViewModel : ViewModelBase
    {
        private uint _cycleTime;
        private uint _bytesCycleAvg;
        private uint _bytesCycleMax;
        private uint _bytesSecondAvg;
        private uint _bytesSecondMax;

        /// <summary>
        /// Latest counters read from the device. An empty MasterInfo stands in when none has been
        /// read.
        /// </summary>
        private MasterInfo _masterInfo;

        private readonly MainDialogViewModel _mainDialogVm;
        private readonly DeviceViewModel _deviceVm;

        #region Properties

        public ObservableCollection<PerfData> PerfDatasCycleTime { get; set; }
        public ObservableCollection<PerfData> PerfDatasSecond { get; set; }
        public ObservableCollection<PerfData> PerfDatasCycle { get; set; }
        
        /// <summary>
        /// Treats 10 × CycleTime bytes as 100% bus load, e.g. CycleTime 1000 gives "(100% = 10000
        /// B/Cycle)".
        /// </summary>
        public string BusloadMaxForCycle
        {
           get
           {
                string maxBytesInCycle = Convert.ToString(10 * this.CycleTime);
                return this.LangMan[1157].Text + " (100% = " + maxBytesInCycle + " B/Cycle)";
           }
        }

        public uint CycleTime
        {
            get { return _cycleTime; }
            set
            {
                if (!_cycleTime.Equals(value))
                {
                    _cycleTime = value;
                    this.OnPropertyChanged("CycleTime");
                    this.OnPropertyChanged("BusloadMaxForCycle");
                    // BusloadMaxForCycle and CycleTimeScale are computed from CycleTime, so their
                    // bindings are told to refresh too.
                    this.OnPropertyChanged("CycleTimeScale");
                }
            }
        }

        public uint BytesPerSecondAvg
        {
            get { return _bytesSecondAvg; }
            set
            {
                if (!_bytesSecondAvg.Equals(value))
                {
                    _bytesSecondAvg = value;
                    this.OnPropertyChanged("BytesPerSecondAvg");
                }
            }
        }

        public uint BytesPerSecondMax
        {
            get { return _bytesSecondMax; }
            set
            {
                if (!_bytesSecondMax.Equals(value))
                {
                    _bytesSecondMax = value;
                    this.OnPropertyChanged("BytesPerSecondMax");
                }
            }
        }

        public uint BytesPerCycleAvg
        {
            
            get { return _bytesCycleAvg; }
            set
            {
                 if (!_bytesCycleAvg.Equals(value))
                {
                    _bytesCycleAvg = value;
                    this.OnPropertyChanged("BytesPerCycleAvg");
                }
            }
        }

        public uint BytesPerCycleMax
        {
            get { return _bytesCycleMax; }
            set
            {
                if (!_bytesCycleMax.Equals(value))
                {
                    _bytesCycleMax = value;
                    this.OnPropertyChanged("BytesPerCycleMax");
                }
            }
        }

        public uint CycleTimeScale
        {
            // Integer division, e.g. 1000 gives 100 and any value below 10 gives 0.
            get { return _cycleTime / 10; }                   
        }

        #endregion

        #region PerfData

        public class PerfData
        {
            public string Category { get; set; }

            public double ValueMax { get; set; }

            public double ValueAvg { get; set; }
        }

        #endregion

        #region Constructor

        public DiagMasterPerformanceViewModel(MainDialogViewModel mainDialogVm, DeviceViewModel deviceVm)

        {
            _mainDialogVm = mainDialogVm;
            _deviceVm = deviceVm;

            // Starts from an empty MasterInfo so the first UpdatePerfInfo has values to show
            // before any measurement arrives.
            _masterInfo = new MasterInfo();

            this.PerfDatasSecond = new ObservableCollection<PerfData>();
            this.PerfDatasCycle = new ObservableCollection<PerfData>();
            this.PerfDatasCycleTime = new ObservableCollection<PerfData>();

            this.UpdatePerfInfo();
        }

        #endregion

        #region | public |------------------------------------------------------------------------------------------
        
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            if (code == NotificationCode.EOnPerformanceMeasured)
            {
                if (_mainDialogVm.IsActiveView(this) == true)
                {
                    // In effect the state must equal EConnectedAndBusScanned, since that state is
                    // never EDisconnected.
                    if ((_deviceVm.Device.State != EcMasterUnitState.EDisconnected) && (_deviceVm.Device.State == EcMasterUnitState.EConnectedAndBusScanned))
                    {
                        MasterInfo masterInfo;

                        // If the read fails, an empty MasterInfo replaces the previous counters
                        // instead of leaving stale ones.
                        if (_deviceVm.Device.Device.ReadMasterInfo(out masterInfo) == false)
                        {
                            masterInfo = new MasterInfo();
                        }

                        _masterInfo = masterInfo;
                        this.UpdatePerfInfo();
                    }
                }
            }
        }

        #endregion

        #region | private |-----------------------------------------------------------------------------------------

        /// <summary>
        /// Assigns the properties before the zero check, so they always reflect the latest counters
        /// even when the charts are not refilled.
        /// </summary>
        private void UpdatePerfInfo()
        {
            MasterInfo masterInfo = (_masterInfo != null) ? _masterInfo : new MasterInfo();

            this.CycleTime = masterInfo.CycleTime;
            this.BytesPerCycleAvg = masterInfo.BytesPerCycleAct;
            this.BytesPerCycleMax = masterInfo.BytesPerCycleMax;
            this.BytesPerSecondAvg = masterInfo.BytesPerSecondAct;
            this.BytesPerSecondMax = masterInfo.BytesPerSecondMax;

            // Stops here so the per-cycle percentage below never divides by a zero cycle time.
            if (this.CycleTime == 0)
            {
                return;
            }

            this.PerfDatasCycleTime.Clear();
            this.PerfDatasCycleTime.Add(new PerfData() { Category = "Cycle Time", ValueAvg = masterInfo.CycleTime });

            this.PerfDatasSecond.Clear();
            // Scales bytes per second by 0.00001, e.g. 2,000,000 B/s becomes 20.
            this.PerfDatasSecond.Add(new PerfData() { Category = "Bytes per Second", ValueMax = 0.00001 * this.BytesPerSecondMax, ValueAvg = 0.00001 * this.BytesPerSecondAvg });

            this.PerfDatasCycle.Clear();
            // Percentage of the 10 × CycleTime byte budget. With CycleTime 1000 and 5000 bytes,
            // 100 / 10000 × 5000 gives 50.
            this.PerfDatasCycle.Add(new PerfData() { Category = "Bytes per Cycle", ValueMax = (100 / (this.CycleTime * 10.0)) * this.BytesPerCycleMax, ValueAvg = (100 / (this.CycleTime * 10.0)) * this.BytesPerCycleAvg });
        }

        #endregion
    }
}
