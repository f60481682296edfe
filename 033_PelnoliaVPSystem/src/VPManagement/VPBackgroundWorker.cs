namespace Pelnolia.VPSystem.VPManagement {
    using System;
    using System.ComponentModel;

    /// <summary>
    /// 멀티쓰레드를 사용하기 쉽게 만든 Worker 클래스입니다.
    /// BackgroundWorker(MSDN) 클래스의 구현 순서와의 차이점은!
    ///   - 새로운 Worker 객체를 구동시는 매커니즘은 자유롭습니다(워커 객체를 여러개 만드십시오.)
    ///   - 생성자만으로는 실행되지 않습니다!!! 반드시 Start 메서드를 호출하십시오으니다.
    ///   - 그런데, DoWork 람다 식은 생성자에 T 직후 - 그러나 T Start 전까지 할당 할 수 있습니다.
    ///   - 코드 순서는 :: new > Do??? > Start
    /// </summary>
    public class VPBackgroundWorker {
        /// <summary>
        /// The wrapped worker. The constructor hooks its three events to the private forwarders
        /// once. The forwarders read the callback fields only when an event fires, so DoWork,
        /// DoComplete and DoProcessing can be assigned after construction, as long as that happens
        /// before Start.
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary> 이 처리의 여러 병렬로 발생하는 경우 고유하게 식별할 수 있는 식별 Uid(Guid) 값 </summary>
        private readonly Guid _uid = Guid.NewGuid();

        private Action<DoWorkEventArgs> _eventWork;
        private Action<RunWorkerCompletedEventArgs> _eventCompleted;
        private Action<ProgressChangedEventArgs> _eventProcessing;
        private string _errorMessage;

        public BackgroundWorker Instance {
            get { return _worker; }
        }

        public Action<DoWorkEventArgs> DoWork {
            get { return _eventWork; }
            set { _eventWork = value; }
        }

        public Action<RunWorkerCompletedEventArgs> DoComplete {
            get { return _eventCompleted; }
            set { _eventCompleted = value; }
        }

        public Action<ProgressChangedEventArgs> DoProcessing {
            get { return _eventProcessing; }
            set { _eventProcessing = value; }
        }

        public Guid UID {
            get { return _uid; }
        }

        public string Tag { get; set; }
        public object TagVariant { get; set; }

        public string ErrorMessage {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public VPBackgroundWorker() {
            _worker = new BackgroundWorker();
            _worker.DoWork += WorkerDoWork;
            _worker.RunWorkerCompleted += WorkerCompleted;
            _worker.ProgressChanged += WorkerProgressing;
            // ReportProgress on Instance throws InvalidOperationException unless this flag is
            // true. CancelAsync needs WorkerSupportsCancellation in the same way, so both are
            // switched on for every instance.
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// 파괴자
        /// </summary>
        ~VPBackgroundWorker() {
            if (_worker != null) {
                _worker.CancelAsync();
                _worker.Dispose();
                _worker = null;
            }
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs e) {
            // With no callback assigned the run does nothing and completes at once. DoComplete
            // still fires afterwards.
            if (_eventWork != null) {
                _eventWork(e);
            }
        }

        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (_eventCompleted != null) {
                _eventCompleted(e);
            }
        }

        private void WorkerProgressing(object sender, ProgressChangedEventArgs e) {
            if (_eventProcessing != null) {
                _eventProcessing(e);
            }
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException while the worker is busy, so one
        /// instance runs only one job at a time. Use several instances for parallel work.
        /// </summary>
        public void Start() {
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// The owner arrives in the DoWork callback as e.Argument.
        /// </summary>
        public void Start(object owner) {
            _worker.RunWorkerAsync(owner);
        }

        /// <summary>
        /// 종료 취소 요청
        /// </summary>
        public void Cancel() {
            // This only sets CancellationPending. The DoWork callback must poll it and set
            // e.Cancel itself, or the job runs to its end.
            _worker.CancelAsync();
        }

        /// <summary>
        /// 종료 취소 요청 on Pelnolia Catch Error Message Argument
        /// </summary>
        public void Cancel(string message) {
            // The message is stored before the cancel request so the DoComplete callback can read
            // ErrorMessage. It is overwritten by each later Cancel call.
            _errorMessage = message;
            _worker.CancelAsync();
        }

        /// <summary>
        /// 종료 취소 요청 on .NET Standard Exception Message Argument
        /// </summary>
        public void Cancel(Exception ex) {
            _errorMessage = ex.Message;
            _worker.CancelAsync();
        }
    }
}
