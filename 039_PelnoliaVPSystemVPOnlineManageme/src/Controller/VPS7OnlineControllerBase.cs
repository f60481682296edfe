/*
 * Provides the shared connection logic for online controllers that exchange telegrams with a
 * device through an IVPCommunicationObjectExtended. Telegrams wait in a queue and go out one at a
 * time. A background worker waits on InvokeTelegramBuffer, reports progress into
 * QueueTelegramBuffer, and that calls NextCommand. The RecieveAnswer handler updates the
 * connection state, hands each answer to the derived ReceiveTelegram, and signals the worker once
 * the answer matches LastTelegramType. A separate request queue is drained every cycle by a
 * repetitive task, which starts once ItemOwner is set and passes deduplicated batches to the
 * derived ProcessRequest. DoLogIn, LogOut and CleanUpConnection drive the connect and disconnect
 * sequence, and all of them trace either to the diagnostic server or to a local trace file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Core.Types;
using Pelnolia.Diagnostic.Client;
using Pelnolia.Diagnostic.Client.Implement;
using Pelnolia.Diagnostic.Client.Interface;
using Pelnolia.Diagnostic.Server.Contract.Types;
using Pelnolia.Diagnostic.Server.Contract.Types.Enumeration;
using Pelnolia.Diagnostic.Server.Contract.Types.Interfaces;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.FileManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPOnlineManagement.Exception;
using Pelnolia.VPSystem.VPOnlineManagement.Language;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// Base class for all VP-400-Online-Controllers.
    /// </summary>
    public abstract class VPS7OnlineControllerBase : IVPOutputOwner, IDisposable, IVPMultiThreaded
    {
        #region comandWorker

        /// <summary>Helper class for command request items</summary>
        protected class VPCommandRequestItem
        {
            /// <summary>
            /// Holds a copy of the items given to SetContent; it stays null until then, and
            /// GetContent then returns an empty list.
            /// </summary>
            object[] _content;

            /// <summary>
            /// ValidateProcessRequestItem uses this as the key when it drops duplicate requests
            /// within one batch.
            /// </summary>
            public EVPJobTypes JobType { get; }

            public bool IsCyclic { get; set; }

            public bool ForceTelegramSend { get; set; }

            public VPCommandRequestItem(EVPJobTypes cmdType)
            {
                JobType = cmdType;
            }

            /// <summary>
            /// Replaces any earlier content with a copy of the array's elements, so later changes
            /// to the caller's array are not seen; a null array throws on Length.
            /// </summary>
            public void SetContent<TData> (TData[] commandContent)
            {
                _content = new object[commandContent.Length];
                commandContent.CopyTo(_content, 0);
            }

            /// <summary>
            /// Returns only the stored elements of runtime type TData, skipping nulls; for content
            /// {1, "a", 2}, GetContent&lt;int&gt;() yields [1, 2] and GetContent&lt;string&gt;()
            /// yields ["a"].
            /// </summary>
            public IList<TData> GetContent<TData>()
            {
                var retList = new List<TData>();

                _content?.OfType<TData>().ForEach(data =>
                {
                    if (data != null)
                    {
                        retList.Add(data);
                    }
                });
                return retList;
            }
        }

        #endregion commandWorker

        #region binding

        private object _itemOwner;
        /// <summary>
        /// Always resolves to the online-management language singleton, so the null checks on it
        /// elsewhere never take their fallback branch.
        /// </summary>
        public Pelnolia.VPSystem.VPManagement.Language.IVPLanguageManager Langloader
        {
            get
            {
                return VPSystemOnlineManagementLanguageManager.Instance;
            }
        }
        /// <summary>
        /// Setting the same owner again does nothing; each change to a different non-null owner
        /// runs InitializeRuntimeEnvironment, which is what starts the request loop, while setting
        /// null only clears the reference.
        /// </summary>
        public object ItemOwner
        {
            get { return _itemOwner; }
            set
            {
                if (Equals(_itemOwner, value))
                {
                    return;
                }

                _itemOwner = value;
                if (_itemOwner != null)
                {
                    InitializeRuntimeEnvironment();
                }
            }
        }

        private IVPCommunicationObjectExtended _communicationObject;
        /// <summary>
        /// The old object is detached before the field is replaced, because UnregisterEvents reads
        /// the field; the new object gets the answer handler and inherits the current trace level,
        /// with diagnostics enabled unless tracing is off.
        /// </summary>
        public IVPCommunicationObjectExtended CommunicationObject
        {
            get
            {
                return _communicationObject;
            }
            set
            {
                if (_communicationObject != null)
                {
                    UnregisterEvents();
                    _communicationObject.DiagnosticActive = false;
                }

                _communicationObject = value;
                if (_communicationObject != null)
                {
                    _communicationObject.RecieveAnswer += ReceiveTelegram;
                    _communicationObject.TraceLevel = TraceLevel;
                    _communicationObject.DiagnosticActive = TraceLevel != EVPTraceLevel.None;
                }
            }
        }

        /// <summary>
        /// Current Device State of the<see cref="VPCpu300Device"/>;
        /// </summary>
        public EVPDeviceStates DeviceState { get; set; }

        public IVPPcCommunicationInterface PcCommunicationInterface { get; set; }

        /// <summary>
        /// Only derived classes set this; Dispose clears it.
        /// </summary>
        public byte[] BlockOnlineStream { get; protected set; }

        #endregion

        #region Fields & Properties

        /// <summary>
        /// Thread-safe FIFO of request items, filled by AddProcessCommand and drained in batches by
        /// ProcessCommandRequest.
        /// </summary>
        private readonly BlockingCollection<VPCommandRequestItem> _commandWorker = new BlockingCollection<VPCommandRequestItem>(
            new ConcurrentQueue<VPCommandRequestItem>());

        /// <summary>
        /// How long EnqueueTelegramBuffer waits for a send signal before it counts the wait as a
        /// timeout.
        /// </summary>
        private const int TimeoutInMsec = 20000;
        /// <summary>
        /// Passed as both size arguments of the buffered trace writer.
        /// </summary>
        private const int TraceFileMaxInMbSize = 20;

        /// <summary>
        /// Pending telegrams in send order, consumed one at a time by NextCommand.
        /// </summary>
        private readonly ConcurrentQueue<VPOnlineFunctionCall> _commandQueue;
        private readonly VPBackgroundWorker _telegramWorker;
        private bool _isConnected;
        /// <summary>
        /// Job type of the telegram most recently dequeued; only an answer of this type advances
        /// the queue, which keeps one telegram in flight.
        /// </summary>
        protected EVPJobTypes LastTelegramType;


        /// <summary>
        /// Telegram bufer for async communication controller
        /// </summary>
        protected AutoResetEvent InvokeTelegramBuffer;

        /// <summary>
        /// Determines the kind of data to be traced
        /// </summary>
        protected EVPTraceLevel TraceLevel;

        /// <summary>
        /// Created in the constructor, so it is never null afterwards; it is only initialized when
        /// tracing is on.
        /// </summary>
        protected readonly IVPDiagnosticClientProvider DiagProvider;

        /// <summary>
        /// Its file name comes from the constructor-time Caption, so a later Caption change does
        /// not rename it.
        /// </summary>
        private readonly VPBufferedFileWriter _trace;

        /// <summary>
        /// Taken from the "PduSize" parameter of a successful login answer; it stays 0 when that
        /// parameter is missing or not a UInt16.
        /// </summary>
        protected UInt16 ConnectedPduSize;

        /// <summary>
        /// Stops the ProcessCommandRequest loop. CleanUpConnection cancels it after a delay,
        /// Dispose cancels and disposes it, and DoLogIn replaces it once it has been cancelled.
        /// </summary>
        protected CancellationTokenSource CancellationCommandWorker = new CancellationTokenSource();

        private IVPOnlineException _lastError;

        /// <summary>
        /// Set while a login is pending so repeated DoLogIn calls return early; error answers,
        /// logout and cleanup clear it.
        /// </summary>
        private bool _loginProcessing;

        /// <summary>
        /// Each non-null assignment also posts a project notification built as "cpu name
        /// (configuration name) - text", where the text is MessageDetail, or Message when the
        /// detail is blank.
        /// </summary>
        public IVPOnlineException LastError
        {
            get { return _lastError; }
            protected set
            {
                _lastError = value;
                if (_lastError != null)
                {
                    var cpuDevice = GetCpuDeviceOwner();
                    var info = String.Empty;
                    if (cpuDevice != null) info = (cpuDevice.Name ?? "");

                    info += " (" + ((ItemOwner as IVPItem)?.ItemData?.Configurations.Name ?? string.Empty) + ") - ";
                    info += String.IsNullOrWhiteSpace(_lastError.MessageDetail) ? _lastError.Message : _lastError.MessageDetail;
                    VPBindingManager.Instance.ModelViewManager?.ProjectManager?.MessageNotification(info, _lastError.Type);
                }
            }
        }

        /// <summary>
        /// Last response tel. return code
        /// </summary>
        public EVPCommunicationReturnCodes LastCommunicationReturnCode { get; protected set; }

        public String TechName { get; protected set; }

        public string Caption { get; set; }

        /// <summary>
        /// Acts only on real transitions: true resumes the worker and forces a send, while false
        /// only suspends it, and each case raises the matching status.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (Equals(_isConnected, value))
                {
                    return;
                }

                _isConnected = value;

                if (value)
                {
                    TelegramWorkerResume(true);
                    InvokeComStatusChanged(EVPComStatus.Connected);
                }
                else
                {
                    TelegramWorkerSuspend();
                    InvokeComStatusChanged(EVPComStatus.Disconnected);
                }
            }
        }

        /// <summary>
        /// Indicates if the background worker has been suspended
        /// </summary>
        protected bool IsSuspended { get; private set; }

        #endregion

        #region ctor + functions

        /// <summary>
        /// Wires the worker handlers and starts suspended, so nothing is reported until a
        /// connection is made; the command queue is brand new here, so the worker is not started at
        /// construction.
        /// </summary>
        protected VPS7OnlineControllerBase()
        {
            Caption = VPSystemOnlineManagementLanguageManager.Instance.GetText(11000002);
            _commandQueue = new ConcurrentQueue<VPOnlineFunctionCall>();
            InvokeTelegramBuffer = new AutoResetEvent(false);

            _telegramWorker = new VPBackgroundWorker();
            _telegramWorker.Instance.WorkerReportsProgress = true;
            _telegramWorker.DoWork += EnqueueTelegramBuffer;
            _telegramWorker.DoProcessing += QueueTelegramBuffer;
            // Logs whether the telegram worker ended cancelled or done, naming the owner item when
            // there is one and the caption otherwise.
            _telegramWorker.DoComplete += arg =>
            {
                var itemName = Caption;
                if (ItemOwner != null)
                {
                    itemName = ((VPItem)ItemOwner).ItemData.Configurations.Name;
                }

                VPLoggingFunctions.Debug(this, string.Format(
                    VPSystemOnlineManagementLanguageManager.Instance.GetText(11000011,
                        "Die Telegrammverarbeitung wurde beendet.\nQuelle: {0}\nStatus: {1}"), itemName,
                    (arg.Cancelled
                        ? VPSystemOnlineManagementLanguageManager.Instance.GetText(11000012, "Cancel")
                        : VPSystemOnlineManagementLanguageManager.Instance.GetText(11000013, "Done"))));
            };

            TelegramWorkerSuspend();
            
            if (_commandQueue.Count > 0)
            {
                _telegramWorker.Start(IsConnected);
            }

            DeviceState = EVPDeviceStates.Stop;
            TraceLevel = (EVPTraceLevel)VPBindingManager.Instance.CommunicationTraceLevel;
            DiagProvider = new VPDiagnosticClientProviderOnlineController();
            // The trace writer is named after the caption read from the language resource at the
            // top of the constructor.
            _trace = new VPBufferedFileWriter(Caption + ".trace", TraceFileMaxInMbSize, TraceFileMaxInMbSize);
        }

        /// <summary>
        /// Worker loop. The start argument is IsConnected, and when it is true progress is reported
        /// at once, so the first queued telegram is sent without waiting.
        /// </summary>
        private void EnqueueTelegramBuffer(DoWorkEventArgs obj)
        {
            int waitcounter = 0;
            if (obj.Argument is bool)
            {
                var logged = (bool)obj.Argument;
                if (logged)
                {
                    _telegramWorker.Instance.ReportProgress(0, false);
                }
            }

            // Each pass resets the event, stops the worker when the queue is empty, then waits up
            // to 20 s for SendNextTelegram. While connected and not suspended, every wake-up
            // reports progress. While disconnected, only every third wait reports, for example
            // three silent waits of 20 s give one report after 60 s, and QueueTelegramBuffer turns
            // that into a timeout.
            do
            {
                InvokeTelegramBuffer.Reset();
                if (_commandQueue.Count == 0)
                {
                    _telegramWorker.Cancel();
                    return;
                }

                var timeout = !InvokeTelegramBuffer.WaitOne(TimeoutInMsec);
                waitcounter++;

                if (IsConnected || waitcounter >= 3)
                {
                    // While suspended nothing is reported and the counter is not reset, so it
                    // keeps counting up.
                    if (!IsSuspended)
                    {
                        _telegramWorker.Instance.ReportProgress(waitcounter, timeout);
                        waitcounter = 0;
                    }
                }
            }
            while (!_telegramWorker.Instance.CancellationPending && !InvokeTelegramBuffer.SafeWaitHandle.IsClosed && _commandQueue.Count > 0);
        }

        /// <summary>
        /// Progress handler of the worker: it sends the next telegram while connected, and
        /// otherwise raises a connect-timeout error unless the queue is empty and the device is
        /// stopped.
        /// </summary>
        private void QueueTelegramBuffer(ProgressChangedEventArgs info)
        {
            if (!IsConnected)
            {
                if (_commandQueue.Count <= 0 && DeviceState == EVPDeviceStates.Stop)
                {
                    return;
                }

                LastError = Langloader != null
                    ? new VPOnlineException(this, "::ConnectTimeout", Langloader.GetText(11000003))
                    : new VPOnlineException(this, "::ConnectTimeout", "Connection to communication server is interrupted!");

                InvokeComStatusChanged(EVPComStatus.Timeout);
                return;
            }

            NextCommand();
        }

        /// <summary>
        /// Handles the generic response message receival. 
        /// </summary>
        /// <param name="sender">Message source</param>
        /// <param name="e">Event arguments</param>
        protected void ReceiveTelegram(object sender, VPRecieveTelegramEventArgs e)
        {
            // A missing argument object is ignored, so the queue is not advanced either.
            if (e == null)
            {
                return;
            }

            var success = false;
            // The trace telegram is null when Verbose tracing is inactive or the provider has no
            // client info, which is why every use below checks it.
            var traceTelegram = CreateDiagnosticTelegram("ReceiveTelegram()", "Telegram successful received",
                $"Return Code: {e.ReturnCode} ({Enum.GetName(typeof(EVPCommunicationReturnCodes), e.ReturnCode)})", EVPTelegramTypeEnum.RecievedLog,
                EVPTraceLevel.Verbose);
            if (traceTelegram != null)
            {
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.TelegramJobType, new VPDiagnosticDataItemValue() { Value = Enum.GetName(typeof(EVPJobTypes), e.JobType), ValueType = TypeCode.String });
            }

            if (traceTelegram != null)
            {
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.JobId, new VPDiagnosticDataItemValue() { Value = e.JobId, ValueType = TypeCode.UInt16 });
            }

            // Stored before any branching so derived handlers and callers can read the code of the
            // answer being processed.
            LastCommunicationReturnCode = e.ReturnCode;

            // These six codes count as non-errors; every other code goes to InvokeError and
            // ReceiveError.
            if (e.ReturnCode == EVPCommunicationReturnCodes.RCNoError ||
                e.ReturnCode == EVPCommunicationReturnCodes.RCCommunicationAllreadyEstablished ||
                e.ReturnCode == EVPCommunicationReturnCodes.RCCommunicationNotEstablished ||
                e.ReturnCode == EVPCommunicationReturnCodes.RCServiceNotAvailableForThisCpu || // Added for opcua
                e.ReturnCode == EVPCommunicationReturnCodes.RCCmdNotAllowed || // Added for Gateway 
                e.ReturnCode == EVPCommunicationReturnCodes.RCCouldNotRestartPlc) // Added for Gateway 
            {
                // RCCouldNotRestartPlc is accepted without an error but skips all per-job
                // handling, so the derived handler is not called and success stays false.
                if (e.ReturnCode != EVPCommunicationReturnCodes.RCCouldNotRestartPlc) //Issue with Gateway login after changing discovery
                {
                    switch (e.JobType)
                    {
                        // An "already established" answer only clears the login flag. Any other
                        // accepted login answer sets Run, stores the PDU size, sets IsConnected,
                        // which resumes the worker and raises Connected, and then raises Connected
                        // again explicitly.
                        case EVPJobTypes.Login:
                            _loginProcessing = false;
                            if (e.ReturnCode == EVPCommunicationReturnCodes.RCCommunicationAllreadyEstablished)
                            {
                                break;
                            }

                            DeviceState = EVPDeviceStates.Run;
                            ConnectedPduSize = GetParameter<UInt16>(e.Answer, "PduSize");
                            IsConnected = true;

                            if (traceTelegram != null)
                            {
                                traceTelegram.Message = ">>> Login allready successful done";
                                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.PduSize, new VPDiagnosticDataItemValue() { Value = ConnectedPduSize, ValueType = TypeCode.UInt16 });
                            }

                            InvokeComStatusChanged(EVPComStatus.Connected);
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            // Runs after the derived handler and compares the negotiated PDU size
                            // with the configured one.
                            CheckPduSize(e.Answer);
                            break;
                        // Status and connection flag are cleared before the derived handler runs,
                        // and the communication object is detached afterwards; the full cleanup
                        // follows after tracing.
                        case EVPJobTypes.Logout:
                            InvokeComStatusChanged(EVPComStatus.Disconnected);
                            IsConnected = false;
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            if (CommunicationObject != null)
                            {
                                UnregisterEvents();
                                CommunicationObject = null;
                            }

                            if (traceTelegram != null)
                            {
                                traceTelegram.Message = "<<< Logout allready successful done";
                            }

                            break;
                        case EVPJobTypes.ConnectionRecovered:
                            // The answer carries the original return code, which is reported as an
                            // error even though the recovery job itself succeeded.
                            var code = Convert.ToUInt16(e.Answer.Parameters["ReturnCode"].GetValue());
                            InvokeError((EVPCommunicationReturnCodes)code, e.JobType);
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            break;
                        case EVPJobTypes.GetDeviceState:
                            // The same "DeviceState" byte is used both as the device state and,
                            // cast directly, as the communication status value.
                            DeviceState = (EVPDeviceStates)Convert.ToByte(e.Answer.Parameters["DeviceState"].GetValue());
                            InvokeComStatusChanged((EVPComStatus)Convert.ToByte(e.Answer.Parameters["DeviceState"].GetValue()));
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            break;
                        case EVPJobTypes.ReadError:
                            DeviceState = (EVPDeviceStates)Convert.ToByte(e.Answer.Parameters["DeviceState"].GetValue());
                            InvokeComStatusChanged((EVPComStatus)Convert.ToByte(e.Answer.Parameters["DeviceState"].GetValue()));
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            break;
                        default:
                            success = ReceiveTelegram(e.JobType, e.JobId, e.Answer);
                            break;
                    }
                }
            }
            else
            {
                // Error path: InvokeError registers the error and may log out, ReceiveError lets a
                // derived class react, and the login flag is cleared so a new login can be tried.
                InvokeError(e.ReturnCode, e.JobType);
                ReceiveError(e);

                if (_loginProcessing)
                {
                    _loginProcessing = false;
                }
            }

            if (traceTelegram != null)
            {
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.ResponseText, new VPDiagnosticDataItemValue() { Value = (success ? "Telegram answer successfully executed" : "TELEGRAM ANSWER UNSUCCESSFUL EXECUTED"), ValueType = TypeCode.String });
                TraceDiagnosticRuntimeInfo(traceTelegram);
            }

            // Logout cleanup runs after the trace so that tracing still has the provider
            // connected.
            if (e.JobType == EVPJobTypes.Logout)
            {
                CleanUpConnection();
            }
            // Only the answer to the telegram last sent wakes the worker; answers of other job
            // types do not advance the queue.
            if (LastTelegramType == e.JobType)
            {
                SendNextTelegram();
            }
        }

        /// <summary>
        /// Virtual reception of errors.
        /// IF YOU HANDLE AN ERROR HERE, RETURN THE ERROR CODE = NONE!
        /// </summary>
        protected virtual void ReceiveError(VPRecieveTelegramEventArgs args)
        {
        }

        /// <summary>
        /// Check the size of the PDU and outpouts a warning
        /// </summary>
        private void CheckPduSize(IVPAnswer answer)
        {
            // Get active PDU-Size (by IP)
            var context = PcCommunicationInterface.ActiveDeviceCommunicationInterface.PduSize;

            // The answer's value is unboxed as UInt16, so any other boxed type throws; when it
            // differs from the PDU size configured on the active interface, the actual size is
            // reported as an output error.
            var current = (EVPPduSize)(UInt16)answer.Parameters["PduSize"].GetValue();
            if (context == current)
            {
                return;
            }

            var message = String.Format(Langloader.GetText(100032356,
                "@Die ausgewählte PDU-Size wird nicht unterstützt! Verwendeter Wert: '{0} Bytes'"), (UInt16)current);

            AddToOutputController(message, EVPErrorTypes.PlcVisu_Error);
        }

        /// <summary>
        /// Any type other than None is written as PlcVisu_Error, and the entry is tagged with the
        /// interface's owner device and this controller's caption.
        /// </summary>
        private void AddToOutputController(string message, EVPErrorTypes type)
        {
            var error = VPBindingManager.Instance.OutputManager.CreateDefaultOutputEntry(SVPOutputControllerIds.CommunicationController);
            error.Message = message;
            error.ErrorType = type == EVPErrorTypes.None
                ? VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.None)
                : VPBindingManager.Instance.OutputManager.CreateErrorType(EVPErrorTypes.PlcVisu_Error);
            error.Device = PcCommunicationInterface.OwnerItem as IVPDevice;
            error.Source = Caption;
            VPBindingManager.Instance.OutputManager.RaiseEvent(error, SVPOutputControllerIds.CommunicationController);
        }

        /// <summary>
        /// Walks up the ItemOwner chain from the owning element until it reaches a VPCpu300Device,
        /// a null owner or a node that owns itself. The last check ends the loop at a self-owned
        /// root. The result is null when ItemOwner is not a VPElement or when no CPU is found.
        /// </summary>
        protected VPCpu300Device GetCpuDeviceOwner()
        {
            if (ItemOwner is VPElement element)
            {
                var owner = element.ItemOwner;
                while (owner != null && !(owner is VPCpu300Device) &&
                       !Equals(owner, owner.ItemOwner))
                {
                    owner = owner.ItemOwner;
                }

                return owner as VPCpu300Device;
            }

            return null;
        }

        /// <summary>
        /// Ignores owners that are not VPItem. Otherwise it takes Caption and TechName from the
        /// item, sets up diagnostics under the item's data GUID, and starts ProcessCommandRequest
        /// as a repetitive task tied to the current CancellationCommandWorker.
        /// </summary>
        protected virtual void InitializeRuntimeEnvironment()
        {
            if (!(ItemOwner is VPItem itemOwner))
            {
                // invalid state
                return;
            }

            Caption = ((VPItem)ItemOwner).ItemData.Configurations.Name;
            TechName = ((VPItem)ItemOwner).Name;
            var cpuDevice = GetCpuDeviceOwner();
            InitializeDiagnosticProvider(cpuDevice, GetType().Name, ((VPItem)ItemOwner).ItemData.DataGuid);

            VPThreadProvider.Instance.StartRepetitiveTaskAsync(ProcessCommandRequest, TimeSpan.FromMilliseconds(100),
                CancellationCommandWorker, TimeSpan.FromMilliseconds(50), false);
        }

        /// <summary>
        /// Does nothing while tracing is off, so ClientInfo stays unset and
        /// CreateDiagnosticTelegram keeps returning null. The server connection runs on a
        /// background task, and the event handlers are attached only on the path that actually
        /// connects.
        /// </summary>
        protected void InitializeDiagnosticProvider(IVPItem cpuDevice, string typeName, Guid contextId)
        {
            if (TraceLevel == EVPTraceLevel.None)
            {
                return;
            }

            var info = new VPDiagClientInfo()
            {
                Id = contextId,
                Name = Caption + " (" + TechName + ")",
                Context = cpuDevice?.Name,
                TypeName = typeName,
                TraceLevel = TraceLevel
            };

            DiagProvider.Intialize(info);

            // Init within own background task
            this.StartLongRunTask(() =>
            {
                if (DiagProvider.IsConnected)
                {
                    return;
                }

                DiagProvider.ConnectToServer();
                DiagProvider.ServerInfo += OnDiagProviderServerInfo;
                DiagProvider.Error += OnDiagProviderError;
            });
        }

        /// <summary>
        /// A trace level pushed by the server is applied here and written back to the global
        /// binding setting; the communication object keeps the level it was given when it was
        /// assigned.
        /// </summary>
        protected virtual void OnDiagProviderServerInfo(object sender,
            VPDiagnosticServerInfo diagnosticServerInfo)
        {
            if (diagnosticServerInfo == null)
            {
                return;
            }

            // Synchronize trace level incoming from server, ouput window on toolbox
            if (diagnosticServerInfo.HasTraceLevelChanged)
            {
                TraceLevel = (EVPTraceLevel)diagnosticServerInfo.TraceLevel;
                VPBindingManager.Instance.CommunicationTraceLevel = (int)TraceLevel;
            }
        }

        /// <summary>
        /// Empty hook for diagnostic provider errors.
        /// </summary>
        protected virtual void OnDiagProviderError(object sender, IVPException error)
        {
        }

        /// <summary>
        /// Background loop, checks the command worker for new commands and execute, send
        /// </summary>
        protected void ProcessCommandRequest(CancellationToken ct)
        {
            // Runs each cycle of the repetitive task. While disconnected it returns early and
            // leaves requests queued, so they are processed after the next connection.
            try
            {
                if (CancellationCommandWorker.Token.IsCancellationRequested)
                {
                    return;
                }

                if (!IsConnected)
                {
                    return;
                }

                var requests = new List<VPCommandRequestItem>();
                try
                {
                    // Drains everything queued at this moment; cancellation or disposal stops the
                    // draining, but the requests already collected are still passed on.
                    while (_commandWorker.Count > 0)
                    {
                        var newRequest = _commandWorker.Take(CancellationCommandWorker.Token);
                        ValidateProcessRequestItem(requests, newRequest);
                    }
                }
                catch (OperationCanceledException)
                {
                    //Nothing to do here!
                }
                catch (ObjectDisposedException)
                {
                    //Nothing to do here!
                }

                // Called on every connected cycle, even when the batch is empty.
                ProcessRequest(requests);
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and not rethrown.
                VPLoggingFunctions.Error(this, "Error during ProcessCommandRequest " + ex);
            }
        }

        protected abstract void ProcessRequest(List<VPCommandRequestItem> commandRequestItems);

        /// <summary>
        /// Keeps the first request of each job type in the batch, so [Read, Write, Read] becomes
        /// [Read, Write]; overrides can apply other rules.
        /// </summary>
        protected virtual void ValidateProcessRequestItem(IList<VPCommandRequestItem> requests,
            VPCommandRequestItem newRequest)
        {
            // 1st: validate for duplicate items
            if (requests.All(req => req.JobType != newRequest.JobType))
            {
                requests.Add(newRequest);
            }
        }

        /// <summary>
        /// Requests are dropped once cancellation has been requested; a null token source counts as
        /// not cancelled, so the request is added.
        /// </summary>
        protected void AddProcessCommand(VPCommandRequestItem commandRequestItem)
        {
            if (!(CancellationCommandWorker?.Token.IsCancellationRequested ?? false))
            {
                _commandWorker.Add(commandRequestItem);
            }
        }

        #region Public members

        /// <summary>
        /// Reads a typed parameter value from the answer
        /// </summary>
        protected TVal GetParameter<TVal>(IVPAnswer command, string key)
        {
            // Returns default(TVal) when the key is missing or the stored value's runtime type is
            // not exactly TVal, with no conversion, so a boxed Int32 read as UInt16 gives 0; a
            // null stored value throws on GetType.
            object result = default(TVal);
            if (command.Parameters.ContainsKey(key))
            {
                var value = command.Parameters[key].GetValue();
                if (typeof(TVal) == value.GetType())
                {
                    result = value;
                }
            }

            return (TVal)result;
        }

        /// <summary>
        /// Forces the next call of the telegram thread
        /// </summary>
        protected void SendNextTelegram()
        {
            // Wakes EnqueueTelegramBuffer; it is skipped once the wait handle has been closed.
            if (!InvokeTelegramBuffer.SafeWaitHandle.IsClosed)
            {
                InvokeTelegramBuffer.Set();
            }
        }

        /// <summary>
        /// Adds new telegr. to the command queue, queues telegram
        /// depending on tel type
        /// </summary>
        protected void AddFunctionCall(VPOnlineFunctionCall call)
        {
            // A send is forced only when the queue was empty before this call, because otherwise
            // the answer to the telegram in flight will signal the worker; while disconnected the
            // call just waits in the queue.
            var sendNext = _commandQueue.Count == 0;
            _commandQueue.Enqueue(call);

            if (IsConnected)
            {
                TelegramWorkerResume(sendNext);
            }
        }

        /// <summary>
        /// Adds new telegr. array to the command queue, queue
        /// depening on tel type
        /// </summary>
        protected void AddFunctionCall(VPOnlineFunctionCall[] calls)
        {
            // The count is taken before enqueuing, so a whole batch added to an empty queue forces
            // exactly one send.
            var sendNext = _commandQueue.Count == 0;
            foreach (var call in calls)
            {
                _commandQueue.Enqueue(call);
            }

            if (IsConnected)
            {
                TelegramWorkerResume(sendNext);
            }
        }

        /// <summary>
        /// Adds new telegr. to the command queue, forces
        /// queuing
        /// </summary>
        protected void AddFunctionCall(VPOnlineFunctionCall call, bool forceTelegram)
        {
            // The caller decides whether to force a send, regardless of what is already queued.
            _commandQueue.Enqueue(call);

            if (IsConnected)
            {
                TelegramWorkerResume(forceTelegram);
            }
        }

        /// <summary>
        /// Executes the login telegram and includes the telegram
        /// into the command queue
        /// </summary>
        protected void DoLogIn()
        {
            // The file trace written here only appears when no diagnostic server is connected.
            TraceInfo("VPS7OnlineControllerBase::DoLogIn", "Enter DoLogIn", string.Empty, EVPTraceLevel.Verbose);
            
            // An already connected controller logs nothing more than an optional trace and returns
            // without a second login.
            if (IsConnected)
            {
                if (DiagProvider.IsConnected)
                {
                    TraceDiagnosticRuntimeInfo(CreateDiagnosticTelegram("DoLogIn()", "Controller is allready connected",
                        "Exit without login", EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Important));
                }

                return;
            }
            // Avoid multi login trials
            if (_loginProcessing)
            {
                return;
            }

            // Stale telegrams from an earlier session are discarded, then the derived Initialize
            // runs before the login command is built.
            _loginProcessing = true;
            while (_commandQueue.TryDequeue(out _)) { }
            Initialize();

            // True only when a login command was queued. The success message is shown at that
            // point, before any answer. Because the controller is still disconnected, the queue is
            // not sent by the worker: device state is queued behind the login, and NextCommand
            // invokes the login directly.
            if (CreateLoginAsync())
            {
                VPBindingManager.Instance.ModelViewManager.ProjectManager.MessageNotification(Langloader.GetText(11000020, "Die Verbindung wurde erfolgreich hergestellt"));
                VPLoggingFunctions.Write(this, Langloader.GetText(11000020, "Die Verbindung wurde erfolgreich hergestellt"), VPLogCategory.Info);

                // A token cancelled by an earlier cleanup is replaced. The loop started in
                // InitializeRuntimeEnvironment keeps the old source, so a new loop is started
                // with this one.
                if (CancellationCommandWorker == null ||
                    CancellationCommandWorker.IsCancellationRequested)
                {
                    CancellationCommandWorker = new CancellationTokenSource();
                    VPThreadProvider.Instance.StartRepetitiveTaskAsync(ProcessCommandRequest, TimeSpan.FromMilliseconds(100),
                        CancellationCommandWorker, TimeSpan.FromMilliseconds(50), false);
                }

                ReadDeviceStateAsync();
                NextCommand();
            }

            TraceInfo("VPS7OnlineControllerBase::DoLogIn", "Exit DoLogIn", string.Empty, EVPTraceLevel.Verbose);
        }

        /// <summary>
        /// Initializes the controller before the login
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Creates the Login command.
        /// </summary>
        protected virtual bool CreateLoginAsync()
        {
            // The field is cleared without the property setter, so no Disconnected status is
            // raised and the worker is not suspended. LastTelegramType is set to Login so the
            // login answer advances the queue. CommunicationObject must be assigned before this
            // runs.
            _isConnected = false;
            LastCommunicationReturnCode = EVPCommunicationReturnCodes.RCNoError;
            LastTelegramType = EVPJobTypes.Login;
            var login = CommunicationObject.CreateLogin(PcCommunicationInterface, ItemOwner as IVPDevice);
            return CreateLoginAsyncInternal(login);
        }

        /// <summary>
        /// A null login command queues nothing and returns false. The trace records the IP and PDU
        /// size when the command carries them.
        /// </summary>
        protected bool CreateLoginAsyncInternal(IVPCommand login)
        {
            if (login != null)
            {
                // Add tracing message
                var traceTelegram = CreateDiagnosticTelegram("DoLogIn()", "Performing the Login command",
                    "Queue in to the telegram list", EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Important);
                if (traceTelegram != null)
                {
                    if (login.Parameters.TryGetValue("IpV4", out IVPParam cps))
                    {
                        traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.IpV4, new VPDiagnosticDataItemValue() { Value = cps.GetValue(), ValueType = TypeCode.String });
                    }

                    if (login.Parameters.TryGetValue("PduSize", out cps))
                    {
                        traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.PduSize, new VPDiagnosticDataItemValue() { Value = cps.GetValue(), ValueType = TypeCode.UInt16 });
                    }

                    TraceDiagnosticRuntimeInfo(traceTelegram);
                }

                var loginCommand = new VPOnlineFunctionCall(EVPJobTypes.Login);
                loginCommand.SetFunctionCall(login);
                AddFunctionCall(loginCommand);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes read device state command and add it to the
        /// command queue
        /// </summary>
        protected void ReadDeviceStateAsync()
        {
            // Does nothing without a communication object. Failures while building or queuing the
            // command are logged rather than thrown.
            if (CommunicationObject == null)
            {
                return;
            }

            try
            {
                var call = new VPOnlineFunctionCall(EVPJobTypes.GetDeviceState);
                call.SetFunctionCall(CommunicationObject?.GetCommand(EVPJobTypes.GetDeviceState));
                AddFunctionCall(call);
            }
            catch (System.Exception e)
            {
                VPLoggingFunctions.Error(this, e.Message + "\n[" + e.StackTrace);
            }
        }

        /// <summary>
        /// Suspends the telegram worker
        /// </summary>
        protected void TelegramWorkerSuspend()
        {
            // Only sets the flag; the worker loop keeps waiting but stops reporting progress, so
            // no telegrams are sent.
            IsSuspended = true;
        }

        /// <summary>
        /// Resumes the telegram worker
        /// </summary>
        protected void TelegramWorkerResume(bool forceNext = false)
        {
            // Starts the worker if it is idle, passing IsConnected so a connected start sends at
            // once, and signals the worker when forceNext is set.
            IsSuspended = false;
            if (!_telegramWorker.Instance.IsBusy)
            {
                _telegramWorker.Start(IsConnected);
            }

            if (forceNext)
            {
                SendNextTelegram();
            }
        }

        /// <summary>
        /// Notfies the telegram worker that an error has occured
        /// </summary>
        protected void TelegramWorkerFault(IVPOnlineException error)
        {
            // Drops all pending telegrams, stops sending, records the error, and raises Timeout,
            // which keeps LastError set.
            while (_commandQueue.TryDequeue(out _)) { }
            TelegramWorkerSuspend();
            LastError = error;
            InvokeComStatusChanged(EVPComStatus.Timeout);
        }

        #region tracing and diagnostic

        /// <summary>
        /// Indicates if the trace level is active
        /// </summary>
        protected bool IsTraceActive(EVPTraceLevel level)
        {
            // A level counts as active when tracing is on and its value is not above the
            // configured level.
            return TraceLevel != EVPTraceLevel.None && level <= TraceLevel;
        }

        /// <summary>
        /// Writes a line into the trace file
        /// </summary>
        protected void TraceInfo(string source, string message, string messageDetail, EVPTraceLevel level)
        {
            // The local trace file is only a fallback: nothing is written while the diagnostic
            // server is connected. Columns are padded to 24, 100, 200 and 100 characters.
            if (DiagProvider?.IsConnected ?? false)
            {
                return;
            }

            if (!IsTraceActive(level))
            {
                return;
            }

            var date = DateTime.Now;
            var itemName = String.IsNullOrWhiteSpace(Caption) ? "???" : Caption;

            itemName += " [" + TechName + "]";
            var traceLine = $"{date:T}.{date.Millisecond:000}" + "\t"
                                                               + itemName.PadRight(24) + "\t"
                                                               + message.PadRight(100) + "\t"
                                                               + messageDetail.PadRight(200) + "\t"
                                                               + source.PadRight(100);

            _trace.AddFileContent(traceLine);
        }

        /// <summary>
        /// Writes unconditionally, ignoring both the trace level and the server connection, and
        /// leaves the detail column unpadded.
        /// </summary>
        protected void TraceInfoForce(string source, string message, string messageDetail)
        {
            var date = DateTime.Now;
            var itemName = String.IsNullOrWhiteSpace(Caption) ? "???" : Caption;

            itemName += " [" + TechName + "]";
            var traceLine = $"{date:T}.{date.Millisecond:000}" + "\t"
                            + itemName.PadRight(24) + "\t"
                            + message.PadRight(100) + "\t"
                            + messageDetail;

            _trace.AddFileContent(traceLine);
        }

        protected void TraceDiagnosticRuntimeInfo(IVPDiagnosticTraceTelegram traceTelegram)
        {
            // Checks the provider's own level against the controller's level, sends the telegram
            // to the server, and then tries the file trace, which TraceInfo skips while the server
            // is connected.
            if (!IsTraceActive(DiagProvider.TraceLevel) || traceTelegram == null)
            {
                return;
            }

            DiagProvider.TransmitData(traceTelegram);
            // DataGuid and DataContext hold the source and detail texts stored by
            // CreateDiagnosticTelegram.
            TraceInfo(traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.DataGuid].GetValue<string>(),
                traceTelegram.Message,
                traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.DataContext].GetValue<string>(),
                DiagProvider.TraceLevel);
        }

        protected IVPDiagnosticTraceTelegram CreateDiagnosticTelegram(string source, string message, string messageDetail, EVPTelegramTypeEnum telegramType,
            EVPTraceLevel level)
        {
            // Null when the provider was never initialized (tracing off at login setup) or the
            // requested level is inactive; every caller checks for this.
            if (DiagProvider.ClientInfo == null || !IsTraceActive(level))
            {
                return null;
            }

            var traceTelegram =
                DiagProvider.CreateTelegram(telegramType) as IVPDiagnosticTraceTelegram;

            if (traceTelegram != null)
            {
                traceTelegram.Message = message;
                traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.ClientId].SetValue(DiagProvider.ClientInfo.Id);
                traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.ClientName].SetValue(DiagProvider.ClientInfo.Name);
                traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.DataGuid].SetValue(source);
                traceTelegram.TelegramData[EVPDataMemberItemKeyEnum.DataContext].SetValue(messageDetail);
            }

            return traceTelegram;
        }

        /// <summary>
        /// Create and trace a diagnostic message for a fatal telegram error
        /// </summary>
        protected void TraceFatalError(System.Exception ex)
        {
            // Only the Errors level is required; the stack trace goes into its own data field.
            if (ex == null)
            {
                return;
            }

            var traceTelegram = CreateDiagnosticTelegram(ex.Source, "!!!!!!!!!! Fatal runtime error !!!!!!!!!!!!",
                "Error: " + ex.Message, EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Errors);
            if (traceTelegram != null)
            {
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.JobExecStackTrace, new VPDiagnosticDataItemValue() { Value = ex.StackTrace, ValueType = TypeCode.String });
                TraceDiagnosticRuntimeInfo(traceTelegram);
            }
        }

        #endregion

        /// <summary>
        /// Invokes an error within the current controller and notfies
        /// deninged events
        /// </summary>
        protected virtual void InvokeError(EVPCommunicationReturnCodes rc, EVPJobTypes jobType)
        {
            // A new error is registered only when the code differs from both the last error's code
            // and its inner exception's code. The inner exception built below carries the code, so
            // the same code arriving twice in a row is reported only once.
            var registerNewError = LastError == null || ((VPOnlineException)LastError).ErrorCode != (uint)rc;
            if (registerNewError)
            {
                registerNewError = !(((VPOnlineException)LastError)?.InnerException is VPExceptionBase lastInnerException) || lastInnerException.ErrorCode != (uint)rc;
            }
                

            if (registerNewError)
            {
                var cpu = GetCpuDeviceOwner();
                // RCTargetDeviceNotReachable is treated as a warning with status Info_NotOD; every
                // other code is an error with status Timeout.
                var warningState = (rc == EVPCommunicationReturnCodes.RCTargetDeviceNotReachable);
                var caption = Langloader.GetText(11000001);
                var message = Langloader.GetText(11000004);
                // The error is built in two steps: an inner exception with the job type and
                // numeric code, wrapped by an outer one with the caption, message and the
                // exception manager's text. Each assignment to LastError posts its own
                // notification.
                LastError =
                    new VPOnlineException(this, "::" + Langloader.GetText(11000001), (uint)rc)
                    {
                        Type = warningState ? EVPErrorTypes.Warning : EVPErrorTypes.Error,
                        MessageDetail = String.Format("{0} {1}\n{2} {3} ({4})",
                            Langloader.GetText(11000007), jobType,
                            Langloader.GetText(11000008), (uint)rc, rc),
                        Device = cpu,
                        OutputSourceCaption = TechName
                    };

                LastError = new VPOnlineException(this, "::" + caption, message, LastError as System.Exception)
                {
                    Type = warningState ? EVPErrorTypes.Warning : EVPErrorTypes.Error,
                    MessageDetail = CommunicationObject.ExceptionManager.GetText(rc),
                    Device = cpu,
                    OutputSourceCaption = TechName
                };

                LastError?.Flush();
                InvokeComStatusChanged(warningState ? EVPComStatus.Info_NotOD : EVPComStatus.Timeout);
            }

            // An interrupted connection or a partner refusal forces a logout, except for the
            // physical-connect job.
            if (rc == EVPCommunicationReturnCodes.RCConnectionInterrupted ||
                rc == EVPCommunicationReturnCodes.RCPartnerDenyCommunication)
            {
                if (jobType != EVPJobTypes.ConnectPhysical)
                {
                    LogOut();
                }
            }
        }

        /// <summary>
        /// Executes the next command from the command queue
        /// </summary>
        private void NextCommand()
        {
            if (_commandQueue.Count <= 0)
            {
                TraceInfo("VPS7OnlineControllerBase::NextCommand",
                    "No command in the queue (Count == 0)",
                    string.Empty, EVPTraceLevel.Important);
                return;
            }

            // The dequeue can still fail if another thread emptied the queue after the count
            // check.
            if (!_commandQueue.TryDequeue(out VPOnlineFunctionCall command))
            {
                return;
            }

            if (command == null)
            {
                TraceInfo("VPS7OnlineControllerBase::NextCommand",
                    "No command in the queue (null command)",
                    string.Empty, EVPTraceLevel.Important);
                return;
            }

            // Set before dispatch so the matching answer advances the queue.
            LastTelegramType = command.FunctionCallType;

            // Create new diagnostic message
            var traceTelegram = CreateDiagnosticTelegram("NextCommand()", "Executing next command from queue",
                $"Telegramm Queue Count: {_commandQueue.Count}", EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Verbose);

            if (traceTelegram != null)
            {
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.TelegramJobType,
                    new VPDiagnosticDataItemValue() { Value = Enum.GetName(typeof(EVPJobTypes), command.FunctionCallType), ValueType = TypeCode.String });
                traceTelegram.TelegramData.Add(EVPDataMemberItemKeyEnum.TelegramType,
                    new VPDiagnosticDataItemValue()
                    {
                        Value = command.Command?.ToString() ?? "null",
                        ValueType = TypeCode.String
                    });

                TraceDiagnosticRuntimeInfo(traceTelegram);
            }

            // Execute command
            switch (LastTelegramType)
            {
                // Login, logout and device-state telegrams are invoked here directly; every other
                // job type goes to the derived NextCommand.
                case EVPJobTypes.Login:
                case EVPJobTypes.Logout:
                case EVPJobTypes.GetDeviceState:
                    command.Invoke();
                    break;
                default:
                    NextCommand(command);
                    break;
            }
        }

        /// <summary>
        /// Executes the next command in context of the current controller
        /// </summary>
        protected abstract void NextCommand(VPOnlineFunctionCall item);

        /// <summary>
        /// Handles a received answer in context of the current controller
        /// </summary>
        protected abstract bool ReceiveTelegram(EVPJobTypes telegramType, ushort telegramId, IVPAnswer data);

        /// <summary>
        /// Invokes the login action of the current request
        /// </summary>
        public virtual bool LogIn()
        {
            // Always reports true, whether or not a login was actually queued.
            DoLogIn();
            return true;
        }

        /// <summary>
        /// Executes a logout from the current controller
        /// </summary>
        public virtual void LogOut()
        {
            TraceInfo("VPS7OnlineControllerBase::LogOut",
                "Enter LogOut", string.Empty, EVPTraceLevel.Verbose);

            // The logout command is executed directly, not queued. The queue is then cleared and
            // the worker signalled, so its loop sees the empty queue and ends. Cleanup below runs
            // without waiting for the logout answer.
            if (IsConnected)
            {
                TraceDiagnosticRuntimeInfo(CreateDiagnosticTelegram("LogOut()", "LogOut as connected client successful",
                    $"Telegramm Queue Count: {_commandQueue.Count}", EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Important));

                // Execute logout command
                CommunicationObject.GetCommand(EVPJobTypes.Logout).Execute();

                // Cleanup queue for next login
                while (_commandQueue.TryDequeue(out _)) { }

                if (!InvokeTelegramBuffer.SafeWaitHandle.IsClosed)
                {
                    InvokeTelegramBuffer.Set();
                }
            }

            CleanUpConnection();
            _loginProcessing = false;
            TraceInfo("VPS7OnlineControllerBase::LogOut",
                "Exit LogOut", string.Empty, EVPTraceLevel.Verbose);
        }

        /// <summary>
        /// Orders the communication layer to disconnect and clean up all resources
        /// </summary>
        protected virtual void CleanUpConnection()
        {
            try
            {
                // Detaches the communication object and disconnects its gateway. IsConnected going
                // false suspends the worker and raises Disconnected, and Disconnected is then
                // raised once more explicitly.
                if (CommunicationObject != null)
                {
                    TraceDiagnosticRuntimeInfo(CreateDiagnosticTelegram("CleanUpConnection()", "Deregistering CommunicationObject::ReceiveTelegram event"
                        , $"Connection ID: {CommunicationObject.ConnectionId}", EVPTelegramTypeEnum.RecievedLog, EVPTraceLevel.Important));
                    UnregisterEvents();
                    CommunicationObject.GateWay?.Disconnect();
                    CommunicationObject = null;
                }

                IsConnected = false;
                _loginProcessing = false;
                LastCommunicationReturnCode = EVPCommunicationReturnCodes.RCNoError;
                InvokeComStatusChanged(EVPComStatus.Disconnected);

                TraceInfo("VPS7OnlineControllerBase::CleanUpConnection", "Notify logout from communication and deregister events"
                    , string.Empty, EVPTraceLevel.Verbose);

                // Stops the request loop after one second; DoLogIn starts a new loop with a fresh
                // token source on the next login.
                if (CancellationCommandWorker != null && !CancellationCommandWorker.IsCancellationRequested)
                {
                    CancellationCommandWorker?.CancelAfter(TimeSpan.FromSeconds(1));
                }
            }
            catch (System.Exception e)
            {
                VPLoggingFunctions.Error(this, e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                // The trace flush and the diagnostic disconnect run even when cleanup throws.
                _trace?.Flush();
                if (DiagProvider != null)
                {
                    DiagProvider.ServerInfo -= OnDiagProviderServerInfo;
                    DiagProvider.Error -= OnDiagProviderError;
                    DiagProvider.DisConnectFromServer();
                }
            }
        }

        public event DVPOnlineControllerChanged OnOnlineControllerStatusChanged;
        /// <summary>
        /// Status changes raised on a background thread are passed to the application dispatcher.
        /// Other statuses run inline.
        /// </summary>
        protected void InvokeComStatusChanged(EVPComStatus status)
        {
            // Any status other than Timeout or Info_NotOD clears LastError. Before clearing, a
            // non-disconnect status shows the success message, and a disconnect after a warning
            // clears the notification text.
            void TransmitComStatus(EVPComStatus comStatus)
            {
                // Clean up the last error if it is not a follow up error
                if (LastError != null && comStatus != EVPComStatus.Timeout && comStatus != EVPComStatus.Info_NotOD)
                {
                    if (comStatus != EVPComStatus.Disconnected)
                    {
                        VPBindingManager.Instance.ModelViewManager.ProjectManager.MessageNotification(Langloader.GetText(11000020, "Die Verbindung wurde erfolgreich hergestellt"));    
                    }

                    else if (LastError.Type == EVPErrorTypes.Warning)
                    {
                        VPBindingManager.Instance.ModelViewManager.ProjectManager.MessageNotification("");
                    }

                    LastError = null;
                }

                OnOnlineControllerStatusChanged?.Invoke(this, new VPOnlineControllerStatusChangedEventArgs(comStatus));
                ComStatusChanged(comStatus);
            }

            if (VPBackgroundThreadingDispatcher.IsCurrentThreadBackground())
            {
                VPApplicationDispatcherContainer.BackgroundAction(() => TransmitComStatus(status));
            }
            else
            {
                TransmitComStatus(status);
            }
        }

        /// <summary>
        /// Raised inline without the dispatcher, and only Timeout keeps the last error; here
        /// Info_NotOD clears it, unlike the other overload.
        /// </summary>
        protected void InvokeComStatusChanged(IVPOnlineControllerChangedArg arg)
        {
            if (arg == null) return;
            if (arg.ResponseStatus != EVPComStatus.Timeout)
            {
                LastError = null;
            }

            OnOnlineControllerStatusChanged?.Invoke(this, arg);
            ComStatusChanged(arg.ResponseStatus);
        }

        /// <summary>
        /// Hook called after every status event.
        /// </summary>
        public virtual void ComStatusChanged(EVPComStatus status)
        {

        }

        /// <summary>
        /// Detaches the communication object without disabling its diagnostics. The error context
        /// is cleared before the error itself. The token source is cancelled and disposed, and
        /// references are released in finally even when a step throws.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (CommunicationObject != null)
                {
                    UnregisterEvents();
                    _communicationObject = null;
                }

                if (LastError != null)
                {
                    LastError.Context = null;
                    LastError = null;
                }

                DiagProvider?.DisConnectFromServer();
                _trace?.Flush();

                if (CancellationCommandWorker != null && !CancellationCommandWorker.IsCancellationRequested)
                {
                    CancellationCommandWorker.Cancel();
                }

                CancellationCommandWorker?.Dispose();
            }
            catch (System.Exception ex)
            {
                TraceFatalError(ex);
                VPLoggingFunctions.Error(this, ex.Message);
            }
            finally
            {
                PcCommunicationInterface = null;
                // Setting null here does not run InitializeRuntimeEnvironment again.
                ItemOwner = null;
                BlockOnlineStream = null;
            }
        }

        /// <summary>
        /// Assumes _communicationObject is non-null; every caller checks that first.
        /// </summary>
        private void UnregisterEvents()
        {
            _communicationObject.RecieveAnswer -= ReceiveTelegram;
        }

        #endregion
        #endregion

    }
}
