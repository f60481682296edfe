/*
 * Turns the telegram answers of an online connection into Tasks and Rx observables. Each SZL,
 * record, value-read or delete request sends a command. It stores the job id returned by Execute
 * with a TaskCompletionSource or Subject in one of four pending lists. ReceiveTelegram or
 * ReceiveError later finds the entry by that job id and delivers the data or the error. Login and
 * device-state requests each use one completion source that every call replaces. Logout cancels
 * all pending entries, while connection loss, server errors and cleanup fail them with one
 * exception, and each of these paths then empties the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.Communication.Password;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPOnlineManagement.Exception;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    /// <summary>
    /// The read and delete methods check IsConnected first and return an already faulted Task or
    /// errored subject when it is false. They also need Initialize to have set CommunicationObject.
    /// </summary>
    public class VPS7OnlineReactiveController : VPS7OnlineControllerBase, IVPS7OnlineSzlController, IDisposable
    {
        /// <summary>
        /// Optional handler. It is only notified on a ServerError telegram, just before the
        /// connection is cleaned up.
        /// </summary>
        public IVPCustomError CustomError { get; set; }

        //List with lambda to change input type to output type without blocking wait on Task or Observable
        //needed for telegrams where the input type is not the output type
        private readonly List<VPInvokationData<byte[], Tuple<ushort, ushort>>> _szlInvokationData = new List<VPInvokationData<byte[], Tuple<ushort, ushort>>>();

        /// <summary>
        /// Pending record reads. Record answers have no cyclic branch, so an entry always leaves
        /// this list on its first answer or error.
        /// </summary>
        private readonly List<VPInvokationData<byte[], Tuple<ushort, ushort>>> _recordInvokationData = new List<VPInvokationData<byte[], Tuple<ushort, ushort>>>();

        /// <summary>
        /// Pending value reads, visible to subclasses. ReadValuesCyclicAsync reuses the first
        /// cyclic entry it finds, so through this class's methods the list holds at most one cyclic
        /// entry.
        /// </summary>
        protected readonly List<VPInvokationData<IEnumerable<IVPValue>, IEnumerable<IVPValue>>> _readValuesInvokationData = new List<VPInvokationData<IEnumerable<IVPValue>, IEnumerable<IVPValue>>>();

        /// <summary>
        /// Pending delete requests. Their answer carries no data read here, so a successful result
        /// is always true.
        /// </summary>
        private readonly List<VPInvokationData<bool, IEnumerable<IVPValue>>> _deleteValuesInvokationData = new List<VPInvokationData<bool, IEnumerable<IVPValue>>>();

        /// <summary>
        /// Completion for the latest LogInAsync call. Each call replaces it, so an earlier task is
        /// no longer completed by later telegrams.
        /// </summary>
        private TaskCompletionSource<bool> _loginTaskCompletionSource;
        /// <summary>
        /// Stays null until GetDeviceStateAsync is first called, and device-state answers are
        /// ignored while it is null.
        /// </summary>
        private TaskCompletionSource<bool> _deviceStateTaskCompletionSource;

        public VPS7OnlineReactiveController(IVPPcCommunicationInterface pcCommunicationInterface)
        {
            // CommunicationObject stays null until Initialize is called.
            PcCommunicationInterface = pcCommunicationInterface;
        }

        public override void Initialize()
        {
            // The as-cast yields null when the returned object does not implement the extended
            // interface. GetDeviceStateAsync checks for that null.
            CommunicationObject = VPBindingManager.Instance.CommunicationConnector.ConnectAndGetCommands(this) as IVPCommunicationObjectExtended;
        }

        public override void LogOut()
        {
            // Pending Tasks are cancelled and cyclic subjects completed before the lists are
            // emptied, so no caller is left waiting once the logout command is queued.
            CancelObservables();
            ClearInvokationData();

            // The logout goes through the base class queue via AddFunctionCall rather than a
            // direct Execute. Its answer sets DeviceState to Offline in ReceiveTelegram.
            var command = new VPOnlineFunctionCall(EVPJobTypes.Logout);
            command.SetFunctionCall(CommunicationObject.GetCommand(EVPJobTypes.Logout));
            AddFunctionCall(command);
        }

        public override void ComStatusChanged(EVPComStatus status)
        {
            // Only ConnectionLost is handled here, and every other status is ignored.
            if (status != EVPComStatus.ConnectionLost) return;
            //connection lost

            // On connection loss every pending request is failed and removed.
            var exception = LastError as System.Exception ?? new VPOnlineException(this, "ComStatusChanged", "Error");
            FailObservables(exception);
            ClearInvokationData();
            // TrySetException leaves an already completed login or device-state task unchanged.
            // The null checks cover a controller that never started either call.
            _loginTaskCompletionSource?.TrySetException(exception);
            _deviceStateTaskCompletionSource?.TrySetException(exception);
        }

        protected override void NextCommand(VPOnlineFunctionCall item)
        {
        }

        protected override void ProcessRequest(List<VPCommandRequestItem> commandRequestItems)
        {
        }

        /// <summary>
        /// Routes each answer by telegram type, then by job id. It returns true for SZL, record,
        /// value and delete answers even when no entry matched. For logout, login, device state,
        /// server error and any other type it returns false.
        /// </summary>
        protected override bool ReceiveTelegram(EVPJobTypes telegramType, ushort telegramId, IVPAnswer data)
        {
            switch (telegramType)
            {
                case EVPJobTypes.Logout:

                    DeviceState = EVPDeviceStates.Offline;
                    break;

                case EVPJobTypes.Login:

                    // RCClientNotLogin fails the login task, and any other return code counts as
                    // success.
                    if (data.ReturnCode == EVPCommunicationReturnCodes.RCClientNotLogin)
                        _loginTaskCompletionSource.TrySetException(
                            new VPOnlineException(this, "ReceiveTelegram", "Login return code is RCClientNotLogin"));
                    else
                        _loginTaskCompletionSource.TrySetResult(true);

                    break;

                case EVPJobTypes.GetSzlData:
                    // The buffer may be longer than the payload, so only the first DataLength
                    // bytes are passed on. For example, a 240-byte buffer with DataLength 28
                    // yields a 28-byte array.
                    var szlData = (byte[])data.Parameters["Data"].GetValue();
                    var dataLength = (ushort)data.Parameters["DataLength"].GetValue();
                    // ToList takes a copy, so entries can be removed or get a new JobId while the
                    // loop runs.
                    foreach (var invokationData in _szlInvokationData.Where(iData => iData.JobId == telegramId).ToList())
                    {
                        invokationData.SetResult(szlData.Take(dataLength).ToArray());
                        // A one-shot Task entry is removed after its result. A cyclic subject gets
                        // the bytes through OnNext, and HandleCyclicSzlTelegram then resends the
                        // request under a new job id so the next answer matches it again.
                        if (!invokationData.IsCyclic())
                        {
                            _szlInvokationData.Remove(invokationData);
                        }
                        else
                        {
                            HandleCyclicSzlTelegram(invokationData);
                        }
                    }
                    return true;
                case EVPJobTypes.ReadSzlDAxT:
                    var recordData = (byte[])data.Parameters["Data"].GetValue();
                    var recordDataLength = (ushort)data.Parameters["DataLength"].GetValue();
                    foreach (var invokationData in _recordInvokationData.Where(iData => iData.JobId == telegramId).ToList())
                    {
                        invokationData.SetResult(recordData.Take(recordDataLength).ToArray());
                        _recordInvokationData.Remove(invokationData);
                    }
                    return true;
                case EVPJobTypes.GetDeviceState:
                    // Without a pending GetDeviceStateAsync call the answer is dropped.
                    if (_deviceStateTaskCompletionSource == null) break;

                    // The answer data is not read. The outcome depends on the current DeviceState:
                    // Connected, Stop or Offline count as failure, and any other state as success.
                    if (DeviceState == EVPDeviceStates.Connected ||
                        DeviceState == EVPDeviceStates.Stop ||
                        DeviceState == EVPDeviceStates.Offline)
                    {
                        _deviceStateTaskCompletionSource?.TrySetException(LastError as System.Exception ?? new VPOnlineException(this, "ReceiveError", "GetDeviceState"));
                    }
                    else
                    {
                        _deviceStateTaskCompletionSource?.TrySetResult(true);
                    }

                    break;
                case EVPJobTypes.ReadValues:
                    // The same values array is handed to each matching entry.
                    var readValues = (IVPValue[])data.Parameters["Values"].GetValue();
                    foreach (var invokationData in _readValuesInvokationData.Where(iData => iData.JobId == telegramId).ToList())
                    {
                        invokationData.SetResult(readValues);

                        // A cyclic entry stays listed. HandleCyclicReadValuesTelegram does nothing
                        // in this class, so the entry keeps its job id and receives every further
                        // answer carrying that id.
                        if (!invokationData.IsCyclic())
                        {
                            _readValuesInvokationData.Remove(invokationData);
                        }
                        else
                        {
                            HandleCyclicReadValuesTelegram(invokationData);
                        }
                    }
                    return true;
                case EVPJobTypes.DeleteValuesFromList:
                    foreach (var invokationData in _deleteValuesInvokationData.Where(iData => iData.JobId == telegramId).ToList())
                    {
                        // Each matching delete task completes with true and leaves the list.
                        invokationData.SetResult(true);
                        _deleteValuesInvokationData.Remove(invokationData);
                    }
                    return true;
                // An error telegram notifies the optional handler and then tears down the
                // connection. That also fails and clears every pending request.
                case EVPJobTypes.ServerError:
                    CustomError?.OnError();
                    CleanUpConnection();
                    break;
            }

            return false;
        }

        /// <summary>
        /// Resends the SZL request with the stored id and index and replaces JobId with the id of
        /// the new job. Subclasses may override how cyclic SZL reads continue.
        /// </summary>
        protected virtual void HandleCyclicSzlTelegram(VPInvokationData<byte[], Tuple<ushort, ushort>> invokationData)
        {
            invokationData.JobId = CreateGetSzlCommand(invokationData.InvokeParams.Item1, invokationData.InvokeParams.Item2).Execute();
        }
        /// <summary>
        /// Subclass hook that is empty in this class.
        /// </summary>
        protected virtual void HandleCyclicReadValuesTelegram(VPInvokationData<IEnumerable<IVPValue>, IEnumerable<IVPValue>> invokationData)
        {}

        protected override void InvokeError(EVPCommunicationReturnCodes rc, EVPJobTypes jobType)
        {
        }

        /// <summary>
        /// Builds one communication exception carrying the return code and the owning CPU device.
        /// For per-request job types it fails and removes only the entries whose job id matches.
        /// Logout and any unlisted type fail and clear every list.
        /// </summary>
        protected override void ReceiveError(Pelnolia.Communication.Core.Types.VPRecieveTelegramEventArgs args)
        {
            var cpuDevice = GetCpuDeviceOwner();

            VPOnlineException onlineException = new VPOnlineException(this, "ReceiveError", (uint)args.ReturnCode){Device = cpuDevice, Type = EVPErrorTypes.Communication};
            //Login is called async, so we need to find the correct invokation data to set it to ended
            switch (args.JobType)
            {
                case EVPJobTypes.Login:
                    _loginTaskCompletionSource.TrySetException(onlineException);
                    break;
                case EVPJobTypes.GetSzlData:
                    // A cyclic SZL subject is ended by OnError here and dropped, so it is not
                    // resent.
                    foreach (var invokationData in _szlInvokationData.Where(iData => iData.JobId == args.JobId).ToList())
                    {
                        invokationData.SetException(onlineException);
                        _szlInvokationData.Remove(invokationData);
                    }
                    break;
                case EVPJobTypes.ReadSzlDAxT:
                    foreach (var invokationData in _recordInvokationData.Where(iData => iData.JobId == args.JobId).ToList())
                    {
                        invokationData.SetException(onlineException);
                        _recordInvokationData.Remove(invokationData);
                    }
                    break;
                case EVPJobTypes.ReadValues:
                    foreach (var invokationData in _readValuesInvokationData.Where(iData => iData.JobId == args.JobId).ToList())
                    {
                        invokationData.SetException(onlineException);
                        _readValuesInvokationData.Remove(invokationData);
                    }
                    break;
                case EVPJobTypes.DeleteValuesFromList:
                    foreach (var invokationData in _deleteValuesInvokationData.Where(iData => iData.JobId == args.JobId).ToList())
                    {
                        invokationData.SetException(onlineException);
                        _deleteValuesInvokationData.Remove(invokationData);
                    }
                    break;
                case EVPJobTypes.Logout:
                    FailObservables(onlineException);
                    ClearInvokationData();
                    break;
                case EVPJobTypes.GetDeviceState:
                    // The null-conditional covers an error for a device-state job that this
                    // controller never started through GetDeviceStateAsync.
                    _deviceStateTaskCompletionSource?.TrySetException(onlineException);
                    break;
                default:
                    FailObservables(onlineException);
                    ClearInvokationData();
                    break;
            }
        }

        public Task<bool> LogInAsync()
        {
            // The completion source is created before LogIn runs, so an answer or error raised
            // during that call already finds it. The task ends on the Login answer, a Login error,
            // cleanup or connection loss.
            _loginTaskCompletionSource = new TaskCompletionSource<bool>();
            LogIn();
            return _loginTaskCompletionSource.Task;
        }

        public Task<bool> GetDeviceStateAsync()
        {
            // Without a communication object the task fails at once with the last error or a
            // generic exception. Otherwise ReceiveTelegram decides the result when the answer
            // arrives.
            _deviceStateTaskCompletionSource = new TaskCompletionSource<bool>();

            if (CommunicationObject == null)
            {
                _deviceStateTaskCompletionSource?.TrySetException(LastError as System.Exception ?? new VPOnlineException(this, "ReceiveError", "GetDeviceState"));
            }
            else
            {
                // The job id from Execute is not kept, because device-state answers are matched by
                // telegram type alone.
                CommunicationObject.GetCommand(EVPJobTypes.GetDeviceState).Execute();
            }

            return _deviceStateTaskCompletionSource.Task;
        }

        /// <summary>
        /// Pending requests are failed and dropped before the base class tears down the link.
        /// </summary>
        protected override void CleanUpConnection()
        {
            // Unlike ComStatusChanged, the fallback exception here is a
            // VPOnlineDisconnectedException.
            var exception = LastError as System.Exception ?? new VPOnlineDisconnectedException(this, nameof(CleanUpConnection));
            FailObservables(exception);
            ClearInvokationData();
            _loginTaskCompletionSource?.TrySetException(exception);
            _deviceStateTaskCompletionSource?.TrySetException(exception);
            base.CleanUpConnection();
        }

        public Task<byte[]> ReadSzlAsync(ushort szlId, ushort szlIdx)
        {
            var taskCompletion = new TaskCompletionSource<byte[]>();

            // When disconnected, the returned task is already faulted and nothing is sent or
            // listed.
            if (!IsConnected)
            {
                taskCompletion.SetException(new VPOnlineDisconnectedException(this, nameof(ReadSzlAsync)));
                return taskCompletion.Task;
            }

            // Execute returns the job id that ReceiveTelegram and ReceiveError match against.
            // InvokeParams keeps the id and index for a possible resend.
            _szlInvokationData.Add(new VPInvokationDataTask<byte[], Tuple<ushort, ushort>>
            {
                JobId = CreateGetSzlCommand(szlId, szlIdx).Execute(),
                InvokeParams = Tuple.Create(szlId, szlIdx),
                TaskCompletion = taskCompletion
            });
            return taskCompletion.Task;
        }

        public Task<byte[]> ReadRecordAsync(ushort recordNumber, ushort recordAddress)
        {
            var taskCompletion = new TaskCompletionSource<byte[]>();

            if (!IsConnected)
            {
                taskCompletion.SetException(new VPOnlineDisconnectedException(this, nameof(ReadRecordAsync)));
                return taskCompletion.Task;
            }

            _recordInvokationData.Add(new VPInvokationDataTask<byte[], Tuple<ushort, ushort>>
            {
                JobId = CreateGetRecordCommand(recordNumber, recordAddress, ConnectedPduSize).Execute(),
                InvokeParams = Tuple.Create(recordNumber, recordAddress),
                TaskCompletion = taskCompletion
            });
            return taskCompletion.Task;
        }

        /// <summary>
        /// Returns a hot Rx subject that gets one byte array per answer, and the request is resent
        /// after each answer. Subscribers see only answers after they subscribe. The stream ends on
        /// error, cleanup or connection loss, and completes on logout.
        /// </summary>
        public IObservable<byte[]> ReadSzlCyclicAsync(
            ushort szlId, ushort szlIdx)
        {
            var observable = new System.Reactive.Subjects.Subject<byte[]>();

            if (!IsConnected)
            {
                // Rx subjects pass a stored error to later subscribers, so a caller that
                // subscribes after this still receives the disconnection error.
                observable.OnError(new VPOnlineDisconnectedException(this, nameof(ReadSzlCyclicAsync)));
                return observable.AsObservable();
            }

            _szlInvokationData.Add(new VPInvokationDataObservable<byte[], Tuple<ushort, ushort>>
            {
                JobId = CreateGetSzlCommand(szlId, szlIdx).Execute(),
                InvokeParams = Tuple.Create(szlId, szlIdx),
                Subject = observable
            });
            return observable.AsObservable();
        }

        public Task<IEnumerable<IVPValue>> ReadValuesAsync(IEnumerable<IVPValue> values)
        {
            var taskCompletion = new TaskCompletionSource<IEnumerable<IVPValue>>();

            if (!IsConnected)
            {
                taskCompletion.SetException(new VPOnlineDisconnectedException(this, nameof(ReadValuesAsync)));
                return taskCompletion.Task;
            }

            // No InvokeParams are stored, since a one-shot value read is never resent by this
            // class.
            _readValuesInvokationData.Add(new VPInvokationDataTask<IEnumerable<IVPValue>, IEnumerable<IVPValue>>
            {
                JobId = CreateReadValuesCommand(values, false).Execute(),
                TaskCompletion = taskCompletion
            });

            return taskCompletion.Task;
        }

        public IObservable<IEnumerable<IVPValue>> ReadValuesCyclicAsync(IEnumerable<IVPValue> values)
        {
            // A second cyclic call reuses the first cyclic entry found. It sends the new value
            // list with the cyclic flag and points the entry at the new job id, so all callers
            // share one subject.
            var existingObservable =
                _readValuesInvokationData.FirstOrDefault(invokeData => invokeData.IsCyclic());
            if (existingObservable != null)
            {
                // When disconnected, the existing subject is failed, removed and returned without
                // sending, so the next call after a reconnect starts a new one.
                if (!IsConnected)
                {
                    existingObservable.SetException(
                        new VPOnlineDisconnectedException(this, nameof(ReadValuesCyclicAsync)));
                    _readValuesInvokationData.Remove(existingObservable);
                    return existingObservable.AsObservable();
                }
                existingObservable.JobId = CreateReadValuesCommand(values, true).Execute();
                return existingObservable.AsObservable();
            }
            var observable = new System.Reactive.Subjects.Subject<IEnumerable<IVPValue>>();

            if (!IsConnected)
            {
                observable.OnError(new VPOnlineDisconnectedException(this, nameof(ReadValuesCyclicAsync)));
                return observable.AsObservable();
            }

            _readValuesInvokationData.Add(new VPInvokationDataObservable<IEnumerable<IVPValue>, IEnumerable<IVPValue>>
            {
                JobId = CreateReadValuesCommand(values, true).Execute(),
                Subject = observable
            });

            return observable.AsObservable();
        }

        public Task<bool> DeleteCyclicReadValuesAsync(IEnumerable<IVPValue> values)
        {
            // Sends a delete-from-list command for the given values. The cyclic subject in the
            // value-read list is left untouched here.
            var taskCompletion = new TaskCompletionSource<bool>();

            if (!IsConnected)
            {
                taskCompletion.SetException(new VPOnlineDisconnectedException(this, nameof(DeleteCyclicReadValuesAsync)));
                return taskCompletion.Task;
            }

            _deleteValuesInvokationData.Add(new VPInvokationDataTask<bool, IEnumerable<IVPValue>>
            {
                JobId = CreateDeleteValuesCommand(values).Execute(),
                TaskCompletion = taskCompletion
            });
            return taskCompletion.Task;
        }

        protected IVPCommand CreateDeleteValuesCommand(IEnumerable<IVPValue> values)
        {
            // ToArray enumerates the values once, so a lazy sequence is evaluated at this point. A
            // null argument makes LINQ throw ArgumentNullException.
            return CommunicationObject.CreateDeleteValuesFromList(values.ToArray());
        }

        protected IVPCommand CreateReadValuesCommand(IEnumerable<IVPValue> values, bool cyclicRead)
        {
            // The cyclic flag is forwarded to the read-values command as is.
            return CommunicationObject.CreateReadValues(values.ToArray(), cyclicRead);
        }

        /// <summary>
        /// Returns a fresh command with SzlId and SzlIndex set. The caller runs Execute to send it
        /// and obtain the job id.
        /// </summary>
        protected IVPCommand CreateGetSzlCommand(ushort szlId, ushort szlIdx)
        {
            var innerCommand = CommunicationObject.GetCommand(EVPJobTypes.GetSzlData);
            CommunicationObject.SetParameter(innerCommand, "SzlId", szlId);
            CommunicationObject.SetParameter(innerCommand, "SzlIndex", szlIdx);

            return innerCommand;
        }

        /// <summary>
        /// Returns a fresh record command with RecordNr, RecordAddress and PduSize set, ready for
        /// Execute.
        /// </summary>
        protected IVPCommand CreateGetRecordCommand(ushort recordNumber, ushort recordAddress, ushort pduSize)
        {
            var innerCommand = CommunicationObject.GetCommand(EVPJobTypes.ReadSzlDAxT);
            CommunicationObject.SetParameter(innerCommand, "RecordNr", recordNumber);
            CommunicationObject.SetParameter(innerCommand, "RecordAddress", recordAddress);
            CommunicationObject.SetParameter(innerCommand, "PduSize", pduSize);

            return innerCommand;
        }

        private void CancelObservables()
        {
            // Tasks become cancelled and subjects complete normally. The lists are not emptied
            // here, so callers clear them afterwards.
            _szlInvokationData.ForEach(iData =>
            {
                iData.SetCancelled();
            });
            _recordInvokationData.ForEach(iData =>
            {
                iData.SetCancelled();
            });
            _readValuesInvokationData.ForEach(iData =>
            {
                iData.SetCancelled();
            });
            _deleteValuesInvokationData.ForEach(iData =>
            {
                iData.SetCancelled();
            });
        }

        private void FailObservables(System.Exception exception)
        {
            // The same exception goes to every entry in all four lists, and subjects end in error.
            // The lists are cleared afterwards by the callers.
            _szlInvokationData.ForEach(iData =>
            {
                iData.SetException(exception);
            });
            _recordInvokationData.ForEach(iData =>
            {
                iData.SetException(exception);
            });
            _readValuesInvokationData.ForEach(iData =>
            {
                iData.SetException(exception);
            });
            _deleteValuesInvokationData.ForEach(iData =>
            {
                iData.SetException(exception);
            });
        }

        private void ClearInvokationData()
        {
            _szlInvokationData.Clear();
            _recordInvokationData.Clear();
            _readValuesInvokationData.Clear();
            _deleteValuesInvokationData.Clear();
        }

        /// <summary>
        /// Hides whether a request ends with one Task result or streams through a Subject, so the
        /// telegram handlers treat both alike. JobId links the entry to its answer, and
        /// InvokeParams keeps request arguments for resending.
        /// </summary>
        protected abstract class VPInvokationData<TResult, TParam>
        {
            public abstract bool IsCyclic();
            public abstract void SetResult(TResult result);
            public abstract void SetException(System.Exception ex);
            public abstract void SetCancelled();
            public abstract IObservable<TResult> AsObservable();

            public int JobId { get; set; }
            public TParam InvokeParams { get; set; }
        }

        protected class VPInvokationDataTask<TResult, TParam> : VPInvokationData<TResult, TParam>
        {
            /// <summary>
            /// The setter is public and the getter private, so only the entry itself completes the
            /// task.
            /// </summary>
            public TaskCompletionSource<TResult> TaskCompletion { private get; set; }

            public override bool IsCyclic()
            {
                return false;
            }
            public override void SetResult(TResult result)
            {
                TaskCompletion.TrySetResult(result);
            }
            public override void SetException(System.Exception ex)
            {
                TaskCompletion.TrySetException(ex);
            }
            public override void SetCancelled()
            {
                TaskCompletion.SetCanceled();
            }
            public override IObservable<TResult> AsObservable()
            {
                // A one-shot entry has no stream, so it returns null.
                return null;
            }
        }

        protected class VPInvokationDataObservable<TResult, TParam> : VPInvokationData<TResult, TParam>
        {
            public System.Reactive.Subjects.Subject<TResult> Subject { private get; set; }

            public override bool IsCyclic()
            {
                return true;
            }
            public override void SetResult(TResult result)
            {
                Subject.OnNext(result);
            }
            public override void SetException(System.Exception ex)
            {
                Subject.OnError(ex);
            }
            public override void SetCancelled()
            {
                // Cancellation maps to OnCompleted, so subscribers see a normal end rather than an
                // error.
                Subject.OnCompleted();
            }
            public override IObservable<TResult> AsObservable()
            {
                // AsObservable hides the subject, so callers can subscribe but cannot push values
                // into it.
                return Subject.AsObservable();
            }
        }
    }
}
