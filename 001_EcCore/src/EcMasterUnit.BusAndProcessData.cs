/*
 * Runs the cyclic work and the bus-scan data path of an EcMasterUnit on top of the EcMaster
 * interface. A timer callback refreshes process data from the master into the shared SyncCache,
 * dispatches queued notifications and raises cyclic notifications at three slower rates. InitCache
 * builds a fresh Cache of slaves and process variables and publishes it into _cache as a whole.
 * ReadBusConfig waits for the master's scan to settle, then ReadSlaveState reads the bus and
 * configured slave lists, calls InitCache and links BusScanSlave objects into a parent/port tree.
 * Process data reads are served from the cache, while writes, forces and releases go to the master
 * and then refresh the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using EcEniEngine;
using EcMasterDotNet;

namespace EcCore
{
    public partial class EcMasterUnit : IDisposable, IMasterNotifier
    {
        /// <summary>
        /// Timer callback that runs one cycle of the unit's periodic work. The lock-protected
        /// guards let only one run proceed at a time. They also throttle runs: a new run starts
        /// only when more than WorkerSleepTimeMs have passed since the previous run finished,
        /// because _lastUpdateOnTimer is stamped at the end of a run, not at its start.
        /// </summary>
        private void UpdateOnTimer(object state)
        {
            // Returns before touching the lock or the counters, so queued timer notifications stay
            // queued until EcMaster is set.
            if(EcMaster == null)
            {
                return;
            }

            TimerNotification[] timerNotifications = null;
            lock (_lockUpdateOnTimer)
            {
                // A callback that arrives while another run is still inside the work returns at
                // once instead of waiting for it.
                if (_lastUpdateOnTimerIsRunning)
                {
                    return;
                }

                if ((DateTime.Now - _lastUpdateOnTimer).TotalMilliseconds <= WorkerSleepTimeMs)
                {
                    return;
                }

                _lastUpdateOnTimerIsRunning = true;

                // The queue is copied and cleared while the lock is held, so producers can keep
                // adding during dispatch. Notifications taken out here are not put back, so they
                // are dropped if the state check below fails.
                if (_timerNotifications.Count > 0)
                {
                    timerNotifications = _timerNotifications.ToArray();
                    _timerNotifications.Clear();
                }
            }

            // The counter covers only the work section. The matching decrement sits after the
            // catch, so it still runs when the work throws and the exception is reported.
            Interlocked.Increment(ref _notificationInProgressCounter);

            try
            {
                // All cyclic work, including the process-data refresh, runs only after a
                // successful bus scan has moved the state to EConnectedAndBusScanned.
                if (State == EcMasterUnitState.EConnectedAndBusScanned)
                {
                    UpdateProcessData();

                    if (timerNotifications != null)
                    {
                        foreach (var notification in timerNotifications)
                        {
                            // Each queued item carries a raw Code that is cast to DN_NotifyCode or
                            // DN_RasNotifyCode according to its NotificationType. Items of any
                            // other type are skipped.
                            if (notification.NotificationType == TimerNotificationType.ENotification)
                            {
                                OnNotificationFromTimer(notification.Type, (DN_NotifyCode)notification.Code, notification.Data,
                                    notification.ErrMsgs);
                            }

                            if (notification.NotificationType == TimerNotificationType.ERasNotification)
                            {
                                OnRasNotificationFromTimer(notification.Type, (DN_RasNotifyCode)notification.Code,
                                    notification.Data, notification.ErrMsgs);
                            }
                        }
                    }

                    // Periodic snapshot saving, turned off for capture-file masters. A null
                    // NextSaveDeviceState means nothing is scheduled yet, so the first qualifying
                    // tick triggers at once. With an interval of 10, for example, the next attempt
                    // is due 10 minutes after that tick. The schedule is renewed even when
                    // TriggerSaveSnapshot drops the request.
                    if (EnableAutomaticMode && 
                        EcDefaultSettings.CaptureFileAutomaticInternalInMin > 0 &&
                        (!IsCaptureFileMaster()))
                    {
                        if (NextSaveDeviceState == null || DateTime.Now > NextSaveDeviceState)
                        {
                            TriggerSaveSnapshot();
                            NextSaveDeviceState = null;
                        }

                        if (NextSaveDeviceState == null)
                        {
                            NextSaveDeviceState = DateTime.Now.AddMinutes(EcDefaultSettings.CaptureFileAutomaticInternalInMin);
                        }
                    }

                    // The post-increment compare makes the branch fire once every count + 1 ticks.
                    // With MasterUnitTimerNormalCount = 4 the counter is seen as 0, 1, 2, 3, 4, so
                    // the branch fires on the fifth tick and the counter restarts at 0. The two
                    // slower tiers below follow the same rule with their own counts.
                    if (_timerNormalCounter++ >= EcDefaultSettings.MasterUnitTimerNormalCount)
                    {
                        // The cache is read and updated in place, and it is written back through
                        // _cache.Update only when UpdateMasterInfo reports a change.
                        var cache = (Cache)_cache.Get(SyncCache.EGetType.ECache);
                        if (cache.UpdateMasterInfo(this))
                        {
                            _cache.Update(this, SyncCache.ESetType.EUpdateMasterInfo, cache);
                        }

                        SendGenericNotification(NotificationCode.ECyclic, null, null);

                        _timerNormalCounter = 0;
                    }
                    if (_timerLowerCounter++ >= EcDefaultSettings.MasterUnitTimerSlowerCount)
                    {
                        var cache = (Cache)_cache.Get(SyncCache.EGetType.ECache);
                        if (cache.UpdateSlaveErrDataAndState(this))
                        {
                            _cache.Update(this, SyncCache.ESetType.EUpdateSlaveErrDataAndState, cache);
                        }

                        SendGenericNotification(NotificationCode.ECyclicSlower, null, null);

                        _timerLowerCounter = 0;
                    }
                    if (_timerLowestCounter++ >= EcDefaultSettings.MasterUnitTimerSlowestCount)
                    {
                        SendGenericNotification(NotificationCode.ECyclicSlowest, null, null);

                        _timerLowestCounter = 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from any step of the cycle are reported as EErrInternal instead of
                // escaping the timer thread. If AppInstance is null, the message is not reported
                // anywhere.
                AppInstance?.Notify(EcCoreCode.EErrInternal, e.Message);
            }

            Interlocked.Decrement(ref _notificationInProgressCounter);

            // The finish time stamped here is what the throttle above measures from, and clearing
            // the flag reopens the gate for the next callback.
            lock (_lockUpdateOnTimer)
            {
                _lastUpdateOnTimer = DateTime.Now;
                _lastUpdateOnTimerIsRunning = false;
            }
        }

        /// <summary>
        /// Asks listeners to save a snapshot by sending EOnSaveSnapshot, subject to two gates.
        /// Nothing is sent while AutomaticModeActive is set, and after each send further requests
        /// are dropped for 30 seconds.
        /// </summary>
        private void TriggerSaveSnapshot()
        {
            if (AutomaticModeActive)
            {
                AppInstance.Notify(EcCoreCode.EDebug, "Automatic saving snapshot dropped, because it is running");
                return;
            }

            // We do not flood the master units when the slaves change
            if (_waitSaveDeviceState != null)
            {
                var now = DateTime.Now;
                if (now <= _waitSaveDeviceState)
                {
                    AppInstance.Notify(EcCoreCode.EDebug, "Automatic saving snapshot dropped until: " + _waitSaveDeviceState);
                    return;
                }
            }

            SendGenericNotification(NotificationCode.EOnSaveSnapshot, null, null);
            // The hold-off starts only when a notification is actually sent, so dropped requests
            // do not extend it.
            _waitSaveDeviceState = DateTime.Now.AddSeconds(30);
        }

        /// <summary>
        /// Resets the shared cache through the EClear update type; InitCache later publishes a
        /// fresh one with ECache.
        /// </summary>
        private void ClearCache()
        {
            _cache.Update(this, SyncCache.ESetType.EClear);
        }

        /// <summary>
        /// Builds a new Cache from the master: one entry per connected slave with its process
        /// variables, the device's own variables, the process image, master info and slave states.
        /// It then publishes the whole cache into _cache. A cancel or an EC_INVALIDSTATE reply
        /// returns before publishing, so the previous cache stays in place.
        /// </summary>
        public void InitCache()
        {
            if (EcProgressBar.WasCancelPressed())
            {
                return;
            }

            var cache = Cache.Create(this, EcMaster);

            // A count of uint.MaxValue is treated as invalid, so the slave loop is skipped while
            // the device-level steps below still run.
            var numSlaves = EcMaster.GetNumConnectedSlaves();
            if (numSlaves > 0 && numSlaves != uint.MaxValue)
            {
                for (uint i = 0; i < numSlaves; i++)
                {
                    ushort slaveStationAddress = 0;

                    // Starts as EC_INVALIDPARM, so a slave whose attempts never set result is
                    // treated as failed.
                    var result = ECError.EC_INVALIDPARM;
                    // Each slave gets up to 10 attempts, with a 300 ms sleep after each EC_BUSY
                    // reply, so a slave that stays busy costs about 3 s. Any other error ends the
                    // attempts at once.
                    for (var retries = 0; retries < 10; retries++)
                    {
                        if (Cache.IsMasterVersionSmaller(cache.Device.Version, "02.06.00.00", true))
                        {
                            result = EcMaster.GetSlaveInfo(false, (ushort)(0 - i), out var slaveInfo);
                            if (result == ECError.EC_NOERROR)
                            {
                                slaveStationAddress = slaveInfo.wPhysAddress;
                                break;
                            }
                            if (result != ECError.EC_BUSY)
                            {
                                break;
                            }

                            // try again....
                            Thread.Sleep(300);
                        }
                        else
                        {
                            result = EcMaster.GetBusSlaveInfo(false, (ushort)(0 - i), out var slaveInfo);
                            if (result == ECError.EC_NOERROR)
                            {
                                slaveStationAddress = slaveInfo.wStationAddress;
                                break;
                            }
                            if (result != ECError.EC_BUSY)
                            {
                                break;
                            }

                            // try again....
                            Thread.Sleep(300);
                        }
                    }

                    // Slaves whose lookup fails or yields station address 0 are left out of the
                    // cache.
                    if (result == ECError.EC_NOERROR && slaveStationAddress > 0)
                    {
                        var slaveId = EcMaster.GetSlaveId(slaveStationAddress);

                        // On failure the error is logged and the slave is still cached, with an
                        // empty variable array. On success with no variables, the array passed on
                        // is null.
                        if (
                            !GetProcessVariablesInt(cache, slaveStationAddress, out ProcessVariable[] processVariables)
                           )
                        {
                            AppInstance.Notify(EcCoreCode.EDebug, $"GetProcessVariables({slaveStationAddress}) failed: {EcMaster.GetErrorText((ECError)LastErrorCode)} (ErrCode: 0x{LastErrorCode:X})");
                            processVariables = new ProcessVariable[0];
                        }

                        // A slave id of uint.MaxValue is passed to the cache as a flag rather than
                        // rejected.
                        cache.Add(slaveStationAddress, slaveId, (slaveId == uint.MaxValue), processVariables);
                    }

                    // EC_INVALIDSTATE aborts the whole build without publishing; any other
                    // per-slave failure only skips that slave.
                    if (result == ECError.EC_INVALIDSTATE)
                    {
                        return;
                    }

                    if (EcProgressBar.WasCancelPressed())
                    {
                        return;
                    }
                }
            }

            // Station address 0 fetches the device's own variables. On failure the device keeps
            // whatever variables Cache.Create gave it.
            if (GetProcessVariablesInt(cache, 0, out ProcessVariable[] p))
            {
                cache.Device.ProcessVariables = p;
            }

            cache.AllocateProcessImage(this);

            if (EcProgressBar.WasCancelPressed())
            {
                return;
            }

            cache.UpdateMasterInfo(this);

            if (EcProgressBar.WasCancelPressed())
            {
                return;
            }

            cache.UpdateSlaveState(this);

            if (EcProgressBar.WasCancelPressed())
            {
                return;
            }

            // Publishing comes after every step, so _cache receives the cache only once it is
            // complete. Slave status collection is forced only after the cache is in place.
            _cache.Update(this, SyncCache.ESetType.ECache, cache);
            EcMaster.ForceSlvStatCollection();
        }

        /// <summary>
        /// Refreshes the cached process image from the master and records the outcome in
        /// LastProcessDataUpdateWasSuccessful. With SkipUpdateProcessData set, no read happens and
        /// the update still counts as successful. While the unit is disconnecting or disconnected,
        /// the flag is left unchanged.
        /// </summary>
        private void UpdateProcessData()
        {
            var result = false;

            if (State == EcMasterUnitState.EDisconnecting || State == EcMasterUnitState.EDisconnected)
            {
                return;
            }

            if (!EcDefaultSettings.SkipUpdateProcessData)
            {
                var cache = (Cache)_cache.Get(SyncCache.EGetType.ECache);
                // The cache is written back only when its own read from the master succeeds. A
                // failed read leaves the previous image in _cache and sets the flag to false.
                if (cache.UpdateProcessData(EcMaster, PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout)))
                {
                    _cache.Update(this, SyncCache.ESetType.EUpdateProcessData, cache);
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            LastProcessDataUpdateWasSuccessful = result;
        }

        /// <summary>
        /// Waits for the master's bus scan to settle and accepts success, a topology change or a
        /// configuration mismatch. It then reads the slaves into the caller's list through
        /// ReadSlaveState and moves EConnected to EConnectedAndBusScanned. If that read fails and
        /// EnableRescueScan is set, one rescue scan is run and the read is retried once.
        /// </summary>
        public bool ReadBusConfig(IList<BusScanSlave> slaves)
        {
            if (EcProgressBar.WasCancelPressed())
            {
                return false;
            }

            var retries = 0;
            var result = EcMaster.GetScanBusStatus(out var statusDescriptor);
            // Polls while the scan reports busy, not ready or invalid state, for up to 30 waits of
            // 300 ms (about 9 s). A code still busy after that falls through to the result check
            // below and becomes the last error.
            while (result == ECError.EC_NOERROR && retries++ < 30
                && ((ECError)statusDescriptor.eResultCode == ECError.EC_BUSY
                    || (ECError)statusDescriptor.eResultCode == ECError.EC_NOTREADY
                    || (ECError)statusDescriptor.eResultCode == ECError.EC_INVALIDSTATE))
            {
                Thread.Sleep(300);

                if (EcProgressBar.WasCancelPressed())
                {
                    return false;
                }

                result = EcMaster.GetScanBusStatus(out statusDescriptor);
            }

            // A failure of the status call itself is reported as such, separately from a failed
            // scan result.
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }

            if (statusDescriptor.eResultCode != ECScanBus.SUCCESS
                && (ECError)statusDescriptor.eResultCode != ECError.EC_BUSCONFIG_TOPOCHANGE
                && (ECError)statusDescriptor.eResultCode != ECError.EC_BUSCONFIG_MISMATCH)
            {
                SetLastError((ECError)statusDescriptor.eResultCode);
                return false;
            }

            // IsBusMisMatch turns true on a topology change. The warning is raised only on the
            // first change, not on every later scan that repeats it.
            if ((ECError)statusDescriptor.eResultCode == ECError.EC_BUSCONFIG_TOPOCHANGE)
            {
                if (!IsBusMisMatch)
                {
                    AppInstance.Notify(EcCoreCode.EWrnBusMismatch);
                }

                IsBusMisMatch = true;
            }

            if (ReadSlaveState(slaves))
            {
                // Only EConnected is promoted; other states are left as they are even when the
                // read succeeds.
                if (State == EcMasterUnitState.EConnected)
                {
                    State = EcMasterUnitState.EConnectedAndBusScanned;
                }

                return true;
            }

            if (EnableRescueScan)
            {
                // The rescue timeout scales with the cached slave count, with a floor of 1: 5
                // slaves and a patched scan timeout of 2000 ms give 10000 ms. Only a reply of
                // EC_DLSTATUS_IRQ_TOPOCHANGED leads to a second read.
                uint slaveCnt = (uint)_cache.Get(SyncCache.EGetType.EGetSlaveCount);
                if (slaveCnt == 0)
                {
                    slaveCnt = 1;
                }
                result = EcMaster.RescueScan(slaveCnt * PatchTimeout(EcDefaultSettings.MasterUnitScanBusTimeout));
                if (result == ECError.EC_DLSTATUS_IRQ_TOPOCHANGED)
                {
                    if (ReadSlaveState(slaves))
                    {
                        if (State == EcMasterUnitState.EConnected)
                        {
                            State = EcMasterUnitState.EConnectedAndBusScanned;
                        }

                        return true;
                    }
                }
            }


            return false;
        }
        /// <summary>
        /// Reads the bus and configured slave lists from the master and rebuilds the cache. It
        /// stores the merged SlaveBus list in _busSlaves, appends one BusScanSlave per bus slave to
        /// the caller's list and links them into a parent/port tree. Returns false on cancel or on
        /// any failed read. It also returns false when the master reports no slaves, after setting
        /// EC_CFGFILENOTFOUND.
        /// </summary>
        private bool ReadSlaveState(IList<BusScanSlave> slaves)
        {
            if (EcProgressBar.WasCancelPressed())
            {
                return false;
            }

            if (!ReadSlaveCount(out var slaveCount, out var slaveCfgCount))
            {
                return false;
            }

            if (slaveCount == 0)
            {
                SetLastError(ECError.EC_CFGFILENOTFOUND);
                return false;
            }

            // InitCache returns nothing, so an early return inside it does not fail this method;
            // the cancel checks in the loops below still apply.
            InitCache();

            var busSlaveList = new List<SlaveInf>();
            for (var i = 0; i < slaveCount; i++)
            {
                if (EcProgressBar.WasCancelPressed())
                {
                    return false;
                }

                var slaveInfo = ReadSlaveInf(i);
                if (slaveInfo == null)
                {
                    return false;
                }

                busSlaveList.Add(slaveInfo);
            }

            var cfgSlaveList = new List<SlaveCfg>();
            for (var i = 0; i < slaveCfgCount; i++)
            {
                if (EcProgressBar.WasCancelPressed())
                {
                    return false;
                }

                var slaveInfo = ReadSlaveCfg(i);
                if (slaveInfo == null)
                {
                    return false;
                }

                cfgSlaveList.Add(slaveInfo);
            }

            if ((!IsScanWithoutRevision) && IsMasterVersionSmaller("02.05.01.00", true))
            {
                if (busSlaveList.Count == busSlaveList.Count(s => s.RevisionNo == 0))
                {
                    IsScanWithoutRevision = true;
                }
            }

            _busSlaves = new List<SlaveBus>();
            for (var slave = 0; slave < slaveCount; slave++)
            {
                var slaveInfo = busSlaveList[slave];
                // Configured slaves are matched to bus slaves by station address only. A bus slave
                // without a match gets no name and no configured revision.
                var cfgSlave = cfgSlaveList.FirstOrDefault(s => s.StationAddress == slaveInfo.StationAddress);

                var busSlave = new SlaveBus
                {
                    VendorId = slaveInfo.VendorId,
                    ProductCode = slaveInfo.ProductCode,
                    RevisionNo = slaveInfo.RevisionNo,
                    DlStatus = slaveInfo.DlStatus,
                    StationAddress = slaveInfo.StationAddress,
                };

                // from V2.7.2.4 onwards use slave init cmds are used for scanning, so the retrieved
                // cache ids are valid only after init cmds have been executed (i.e. when switching
                // to EC_STATE_OP or EC_STATE_SAFEOP). So we need to adjust the ids here in order
                // for listing the bus slaves prior to entering OP.
                if (IsMasterVersionSmaller("02.07.02.04", true))
                {
                    // On masters below that version, the slave id is replaced by the slave's
                    // position in the bus list.
                    busSlave.SlaveId = (ushort)slave;
                }


                // When the master reports revision 0, a block of size 4 is read from EEPROM offset
                // 0x0C and its first 32 bits are decoded as UDINT. If that still gives 0 and the
                // configured slave has the same vendor and product code, the configured revision
                // is used.
                if (IsScanWithoutRevision)
                {
                    /* Is the VendorId and / or ProductCode not availiable by master
                       Read it again from EEPROM, because it is in use by slave
                       -> It doesn't need to be a part of the configuration! */

                    // If revision read by master is not valid read from EEPROM
                    if (busSlave.RevisionNo == 0 && ReadSlaveEeprom((uint)slaveInfo.StationAddress, 0x0C, 4, out byte[] data))
                    {
                        busSlave.RevisionNo = (uint)EcEniEngine.EcTypeConverter.ReadItemValue(data, 0, 0, 32, "UDINT", false);
                    }
                    if (busSlave.RevisionNo == 0 && cfgSlave != null
                        && slaveInfo.VendorId == cfgSlave.VendorId
                        && slaveInfo.ProductCode == cfgSlave.ProductCode)
                    {
                        // If revision of the cfg eni is valid use it 
                        busSlave.RevisionNo = cfgSlave.RevisionNo;
                    }
                }

                if (cfgSlave != null && cfgSlave.StationAddress == slaveInfo.StationAddress)
                {
                    busSlave.Name = cfgSlave.Name;
                }

                _busSlaves.Add(busSlave);
            }

            /* Read port assignment via CoE and store them for lookup */
            if (!GetSlavePortIdsAndDescriptor(_busSlaves))
            {
                // The whole read fails when port data cannot be obtained, since
                // BuildTreeFromBusScan depends on the PortSlaveIds that call fills in.
                return false;
            }

            // Maps each new BusScanSlave to the SlaveBus it came from, so the tree builder can
            // look up port data. The slaves are appended to the caller's list, which is not
            // cleared first.
            var busSlaveList2 = new Dictionary<BusScanSlave, SlaveBus>();
            /* Import slaves/port infos */
            foreach (var busSlave in _busSlaves)
            {
                if (EcProgressBar.WasCancelPressed())
                {
                    return false;
                }

                var scanSlave = new BusScanSlave
                {
                    Name = busSlave.Name,
                    StationAddress = busSlave.StationAddress,
                    VendorId = busSlave.VendorId,
                    ProductCode = busSlave.ProductCode,
                    RevisionNo = busSlave.RevisionNo,
                    Physics = busSlave.PortPhysics,
                };
                busSlaveList2.Add(scanSlave, busSlave);
                slaves.Add(scanSlave);
            }

            /* Build the tree from the scan informations */
            // It is not all, because the connected port is not detected in every case
            BuildTreeFromBusScan(busSlaveList2);
            // the parent slave related on the connected port 
            foreach (var slave in slaves)
            {
                // Links made from the scan only set ConnectedSlave on ports, so each child's
                // ParentSlave and ParentPort are derived here from those links.
                foreach (var port in slave.OutputPorts)
                {
                    if (port.ConnectedSlave != null)
                    {
                        port.ConnectedSlave.ParentSlave = slave;
                        port.ConnectedSlave.ParentPort = port.Name;
                    }
                }
            }
            // For the first slave all ports are working
            // For the next slaves apply these rule
            //    In JUNCTION MODE, it could happen that the master does not detect some daisy chain slaves 
            //    A port has no link
            //    There is only one none connected Slave port
            //    
            //    use the saved config eni in this case
            var junctionSlaves = slaves.Where(s => s.Physics != BusScanSlave.Port.PhysicsType.MII).ToList();
            // Non-MII slaves after the first one in that filtered list get a second chance at a
            // parent from the configured data. Their configured parent station address and port
            // are looked up. The link is made only if that output port exists and is still
            // unlinked, so links found by the scan take precedence.
            if (junctionSlaves.Count > 1)
            {
                for (var slidx = 1; slidx < junctionSlaves.Count; slidx++)
                {
                    /* Find the destination port using station address */
                    if (EcMaster.GetCfgSlaveInfo(true, (ushort)junctionSlaves[slidx].StationAddress, out var slaveInfo) == ECError.EC_NOERROR)
                    {
                        var busSlave = slaves.FirstOrDefault(s => s.StationAddress == slaveInfo.wParentPhysAddr);
                        if (busSlave != null)
                        {
                            var outPort = busSlave.OutputPorts.FirstOrDefault(p => p.Number == slaveInfo.wParentPort);
                            if (outPort != null && outPort.ConnectedSlave == null)
                            {
                                outPort.ConnectedSlave = junctionSlaves[slidx];
                                junctionSlaves[slidx].ParentSlave = busSlave;
                                junctionSlaves[slidx].ParentPort = outPort.Name;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the source MAC address bytes, or null with the last error set when the master
        /// call fails.
        /// </summary>
        public byte[] GetSrcMacAddress()
        {
            ClearLastError();
            var result = EcMaster.GetSrcMacAddress(out var srcMacAddress);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return null;
            }

            return srcMacAddress.b;
        }

        /// <summary>
        /// Connects each BusScanSlave's output ports B, C and D to the slaves whose ids appear in
        /// PortSlaveIds at positions 1, 2 and 3. Position 0 is not used, and uint.MaxValue means no
        /// neighbour. Once a referenced slave is marked WrongConnected, every slave visited later
        /// in the dictionary's order is also marked WrongConnected and left unlinked.
        /// </summary>
        private static void BuildTreeFromBusScan(Dictionary<BusScanSlave, SlaveBus> slaveList)
        {
            if (slaveList.Count == 0)
            {
                return;
            }

            var wrongType = false;
            foreach (var slave in slaveList)
            {
                if (wrongType)
                {
                    slave.Key.WrongConnected = true;
                    continue;
                }
                for (var i = 1; i < slave.Value.PortSlaveIds.Length; i++)
                {
                    var slaveId = slave.Value.PortSlaveIds[i];
                    if (slaveId == uint.MaxValue)
                    {
                        continue;
                    }

                    // find slave and update port, if physics is not compatible -> do not connect but report it later
                    foreach (var connectedSlave in slaveList)
                    {
                        if (connectedSlave.Value.SlaveId == slaveId)
                        {
                            if (connectedSlave.Value.WrongConnected)
                            {
                                // This break leaves only the search for the current port; the
                                // current slave's remaining ports are still processed.
                                wrongType = true;
                                break;
                            }
                            BusScanSlave.Port port = null;
                            switch (i)
                            {
                                case 1:
                                    port = slave.Key.OutputPorts.FirstOrDefault(p => p.Name == BusScanSlave.Port.PortName.EPortB);
                                    break;
                                case 2:
                                    port = slave.Key.OutputPorts.FirstOrDefault(p => p.Name == BusScanSlave.Port.PortName.EPortC);
                                    break;
                                case 3:
                                    port = slave.Key.OutputPorts.FirstOrDefault(p => p.Name == BusScanSlave.Port.PortName.EPortD);
                                    break;
                            }

                            // A missing output port leaves the link unset, and any position other
                            // than 1 to 3 also yields no port.
                            if (port == null)
                            {
                                break;
                            }
                            port.ConnectedSlave = connectedSlave.Key;
                            break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads the bus and configured slave lists without touching the cache or the tree. Returns
        /// false on cancel or on a failed read, and the out arrays may then be partly filled.
        /// Unlike ReadSlaveState, zero revisions are filled only from EEPROM, not from the
        /// configuration.
        /// </summary>
        public bool ReadSlaveLists(out SlaveInf[] busSlaveList, out SlaveCfg[] cfgSlaveList)
        {
            busSlaveList = null;
            cfgSlaveList = null;

            if (ReadSlaveCount(out int slaveCount, out int slaveCfgCount))
            {
                busSlaveList = new SlaveInf[slaveCount];
                for (var i = 0; i < slaveCount; i++)
                {
                    if (EcProgressBar.WasCancelPressed())
                    {
                        return false;
                    }

                    var slaveInfo = ReadSlaveInf(i);
                    if (slaveInfo == null)
                    {
                        return false;
                    }

                    busSlaveList[i] = slaveInfo;
                }

                cfgSlaveList = new SlaveCfg[slaveCfgCount];
                for (var i = 0; i < slaveCfgCount; i++)
                {
                    if (EcProgressBar.WasCancelPressed())
                    {
                        return false;
                    }

                    var slaveInfo = ReadSlaveCfg(i);
                    if (slaveInfo == null)
                    {
                        return false;
                    }

                    cfgSlaveList[i] = slaveInfo;
                }

                if ((!IsScanWithoutRevision) && IsMasterVersionSmaller("02.05.01.00", true))
                {
                    if (busSlaveList.Length == busSlaveList.Count(s => s.RevisionNo == 0))
                    {
                        IsScanWithoutRevision = true;
                    }
                }

                if (IsScanWithoutRevision)
                {
                    foreach (var slaveInf in busSlaveList)
                    {
                        // Only read when not 0 from Master
                        if (slaveInf.RevisionNo > 0)
                        {
                            continue;
                        }

                        /* Is the VendorId and / or ProductCode not availiable by master
                           Read it again from EEPROM, because it is in use by slave
                           -> It doesn't need to be a part of the configuration! */
                        if (ReadSlaveEeprom((uint)slaveInf.StationAddress, 0x0C, 4, out byte[] data))
                        {
                            slaveInf.RevisionNo = (uint)EcEniEngine.EcTypeConverter.ReadItemValue(data, 0, 0, 32,
                                "UDINT", false);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the list stored by the last ReadSlaveState call itself, not a copy, so changes
        /// made by the caller show up here.
        /// </summary>
        public List<SlaveBus> ReadList()
        {
            return _busSlaves;
        }

        /// <summary>
        /// Collects hot connect group ids by uploading master object 0x3000 + i for each i up to
        /// the larger of the bus and configured slave counts; i = 2, for example, reads 0x3002.
        /// Missing entries and entries flagged invalid are skipped, so the list can be shorter than
        /// the counts.
        /// </summary>
        public bool ReadHcGroupIds(out List<HcGroupIdElem> info)
        {
            ClearLastError();
            info = null;
            if (EcMaster == null)
            {
                return false;
            }

            if (!ReadSlaveCount(out int slaveCount, out int slaveCfgCount))
            {
                return false;
            }

            info = new List<HcGroupIdElem>();
            for (var i = 0; i < Math.Max(slaveCount, slaveCfgCount); i++)
            {
                if (EcProgressBar.WasCancelPressed())
                {
                    return false;
                }

                const int iod = 0x3000;
                var dataEx = (DN_EC_T_OBJ3XXX)SdoUploadMasterOd((ushort)(iod + i));
                if (dataEx == null)
                {
                    continue;
                }

                if (!dataEx.bEntryValid)
                {
                    continue;
                }

                info.Add(new HcGroupIdElem{HcGroupId = dataEx.dwHotConnectGroupId, ConfigPhysAddr = dataEx.wConfigPhysAddr });
            }

            return true;
        }

        /// <summary>
        /// Serves a slave's variables from the cache built by InitCache instead of querying the
        /// master. Returns true whenever the link is connected, even if the cached value is null.
        /// </summary>
        public bool GetProcessVariables(ushort slaveStationAddr, out ProcessVariable[] processVariables)
        {
            processVariables = null;
            if (!IsLinkConnected)
            {
                return false;
            }

            processVariables = (ProcessVariable[])_cache.Get(SyncCache.EGetType.EProcessVariables, slaveStationAddr);
            return true;
        }

        /// <summary>
        /// Collects the input variables first and then the output variables into one list; a
        /// failure in either returns false with the master's error set. Success with no variables
        /// leaves the out value null rather than an empty array.
        /// </summary>
        private bool GetProcessVariablesInt(Cache cache, ushort slaveStationAddr, out ProcessVariable[] processVariables)
        {
            ClearLastError();
            processVariables = null;

            var variables = new List<ProcessVariable>();
            if (!GetProcessVariablesInt(cache, slaveStationAddr, true, variables))
            {
                return false;
            }

            if (!GetProcessVariablesInt(cache, slaveStationAddr, false, variables))
            {
                return false;
            }

            if (variables.Count > 0)
            {
                processVariables = variables.ToArray();
            }

            return true;
        }

        private bool GetProcessVariablesInt(Cache cache, ushort slaveStationAddr, bool isInput, List<ProcessVariable> processVariables)
        {
            ClearLastError();

            var result = isInput
                ? EcMaster.GetSlaveInpVarInfoNumOf(true, slaveStationAddr, out ushort numEntries)
                : EcMaster.GetSlaveOutpVarInfoNumOf(true, slaveStationAddr, out numEntries);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }

            if (numEntries == 0)
            {
                return true;
            }

            if (Cache.IsMasterVersionSmaller(cache.Device.Version, "02.06.00.04", true))
            {
                result = isInput
                    ? EcMaster.GetSlaveInpVarInfo(true, slaveStationAddr, numEntries, out DN_EC_T_PROCESS_VAR_INFO[] variables, out ushort outEntries)
                    : EcMaster.GetSlaveOutpVarInfo(true, slaveStationAddr, numEntries, out variables, out outEntries);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }

                // The loop uses outEntries as reported by the fetch, which may differ from the
                // count that was requested.
                for (var i = 0; i < outEntries; i++)
                {
                    processVariables.Add(new ProcessVariable()
                    {
                        IsInputData = variables[i].bIsInputData,
                        BitOffs = variables[i].nBitOffs,
                        BitSize = variables[i].nBitSize,
                        Name = variables[i].szName,
                        DataType = EcMasterTypeConverter.ConvertDataType((EDataTypes)(int)variables[i].wDataType)
                    });
                }
            }
            else
            {
                result = isInput
                    ? EcMaster.GetSlaveInpVarInfoEx(true, slaveStationAddr, numEntries, out DN_EC_T_PROCESS_VAR_INFO_EX[] variablesEx, out ushort outEntries)
                    : EcMaster.GetSlaveOutpVarInfoEx(true, slaveStationAddr, numEntries, out variablesEx, out outEntries);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }

                for (var i = 0; i < outEntries; i++)
                {
                    processVariables.Add(new ProcessVariable()
                    {
                        IsInputData = variablesEx[i].bIsInputData,
                        BitOffs = variablesEx[i].nBitOffs,
                        BitSize = variablesEx[i].nBitSize,
                        Name = variablesEx[i].szName,
                        DataType = EcMasterTypeConverter.ConvertDataType((EDataTypes)(int)variablesEx[i].wDataType),
                        PdoIndex = variablesEx[i].wPdoIndex,
                        PdoEntryIndex = variablesEx[i].wIndex,
                        PdoEntrySubIndex = variablesEx[i].wSubIndex
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Reads bits from the cached process image, so the value is only as fresh as the last
        /// successful UpdateProcessData. Always returns true.
        /// </summary>
        public bool GetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, out byte[] pbyDataDst,
            uint dwBitLengthDst)
        {
            pbyDataDst = (byte[])_cache.Get(SyncCache.EGetType.EProcessDataBits, bOutputData, dwBitOffsetPd, dwBitLengthDst);
            return true;
        }

        /// <summary>
        /// Writes straight to the master, then refreshes the cache so that a following
        /// GetProcessDataBits sees the written bits.
        /// </summary>
        public bool SetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, byte[] pbyDataSrc, uint dwBitLengthSrc)
        {
            ClearLastError();

            var result = EcMaster.SetProcessDataBits(bOutputData, dwBitOffsetPd, pbyDataSrc, dwBitLengthSrc, PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
            if (result == ECError.EC_NOERROR)
            {
                UpdateProcessData();
                return true;
            }

            SetLastError(result);
            return false;
        }

        public bool ForceProcessDataBits(uint slaveStationAddr, bool bOutputData, uint dwBitOffsetPd,
            ushort dwBitLengthSrc, byte[] pbyDataSrc)
        {
            ClearLastError();
            if(RegisterResults == null)
            {
                return false;
            }

            if (!IsMasterVersionSmaller("02.07.03.00", true))
            {
                var result = EcMaster.ForceProcessDataBits(RegisterResults.dwClntId, bOutputData, dwBitOffsetPd, dwBitLengthSrc, pbyDataSrc, PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
                if (result == ECError.EC_NOERROR)
                {
                    _cache.Update(this, SyncCache.ESetType.ESetForceFlag, slaveStationAddr, bOutputData,
                        dwBitOffsetPd);
                    UpdateProcessData();
                    return true;
                }

                SetLastError(result);
                return false;
            }


            return false;
        }

        /// <summary>
        /// Counterpart of ForceProcessDataBits: it releases the forced bits under the same client
        /// id, clears the cache flag keyed the same way and refreshes process data. The same
        /// registration and version preconditions apply.
        /// </summary>
        public bool ReleaseProcessDataBits(uint slaveStationAddr, bool bOutputData, uint dwBitOffsetPd,
            ushort dwBitLengthSrc)
        {
            ClearLastError();
            if (RegisterResults == null)
            {
                return false;
            }

            if (!IsMasterVersionSmaller("02.07.03.00", true))
            {
                var result = EcMaster.ReleaseProcessDataBits(RegisterResults.dwClntId, bOutputData, dwBitOffsetPd, dwBitLengthSrc, PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
                if (result == ECError.EC_NOERROR)
                {
                    _cache.Update(this, SyncCache.ESetType.EReleaseForceFlag, slaveStationAddr, bOutputData,
                        dwBitOffsetPd);
                    UpdateProcessData();
                    return true;
                }

                SetLastError(result);
                return false;
            }


            return false;
        }
    }
}
