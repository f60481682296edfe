/*
 * Wraps the EcMasterDotNet master object for configuration, state control, register, EEPROM, SoE
 * and FoE access, and slot/module lookup. Callers pass station addresses, which
 * `_cache.GetSlaveId` maps to master slave ids; several getters read `_cache` instead of querying
 * the master. A null `EcMaster` makes most methods return false or an unknown or null value.
 * Failures store the master's error code through `SetLastError`, and many calls reset it first
 * with `ClearLastError`. `ConfigureMaster` must succeed first: it registers the client, scans the
 * bus, fills the cache, and may set `_cycleTimeUs`, which `PatchTimeout` uses to stretch every
 * patched timeout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EcEniEngine;
using EcMasterDotNet;
using System.Threading;
using System.IO;
using System.Linq;

namespace EcCore
{
    /// <summary>
    /// This class encapsulates the EcMaster dlls. 
    /// </summary>
    public partial class EcMasterUnit : IDisposable, IMasterNotifier
    {
        /// <summary>
        /// Register reads can return this code: `ReadSlaveRegisterInt` halves its block size on it,
        /// and the chunked `ReadSlaveRegister` skips ahead to the next 0x100 boundary.
        /// </summary>
        private const ECError ErrRegisterAccess = unchecked((ECError)0x98110007);
        /// <summary>
        /// `ReadSlaveRegisterInt` treats this code as a busy slave and retries the same read after
        /// a 300 ms pause.
        /// </summary>
        private const ECError ErrSlaveBusy = unchecked((ECError)0x98110008);
        /// <summary>
        /// Set by the FoE file methods when reading or writing the local file throws, so callers
        /// can tell a file error from a master error.
        /// </summary>
        private const ECError ErrFileAccess = unchecked((ECError)0x9811000C);

        /// <summary>
        /// Builds a slot-to-module map. By default keys run 1..n in module-list order, so modules
        /// {A,B,C} give {1:A,2:B,3:C}. When the slave's object 0xF000 data allows it, each module
        /// is keyed by the value read from its own entry instead. Returns null only when the module
        /// list could not be read, and an empty map for an empty list.
        /// </summary>
        public Dictionary<uint, uint> ReadSlotModuleList(uint slaveId, bool completeAccessIsSupported, ushort idx, uint slaveAddress)
        {
            Dictionary<uint, uint> slotModule = new Dictionary<uint, uint>();

            // Stays null when the module list cannot be read; callers can tell that apart from an
            // empty list, which returns an empty map.
            List<uint> moduleList = ReadModuleList(slaveId, completeAccessIsSupported, idx);
            if (moduleList == null)
                return null;
            if (moduleList.Count == 0)
                return slotModule;

            // fill default list
            for (int i = 0; i < moduleList.Count; i++)
                slotModule.Add((uint)(i + 1), moduleList[i]);

            // check "section 7.3.3.1.2 Application Setup" for details
            // step 1
            uint? entryLength = SdoUpload(slaveId, 0xf000, 1, ESdoUploadListType.E16Bit);
            // Subindex 1 of 0xF000 gives the index spacing between per-module entries. If it can't
            // be read, the default 1..n numbering is returned.
            if (entryLength != null)
            {
                // step 2
                uint? modularDevProfileInfo = SdoUpload(slaveId, 0xf000, 4, ESdoUploadListType.E32Bit);
                // The explicit mapping is only tried when subindex 4 is readable and at least as
                // large as the number of modules found. Otherwise the defaults stand.
                if ((modularDevProfileInfo != null) && (modularDevProfileInfo.Value >= moduleList.Count))
                {
                    Dictionary<uint, uint> explicitDevIdent = new Dictionary<uint, uint>();
                    // Module i is read at index 0x9000 + i * entryLength, subindex 11. With
                    // entryLength 0x10, module 2 is read at 0x9020. A failed read abandons the
                    // whole explicit map and returns the defaults.
                    for (int i = 0; i < moduleList.Count; i++)
                    {
                        // alternative: Double[10]
                        uint? alternativeDevIdentCalc = SdoUpload(slaveId, (ushort)(0x9000 + i * entryLength.Value), 11, ESdoUploadListType.E16Bit);
                        if (alternativeDevIdentCalc == null)
                            return slotModule; // fall back to default values

                        // A non-zero value becomes the key for module i. Two modules with the same
                        // value would make `Dictionary.Add` throw `ArgumentException`.
                        if (alternativeDevIdentCalc.Value != 0)
                            explicitDevIdent.Add(alternativeDevIdentCalc.Value, moduleList[i]);
                        else
                        {
                            // A zero value sends a warning carrying the slave address, and the
                            // default numbering is returned instead of a partial explicit map.
                            AppInstance.Notify(EcCoreCode.EWrnWrongMdpSlotNr, slaveAddress);
                            return slotModule; // fall back to default values  
                        }
                    }
                    // Reached only when every module produced a non-zero value, so the map has
                    // exactly one entry per module.
                    return explicitDevIdent;
                }
            }
            return slotModule; // fall back to default values    
        }

        #region SoE mailbox access

        /// <summary>
        /// Reads one SoE IDN from a drive on the slave into a buffer of `size` bytes. On success
        /// `data` is trimmed to the length the master reports; on any failure it stays null.
        /// </summary>
        public bool SoeRead(uint slaveStationAddr, byte driveNo, ushort idn, uint size, out byte[] data)
        {
            ClearLastError();
            data = null;
            if (EcMaster == null)
                return false;

            uint reslen;
            // The single element-flags byte is passed unchanged to the master call; `SoeWrite`
            // passes the same value.
            byte[] bElementFlags = { 0x40 };
            byte[] bMasterDrv = new byte[size];

            // The station address is turned into a slave id through the cache. The mailbox timeout
            // is doubled by `PatchTimeout` on slow cycles.
            ECError result = EcMaster.SoeRead(_cache.GetSlaveId(slaveStationAddr), driveNo, bElementFlags, idn, bMasterDrv, (uint)bMasterDrv.Length, out reslen,
                PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            // Copies only the `reslen` bytes the master filled, so a 64-byte request answered with
            // 4 bytes yields a 4-byte array.
            data = new byte[reslen];
            Array.Copy(bMasterDrv, 0, data, 0, reslen);
            return true;
        }

        public bool SoeWrite(uint slaveStationAddr, byte driveNo, ushort idn, byte[] data)
        {
            ClearLastError();
            // A null or empty payload is rejected before any master call, and this early exit
            // leaves the last error cleared rather than set.
            if (EcMaster == null || data == null || data.Length == 0)
                return false;

            byte[] bElementFlags = { 0x40 };
            ECError result = EcMaster.SoeWrite(_cache.GetSlaveId(slaveStationAddr), driveNo, bElementFlags, idn, data, (uint)data.Length,
                PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            return true;
        }

        #endregion

        #region Configuration, connection, states, GPIO

        /// <summary>
        /// `diagOnly` picks a visualization-only configuration type instead of the
        /// master-and-slaves configuration. Both forms go through the private `ConfigureMaster`.
        /// </summary>
        public bool ConfigureMaster(Stream eniStream, bool diagOnly)
        {
            return ConfigureMaster(
                diagOnly ? DN_EC_T_CNF_TYPE.eEcatCmd_TypeCreateConfigurationForVisualization : DN_EC_T_CNF_TYPE.eEcatCmd_TypeMasterAndSlaves,
                eniStream);
        }

        /// <summary>
        /// Passes a null ENI stream, because this configuration type asks the master to generate a
        /// pre-op ENI rather than load one.
        /// </summary>
        public bool ConfigureMasterForGenPreopEni()
        {
            return ConfigureMaster(DN_EC_T_CNF_TYPE.eEcatCmd_TypeGeneratePreopENI, null);
        }

        /// <summary>
        /// Runs in a fixed order: reset state and client, configure, adjust cyclic tasks and DC for
        /// a local master, scan the bus, register the client, drive the master to Init, then fill
        /// the cache. The unit only reaches `EConnectedAndBusScanned` when every step gets that
        /// far.
        /// </summary>
        private bool ConfigureMaster(DN_EC_T_CNF_TYPE eCnfType, Stream eniStream)
        {
            if (EcMaster == null)
                return false;

            ClearLastError();
            // The unit is first marked only connected, and any earlier client registration is
            // dropped so `RegisterClient` starts from a clean state later.
            State = EcMasterUnitState.EConnected;
            UnregisterClient();

            ECError result = EcMaster.ConfigureMaster(eCnfType, eniStream);
            if (result == ECError.EC_NOERROR)
            {
                // read CycleTime from cyclic tasks, as the device.CycleTimeUs might be wrong (e.g. multiple tasks)
                // we need to know the master copy completion for loading/saving the blockrams
                if (IsLocalMaster())
                {
                    DN_EC_T_CYC_CONFIG_DESC[] cycTaskDesc;
                    // Task adjustment only happens when the master reports more than one cyclic
                    // task. With a single task, `_cycleTimeUs` is not changed here.
                    if (EcMaster.GetCyclicConfigInfo(out cycTaskDesc) == ECError.EC_NOERROR &&
                        cycTaskDesc != null && cycTaskDesc.Length > 1 /* only relevant for multiple tasks */)
                    {
                        uint minCycleTimeUs = 0;
                        CyclicTask[] cyclicTasks = new CyclicTask[cycTaskDesc.Length];
                        for (int i = 0; i < cycTaskDesc.Length; i++)
                        {
                            CyclicTask task = new CyclicTask()
                            {
                                TaskId = cycTaskDesc[i].dwTaskId,
                                CycleTime = cycTaskDesc[i].dwCycleTime
                            };
                            cyclicTasks[i] = task;
                            // Tracks the smallest task cycle time; the zero check seeds it with
                            // the first task.
                            if (minCycleTimeUs == 0 || minCycleTimeUs > task.CycleTime)
                                minCycleTimeUs = task.CycleTime;
                        }
                        // find relation between all tasks
                        _cycleTimeUs = (int)minCycleTimeUs;

                        // Each task's wait factor is its cycle divided by the fastest cycle, using
                        // integer division. Cycles of 1000, 4000 and 2500 µs give factors 1, 4 and
                        // 2, and every task restarts counting at 1. The job task is stopped before
                        // `SetCyclicTasks` and restarted after it, so the new table is not swapped
                        // in while the task runs.
                        foreach (CyclicTask task in cyclicTasks)
                        {
                            task.WaitFactor = task.CycleTime / minCycleTimeUs;
                            task.CurWaitCycle = 1;
                        }

                        // stop the Task
                        ControlJobTask(false);

                        // Set the Cyclic tasks with the updated cycle times
                        EcMaster.SetCyclicTasks(cyclicTasks);

                        //start the Task
                        ControlJobTask(true);
                    }

                    // The DC step is skipped when only generating a pre-op ENI.
                    if (eCnfType != DN_EC_T_CNF_TYPE.eEcatCmd_TypeGeneratePreopENI)
                    {
                        // In bus-shift DC mode with a reference clock present, the master's DCM is
                        // configured with mode Off. A failure there aborts the whole
                        // configuration.
                        if (Device.SettingsData.Settings.DcMode == EcDeviceCfgSettings.SettingsDcMode.EDcModeBusShift &&
                            Device.ProcessImage.GetReferenceClock() != null)
                        {
                            DN_EC_T_DCM_CONFIG dcmConfigData = new DN_EC_T_DCM_CONFIG()
                            {
                                eMode = DN_EC_T_DCM_MODE.eDcmMode_Off
                            };
                            result = EcMaster.DcmConfigure(ref dcmConfigData, 0);
                            if (result != ECError.EC_NOERROR)
                            {
                                SetLastError(result);
                                return false;
                            }
                        }
                    }
                }

                // The scan result is not checked: the next assignment overwrites it, so only the
                // client registration decides success.
                result = EcMaster.ScanBus(PatchTimeout(EcDefaultSettings.MasterUnitScanBusTimeout));
                // in bus scan bus title we already assume that the master is connected 
                // and the backend window must be available

                result = RegisterClient();
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
                // If the master cannot be brought to at least Init, the method still returns true.
                // In that case the cache is not initialised and the state stays `EConnected`.
                if (!VerifyMasterState(EcEtherCatState.EInit))
                    return true;

                InitCache();
                State = EcMasterUnitState.EConnectedAndBusScanned;
                return true;
            }

            SetLastError(result);
            return false;
        }

        /// <summary>
        /// The check depends on the numeric order of `EcEtherCatState`: a master already at or
        /// above the requested state counts as reached. A request is only issued when the live
        /// state is lower.
        /// </summary>
        private bool VerifyMasterState(EcEtherCatState state)
        {
            if ((int)GetMasterStateNoCache() < (int)state)
            {
                if (!SetMasterState(state))
                    return false;
            }
            // let us check for about 18 seconds whether master reaches the requested state
            for (int i = 0; i < 60; i++)
            {
                // Polls the live state up to 60 times at 300 ms intervals, roughly 18 seconds, and
                // returns false if the state is still not reached.
                if ((int)GetMasterStateNoCache() >= (int)state)
                    return true;

                Thread.Sleep(300);
            }
            return false;
        }

        public bool IsLocalMaster()
        {
            // A capture file takes precedence, so a unit that uses a capture file is neither local
            // nor remote, whatever `UseRemoteMaster` says.
            if (Properties.UseCaptureFile)
                return false;
            return !Properties.UseRemoteMaster;
        }

        public bool IsRemoteMaster()
        {
            if (Properties.UseCaptureFile)
                return false;
            return Properties.UseRemoteMaster;
        }

        public bool IsCaptureFileMaster()
        {
            return Properties.UseCaptureFile;
        }

        /// <summary>
        /// The flag is set before the master call, so a later `UnregisterClient` will call the
        /// master's unregister even if this registration failed. `RegisterResults` is only filled
        /// on success.
        /// </summary>
        protected ECError RegisterClient()
        {
            UnregisterClient();
            _clientRegistered = true;
            RegisterResults = null;

            REGISTERRESULTS results;
            ECError changeResult = EcMaster.RegisterClient(out results); // always register, so the Job task runs
            if (changeResult != ECError.EC_NOERROR)
                return changeResult;

            RegisterResults = results;
            return ECError.EC_NOERROR;
        }

        protected void UnregisterClient()
        {
            // The flag makes repeated calls harmless: only the first call after a registration
            // reaches the master.
            if (!_clientRegistered)
                return;
            _clientRegistered = false;
            RegisterResults = null;
            EcMaster.UnregisterClient();
        }

        /// <summary>
        /// Always returns true and reads both states from the cache, so the values can lag the bus
        /// until the cache is refreshed.
        /// </summary>
        public bool GetSlaveStateByAddressFromCache(ushort slaveStationAddr, out EcEtherCatState curState, out EcEtherCatState reqState)
        {
            reqState = (EcEtherCatState)_cache.Get(SyncCache.EGetType.EReqSlaveState, slaveStationAddr);
            curState = (EcEtherCatState)_cache.Get(SyncCache.EGetType.ECurSlaveState, slaveStationAddr);
            return true;
        }

        public EcEtherCatState GetSlaveStateByAddressFromCache(ushort slaveStationAddr)
        {
            return (EcEtherCatState)_cache.Get(SyncCache.EGetType.ECurSlaveState, slaveStationAddr);
        }

        public bool GetSlaveStateByAddress(ushort slaveStationAddr, out EcEtherCatState curState, out EcEtherCatState reqState)
        {
            // The address is resolved through the cache, and the master is then queried live,
            // unlike the `FromCache` overloads.
            return GetSlaveState(_cache.GetSlaveId(slaveStationAddr), out curState, out reqState);
        }

        public EcEtherCatState GetSlaveStateByAddress(ushort slaveStationAddr)
        {
            return GetSlaveState(_cache.GetSlaveId(slaveStationAddr));
        }

        public EcEtherCatState GetSlaveState(uint slaveId)
        {
            EcEtherCatState curState;
            EcEtherCatState reqState;
            // Returns `EUnknown` when the master is missing or the query fails, because the out
            // values are reset before any call.
            return GetSlaveState(slaveId, out curState, out reqState) ? curState : EcEtherCatState.EUnknown;
        }

        public bool GetSlaveState(uint slaveId, out EcEtherCatState curState, out EcEtherCatState reqState)
        {
            curState = EcEtherCatState.EUnknown;
            reqState = EcEtherCatState.EUnknown;

            if (EcMaster == null)
                return false;

            ushort ecCurState, ecReqState;

            if (EcMaster.GetSlaveState(slaveId, out ecCurState, out ecReqState) != ECError.EC_NOERROR)
                return false;
            // NEC-11725: workaround, the EC_MasterApi still returns bit flags of the state... :-(
            if (ecCurState > 8)
                ecCurState = 0;
            // Per the comment above, raw values above 8 are forced to 0 before conversion, and
            // this is done separately for the current and the requested state.
            if (ecReqState > 8)
                ecReqState = 0;

            curState = EcMasterTypeConverter.ConvertState((DN_EC_T_STATE)ecCurState);
            reqState = EcMasterTypeConverter.ConvertState((DN_EC_T_STATE)ecReqState);

            return true;
        }

        public bool SetSlaveStateByAddress(ushort slaveStationAddr, EcEtherCatState state)
        {
            return SetSlaveState(_cache.GetSlaveId(slaveStationAddr), state);
        }

        public bool SetSlaveState(uint slaveId, EcEtherCatState state)
        {
            if (EcMaster == null)
                return false;

            // The requested state is converted to the master's numeric state, and the state-change
            // timeout is patched for slow cycles.
            ECError result = EcMaster.SetSlaveState(slaveId, (ushort)EcMasterTypeConverter.ConvertState(state),
                PatchTimeout(EcDefaultSettings.MasterUnitStateChangeTimeout));
            if (result == ECError.EC_NOERROR)
            {
                // On success a copy of the cache object refreshes all slave states. It is written
                // back through `_cache.Update` only when `UpdateSlaveStates` reports a change.
                Cache cache = (Cache)_cache.Get(SyncCache.EGetType.ECache);
                // update and check the states
                if (cache.UpdateSlaveStates(this))
                // any state changed? if yes, update the cache with its new states
                    _cache.Update(this, SyncCache.ESetType.EUpdateSlaveStates, cache);
                return true;
            }
            SetLastError(result);
            return false;
        }

        /// <summary>
        /// Reads the cached master state. `GetMasterStateNoCache` queries the master directly and
        /// is used where a fresh value matters, as in `VerifyMasterState`.
        /// </summary>
        public EcEtherCatState GetMasterState()
        {
            return (EcEtherCatState)_cache.Get(SyncCache.EGetType.EMasterState);
        }

        public EcEtherCatState GetMasterStateNoCache()
        {
            return (EcMaster == null) ? EcEtherCatState.EUnknown :
                EcMasterTypeConverter.ConvertState(EcMaster.GetMasterState());
        }

        public bool SetMasterState(EcEtherCatState state)
        {
            if (EcMaster == null)
                return false;
            // The current state comes from the cache, so the choice of transition path follows the
            // last cached value, not a live read.
            EcEtherCatState curState = GetMasterState();
            // switch from init to safeop
            if ((curState <= EcEtherCatState.EInit) && (state == EcEtherCatState.ESafeop))
            {
                // Init (or lower) to SafeOp is requested as PreOp then SafeOp, so the master is
                // not asked to skip PreOp.
                return SetMasterStates(new[]
                {
                    DN_EC_T_STATE.PREOP, DN_EC_T_STATE.SAFEOP
                });
            }
            // switch from init to operational
            else if ((curState <= EcEtherCatState.EInit) && (state == EcEtherCatState.EOp))
            {
                // Init (or lower) to Op passes through PreOp and SafeOp in that order.
                return SetMasterStates(new[]
                {
                    DN_EC_T_STATE.PREOP, DN_EC_T_STATE.SAFEOP, DN_EC_T_STATE.OP
                });
            }
            // switch from preop to operational
            else if ((curState == EcEtherCatState.EPreop) && (state == EcEtherCatState.EOp))
            {
                // PreOp to Op goes through SafeOp first. Any other combination, including downward
                // moves, is sent as a single request.
                return SetMasterStates(new[]
                {
                    DN_EC_T_STATE.SAFEOP, DN_EC_T_STATE.OP
                });
            }

            return SetMasterStates(new[] { EcMasterTypeConverter.ConvertState(state) });
        }

        /// <summary>
        /// Requests the states in array order and stops at the first failure. Transitions that
        /// already succeeded are not rolled back, so the master may be left in an intermediate
        /// state.
        /// </summary>
        private bool SetMasterStates(DN_EC_T_STATE[] states)
        {
            if (EcMaster == null)
                return false;
            foreach (DN_EC_T_STATE state in states)
            {
                // PreOp gets at least 15000 ms when a reference clock exists. `PatchTimeout` then
                // doubles that to 30000 ms if `_cycleTimeUs` exceeds 4000.
                uint timeout = EcDefaultSettings.MasterUnitStateChangeTimeout;
                // the duraton of setting the init to pre-op is depeneding on the DC mode
                // if we use DC for positioning, it takes a little bit longer
                if ((state == DN_EC_T_STATE.PREOP) &&
                    (Device.ProcessImage.GetReferenceClock() != null) &&
                    (timeout < 15000))
                    timeout = 15000;
                ECError result = EcMaster.SetMasterState(PatchTimeout(timeout), state);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
            }
            return true;
        }

        public bool ClearAllSlaveErrorCounters()
        {
            if (EcMaster == null)
                return false;

            // Nineteen zero bytes are sent to offset 0x0300 through a raw command to the master
            // slave id, with a fixed 2000 ms timeout that is not patched.
            byte[] cmdData = new byte[19];
            ECError result = EcMaster.TferSingleRawCmd(_cache.MasterSlaveId, 8, 0x0300, cmdData,
                (ushort)cmdData.Length, 2000);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            // Forces the master to collect slave statistics again after a successful write.
            EcMaster.ForceSlvStatCollection();
            return true;
        }

        public bool ClearBusDiagnosisCounters()
        {
            if (EcMaster == null)
                return false;

            // Only the first of the four bytes is 0xff. The download goes to subindex 0x0e of
            // object 0x2002 on the master slave id with a fixed 5000 ms timeout.
            byte[] counterClear = new byte[4];
            counterClear[0] = 0xff;
            ECError ret = EcMaster.CoeSdoDownload(_cache.MasterSlaveId, 0x2002, 0x0e, counterClear, 4, 5000, 0);
            if (ret != ECError.EC_NOERROR)
            {
                SetLastError(ret);
                return false;
            }
            return true;
        }

        public bool ClearSlaveErrorCounters(ushort slaveStationAddr)
        {
            if (EcMaster == null)
                return false;

            // Writes the same nineteen zero bytes at 0x0300 as `ClearAllSlaveErrorCounters`, but
            // to one station through `WriteSlaveRegister`. Statistics are collected again only if
            // the write succeeds.
            byte[] cmdData = new byte[19];
            if (WriteSlaveRegister(slaveStationAddr, 0x0300, cmdData))
            {
                EcMaster.ForceSlvStatCollection();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the caller's buffer, whose length sets the read size, in chunks of at most 0x100
        /// bytes. Reading 0x250 bytes from offset 0 takes chunks of 0x100, 0x100 and 0x50.
        /// </summary>
        public bool ReadSlaveRegister(ushort slaveStationAddr, ushort wRegisterOffset, ref byte[] data)
        {
            if (EcMaster == null)
                return false;
            ClearLastError();
            // `myOffset` is the absolute register address of the next chunk. `myOffset -
            // wRegisterOffset` is where that chunk goes in `data`.
            int myOffset = wRegisterOffset;
            int m_bytesRead = 0;

            while (m_bytesRead < data.Length)
            {
                int readLength = 0x100;
                if (readLength > (data.Length - m_bytesRead))
                {
                    readLength = (data.Length - m_bytesRead);
                }
                byte[] newBytes;
                ECError result = ReadSlaveRegisterInt(slaveStationAddr, (ushort)myOffset, readLength, out newBytes);
                if (result == ErrRegisterAccess)
                {
                    // something is missing from last beckhoff slave controller
                    // the memory access from 0x00f4 does not work in case of permitted write
                    // and preceeding read access ERRSLAVE_RESPONSE - we start reading at next
                    // value quadrupel boundary, even we have been widh 2 before
                    int newOffset = ((myOffset + 0x100) / 0x100) * 0x100;
                    // On the register-access error the read jumps to the next 0x100 boundary. From
                    // 0x00f4, newOffset is 0x100, so 0x0c bytes are skipped. From exactly 0x100
                    // the jump is a full 0x100. Skipped bytes keep whatever the caller's buffer
                    // held.
                    m_bytesRead += (newOffset - myOffset);
                    myOffset += (newOffset - myOffset);
                    continue;
                }
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
                // A chunk can come back shorter than requested because `ReadSlaveRegisterInt` may
                // halve its block size. The offsets advance by the length actually read.
                Array.Copy(newBytes, 0, data, myOffset - wRegisterOffset, newBytes.Length);
                m_bytesRead += newBytes.Length;
                myOffset += newBytes.Length;
            }
            return true;
        }

        /// <summary>
        /// Single-block read of exactly `blockSize` bytes at most. Unlike the chunked overload, it
        /// does not check for a null master.
        /// </summary>
        public bool ReadSlaveRegister(ushort slaveStationAddr, ushort offset, int blockSize, out byte[] data)
        {
            ClearLastError();

            var result = ReadSlaveRegisterInt(slaveStationAddr, offset, blockSize, out data);
            if (result == ECError.EC_NOERROR)
                return true;
            SetLastError(result);
            return false;
        }

        /// <summary>
        /// Returns the last master code and sets `data` only on success. The returned array can be
        /// shorter than `blockSize` after halving.
        /// </summary>
        private ECError ReadSlaveRegisterInt(ushort slaveStationAddr, ushort offset, int blockSize, out byte[] data)
        {
            data = null;
            int cntSlaveErr = 0;
            byte[] newBytes;
            ECError result;
            // retry at most 30 times on a busy slave
            while (true)
            {
                // A fresh buffer is allocated for each attempt, so a retry after halving reads
                // into a correctly sized array.
                newBytes = new byte[blockSize];
                result = EcMaster.ReadSlaveRegister(true, slaveStationAddr, offset, newBytes, (ushort)newBytes.Length,
                    PatchTimeout(EcDefaultSettings.MasterUnitRegisterTimeout));
                // The counter is checked before it is incremented, so up to 30 busy retries of 300
                // ms each (about 9 seconds) run before the busy code is returned.
                if (result == ErrSlaveBusy)
                {
                    // restart 30 times
                    if (cntSlaveErr++ >= 30)
                    {
                        break;
                    }
                    Thread.Sleep(300);
                    continue;
                }
                // protocol violation, try with smaller blocksize, 4 as minimum
                if (result == ErrRegisterAccess && blockSize / 2 >= 4)
                {
                    // On the register-access error the block is halved while the half is still at
                    // least 4: 256 becomes 128, 64, 32, 16, 8 and finally 4. A further error at 4
                    // is returned to the caller.
                    blockSize = blockSize / 2;
                    continue;
                }
                break;
            }
            if (result == ECError.EC_NOERROR)
            {
                data = newBytes;
            }
            return result;
        }

        public bool ReadSlaveIdentification(ushort slaveStationAddr, ushort ado, ref ushort value)
        {
            if (EcMaster == null)
                return false;
            ClearLastError();

            // The master writes the result into `value` through `ref`; on failure the caller's
            // value is left to the master call.
            ECError result = EcMaster.ReadSlaveIdentification(true, slaveStationAddr, ado, ref value, PatchTimeout(EcDefaultSettings.MasterUnitRegisterTimeout));
            if (result == ECError.EC_NOERROR)
            {
                return true;
            }
            SetLastError(result);
            return false;
        }

        public bool WriteSlaveRegister(ushort slaveStationAddr, ushort wRegisterOffset, byte[] data)
        {
            if (EcMaster == null)
                return false;
            ClearLastError();
            // The length is cast to `ushort`, and the whole buffer is written in one call with no
            // chunking or retry, unlike the register reads.
            ECError result = EcMaster.WriteSlaveRegister(true, slaveStationAddr, wRegisterOffset, data, (ushort)data.Length, PatchTimeout(EcDefaultSettings.MasterUnitRegisterTimeout));
            if (result == ECError.EC_NOERROR)
                return true;
            SetLastError(result);
            return false;
        }

        /// <summary>
        /// Doubles any timeout when `_cycleTimeUs` is above 4000, so 5000 ms becomes 10000 ms. At
        /// 4000 µs or below the value is unchanged.
        /// </summary>
        private uint PatchTimeout(uint timeout)
        {
            // juggle the master timeouts in case of slow cycle times
            if (_cycleTimeUs > 4000)
            {
                timeout = timeout * 2;
            }
            return timeout;
        }

        public bool ReadSlaveEeprom(uint slaveStationAddr, ushort wEepromStartOffset, uint dataSize, out byte[] data)
        {
            // Uses the default EEPROM timeout, patched for slow cycles. The other overload takes a
            // caller-supplied timeout as given.
            return ReadSlaveEeprom(slaveStationAddr, wEepromStartOffset, dataSize, out data, PatchTimeout(EcDefaultSettings.MasterUnitEepromTimeout));
        }

        public bool ReadSlaveEeprom(uint slaveStationAddr, ushort wEepromStartOffset, uint dataSize, out byte[] data, uint timeout)
        {
            data = null;
            if (EcMaster == null)
                return false;
            ClearLastError();
            // The read buffer has `dataSize` bytes, while the size passed to the master is cast to
            // `ushort`. The result is trimmed to the `outActData` count the master reports.
            byte[] readData = new byte[dataSize];
            uint outActData;
            ECError result = EcMaster.ReadSlaveEeprom(true, (ushort)slaveStationAddr, wEepromStartOffset, readData, (ushort)dataSize, out outActData, timeout);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            data = new byte[outActData];
            Array.Copy(readData, 0, data, 0, outActData);
            return true;
        }

        public bool WriteSlaveEeprom(uint slaveStationAddr, ushort wEepromStartOffset, byte[] data)
        {
            // Like the read, the default EEPROM timeout is patched here, while the four-argument
            // overload uses its timeout unchanged.
            return WriteSlaveEeprom(slaveStationAddr, wEepromStartOffset, data, PatchTimeout(EcDefaultSettings.MasterUnitEepromTimeout));
        }

        public bool WriteSlaveEeprom(uint slaveStationAddr, ushort wEepromStartOffset, byte[] data, uint timeout)
        {
            if (EcMaster == null)
                return false;
            ClearLastError();
            ECError result = EcMaster.WriteSlaveEeprom(true, (ushort)slaveStationAddr, wEepromStartOffset, data, (ushort)data.Length, timeout);
            if (result == ECError.EC_NOERROR)
                return true;
            SetLastError(result);
            return false;
        }

        public bool GetSlaveVendorIdProductCodeRevNo(uint slaveStationAddr, out uint vendorId, out uint productCode, out uint revisionNo)
        {
            vendorId = 0;
            productCode = 0;
            revisionNo = 0;
            if (EcMaster == null)
                return false;
            // The identity comes from the cached 0x3000 object, with this unit passed to the cache
            // lookup. If no object is available, false is returned and all three values stay 0.
            Od0X3000 od0X3000 = (Od0X3000)_cache.Get(SyncCache.EGetType.ESlave0X3000Object, slaveStationAddr, this);
            if (od0X3000 == null)
                return false;
            vendorId = od0X3000.VendorId;
            productCode = od0X3000.ProductCode;
            revisionNo = od0X3000.RevisionNo;
            return true;
        }

        public Od0X3000 GetSlave0X3000Object(uint slaveStationAddr)
        {
            return (EcMaster == null) ? null : (Od0X3000)_cache.Get(SyncCache.EGetType.ESlave0X3000Object, slaveStationAddr, this);
        }

        public bool GetSlaveErrorInfo(uint slaveStationAddr, out SlaveErr slaveErr)
        {
            // Served from the cache only, without a master check; success simply means the cache
            // had an entry for this address.
            slaveErr = (SlaveErr)_cache.Get(SyncCache.EGetType.ESlaveErrorInfo, slaveStationAddr);
            return slaveErr != null;
        }

        public ECError GetSlvStatistics(uint dwSlaveId, out DN_EC_T_SLVSTATISTICS_DESC oStatistics)
        {
            return EcMaster.GetSlvStatistics(dwSlaveId, out oStatistics);
        }

        public int GetConfigCheckSum()
        {
            return (int)_cache.Get(SyncCache.EGetType.EMasterCrc32ConfigCheckSum);
        }

        /// <summary>
        /// Encodes the text with the given code page (1252 unless one is passed) and hands the
        /// bytes to the byte-array overload.
        /// </summary>
        public string ConvertMasterString(string text, bool isUnicode, Int32 codepage = 1252)
        {
            Encoding enc = Encoding.GetEncoding(codepage);
            return ConvertMasterString(enc.GetBytes(text), isUnicode);
        }

        public string ConvertMasterString(byte[] text, bool isUnicode)
        {
            // When `isUnicode` is set, the bytes are taken as UTF-16 and turned into UTF-8 before
            // the master's own conversion.
            if (isUnicode)
            {
                Encoding enc = Encoding.Unicode;
                Encoding utf8 = Encoding.UTF8;
                text = Encoding.Convert(enc, utf8, text);
            }
            return EcMaster.ConvertMasterString(text, 0, text.Length);
        }

        public bool IsMasterVersionSmaller(string version, bool defaultValue)
        {
            // Compares the cached master version string with `version`. `defaultValue` is passed
            // through to `Cache.IsMasterVersionSmaller`.
            return Cache.IsMasterVersionSmaller((string)_cache.Get(SyncCache.EGetType.EMasterVersion), version, defaultValue);
        }

        public bool ReadMasterInfo(out MasterInfo masterInfo)
        {
            masterInfo = (MasterInfo)_cache.Get(SyncCache.EGetType.EMasterInfo);
            return masterInfo != null;
        }

        #region FileAccess over EtherCAT

        /// <summary>
        /// Uploads into a buffer of `dataLen` bytes and returns only the `reslen` bytes received. A
        /// zero length is rejected before any call; the master timeout is used unpatched.
        /// </summary>
        public bool FoeUpload(uint slaveAddress, string fileName, uint dataLen, uint password, uint timeout, out byte[] data)
        {
            ClearLastError();
            data = null;
            if (EcMaster == null || dataLen == 0)
                return false;

            uint reslen;
            byte[] uploadBytes = new byte[dataLen];

            // The name length passed is the .NET character count of `fileName`.
            ECError result = EcMaster.FoeFileUpload(_cache.GetSlaveId(slaveAddress), fileName, (uint)fileName.Length, uploadBytes, dataLen, out reslen, password, timeout);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            data = new byte[reslen];
            Array.Copy(uploadBytes, 0, data, 0, reslen);
            return true;
        }

        public bool FoeDownload(uint slaveAddress, string fileName, byte[] data, uint password, uint timeout)
        {
            ClearLastError();
            if (EcMaster == null)
                return false;

            ECError result = EcMaster.FoeFileDownload(_cache.GetSlaveId(slaveAddress), fileName, (uint)fileName.Length, data, (uint)data.Length, password, timeout);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uploads a slave file into memory, then writes it to `fileNameMaster`. Any existing file
        /// is deleted first, and every file exception becomes `ErrFileAccess`.
        /// </summary>
        public bool FoeUpload(ushort slaveAddress, string fileNameMaster, string fileNameSlave, uint size, uint password, uint timeout)
        {
            if (EcMaster == null)
                return false;

            uint reslen;
            byte[] uploadBytes = new byte[size];
            ClearLastError();

            uint slaveId = _cache.GetSlaveId(slaveAddress);
            ECError result = EcMaster.FoeFileUpload(slaveId, fileNameSlave, (uint)fileNameSlave.Length, uploadBytes, size, out reslen, password, timeout);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            try
            {
                if (File.Exists(fileNameMaster))
                    File.Delete(fileNameMaster);
                // Writes no more than the received byte count, capped at the buffer size.
                byte[] uploadFileBytes = new byte[Math.Min(uploadBytes.Length, reslen)];
                Array.Copy(uploadBytes, uploadFileBytes, uploadFileBytes.Length);
                File.WriteAllBytes(fileNameMaster, uploadFileBytes);
            }
            catch (Exception)
            {
                SetLastError(ErrFileAccess);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same result as `FoeUpload`, but done as a separate mailbox transfer while a 100-step
        /// progress bar is shown. Sequence: create the transfer, request the upload, wait, copy the
        /// data out, delete the transfer.
        /// </summary>
        public bool FoeUploadReq(ushort slaveAddress, string fileNameMaster, string fileNameSlave, uint size, uint password, uint timeout)
        {
            if (EcMaster == null)
                return false;

            uint reslen = 0;
            byte[] uploadBytes = new byte[size];
            ClearLastError();

            uint slaveId = _cache.GetSlaveId(slaveAddress);

            using (EcProgressBar progressBar = EcProgressBar.Create(100))
            {

                IntPtr mbx;
                var result = EcMaster.MbxTferCreate((uint)uploadBytes.Length, out mbx);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
                // `_curProgressBar` and `_curMbx` are set only for the duration of the transfer,
                // and the progress bar field is cleared again before the transfer is deleted.
                _curProgressBar = progressBar;
                _curMbx = mbx;
                result = EcMaster.FoeUploadReq(mbx, slaveId, fileNameSlave, (uint)fileNameSlave.Length, password, timeout);
                if (result == ECError.EC_NOERROR)
                {
                    result = EcMaster.MbxTferWait(mbx);
                    if (result == ECError.EC_NOERROR)
                    {
                        result = EcMaster.MbxTferCopy2(mbx, uploadBytes, (uint)uploadBytes.Length, out reslen);
                    }
                }
                _curMbx = mbx;
                _curProgressBar = null;
                // Once the transfer is created it is deleted whether the request, wait or copy
                // failed. The `using` disposes the progress bar on every exit path, including the
                // early return after a failed create.
                EcMaster.MbxTferDelete(mbx);

                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
            }

            // The file is written only after the mailbox work finished without error, using the
            // same delete-then-write and `ErrFileAccess` handling as `FoeUpload`.
            try
            {
                if (File.Exists(fileNameMaster))
                    File.Delete(fileNameMaster);
                byte[] uploadFileBytes = new byte[Math.Min(uploadBytes.Length, reslen)];
                Array.Copy(uploadBytes, uploadFileBytes, uploadFileBytes.Length);
                File.WriteAllBytes(fileNameMaster, uploadFileBytes);
            }
            catch (Exception)
            {
                SetLastError(ErrFileAccess);
                return false;
            }
            return true;
        }

        public bool FoeDownload(ushort slaveStationAddr, string fileNameMaster, string fileNameSlave, uint password, uint timeout)
        {
            if (EcMaster == null)
                return false;

            ClearLastError();

            uint slaveId = _cache.GetSlaveId(slaveStationAddr);

            byte[] uploadFileBytes;
            try
            {
                // The whole local file is read before the slave is contacted, so a missing or
                // locked file fails with `ErrFileAccess` and no master call.
                uploadFileBytes = File.ReadAllBytes(fileNameMaster);
            }
            catch (Exception)
            {
                SetLastError(ErrFileAccess);
                return false;
            }

            ECError result = EcMaster.FoeFileDownload(slaveId, fileNameSlave, (uint)fileNameSlave.Length, uploadFileBytes, (uint)uploadFileBytes.Length, password, timeout);
            if (result != ECError.EC_NOERROR)
            {
                SetLastError(result);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mailbox-based counterpart of `FoeDownload`. The file is read first, a transfer sized to
        /// it is created and filled, then the download is requested and awaited with a progress bar
        /// shown.
        /// </summary>
        public bool FoeDownloadReq(ushort slaveStationAddr, string fileNameMaster, string fileNameSlave, uint password, uint timeout)
        {
            if (EcMaster == null)
                return false;

            ClearLastError();

            uint slaveId = _cache.GetSlaveId(slaveStationAddr);

            byte[] uploadFileBytes;
            try
            {
                uploadFileBytes = File.ReadAllBytes(fileNameMaster);
            }
            catch (Exception)
            {
                SetLastError(ErrFileAccess);
                return false;
            }

            using (EcProgressBar progressBar = EcProgressBar.Create(100))
            {

                IntPtr mbx;
                var result = EcMaster.MbxTferCreate((uint)uploadFileBytes.Length, out mbx);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
                // The request is only made if the file bytes were copied into the transfer.
                // Otherwise the copy error is reported after the transfer is deleted.
                result = EcMaster.MbxTferCopy(mbx, uploadFileBytes, (uint)uploadFileBytes.Length);
                if (result == ECError.EC_NOERROR)
                {
                    _curProgressBar = progressBar;
                    _curMbx = mbx;
                    result = EcMaster.FoeDownloadReq(mbx, slaveId, fileNameSlave, (uint)fileNameSlave.Length, password, timeout);
                    if (result == ECError.EC_NOERROR)
                    {
                        result = EcMaster.MbxTferWait(mbx);
                    }
                    _curMbx = mbx;
                    _curProgressBar = null;
                }
                // Runs after both the copy and the request paths, so a created transfer is always
                // deleted before the result is checked.
                EcMaster.MbxTferDelete(mbx);
                if (result != ECError.EC_NOERROR)
                {
                    SetLastError(result);
                    return false;
                }
                return true;
            }

        }

        #endregion

        #endregion

        #region Private Methods (EcMaster ConfigPerso)
        /// <summary>
        /// Reads master object 0x9000 plus the slave index, so index 3 reads 0x9003. Returns null
        /// when the upload does not yield a `DN_EC_T_OBJ9XXX`.
        /// </summary>
        private EcMasterUnit.SlaveInf ReadSlaveInf(int slaveIdx)
        {
            ushort address = (ushort)(0x9000 + slaveIdx);
            DN_EC_T_OBJ9XXX objectInf = SdoUploadMasterOd(address) as DN_EC_T_OBJ9XXX;
            if (objectInf == null)
                return null;

            return new SlaveInf()
            {
                VendorId = objectInf.dwVendorID,
                ProductCode = objectInf.dwProductCode,
                RevisionNo = objectInf.dwRevision,
                SerialNo = objectInf.dwSerial,
                DlStatus = objectInf.wDLStatus,
                StationAddress = objectInf.wFixedStationAddr
            };
        }

        /// <summary>
        /// Reads master object 0x8000 plus the slave index. Unlike `ReadSlaveInf`, it takes the
        /// configured name instead of the DL status, and returns null when the object is missing or
        /// of another type.
        /// </summary>
        private EcMasterUnit.SlaveCfg ReadSlaveCfg(int slaveIdx)
        {
            ushort address = (ushort)(0x8000 + slaveIdx);
            DN_EC_T_OBJ8XXX objectInf = SdoUploadMasterOd(address) as DN_EC_T_OBJ8XXX;
            if (objectInf == null)
                return null;

            return new SlaveCfg()
            {
                VendorId = objectInf.dwVendorID,
                ProductCode = objectInf.dwProductCode,
                RevisionNo = objectInf.dwRevision,
                SerialNo = objectInf.dwSerial,
                Name = objectInf.szName,
                StationAddress = objectInf.wFixedStationAddr
            };
        }

        #endregion
    }

}
