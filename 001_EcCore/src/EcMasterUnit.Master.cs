/*
 * Wraps a native master object in two layers that share the IMaster surface. MasterWithLogging
 * forwards each call to an inner _master and brackets it with Enter and Leave, passing along
 * selected arguments and out values. Master owns a CEcMasterDotNet instance, relays its five
 * notification events to an IMasterNotifier, and mostly passes calls straight through. Master
 * keeps a little local state: the EoE endpoint flag and the optional CyclicTasks table. JobTask
 * uses both on every cycle to pick which send and timer jobs to run, and in what order.
 */
using System;
using System.IO;
using EcMasterDotNet;
using EcResources;

namespace EcCore
{
    /// <summary>
    /// EC-Engineer Master
    /// </summary>
public partial class EcMasterUnit: IDisposable, IMasterNotifier
{
    public partial class MasterWithLogging: IMaster, IDisposable
    {
        /// <summary>
        /// Only the slave id, file name and password go to Enter; the data buffer and both lengths
        /// are passed on without being logged. The method returns whatever Leave yields for the
        /// inner call's error code.
        /// </summary>
        public ECError FoeFileUpload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, 
            out uint pdwOutDataLen, uint dwPassWd, uint dwTimeout)
        {
            // The value Enter returns is kept only to be handed back to the matching Leave, which
            // pairs the entry record with the exit record.
            var ms = Enter("FoeFileUpload(dwSlaveId={0}, achFileName={1}, dwPassWd={2})",
                dwSlaveId, achFileName, dwPassWd);
            // The out length is filled by the inner master before Leave runs, so it is already
            // assigned when control returns to the caller.
            var ret = _master.FoeFileUpload(dwSlaveId, achFileName, dwFileNameLen, pbyData, dwDataLen, out pdwOutDataLen, dwPassWd, dwTimeout);
            return Leave(ms, ret, "FoeFileUpload() ret=");
        }

        /// <summary>
        /// The mailbox transfer handle goes through unchanged and is not logged; the password
        /// argument is logged under the dwPassWd label for consistency with FoeFileUpload.
        /// </summary>
        public ECError FoeUploadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
        {
            var ms = Enter("FoeUploadReq(dwSlaveId={0}, achFileName={1}, dwPassWd={2})",
                dwSlaveId, achFileName, dwPassword);
            var ret = _master.FoeUploadReq(pMbxTfer, dwSlaveId, achFileName, dwFileNameLen, dwPassword, dwTimeout);
            return Leave(ms, ret, "FoeUploadReq() ret=");
        }

        /// <summary>
        /// This mirrors FoeFileUpload, except that pbyData is only read here, so there is no out
        /// length to report.
        /// </summary>
        public ECError FoeFileDownload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, uint dwPassWd, uint dwTimeout)
        {
            var ms = Enter("FoeFileDownload(dwSlaveId={0}, achFileName={1}, dwPassWd={2})",
                dwSlaveId, achFileName, dwPassWd);
            var ret = _master.FoeFileDownload(dwSlaveId, achFileName, dwFileNameLen, pbyData, dwDataLen, dwPassWd, dwTimeout);
            return Leave(ms, ret, "FoeFileDownload() ret=");
        }

        public ECError FoeDownloadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
        {
            var ms = Enter("FoeDownloadReq(dwSlaveId={0}, achFileName={1}, dwPassWd={2})",
                dwSlaveId, achFileName, dwPassword);
            var ret = _master.FoeDownloadReq(pMbxTfer, dwSlaveId, achFileName, dwFileNameLen, dwPassword, dwTimeout);
            return Leave(ms, ret, "FoeDownloadReq() ret=");
        }

        /// <summary>
        /// The EEPROM entry selector is the only argument logged; the timeout is forwarded as
        /// given.
        /// </summary>
        public ECError SetBusCnfReadProp(DN_EC_T_eEEPENTRY eEepromEntry, uint dwTimeout)
        {
            var ms = Enter("SetBusCnfReadProp(eEEPROMEntry={0})", eEepromEntry);
            var ret = _master.SetBusCnfReadProp(eEepromEntry, dwTimeout);
            return Leave(ms, ret, "SetBusCnfReadProp() ret=");
        }

        public ECError ScanBus(uint dwTimeout)
        {
            // The timeout is logged here because it is the only argument.
            var ms = Enter("ScanBus(dwTimeout={0})", dwTimeout);
            var ret = _master.ScanBus(dwTimeout);
            return Leave(ms, ret, "ScanBus() ret=");
        }

        public ECError RescueScan(uint dwTimeout)
        {
            var ms = Enter("RescueScan(dwTimeout={0})", dwTimeout);
            var ret = _master.RescueScan(dwTimeout);
            return Leave(ms, ret, "RescueScan() ret=");
        }

        /// <summary>
        /// The inner call may leave the out status null, so Leave gets the slave count and result
        /// code only when an object came back.
        /// </summary>
        public ECError GetScanBusStatus(out SB_STATUS_NTFY_DESC oSbStatus)
        {
            var ms = Enter("GetScanBusStatus()");
            var ret = _master.GetScanBusStatus(out oSbStatus);
            // Reading dwSlaveCount or eResultCode without the null test would throw. In that case
            // the shorter Leave overload records just the error code.
            return (oSbStatus != null ) ? Leave(ms, ret, "GetScanBusStatus(oSbStatus=[dwSlaveCount={0}, eResultCode={1}]) ret=", oSbStatus.dwSlaveCount, oSbStatus.eResultCode) : 
                Leave(ms, ret, "GetScanBusStatus() ret=");
        }

        /// <summary>
        /// This call returns a plain slave id rather than an ECError, so Leave is called without an
        /// error code and its result is discarded. The caller receives ret itself.
        /// </summary>
        public uint GetSlaveId(ushort wStationAddress)
        {
            var ms = Enter("GetSlaveId(wStationAddress={0})", wStationAddress);
            var ret = _master.GetSlaveId(wStationAddress);
            // The id is passed to Leave as preformatted text because this Leave overload takes a
            // string rather than format arguments.
            Leave(ms, "GetSlaveId() ret=", ret.ToString());
            return ret;
        }

        public ECError GetSlaveFixedAddr(uint dwSlaveId, out ushort pwFixedAddr)
        {
            // The out fixed address is assigned by the inner call and then included in the exit
            // record, giving the station address a slave id maps to.
            var ms = Enter("GetSlaveFixedAddr(dwSlaveId={0})", dwSlaveId);
            var ret = _master.GetSlaveFixedAddr(dwSlaveId, out pwFixedAddr);
            return Leave(ms, ret, "GetSlaveFixedAddr(pwFixedAddr={0}) ret=", pwFixedAddr);
        }

        /// <summary>
        /// bFixedAddress chooses how wSlaveAddress is interpreted by the inner master; the returned
        /// info structure is not logged.
        /// </summary>
        public ECError GetSlaveInfo(bool bFixedAddress, ushort wSlaveAddress, out DN_EC_T_GET_SLAVE_INFO pGetSlaveInfo)
        {
            var ms = Enter("GetSlaveInfo(bFixedAddress={0}, wSlaveAddress={1})", bFixedAddress, wSlaveAddress);
            var ret = _master.GetSlaveInfo(bFixedAddress, wSlaveAddress, out pGetSlaveInfo);
            return Leave(ms, ret, "GetSlaveInfo() ret=");
        }

        public ECError GetCfgSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out DN_EC_T_CFG_SLAVE_INFO pSlaveInfo)
        {
            var ms = Enter("GetCfgSlaveInfo(bStationAddress={0}, wSlaveAddress={1})", bStationAddress, wSlaveAddress);
            var ret = _master.GetCfgSlaveInfo(bStationAddress, wSlaveAddress, out pSlaveInfo);
            return Leave(ms, ret, "GetCfgSlaveInfo() ret=");
        }
        
        public ECError GetBusSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out DN_EC_T_BUS_SLAVE_INFO pSlaveInfo)
        {
            var ms = Enter("GetBusSlaveInfo(bStationAddress={0}, wSlaveAddress={1})", bStationAddress, wSlaveAddress);
            var ret = _master.GetBusSlaveInfo(bStationAddress, wSlaveAddress, out pSlaveInfo);
            return Leave(ms, ret, "GetBusSlaveInfo() ret=");
        }
        /// <summary>
        /// Like GetSlaveId, this returns a bare count, so the exit record carries the number as
        /// text and no error code.
        /// </summary>
        public uint GetNumConnectedSlaves()
        {
            var ms = Enter("GetNumConnectedSlaves()");
            var ret = _master.GetNumConnectedSlaves();
            Leave(ms, "GetNumConnectedSlaves() ret=", ret.ToString());
            return ret;
        }

        /// <summary>
        /// The count of input variable entries is logged on exit, so a caller can size the
        /// wNumOfVarsToRead argument of the later GetSlaveInpVarInfo calls from it.
        /// </summary>
        public ECError GetSlaveInpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveInpVarInfoNumOf)
        {
            var ms = Enter("GetSlaveInpVarInfoNumOf(bFixedAddress={0}, wSlaveAddress={1})", bFixedAddress, wSlaveAddress);
            var ret = _master.GetSlaveInpVarInfoNumOf(bFixedAddress, wSlaveAddress, out pwSlaveInpVarInfoNumOf);
            return Leave(ms, ret, "GetSlaveInpVarInfoNumOf(pwSlaveInpVarInfoNumOf={0}) ret=", pwSlaveInpVarInfoNumOf);
        }

        public ECError GetSlaveOutpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveOutpVarInfoNumOf)
        {
            var ms = Enter("GetSlaveOutpVarInfoNumOf(bFixedAddress={0}, wSlaveAddress={1})", bFixedAddress, wSlaveAddress);
            var ret = _master.GetSlaveOutpVarInfoNumOf(bFixedAddress, wSlaveAddress, out pwSlaveOutpVarInfoNumOf);
            return Leave(ms, ret, "GetSlaveOutpVarInfoNumOf(pwSlaveOutpVarInfoNumOf={0}) ret=", pwSlaveOutpVarInfoNumOf);
        }

        /// <summary>
        /// pwReadEntries reports how many array entries the inner call filled, which may be fewer
        /// than wNumOfVarsToRead. Neither out value is logged.
        /// </summary>
        public ECError GetSlaveInpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
        {
            var ms = Enter("GetSlaveInpVarInfoEx(bFixedAddress={0}, wSlaveAddress={1}, wNumOfVarsToRead={2})", bFixedAddress, wSlaveAddress, wNumOfVarsToRead);
            var ret = _master.GetSlaveInpVarInfoEx(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            return Leave(ms, ret, "GetSlaveInpVarInfoEx() ret=");
        }

        public ECError GetSlaveOutpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
        {
            var ms = Enter("GetSlaveOutpVarInfoEx(bFixedAddress={0}, wSlaveAddress={1}, wNumOfVarsToRead={2})", bFixedAddress, wSlaveAddress, wNumOfVarsToRead);
            var ret = _master.GetSlaveOutpVarInfoEx(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            return Leave(ms, ret, "GetSlaveOutpVarInfoEx() ret=");
        }

        /// <summary>
        /// This differs from GetSlaveInpVarInfoEx only in the element type of the out array.
        /// </summary>
        public ECError GetSlaveInpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
        {
            var ms = Enter("GetSlaveInpVarInfo(bFixedAddress={0}, wSlaveAddress={1}, wNumOfVarsToRead={2})", bFixedAddress, wSlaveAddress, wNumOfVarsToRead);
            var ret = _master.GetSlaveInpVarInfo(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            return Leave(ms, ret, "GetSlaveInpVarInfo() ret=");
        }

        public ECError GetSlaveOutpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
        {
            var ms = Enter("GetSlaveOutpVarInfo(bFixedAddress={0}, wSlaveAddress={1}, wNumOfVarsToRead={2})", bFixedAddress, wSlaveAddress, wNumOfVarsToRead);
            var ret = _master.GetSlaveOutpVarInfo(bFixedAddress, wSlaveAddress, wNumOfVarsToRead, out pSlaveProcVarInfoEntries, out pwReadEntries);
            return Leave(ms, ret, "GetSlaveOutpVarInfo() ret=");
        }

        /// <summary>
        /// The NetId structure is returned to the caller but left out of the exit record.
        /// </summary>
        public ECError AoeGetSlaveNetId(uint dwSlaveId, out DN_EC_T_AOE_NETID poAoeNetId)
        {
            var ms = Enter("AoeGetSlaveNetId(dwSlaveId={0})", dwSlaveId);
            var ret = _master.AoeGetSlaveNetId(dwSlaveId, out poAoeNetId);
            return Leave(ms, ret, "AoeGetSlaveNetId() ret=");
        }

        /// <summary>
        /// The target NetId is passed by ref in AoeRead only, so the inner call may replace it;
        /// AoeWrite and AoeReadWrite take it by value.
        /// </summary>
        public ECError AoeRead(uint dwSlaveId, ref DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
        {
            // The four addressing values are logged; the data buffer, length and timeout are not.
            var ms = Enter("AoeRead(dwSlaveId={0}, wTargetPort={1}, dwIndexGroup={2}, dwIndexOffset={3})", dwSlaveId, wTargetPort, dwIndexGroup, dwIndexOffset);
            var ret = _master.AoeRead(dwSlaveId, ref poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwDataLength, pbyData, out pdwDataOutLen, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            return Leave(ms, ret, "AoeRead() ret=");
        }

        public ECError AoeWrite(uint dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
        {
            var ms = Enter("AoeWrite(dwSlaveId={0}, wTargetPort={1}, dwIndexGroup={2}, dwIndexOffset={3})", dwSlaveId, wTargetPort, dwIndexGroup, dwIndexOffset);
            var ret = _master.AoeWrite(dwSlaveId, poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwDataLength, pbyData, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            return Leave(ms, ret, "AoeWrite() ret=");
        }

        /// <summary>
        /// One pbyData buffer serves both directions, with separate read and write lengths;
        /// pdwDataOutLen reports how much came back.
        /// </summary>
        public ECError AoeReadWrite(uint dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwReadDataLen,
            uint dwWriteDataLen, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
        {
            var ms = Enter("AoeReadWrite(dwSlaveId={0}, wTargetPort={1}, dwIndexGroup={2}, dwIndexOffset={3})", dwSlaveId, wTargetPort, dwIndexGroup, dwIndexOffset);
            var ret = _master.AoeReadWrite(dwSlaveId, poTargetNetId, wTargetPort, dwIndexGroup, dwIndexOffset, dwReadDataLen, dwWriteDataLen, pbyData, out pdwDataOutLen, out pdwErrorCode, out pdwCmdResult, dwTimeout);
            return Leave(ms, ret, "AoeReadWrite() ret=");
        }
        public ECError GetSrcMacAddress(out DN_ETHERNET_ADDRESS pMacSrc)
        {
            var ms = Enter("GetSrcMacAddress()");
            var ret = _master.GetSrcMacAddress(out pMacSrc);
            // BitConverter.ToString renders the address bytes as dash-separated hex pairs. A null
            // result is logged as the text (null), so a failed call cannot throw here.
            return Leave(ms, ret, "GetSrcMacAddress(pMacSrc.b={0}) ret=", (pMacSrc != null) ? BitConverter.ToString(pMacSrc.b) : "(null)");
        }
    }

    public partial class Master: IMaster, IDisposable
    {
        #region Private fields
        /// <summary>
        /// This receives every event relayed from the native master as well as ExecJob errors.
        /// Dispose sets it to null, so any handler that runs after Dispose would dereference null.
        /// </summary>
        private IMasterNotifier _notifier;
        /// <summary>
        /// Set only after EoeInstallEndpoint succeeds and cleared only after EoeUninstallEndpoint
        /// succeeds. JobTask reads it to decide whether to trigger the EoE transmit event.
        /// </summary>
        private bool _eoeInstalled;
        #endregion

        #region Private properties
        /// <summary>
        /// Created in the constructor and released and nulled in Dispose. Every pass-through call
        /// in Master goes through it, so none may be used after Dispose.
        /// </summary>
        private CEcMasterDotNet EcMasterDotNet { get; set; }
        #endregion

        #region Public properties
        /// <summary>
        /// When null, JobTask sends all cyclic frames in one job each cycle; when set, each entry
        /// controls how often its task id is sent.
        /// </summary>
        public CyclicTask[] CyclicTasks { get; set; }
        #endregion

        /// <summary>
        /// The five handlers are attached right after construction, so the notifier must be ready
        /// to receive calls from this point on.
        /// </summary>
        internal Master(IMasterNotifier notifier)
        {
            EcMasterDotNet = new CEcMasterDotNet();
            _notifier = notifier;
            EcMasterDotNet.OnEcNotification += OnNotification;
            EcMasterDotNet.OnRasNotification += OnRasNotification;
            EcMasterDotNet.OnPerfNotification += OnPerfNotification;
            EcMasterDotNet.OnDbgMsgNotification += OnDbgMsgNotification;
            EcMasterDotNet.OnTranslateNotification += OnTranslateNotification;
            // Two frequent notification codes are throttled with a value of 1000 each, so repeated
            // reports of them reach the relay less often than they occur.
            EcMasterDotNet.ThrottleNotification(DN_NotifyCode.DN_EC_NOTIFY_CYCCMD_WKC_ERROR, 1000);
            EcMasterDotNet.ThrottleNotification(DN_NotifyCode.DN_EC_NOTIFY_NOT_ALL_DEVICES_OPERATIONAL, 1000);
        }
        /// <summary>
        /// The handlers are detached before the native object is disposed, so no event can arrive
        /// through this instance while or after it is torn down.
        /// </summary>
        public void Dispose()
        {
            EcMasterDotNet.OnEcNotification -= OnNotification;
            EcMasterDotNet.OnRasNotification -= OnRasNotification;
            EcMasterDotNet.OnPerfNotification -= OnPerfNotification;
            EcMasterDotNet.OnDbgMsgNotification -= OnDbgMsgNotification;
            EcMasterDotNet.OnTranslateNotification -= OnTranslateNotification;
            EcMasterDotNet.Dispose();
            EcMasterDotNet = null;
            _notifier = null;
        }

        /// <summary>
        /// Each of the five relays passes its arguments unchanged to the matching method on
        /// _notifier.
        /// </summary>
        private void OnNotification(DN_NotifyType type, DN_NotifyCode code, object data, string[] errMsgs)
        {
            _notifier.OnNotification(type, code, data, errMsgs);
        }

        private void OnRasNotification(DN_NotifyType type, DN_RasNotifyCode code, object data, string[] errMsgs)
        {
            _notifier.OnRasNotification(type, code, data, errMsgs);
        }

        private void OnPerfNotification(string functionName, uint usedTime)
        {
            _notifier.OnPerfNotification(functionName, usedTime);
        }

        private void OnDbgMsgNotification(DN_EC_LOG_TYPE type, DN_EC_LOG_LEVEL severity, string msg)
        {
            _notifier.OnDbgMsgNotification(type, severity, msg);
        }

        /// <summary>
        /// The message is passed by ref so the notifier can replace it, and the new text flows back
        /// to the native side through the same reference.
        /// </summary>
        private void OnTranslateNotification(uint code, ref string msg)
        {
            _notifier.OnTranslateNotification(code, ref msg);
        }
        /// <summary>
        /// These are passed straight through; the instance id and parameter objects are not checked
        /// here.
        /// </summary>
        public ECError InitMaster(uint dwMasterInstanceId, DN_EC_T_INIT_MASTER_PARMS oInitMaster,
            DN_EC_T_INITRASPARAMS oRasParms, bool bUseAuxClock)
        {
            return EcMasterDotNet.InitMaster(dwMasterInstanceId, oInitMaster, oRasParms, bUseAuxClock);
        }

        public ECError DeinitMaster()
        {
            return EcMasterDotNet.DeinitMaster();
        }

        /// <summary>
        /// This replaces the table reference outright. JobTask picks up the new table on its next
        /// call, and null returns it to send-all mode.
        /// </summary>
        public void SetCyclicTasks(CyclicTask[] cyclicTasks)
        {
            CyclicTasks = cyclicTasks;
        }

        public ECError GetVersion(out uint pdwVersion)
        {
            return EcMasterDotNet.GetVersion(out pdwVersion);
        }
        /// <summary>
        /// The text comes from the native master first and is then given to the shared
        /// EcTextManager to translate, keyed by the numeric error code.
        /// </summary>
        public string GetErrorText(ECError eErrorCode)
        {
            var msg = EcMasterDotNet.GetErrorText(eErrorCode);
            EcTextManager textManager = EcTextManager.Instance;
            // When no translation data is loaded, the native text is returned as is.
            if (textManager.IsLoaded)
            {
                textManager.TranslateMessage((uint)eErrorCode, ref msg);
            }
            return msg;
        }

        /// <summary>
        /// This is a raw control channel. The meaning of dwCode and the buffer layouts belong to
        /// the native library, and the output array is created by the callee.
        /// </summary>
        public ECError IoControl(uint dwCode, byte[] pbyInBuf, uint dwInBufSize, out byte[] pbyOutBuf, uint dwOutBufSize, out uint pdwNumOutData)
        {
            return EcMasterDotNet.IoControl(dwCode, pbyInBuf, dwInBufSize, out pbyOutBuf, dwOutBufSize,
                out pdwNumOutData);
        }

        public string ConvertMasterString(byte[] abyData, int dwOffset, int dwLen)
        {
            return EcMasterDotNet.ConvertMasterString(abyData, dwOffset, dwLen);
        }

        public void EnablePerformanceMeasuring(bool bEnable)
        {
            EcMasterDotNet.EnablePerformanceMeasuring(bEnable);
        }

        /// <summary>
        /// This runs one cycle of master work in a fixed order: process received frames, trigger
        /// EoE, send cyclic frames, run the master timer job, then send acyclic frames.
        /// </summary>
        public void JobTask(bool useRemoteMaster)
        {
            // In remote mode the only local work is the EoE transmit trigger, when an endpoint is
            // installed; frame processing and all ExecJob steps are skipped.
            if (useRemoteMaster)
            {
                if (_eoeInstalled)
                    EcMasterDotNet.EoeTriggerTxEvent();
                return;
            }
            /* execute master jobs should always be called to ensure an optimal bus performance */
            bool bAllCycFramesProcessed;
            // Received frames are processed before anything is sent, so the sends below use input
            // that is up to date. The out flag is read but not used.
            EcMasterDotNet.ExecJobProcessAllRxFrames(out bAllCycFramesProcessed);

            // The EoE transmit event is triggered after receive processing on every local cycle,
            // but only while an endpoint is installed.
            if (_eoeInstalled)
                EcMasterDotNet.EoeTriggerTxEvent();

            if (CyclicTasks != null)
            {
                // Tasks are visited in array order, so when several reach zero in the same cycle
                // their frames go out in that order.
                for (var i = 0; i < CyclicTasks.Length; i++)
                {
                    var cyclicCfg = CyclicTasks[i];
                    // The counter is decremented through the local cyclicCfg, and the decremented
                    // value decides whether this task sends this cycle. For example, with
                    // CurWaitCycle at 1 it drops to 0, the frames are sent, and CurWaitCycle is
                    // reset to WaitFactor.
                    var curWaitCycle = --cyclicCfg.CurWaitCycle;
                    if (curWaitCycle == 0)
                    {
                        // Only frames that belong to this task id are sent, rather than all cyclic
                        // frames.
                        EcMasterDotNet.ExecJobSendCycFramesByTaskId(CyclicTasks[i].TaskId);
                        CyclicTasks[i].CurWaitCycle = CyclicTasks[i].WaitFactor;
                    }
                }
            }
            else
            {
                // Without a task table, every cyclic frame is sent once per call.
                ExecJob(DN_EC_T_USER_JOB.EC_JOB_SEND_ALL_CYC_FRAMES);
            }

            // The timer job runs after the cyclic sends and before the acyclic sends on every
            // local cycle.
            ExecJob(DN_EC_T_USER_JOB.EC_JOB_MASTER_TIMER);

            ExecJob(DN_EC_T_USER_JOB.EC_JOB_SEND_ACYC_FRAMES);
        }

        /// <summary>
        /// Only EC_EVAL_EXPIRED is reported to the notifier, tagged with the text ExecJob; the
        /// master gives no other feedback on errors from these jobs.
        /// </summary>
        private void ExecJob(DN_EC_T_USER_JOB eUserJob)
        {
            var error = EcMasterDotNet.ExecJob(eUserJob);
            if (error == ECError.EC_EVAL_EXPIRED)
            {
                _notifier.OnErrNotification(error, "ExecJob");
            }
        }

        /// <summary>
        /// The object index selects an entry in the master's own object dictionary; the result
        /// comes back untyped as object.
        /// </summary>
        public ECError SdoUploadMasterOd(ushort wObIndex, uint dwTimeout,
            out object pobjMasterOd)
        {
            return EcMasterDotNet.SdoUploadMasterOd(wObIndex, dwTimeout, out pobjMasterOd);
        }

        /// <summary>
        /// pbyData receives up to dwDataLen bytes, and pdwOutDataLen reports how many were actually
        /// written.
        /// </summary>
        public ECError CoeSdoUpload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex,
            byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout, uint dwFlags)
        {
            return EcMasterDotNet.CoeSdoUpload(dwSlaveId, wObIndex, byObSubIndex, pbyData, dwDataLen, out pdwOutDataLen, dwTimeout, dwFlags);
        }

        public ECError CoeSdoDownload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex,
            byte[] pbyData, uint dwDataLen, uint dwTimeout, uint dwFlags)
        {
            return EcMasterDotNet.CoeSdoDownload(dwSlaveId, wObIndex, byObSubIndex, pbyData, dwDataLen, dwTimeout, dwFlags);
        }

        /// <summary>
        /// This maps to the native CoeGetODList2. dwLen bounds the list and pdwOutLen reports the
        /// number of entries returned.
        /// </summary>
        public ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType,
            out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout)
        {
            return EcMasterDotNet.CoeGetODList2(dwSlaveId, eListType, out pList, dwLen, out pdwOutLen, dwTimeout);
        }

        /// <summary>
        /// This maps to the native MbxTferCreate2 and returns an IntPtr handle of the kind taken by
        /// the *Req methods and the other MbxTfer methods in this file.
        /// </summary>
        public ECError MbxTferCreate(uint dwBufferSize, out IntPtr pMbxTfer)
        {
            return EcMasterDotNet.MbxTferCreate2(dwBufferSize, out pMbxTfer);
        }

        public ECError MbxTferCopy(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen)
        {
            return EcMasterDotNet.MbxTferCopy(pMbxTfer, abyData, dwDataLen);
        }

        /// <summary>
        /// Unlike MbxTferCopy, this variant also reports through pdwOutDataLen how many bytes were
        /// copied.
        /// </summary>
        public ECError MbxTferCopy2(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen, out uint pdwOutDataLen)
        {
            return EcMasterDotNet.MbxTferCopy2(pMbxTfer, abyData, dwDataLen, out pdwOutDataLen);
        }

        public ECError MbxTferWait(IntPtr pMbxTfer)
        {
            return EcMasterDotNet.MbxTferWait(pMbxTfer);
        }

        public ECError MbxTferAbort(IntPtr pMbxTfer)
        {
            return EcMasterDotNet.MbxTferAbort(pMbxTfer);
        }

        /// <summary>
        /// This is the only MbxTfer call here with no error result; the handle should not be passed
        /// to other calls afterwards.
        /// </summary>
        public void MbxTferDelete(IntPtr pMbxTfer)
        {
            EcMasterDotNet.MbxTferDelete(pMbxTfer);
        }

        /// <summary>
        /// The description is requested through an existing mailbox transfer handle, which the
        /// caller supplies.
        /// </summary>
        public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex,
            out DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout)
        {
            return EcMasterDotNet.CoeGetObjectDescReq(pMbxTfer, dwSlaveId, wIndex, out oObjDesc, dwTimeout);
        }

        /// <summary>
        /// byValueInfoType is passed unchanged to choose which parts of the entry description are
        /// requested.
        /// </summary>
        public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex,
            byte bySubIndex, byte byValueInfoType,
            out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout)
        {
            return EcMasterDotNet.CoeGetEntryDescReq(pMbxTfer, dwSlaveId, wIndex, bySubIndex, byValueInfoType, out oEntryDesc, dwTimeout);
        }

        /// <summary>
        /// The element flags and the IDN select what is written on drive byDriveNo.
        /// </summary>
        public ECError SoeWrite(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags,
            ushort wIdn, byte[] pbyData, uint dwDataLen, uint dwTimeout)
        {
            return EcMasterDotNet.SoeWrite(dwSlaveId, byDriveNo, pbyElementFlags, wIdn, pbyData, dwDataLen, dwTimeout);
        }

        public ECError SoeRead(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags,
            ushort wIdn, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout)
        {
            return EcMasterDotNet.SoeRead(dwSlaveId, byDriveNo, pbyElementFlags, wIdn, pbyData, dwDataLen, out pdwOutDataLen, dwTimeout);
        }

        /// <summary>
        /// The configuration is read from the stream by the native master, and tConfigType tells it
        /// what kind of data the stream holds.
        /// </summary>
        public ECError ConfigureMaster(DN_EC_T_CNF_TYPE tConfigType, Stream oConfigData)
        {
            return EcMasterDotNet.ConfigureMaster(tConfigType, oConfigData);
        }

        /// <summary>
        /// The configuration is passed by ref, so the native call may write values back into the
        /// caller's structure.
        /// </summary>
        public ECError DcmConfigure(ref DN_EC_T_DCM_CONFIG pDcmConfig, uint dwInSyncTimeout)
        {
            return EcMasterDotNet.DcmConfigure(ref pDcmConfig, dwInSyncTimeout);
        }

        public ECError GetCyclicConfigInfo(out DN_EC_T_CYC_CONFIG_DESC[] oCyclicConfigInfo)
        {
            return EcMasterDotNet.GetCyclicConfigInfo(out oCyclicConfigInfo);
        }

        public ECError RegisterClient(out REGISTERRESULTS pRegRes)
        {
            return EcMasterDotNet.RegisterClient(out pRegRes);
        }

        public ECError UnregisterClient()
        {
            return EcMasterDotNet.UnregisterClient();
        }

        public ECError GetSlaveState(uint dwSlaveId, out ushort pwCurrDevState, out ushort pwReqDevState)
        {
            return EcMasterDotNet.GetSlaveState(dwSlaveId, out pwCurrDevState, out pwReqDevState);
        }

        public ECError SetSlaveState(uint dwSlaveId, ushort wNewReqDevState, uint dwTimeout)
        {
            return EcMasterDotNet.SetSlaveState(dwSlaveId, wNewReqDevState, dwTimeout);
        }

        public DN_EC_T_STATE GetMasterState()
        {
            return EcMasterDotNet.GetMasterState();
        }

        public ECError SetMasterState(uint dwTimeout, DN_EC_T_STATE eReqState)
        {
            return EcMasterDotNet.SetMasterState(dwTimeout, eReqState);
        }

        /// <summary>
        /// The endpoint flag changes only on EC_NOERROR, so a failed install leaves JobTask's EoE
        /// triggering as it was.
        /// </summary>
        public ECError EoeInstallEndpoint(bool bCreateTxEvent, string strInterfaceName, string strInterfaceGuid)
        {
            var error = EcMasterDotNet.EoeInstallEndpoint(bCreateTxEvent, strInterfaceName, strInterfaceGuid);
            if (error == ECError.EC_NOERROR)
                _eoeInstalled = true;
            return error;
        }

        /// <summary>
        /// The flag is cleared only when uninstalling succeeds; after a failure JobTask keeps
        /// triggering the EoE event.
        /// </summary>
        public ECError EoeUninstallEndpoint()
        {
            var error = EcMasterDotNet.EoeUninstallEndpoint();
            if (error == ECError.EC_NOERROR)
                _eoeInstalled = false;
            return error;
        }

        /// <summary>
        /// dwOffset and dwLength are byte values here, unlike the bit offsets and lengths used by
        /// the methods below.
        /// </summary>
        public ECError GetProcessData(bool bOutputData, uint dwOffset, byte[] pbyData, uint dwLength, uint dwTimeout)
        {
            return EcMasterDotNet.GetProcessData(bOutputData, dwOffset, pbyData, dwLength, dwTimeout);
        }

        /// <summary>
        /// The offset and length are counted in bits, so values that are not byte-aligned can be
        /// written into the process image.
        /// </summary>
        public ECError SetProcessDataBits(bool bOutputData, uint dwBitOffsetPd,
            byte[] pbyDataSrc, uint dwBitLengthSrc, uint dwTimeout)
        {
            return EcMasterDotNet.SetProcessDataBits(bOutputData, dwBitOffsetPd, pbyDataSrc, dwBitLengthSrc, dwTimeout);
        }

        /// <summary>
        /// Forced values are tied to dwClientId, so the release calls need the same id to undo
        /// them.
        /// </summary>
        public ECError ForceProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd,
            ushort wBitLength, byte[] abyData, uint dwTimeout)
        {
            return EcMasterDotNet.ForceProcessDataBits(dwClientId, bOutputData, dwBitOffsetPd, wBitLength, abyData, dwTimeout);
        }

        public ECError ReleaseProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd,
            ushort wBitLength, uint dwTimeout)
        {
            return EcMasterDotNet.ReleaseProcessDataBits(dwClientId, bOutputData, dwBitOffsetPd, wBitLength, dwTimeout);
        }

        /// <summary>
        /// This drops every forced range held by the given client in one call, instead of releasing
        /// each range by offset.
        /// </summary>
        public ECError ReleaseAllProcessDataBits(uint dwClientId, uint dwTimeout)
        {
            return EcMasterDotNet.ReleaseAllProcessDataBits(dwClientId, dwTimeout);
        }
    }
}
}
