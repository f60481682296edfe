/*
 * Handles the master's notification callbacks, the connect and disconnect lifecycle, and
 * performance timing data. The callbacks OnNotification and OnRasNotification only queue a
 * TimerNotification under _lockUpdateOnTimer. The queued entries are handled later in the
 * UpdateOnTimer context by the matching FromTimer methods, which log through LogNotification,
 * update the bus flags and the cache, and forward to subscribers through SendGenericNotification.
 * Connect calls DoConnect, which releases any old master and then runs ConfigureMaster to build a
 * replay, local or remote master and start the job thread; Disconnect reverses this after waiting
 * for running notification handlers. Timings gathered by OnPerfNotification are summarized into
 * rows when measuring is turned off or on disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EcEniEngine;
using EcMasterDotNet;

namespace EcCore
{
    public partial class EcMasterUnit : IDisposable, IMasterNotifier
    {
        /// <summary>
        /// Only the first matching branch runs, so each code updates at most one set of flags. A
        /// state change returns right after reporting. Any code not matched below falls through to
        /// the last branch, which writes each errMsgs entry as a debug message; a null or empty
        /// array produces nothing.
        /// </summary>
        private void LogNotification(DN_NotifyCode code, object data, string[] errMsgs)
        {
            if (code == DN_NotifyCode.EC_E_NOTIFY_STATECHANGED)
            {
                var val = (DN_EC_T_STATECHANGE)data;
                AppInstance.Notify(
                    EcCoreCode.EInfMasterStateChanged, 
                    EcMasterTypeConverter.ConvertState(val.oldState),
                    EcMasterTypeConverter.ConvertState(val.newState));
                return;
            }

            // A SLAVE_INIT_FAULT carries a status descriptor, and its dwResultCode chooses the
            // branch. A zero result is treated as a clean scan: both bus flags are cleared and the
            // scanned slave count is reported.
            if (code == DN_NotifyCode.EC_E_NOTIFY_SLAVE_INIT_FAULT &&
                ((DN_EC_T_SB_STATUS_NTFY_DESC)data).dwResultCode == 0)
            {
                IsBusMisMatch = false;
                IsLineCrossed = false;
                var val = (DN_EC_T_SB_STATUS_NTFY_DESC)data;
                AppInstance.Notify(EcCoreCode.EInfScannedBus, val.dwSlaveCount);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_SLAVE_INIT_FAULT &&
                     ((DN_EC_T_SB_STATUS_NTFY_DESC)data).dwResultCode == 0x9811001Eu)
            {
                // The mismatch warning is raised only when the flag goes from false to true, so
                // repeated mismatch results do not repeat it. The flag is cleared again by a
                // zero-result scan, a successful topology change or Connect.
                if (!IsBusMisMatch)
                {
                    AppInstance.Notify(EcCoreCode.EWrnBusMismatch);
                }
                IsBusMisMatch = true;
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_SLAVE_INIT_FAULT &&
                     ((DN_EC_T_SB_STATUS_NTFY_DESC) data).dwResultCode == 0x9811017Bu)
            {
                // Nothing to do
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_DETECTED_CHANGE_OF_TOPOLOGY)
            {
                // Only the flag is set here, with no message; a later zero-result scan or a
                // successful TOPOLOGY_CHANGE_DONE clears it.
                IsLineCrossed = true;
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_SLAVE_HAS_UNEXPECTED_STATE)
            {
                var val = (DN_EC_T_SLAVE_UNEXPECTED_STATE_DESC)data;
                var curState = EcMasterTypeConverter.ConvertState(val.curState);
                var expState = EcMasterTypeConverter.ConvertState(val.expState);
                // The slave name is converted from the master's raw achName field before it is
                // reported together with the current and expected states.
                AppInstance.Notify(EcCoreCode.EWrnSlaveHasUnexpectedState, ConvertMasterString(val.SlaveProp.achName, false), curState, expState);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_NOT_ALL_SLAVES_OP)
            {
                AppInstance.Notify(EcCoreCode.EErrNotAllSlavesAreInOp);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_ALL_SLAVES_OP)
            {
                AppInstance.Notify(EcCoreCode.EInfAllSlavesAreInOp);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_ETH_LINK_CONNECTED)
            {
                IsLinkConnected = true;
                AppInstance.Notify(EcCoreCode.EInfEthernetCableConnected);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_ETH_LINK_DISCONNECTED)
            {
                IsLinkConnected = false;
                AppInstance.Notify(EcCoreCode.EErrEthernetCableNotConnected);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_SLAVE_PRESENCE)
            {
                var val = (DN_EC_T_SLAVE_PRESENCE_NTFY_DESC)data;
                // Only bPresent equal to 1 counts as added; any other value, including 0, is
                // reported as removed, with the station address.
                AppInstance.Notify(
                    val.bPresent == 1 ? EcCoreCode.EInfSlaveAdded : EcCoreCode.EInfSlaveRemoved,
                    val.wStationAddress);
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_TOPOLOGY_CHANGE_DONE)
            {
                // The payload is unboxed as uint and viewed as an ECError. A value of 0 means the
                // change succeeded, which clears both bus flags; any other value is reported with
                // its text and code.
                var error = (ECError)(uint)data;
                if (error == 0)
                {
                    IsBusMisMatch = false;
                    IsLineCrossed = false;
                    AppInstance.Notify(EcCoreCode.EInfChangedTopology);
                }
                else
                {
                    AppInstance.Notify(EcCoreCode.EErrChangingTopologyFailed, GetErrorText(error), error);
                }
            }
            else if (code == DN_NotifyCode.EC_E_NOTIFY_BUSMISMATCH)
            {
                var val = (DN_EC_T_SB_MISMATCH_DESC)data;
                // This is logged only as debug text comparing the bus device identity with the
                // configured one; it does not set IsBusMisMatch, which is set through
                // SLAVE_INIT_FAULT or EnumerateBus.
                AppInstance.Notify(EcCoreCode.EDebug, $"BusMismatch: wPrevFixedAddress={val.wPrevFixedAddress}, wPrevAIncAddress=0x{val.wPrevAIncAddress:X4}, wPrevPort={val.wPrevPort}, Bus=0x{val.dwBusVendorId:X}/0x{val.dwBusProdCode:X}/0x{val.dwBusRevisionNo:X}, Cfg=0x{val.dwCfgVendorId:X}/0x{val.dwCfgProdCode:X}/0x{val.dwCfgRevisionNo:X}");
            }
            else if (errMsgs != null && errMsgs.Length > 0)
            {
                // Default
                foreach (var msg in errMsgs)
                {
                    AppInstance.Notify(EcCoreCode.EDebug, msg);
                }
            }
        }

        /// <summary>
        /// _eoeState holds 0 for not installed, 1 for installed and -1 for a failed install.
        /// Installing is tried only from 0 and only when the property is enabled, so repeated calls
        /// after success do nothing. EoeUninstallEndpoint resets the state only from 1, so a failed
        /// install is not retried here.
        /// </summary>
        private void EoeInstallEndpoint()
        {
            if (_eoeState == 0 && Properties.EoeUseEndPointDriver)
            {
                var ret = EcMaster.EoeInstallEndpoint(true, null, Properties.EoeConnectionName);
                if (ret == ECError.EC_NOERROR)
                {
                    _eoeState = 1;
                }
                else
                {
                    AppInstance.Notify(EcCoreCode.EDebug,
                        $"EoeInstallEndpoint() failed: {EcMaster.GetErrorText(ret)} (ErrCode: 0x{ret:X})");
                    _eoeState = -1;
                }
            }
        }

        /// <summary>
        /// Uninstalls only an endpoint that was installed. ReleaseMaster calls this before
        /// unregistering the client and deinitializing the master.
        /// </summary>
        private void EoeUninstallEndpoint()
        {
            if (_eoeState == 1)
            {
                EcMaster.EoeUninstallEndpoint();
                _eoeState = 0;
            }
        }

        /**
         * Master Notification Callback
         */
        public void OnNotification(DN_NotifyType type, DN_NotifyCode code, object data, string[] errMsgs)
        {
            // Only queues the notification and returns; all handling happens in
            // OnNotificationFromTimer.
            ScheduleIntoUpdateOnTimer(TimerNotificationType.ENotification, type, code, data, errMsgs);
        }

        /// <summary>
        /// Logging runs first, then the optional snapshot, then handling for the specific code.
        /// Cases that return skip the generic forwarding at the end; cases that break also forward
        /// the notification with its mapped type.
        /// </summary>
        public void OnNotificationFromTimer(DN_NotifyType type, DN_NotifyCode code, object data, string[] errMsgs)
        {
            LogNotification(code, data, errMsgs);
            // A snapshot is taken only if automatic mode is on, a semicolon-separated list is
            // configured, this master is not replaying a capture file, and the code has a name in
            // NotificationMap. For example, with the list "A;B" and a mapped name "B", one
            // snapshot is taken. The comparison is exact, and the loop stops at the first match,
            // so duplicate list entries still trigger once.
            if (EnableAutomaticMode && !string.IsNullOrEmpty(EcDefaultSettings.CaptureFileAutomaticNotifications) && !IsCaptureFileMaster() &&
                EcCaptureFile.NotificationMap.ContainsKey(code))
            {
                var notificationsToCapture =
                    EcDefaultSettings.CaptureFileAutomaticNotifications.Split(new[] { ';' });
                foreach (var entry in notificationsToCapture)
                {
                    if (entry.Equals(EcCaptureFile.NotificationMap[code]))
                    {
                        TriggerSaveSnapshot();
                        break;
                    }
                }
            }

            switch (code)
            {
                case DN_NotifyCode.EC_E_NOTIFY_STATECHANGED:
                    {
                        var dnState = (DN_EC_T_STATECHANGE) data;
                        var state = EcMasterTypeConverter.ConvertState(dnState.newState);

                        // The cache is updated before subscribers hear of the change, so handlers
                        // that read the cached master state see the new value.
                        _cache.Update(this, SyncCache.ESetType.EMasterState, state);
                        SendGenericNotification(NotificationCode.EMasterStateChanged, state, errMsgs);

                        // The EoE endpoint is installed once the state is Op or any state ordered
                        // after it in the enum.
                        if (state >= EcEtherCatState.EOp)
                        {
                            EoeInstallEndpoint();
                        }
                        return;
                    }
                case DN_NotifyCode.EC_E_NOTIFY_SLAVE_HAS_UNEXPECTED_STATE:
                case DN_NotifyCode.EC_E_NOTIFY_ALL_SLAVES_OP:
                    {
                        // Both codes refresh the cached slave states, then break so the
                        // notification is also forwarded generically.
                        UpdateSlaveStatesCache();
                        break;
                    }
                case DN_NotifyCode.EC_E_NOTIFY_TOPOLOGY_CHANGE_DONE:
                    {
                        SendGenericNotification(NotificationCode.EBusTopologyChanged, null, null);
                        break;
                    }
                case DN_NotifyCode.EC_E_NOTIFY_ECAT_DEVICE_ERROR:
                    {
                        // A null payload is treated as cookie 1. Cookie 1 means try to recover by
                        // re-registering the client; any other value only marks the client as
                        // unregistered.
                        uint cookie = (uint?)data ?? 1;

                        // When IsMasterVersionSmaller reports true for the given version, the
                        // device error is reported straight away as a lost connection, with no
                        // retry.
                        if (IsMasterVersionSmaller("02.06.01.05", false))
                        {
                            _clientRegistered = false;
                            SendGenericNotification(NotificationCode.EConnectionLost, DN_NotifyCode.EC_E_NOTIFY_ECAT_DEVICE_ERROR, errMsgs);
                            return;
                        }
                        if (cookie == 1)
                        {
                            Thread.Sleep(500);      // First give the driver some time to recover from the error
                                                    // NOTE: Sometimes, SYS is stopped, too => this cannot be avoided

                            // Try to register client
                            var ret = ECError.EC_NOERROR;
                            // Up to 20 attempts, with a 300 ms pause after each failure. In the
                            // worst case, after the first 500 ms pause, this blocks the timer
                            // context for 500 + 20 × 300 = 6500 ms plus the time of the calls.
                            for (var i = 0; i < 20; ++i)
                            {
                                ret = RegisterClient();
                                if (ret == ECError.EC_NOERROR)
                                {
                                    break;
                                }
                                Thread.Sleep(300);  // Give the driver again some time
                            }
                            // A failure is only logged. The topology-changed notification below is
                            // sent either way, so clients re-read the bus.
                            if (ret != ECError.EC_NOERROR)
                            {
                                AppInstance.Notify(EcCoreCode.EDebug,
                                    $"RegisterClient() failed: {EcMaster.GetErrorText(ret)} (ErrCode: 0x{ret:X})");
                            }

                            // Notify the client that the somewhat changed
                            SendGenericNotification(NotificationCode.EBusTopologyChanged, null, null);
                        }
                        else
                        {
                            _clientRegistered = false;
                        }
                        return;
                    }
                case DN_NotifyCode.EC_E_NOTIFY_MBOXRCV:
                    {
                        // A payload of any other type skips both inner branches and falls through
                        // to generic forwarding.
                        if (data is DN_EC_T_MBOXRCV mbox)
                        {
                            if (mbox.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_COE_EMERGENCY &&
                                mbox.MbxData is DN_EC_T_COE_EMERGENCY obj)
                            {
                                // A CoE emergency is copied field by field into a
                                // CoeEmergencyError and delivered as ECoeEmergencyError. Because
                                // of the return, it is not also forwarded generically.
                                var coeEmergency = new CoeEmergencyError();

                                coeEmergency.ErrorCode = obj.wErrorCode;
                                coeEmergency.ErrorRegister = obj.byErrorRegister;
                                coeEmergency.Data = obj.abyData;
                                coeEmergency.StationAddress = obj.wStationAddress;

                                SendGenericNotification(NotificationCode.ECoeEmergencyError, coeEmergency, errMsgs);
                                return;
                            }
                            else if ((mbox.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_FOE_DOWNLOAD ||
                                      mbox.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_FOE_UPLOAD) &&
                                     mbox.MbxData is DN_EC_T_MBX_DATA_FOE foe &&
                                     _curProgressBar != null && _curMbx != IntPtr.Zero)
                            {
                                // Progress in percent, for example 512 of 2048 bytes gives 25; the
                                // multiplication comes before the division so integer division
                                // does not truncate to 0, in 64 bits so large files do not
                                // overflow. A file size of 0 gives 0.
                                var percentage = foe.dwFileSize == 0 ? 0 : (ulong)foe.dwTransferredBytes * 100 / foe.dwFileSize;
                                // Progress is handled only while a progress bar and a mailbox
                                // handle are both set. If Set returns false, the transfer
                                // identified by _curMbx is aborted.
                                if (!_curProgressBar.Set((int)percentage))
                                {
                                    EcMaster.MbxTferAbort(_curMbx);
                                }
                                return;
                            }
                        }
                        break;
                    }
            }

            // Remaining codes are forwarded with the notify type mapped to a generic code, and the
            // code itself is passed as the data.
            SendGenericNotification(MapNotificationType(type), code, errMsgs);
        }

        /// <summary>
        /// Reads the whole cache snapshot and lets it refresh its slave states through this unit.
        /// The snapshot is written back only when UpdateSlaveStates reports a change.
        /// </summary>
        public void UpdateSlaveStatesCache()
        {
            var snapshot = (Cache)_cache.Get(SyncCache.EGetType.ECache);
            if (snapshot.UpdateSlaveStates(this))
            {
                _cache.Update(this, SyncCache.ESetType.EUpdateSlaveStates, snapshot);
            }
        }

        /**
        * RAS Notification Callback
        */
        public void OnRasNotification(DN_NotifyType type, DN_RasNotifyCode code, object data, string[] errMsgs)
        {
            // Like OnNotification, this only queues the RAS notification for
            // OnRasNotificationFromTimer.
            ScheduleIntoUpdateOnTimer(TimerNotificationType.ERasNotification, type, code, data, errMsgs);
        }

        /// <summary>
        /// Only the four server-connection causes listed below count as a lost connection. Other
        /// causes and other RAS codes are forwarded generically.
        /// </summary>
        public void OnRasNotificationFromTimer(DN_NotifyType type, DN_RasNotifyCode code, object data, string[] errMsgs)
        {
            if (code == DN_RasNotifyCode.EC_E_NOTIFY_CLIENT_RAS_SRVCONNSTATUS)
            {
                var result = (ECError)((DN_ATEMRAS_T_CONNOTIFYDESC)data).dwCause;
                if (result == ECError.EMRAS_SERVERSTOPPED ||
                    result == ECError.EMRAS_INVALIDVERSION ||
                    result == ECError.EMRAS_WDEXPIRED ||
                    result == ECError.EMRAS_INVALIDDATARECEIVED)
                {
                    // The loss is reported at most once. The state moves to disconnecting, and
                    // ReportedConnectionLost, which only Connect resets, blocks a second
                    // EConnectionLost.
                    if (State != EcMasterUnitState.EDisconnecting && State != EcMasterUnitState.EDisconnected)
                    {
                        State = EcMasterUnitState.EDisconnecting;
                        if (!ReportedConnectionLost)
                        {
                            ReportedConnectionLost = true;
                            _clientRegistered = false;
                            SendGenericNotification(NotificationCode.EConnectionLost, result, errMsgs);
                        }
                    }
                    return;
                }
            }
            SendGenericNotification(MapNotificationType(type), code, errMsgs);
        }

        /**
         * More detailed master error notification
         */
        public void OnErrNotification(ECError error, string functionName)
        {
            // An OEM key mismatch is handled like a lost RAS connection, except that
            // _clientRegistered is left as it is. Every other error is reported as a generic
            // master error with its numeric code, its text and the function name.
            if (error == ECError.EC_OEM_KEY_MISMATCH)
            {
                if (State != EcMasterUnitState.EDisconnecting && State != EcMasterUnitState.EDisconnected)
                {
                    State = EcMasterUnitState.EDisconnecting;
                    if (!ReportedConnectionLost)
                    {
                        ReportedConnectionLost = true;
                        SendGenericNotification(NotificationCode.EConnectionLost, null, null);
                    }
                    AppInstance.Notify(EcCoreCode.EDebug, $"Master: {EcMaster.GetErrorText(error)} (ErrCode: 0x{error:X})");
                }
                return;
            }
            AppInstance.Notify(EcCoreCode.EErrGenericMasterError, (uint) error, GetErrorText(error), functionName);
        }

        private void SendGenericNotification(NotificationCode code, object data, string[] msgs = null)
        {
            // While Disconnect is preparing to release the master, every notification is dropped,
            // including ones already waiting in the timer queue.
            if (_prepareMasterForShutdown)
            {
                return;
            }

            var arg = new GenericNotificationEventArgs
            {
                Code = code,
                Data = data,
                Msgs = msgs,
            };

            // With subscribers attached, connection-lost is delivered without touching the
            // in-progress counter, so Disconnect's wait does not include it. All other codes are
            // counted while their handlers run.
            if (GenericNotificationEvent != null && code == NotificationCode.EConnectionLost)
            {
                GenericNotificationEvent(this, arg);
                return;
            }

            // Disconnect polls this counter so it can wait until running handlers finish before
            // the master is released.
            Interlocked.Increment(ref _notificationInProgressCounter);
            GenericNotificationEvent?.Invoke(this, arg);
            Interlocked.Decrement(ref _notificationInProgressCounter);
        }

        /// <summary>
        /// STATUS shares the warning code with WARN. Any value not listed maps to EMasterUnknown.
        /// </summary>
        protected NotificationCode MapNotificationType(DN_NotifyType type)
        {
            switch (type)
            {
                case DN_NotifyType.EC_NOTIFYTYPE_INFO:
                    return NotificationCode.EMasterInfo;
                case DN_NotifyType.EC_NOTIFYTYPE_ERROR:
                    return NotificationCode.EMasterError;
                case DN_NotifyType.EC_NOTIFYTYPE_WARN:
                    return NotificationCode.EMasterWarn;
                case DN_NotifyType.EC_NOTIFYTYPE_STATUS:
                    return NotificationCode.EMasterWarn;
                default:
                    return NotificationCode.EMasterUnknown;
            }
        }

        /// <summary>
        /// The revision entry is set up to be read during the scan first. An EEPROM read error here
        /// is not fatal; it only marks the scan as done without revisions. Any other error stores
        /// the last error and stops before scanning.
        /// </summary>
        public bool EnumerateBus()
        {
            ClearLastError();
            IsScanWithoutRevision = false;
            var ret = EcMaster.SetBusCnfReadProp(
                DN_EC_T_eEEPENTRY.EC_T_EEPENTRY_REVISION,
                PatchTimeout(EcDefaultSettings.MasterUnitScanBusTimeout));

            if (ret == ECError.EC_EEPROMREADERROR)
            {
                IsScanWithoutRevision = true;
            }
            else if (ret != ECError.EC_NOERROR)
            {
                SetLastError(ret);
                return false;
            }

            ret = EcMaster.ScanBus(PatchTimeout(EcDefaultSettings.MasterUnitScanBusTimeout));
            Thread.Sleep(100);
            var success = ret == ECError.EC_NOERROR;
            // A crossed line or a bus-config mismatch still counts as a successful scan, with the
            // matching flag set, so the caller can go on and show the mismatch.
            if (ret == ECError.EC_LINE_CROSSED)
            {
                IsLineCrossed = true;
                success = true;
            }
            else if (ret == ECError.EC_BUSCONFIG_MISMATCH)
            {
                IsBusMisMatch = true;
                success = true;
            }
            SendGenericNotification(NotificationCode.EBusScanFinished, success, null);
            // The state becomes scanned even when the scan failed; the returned bool and the
            // EBusScanFinished data carry the result.
            State = EcMasterUnitState.EConnectedAndBusScanned;
            return success;
        }

        /// <summary>
        /// Connect resets the last error, the cache and all three bus flags. It checks for cancel
        /// once before connecting and again after the cache is filled. A cancel at the second point
        /// is undone through Disconnect.
        /// </summary>
        public bool Connect()
        {
            ClearLastError();
            ClearCache();
            IsBusMisMatch = false;
            IsLineCrossed = false;
            IsLinkConnected = false;
            if (EcProgressBar.WasCancelPressed())
            {
                return false;
            }
            ReportedConnectionLost = false;
            if (DoConnect())
            {
                // The timer starts at once with a period of half WorkerSleepTimeMs; for example,
                // 100 gives 50 ms. It drives UpdateOnTimer, which handles the queued callbacks, so
                // it must exist before notifications can reach subscribers.
                _timer = new Timer(UpdateOnTimer, null, 0, WorkerSleepTimeMs / 2);
                SendGenericNotification(NotificationCode.EConnected, true, null);
                InitCache();
                if (EcProgressBar.WasCancelPressed())
                {
                    Disconnect();
                    return false;
                }
                if (IsRemoteMaster())
                {
                    var versionInfo = (string)_cache.Get(SyncCache.EGetType.EMasterVersion);
                    if (!string.IsNullOrEmpty(versionInfo))
                    {
                        AppInstance.Notify(EcCoreCode.EDebug, $"Remote Master: V{versionInfo}");
                    }
                }
                // The link is taken as connected after a successful connect. Later ETH_LINK
                // notifications update the flag.
                IsLinkConnected = true;
                State = EcMasterUnitState.EConnected;
                return true;
            }

            // A failed connect still tells subscribers, with false as the data.
            SendGenericNotification(NotificationCode.EConnected, false, null);
            IsLinkConnected = false;
            State = EcMasterUnitState.EDisconnected;
            return false;
        }
        /// <summary>
        /// Any existing master and its job thread are released first, so reconnecting never leaves
        /// the old instance running next to the new one.
        /// </summary>
        protected bool DoConnect()
        {
            ReleaseMaster();
            return ConfigureMaster();
        }

        /// <summary>
        /// Disconnect runs in order: it sets the state and sends EDisconnected while sending is
        /// still allowed, then blocks further notifications, waits for running handlers, disposes
        /// the timer and releases the master. It then allows notifications again so that the
        /// performance summary is still delivered.
        /// </summary>
        public void Disconnect()
        {
            State = EcMasterUnitState.EDisconnected;
            IsLinkConnected = false;
            SendGenericNotification(NotificationCode.EDisconnected, null, null);

            // Ensure all notifications that should have been sent are sent now and not after detached from the controller
            // (after the managed memory has been lost)
            _prepareMasterForShutdown = true;
            // The wait is bounded to 20 polls of 300 ms, about 6 s; after that, disconnecting
            // continues even if handlers are still running.
            var count = 20;
            while (Interlocked.Read(ref _notificationInProgressCounter) > 0 && count-- > 0)
            {
                Thread.Sleep(300);
            }

            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            DoDisconnect();
            _prepareMasterForShutdown = false;
            WritePerformanceMonitoringResult();
        }

        protected void DoDisconnect()
        {
            ReleaseMaster();
        }

        /// <summary>
        /// The job thread is stopped first and waited on, so it no longer calls into the master
        /// once deinit and dispose begin. The slot claimed in UsedMasterInstances is then freed.
        /// With no master, only the capture file and the next save state are cleared.
        /// </summary>
        private void ReleaseMaster()
        {
            ControlJobTask(false);
            if (EcMaster != null)
            {
                EoeUninstallEndpoint();
                UnregisterClient();
                EcMaster.DeinitMaster();
                EcMaster.Dispose();
                EcMaster = null;
                UsedMasterInstances[_masterId] = false;
            }
            CaptureFile = null;
            NextSaveDeviceState = null;
        }

        /// <summary>
        /// There are three paths. A capture-file master is loaded and returned without a job
        /// thread. A local master is set up through Init on the adapter. A remote master is set up
        /// through InitRas and then gets its EoE endpoint. Only the local and remote paths start
        /// the job thread.
        /// </summary>
        private bool ConfigureMaster()
        {
            if (Properties.UseCaptureFile)
            {
                // Use capture file as controller
                var captureFile = new EcCaptureFile(AppInstance, null);
                if (!captureFile.Load(Properties.CaptureFile, Properties.CaptureFileIdx))
                {
                    return false;
                }
                CaptureFile = captureFile;
                EcMaster = EcCaptureFile.CreateMaster(CaptureFile, AppInstance, this);

                if (Properties == null || EcMaster == null)
                {
                    SetLastError(ECError.EC_NOMEMORY);
                    return false;
                }
                return true;
            }
            EcMaster = new MasterWithLogging(AppInstance, this, new Master(this));
            if (EcMaster == null || Properties == null)
            {
                SetLastError(ECError.EC_NOMEMORY);
                return false;
            }
            if (!Properties.UseRemoteMaster)
            {
                if (!Init(Properties.AdapterId, Properties.MaxBusSlaves))
                {
                    return false;
                }
            }
            else
            {
                if (!InitRas(Properties.RemoteIpAddress, Properties.RemotePort, Properties.RemoteMasterInstance))
                {
                    return false;
                }
                EoeInstallEndpoint();
            }
            ControlJobTask(true);
            return true;
        }

        /// <summary>
        /// On start, the cycle time is clamped to at least 1000 µs (for example, 250 becomes 1000),
        /// so the job loop sleeps at least 1 ms. The thread is a background thread with a
        /// 16384-byte stack. On stop, the shutdown flag is set and the call polls every 100 ms,
        /// with no timeout, until JobTask clears _jobTaskRunning.
        /// </summary>
        private void ControlJobTask(bool start)
        {
            if (start)
            {
                _cycleTimeUs = (int) Math.Max(Device.SettingsData.Settings.CycleTimeUs, 1000u);
                _jobTaskRunning = false;
                _jobTaskShutDown = false;

                _jobTask = new Thread(JobTask, 16384)
                {
                    Priority = ThreadPriority.AboveNormal,
                    IsBackground = true
                };
                _jobTask.Start();
            }
            else
            {
                _jobTaskShutDown = true;

                while (_jobTaskRunning)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Init builds polling PCAP link parameters and master parameters from the device cycle
        /// time. It claims a free master instance slot, runs InitMaster and the optional OEM key
        /// setup, then registers the client.
        /// </summary>
        private bool Init(string szAdapterId, ushort wMaxBusSlaves)
        {
            var linkParms = new DN_EC_T_LINK_PARMS
            {
                eLinkType = ELinkType.EcLinkType_PCAP,
                oWinPcap = new DN_EC_T_LINK_PARMS_WINPCAP
                {
                    szAdapterId = szAdapterId
                },
                eLinkMode = ELinkMode.EcLinkMode_POLLING
            };

            var initParms = new DN_EC_T_INIT_MASTER_PARMS
            {
                dwSignature = CEcMasterDotNet.s_ATECAT_SIGNATURE,
                dwBusCycleTimeUsec = Device.SettingsData.Settings.CycleTimeUs,
                dwMaxAcycFramesQueued = 32,
                dwAdditionalEoEEndpoints = 1,
                dwEcatCmdMaxRetries = 5,
                dwEcatCmdTimeout = 0,
                dwEoETimeout = 1000,
                dwFoEBusyTimeout = 250,
                oLinkParms = linkParms
            };
            // A value of 0 leaves dwMaxBusSlaves at the master's default.
            if (wMaxBusSlaves > 0)
            {
                initParms.dwMaxBusSlaves = wMaxBusSlaves;
            }
            // Cycles of 1000 µs or more allow 4096 acyclic bytes per cycle. Shorter cycles, such
            // as 500 µs, are limited to 1500 bytes, one frame and 20 commands per cycle.
            if (initParms.dwBusCycleTimeUsec >= 1000)
            {
                initParms.dwMaxAcycBytesPerCycle = 4096;
            }
            else
            {
                initParms.dwMaxAcycBytesPerCycle = 1500;
                initParms.dwMaxAcycFramesPerCycle = 1;
                initParms.dwMaxAcycCmdsPerCycle = 20;
            }

            // Logging to the link layer is enabled only when the configured level is not silent,
            // and then at that same level.
            if ((DN_EC_LOG_LEVEL)EcDefaultSettings.MasterDebugMessageLevel != DN_EC_LOG_LEVEL.EC_LOG_LEVEL_SILENT)
            {
                initParms.bLogToLinkLayer = true;
                initParms.dwLogLevel = (DN_EC_LOG_LEVEL)EcDefaultSettings.MasterDebugMessageLevel;
            }

            // InitMaster runs with the current directory set to LinkLayerDllPath. The previous
            // directory is restored on every return path before RegisterClient.
            var currentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(EcDefaultSettings.LinkLayerDllPath);

            DN_EC_T_INITRASPARAMS rasParms = null;
            var mappedIdx = -1;
            // The first free entry in the shared UsedMasterInstances table is claimed, and its
            // index becomes the instance id passed to InitMaster. If every entry is taken, Init
            // fails without setting a last error.
            for (var i = 0; i < UsedMasterInstances.Length; i++)
            {
                if (!UsedMasterInstances[i])
                {
                    mappedIdx = i;
                    UsedMasterInstances[i] = true;
                    break;
                }
            }
            if (mappedIdx == -1)
            {
                Directory.SetCurrentDirectory(currentDirectory);
                return false;
            }
            _masterId = (uint) mappedIdx;

            var ret = EcMaster.InitMaster(_masterId, initParms, rasParms);
            if (ret != ECError.EC_NOERROR)
            {
                Directory.SetCurrentDirectory(currentDirectory);
                SetLastError(ret);
                return false;
            }

            // With a valid OEM status, the OemCalcKey string is parsed as a ulong and passed as
            // its eight bytes, in machine byte order, through IoControl with the given code.
            // ulong.Parse throws if the value is not numeric.
            var result = EcEniEngineApp.CheckRestrictions(null, out var data);
            if (result == EcEniEngineApp.Restriction.EStatus.EValidOem)
            {
                // OEM calc key was added
                var calculatedOemKey = ulong.Parse(((Dictionary<string, string>)data)["OemCalcKey"]);
                var oem = BitConverter.GetBytes(calculatedOemKey);
                ret = EcMaster.IoControl(
                    0xFF0005u,
                    oem,
                    (uint)oem.Length,
                    out _,
                    0,
                    out _);

                if (ret != ECError.EC_NOERROR)
                {
                    Directory.SetCurrentDirectory(currentDirectory);
                    SetLastError(ret);
                    return false;
                }
            }

            Directory.SetCurrentDirectory(currentDirectory);

            // If registration fails, the master is deinitialized. The EcMaster object itself stays
            // until ReleaseMaster disposes it.
            ret = RegisterClient();
            if (ret != ECError.EC_NOERROR)
            {
                SetLastError(ret);
                EcMaster.DeinitMaster();
                return false;
            }
            return true;
        }

        /// <summary>
        /// A remote master is triggered with true every 30 ms. A local master sleeps for the cycle
        /// time in whole milliseconds; for example, 4000 µs gives 4 ms. Stopping takes up to one
        /// JobTask call plus one sleep, because the flag is checked only once per loop.
        /// </summary>
        private void JobTask()
        {
            _jobTaskRunning = true;
            var trigger = Properties.UseRemoteMaster;
            var sleepTimeMs = trigger ? 30 : Math.Max(_cycleTimeUs / 1000, 1);

            while (!_jobTaskShutDown)
            {
                EcMaster.JobTask(trigger);
                Thread.Sleep(sleepTimeMs);
            }
            _jobTaskRunning = false;
        }

        /// <summary>
        /// Builds the RAS parameters from the address and port, plus the OEM key when the
        /// restriction check reports a valid OEM. Settings of 0 leave the RAS cycle time, watchdog
        /// and limit at their defaults.
        /// </summary>
        private bool InitRas(byte[] ipAddress, ushort port = 6000, uint masterInstance = 0)
        {
            if (EcMaster == null)
            {
                SetLastError(ECError.EC_INVALIDPARM);
                return false;
            }
            var rasParms = new DN_EC_T_INITRASPARAMS { abyIpAddr = ipAddress, wPort = port };

            var result = EcEniEngineApp.CheckRestrictions(null, out var data);
            if (result == EcEniEngineApp.Restriction.EStatus.EValidOem)
            {
                // OEM calc key was added
                var calculatedOemKey = ulong.Parse(((Dictionary<string, string>)data)["OemCalcKey"]);
                rasParms.qwOemKey = calculatedOemKey;
            }

            if (EcDefaultSettings.MasterUnitRasCycleTime != 0)
            {
                rasParms.dwCycleTime = EcDefaultSettings.MasterUnitRasCycleTime;
            }
            if (EcDefaultSettings.MasterUnitRasWatchDog != 0)
            {
                rasParms.dwWatchDog = EcDefaultSettings.MasterUnitRasWatchDog;
            }
            if (EcDefaultSettings.MasterUnitRasWdToLimit != 0)
            {
                rasParms.dwWDTOLimit = EcDefaultSettings.MasterUnitRasWdToLimit;
            }

            var ret = EcMaster.InitMaster(masterInstance, null, rasParms);
            // If InitMaster fails, the whole master is released. If RegisterClient fails, the
            // master is only deinitialized.
            if (ret != ECError.EC_NOERROR)
            {
                SetLastError(ret);
                ReleaseMaster();
                return false;
            }
            ret = RegisterClient();
            if (ret != ECError.EC_NOERROR)
            {
                SetLastError(ret);
                EcMaster.DeinitMaster();
                return false;
            }

            // Only the upper 16 bits of each version are compared; for example, 0x03010000 against
            // 0x02060000 compares 0x0301 with 0x0206 and logs a debug note. A newer server never
            // makes the call fail.
            ret = EcMaster.GetVersion(out var dwMasterVersion);
            if (ret == ECError.EC_NOERROR &&
                dwMasterVersion >> 16 > CEcMasterDotNet.s_ATECAT_VERSION >> 16)
            {
                AppInstance.Notify(EcCoreCode.EDebug,
                    $"RAS Server (V{dwMasterVersion:X8}) is newer than RAS Client (V{CEcMasterDotNet.s_ATECAT_VERSION:X8})");
            }
            return true;
        }

        /// <summary>
        /// Enabling clears old samples before measuring starts, so results cover only this run.
        /// Disabling stops measuring and sends the summary at once.
        /// </summary>
        public void PerformanceMonitoring(bool enable)
        {
            if (enable)
            {
                lock (_perfMeasuringDataLock)
                {
                    _perfMeasuringData.Clear();
                }
                EcMaster.EnablePerformanceMeasuring(true);
            }
            else
            {
                EcMaster.EnablePerformanceMeasuring(false);
                WritePerformanceMonitoringResult();
            }
        }

        /// <summary>
        /// Each row's key is count × average, then "_", then the name; for example, ["F", "3",
        /// "10"] gives "30_F". The keys are compared as strings, and the results -1 and 1 are
        /// swapped to give descending order. int.Parse throws on a non-numeric count or average.
        /// </summary>
        protected int CsvEntryComparison(string[] entry1, string[] entry2)
        {
            var val1 = int.Parse(entry1[1]) *
                       int.Parse(entry1[2]);
            var f = $"{val1}_{entry1[0]}";

            var val2 = int.Parse(entry2[1]) *
                       int.Parse(entry2[2]);
            var s = $"{val2}_{entry2[0]}";
            var ret = f.CompareTo(s);
            if (ret == -1)
            {
                return 1;
            }
            if (ret == 1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Each function becomes one row of name, count and truncated average; for example, samples
        /// 3 and 4 give 7 / 2 = 3. Names that are null or one character long are skipped. With no
        /// samples, the method returns without notifying.
        /// </summary>
        private void WritePerformanceMonitoringResult()
        {
            var entries = new List<string[]>();

            lock (_perfMeasuringDataLock)
            {
                if (_perfMeasuringData.Count == 0) return;

                foreach (var item in _perfMeasuringData)
                {
                    if (item.Key == null || item.Key.Length <= 1)
                        continue;

                    var sum = item.Value.Aggregate(0u, (current, e) => current + e);
                    sum /= (uint) item.Value.Count;

                    var functionNameObj = item.Key;
                    var countObj = item.Value.Count.ToString();
                    var sumObj = sum.ToString();
                    entries.Add(new[] { functionNameObj, countObj, sumObj });
                }

                _perfMeasuringData.Clear();
            }

            // Sorting happens before the header is inserted, so the header is never compared and
            // always stays the first row.
            entries.Sort(CsvEntryComparison);
            entries.Insert(0, new[] {"Function", "Count", "TimeInMs"});

            SendGenericNotification(NotificationCode.EOnPerformanceMeasured, entries.ToArray(), null);
        }

        /// <summary>
        /// Appends each timing under the lock, creating the list on the first sample for a function
        /// name.
        /// </summary>
        public void OnPerfNotification(string functionName, uint usedTime)
        {
            lock (_perfMeasuringDataLock)
            {
                if (!_perfMeasuringData.ContainsKey(functionName))
                {
                    _perfMeasuringData.Add(functionName, new List<uint>());
                }
                _perfMeasuringData[functionName].Add(usedTime);
            }
        }

        /// <summary>
        /// Master debug text is forwarded only when the configured level is not silent, with
        /// "[Master] " put in front.
        /// </summary>
        public void OnDbgMsgNotification(DN_EC_LOG_TYPE type, DN_EC_LOG_LEVEL severity, string msg)
        {
            if ((DN_EC_LOG_LEVEL)EcDefaultSettings.MasterDebugMessageLevel != DN_EC_LOG_LEVEL.EC_LOG_LEVEL_SILENT)
            {
                AppInstance.Notify(EcCoreCode.EDebug, "[Master] " + msg);
            }
        }

        /// <summary>
        /// When no texts are loaded, msg is returned unchanged.
        /// </summary>
        public void OnTranslateNotification(uint code, ref string msg)
        {
            if (!EcResources.EcTextManager.Instance.IsLoaded)
                return;
            EcResources.EcTextManager.Instance.TranslateMessage(code, ref msg);
        }

        /**
         * Defer the notification into the context of UpdateOnTimer to prevent deadlocks when
         * accessing the master object.
         */
        private void ScheduleIntoUpdateOnTimer(TimerNotificationType notificationType, DN_NotifyType type, object code, object data, string[] errMsgs)
        {
            // Code is stored as an object so that notify and RAS codes share one queue;
            // NotificationType tells them apart. The list is changed only under
            // _lockUpdateOnTimer.
            var notification = new TimerNotification
            {
                NotificationType = notificationType,
                Type = type,
                Code = code,
                Data = data,
                ErrMsgs = errMsgs
            };
            lock (_lockUpdateOnTimer)
            {
                _timerNotifications.Add(notification);
            }
        }
    }
}
