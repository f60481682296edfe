/*
 * Declares platform-invoke entry points into the native library EcMasterDotNetNative, so managed
 * code can drive the master, its slaves, mailbox transfers, notifications, remote-access links and
 * timing helpers through one static class. Data crosses in three forms: scalars and enums by
 * value, structs and counters by ref so the native side can write results back, and buffers either
 * as byte[] pinned for the call or as raw IntPtr memory the caller manages. Handles such as
 * mailbox transfers, events, endpoints and measurement descriptors come back through ref IntPtr
 * and are later passed by value to the matching wait, copy, stop or delete call. Most calls return
 * a UInt32 that the caller must check, because the marshaller raises no exception for it.
 */
using System;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    /// <summary>
    /// Holds only static extern declarations and no fields, so it keeps no managed state between
    /// calls; any state is reached through the instance ids and IntPtr handles passed in. With no
    /// access modifier the class is internal, so its public members are reachable only inside this
    /// assembly. Every declaration names the same library and none sets CharSet, so strings cross
    /// as null-terminated narrow-character text and bools as 4-byte integers, nonzero meaning true.
    /// </summary>
    class CEcWrapper
    {
        #region generic EC-API

        /// <summary>
        /// The path crosses as a null-terminated narrow string. With a void return the caller gets
        /// no sign of whether the native side accepted it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecSetInstallDir(string installDir);

        /// <summary>
        /// fRasClient crosses as a 4-byte integer. pdwInternalID is passed by address, so whatever
        /// the native side stores there shows up in the caller's variable after the call, separate
        /// from the UInt32 return value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecInit(UInt32 dwMasterID, bool fRasClient, ref UInt32 pdwInternalID);

        /// <summary>
        /// Returns nothing, so a failure during teardown cannot be seen from managed code.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecDone(UInt32 dwInstanceID);

        /// <summary>
        /// Maps one UInt32 to another through the return value alone, with no separate result
        /// parameter.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMasterByID(UInt32 dwInstanceID);

        #endregion

        #region OS & helper functions

        /// <summary>
        /// Only one string crosses, so the message must be fully composed in managed code before
        /// the call.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecOsDbgMsg(string szFormat);

        /// <summary>
        /// The count is a UInt32 and wraps from 4,294,967,295 back to 0. Take differences with
        /// unchecked UInt32 subtraction: 5 minus 4,294,967,290 gives 11, the true elapsed count
        /// across the wrap.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecOsQueryMsecCount();

        /// <summary>
        /// The helper struct goes by ref, so the text the native side places in it is visible to
        /// the caller afterwards; the uint return is separate from that text.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecGetText2(uint dwTextId, ref SDN_EC_STRING_HLP data);

        /// <summary>
        /// pvOsEvent is an untyped native handle, such as one returned by ecOsCreateEvent, and the
        /// marshaller passes it through unchecked.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecOsAuxClkInit(UInt32 dwCpuIndex, UInt32 dwFrequencyHz, IntPtr pvOsEvent);

        /// <summary>
        /// No argument says which initialisation this undoes.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecOsAuxClkDeinit();

        /// <summary>
        /// The returned handle is a plain IntPtr with no finaliser or SafeHandle around it, so it
        /// stays allocated until the caller passes it to ecOsDeleteEvent.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern IntPtr ecOsCreateEvent();

        /// <summary>
        /// The caller's IntPtr keeps its old value after this call, so clear it to keep later waits
        /// from passing a released handle.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecOsDeleteEvent(IntPtr pvEvent);

        /// <summary>
        /// Unlike ecOsWaitForEvent2, this takes a timeout and returns a UInt32 rather than a bool.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecOsWaitForEvent(IntPtr pvEvent, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecOsDeleteThreadHandle(IntPtr pvThreadObject);

        /// <summary>
        /// Takes a raw IntPtr instead of a delegate, so the marshaller converts nothing; whatever
        /// produced the pointer must keep its target valid for as long as the native side may call
        /// it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecEnablePerformanceMeasuring(IntPtr pfPerformanceMeasuring);

        /// <summary>
        /// Uses the same raw-pointer form as ecEnablePerformanceMeasuring, with the same lifetime
        /// duty on the caller.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecEnableTranslation(IntPtr pfTranslation);

        /// <summary>
        /// The enum crosses as its underlying integer, so renumbering EC_T_DEFALT_VALUE members
        /// changes which value the native side looks up.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetDefaultValue(EC_T_DEFALT_VALUE defVal);

        /// <summary>
        /// The parameter struct goes by ref, so changes the native code makes to it reach the
        /// caller. The same dwCode also appears in ecIoControl2 and ecIoControl3, which carry the
        /// data as byte[] or IntPtr buffers instead.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecIoControl(UInt32 dwInstanceID, UInt32 dwCode, ref SDN_EC_T_IOCTLOPARMS pParms);

        /// <summary>
        /// eUserJob crosses as its integer value; pvParam is a single UInt32 passed by address, so
        /// the native side can read it and overwrite it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecExecDefaultJob(UInt32 dwInstanceID, DN_EC_T_USER_JOB eUserJob, ref UInt32 pvParam);

        #endregion

        #region EoE support

        /// <summary>
        /// Both strings cross as null-terminated narrow text, and a null string becomes a null
        /// pointer. The endpoint handle comes back through pEoe and is what ecEoeTriggerTxEvent and
        /// ecEoeUninstallEndpoint take.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecEoeInstallEndpoint(UInt32 dwInstanceID, bool bCreateTxEvent, String strInterfaceName, String strInterfaceGuid, ref IntPtr pEoe);

        /// <summary>
        /// The handle goes by value, so the caller's IntPtr still holds the old value afterwards
        /// and should be cleared.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecEoeUninstallEndpoint(IntPtr pEoe);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecEoeTriggerTxEvent(IntPtr pEoe);

        #endregion

        #region EC-Master

        // helper functions
        [DllImport("EcMasterDotNetNative")]
        public static extern string ecESCTypeText(byte byESCType, bool bLong);

        /// <summary>
        /// Both bools cross as 4-byte integers; dwTimeout is a plain UInt32 with no unit stated in
        /// this declaration.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecRestartScanBus(UInt32 dwInstanceID, UInt32 dwTimeout, bool bReadRevisionNo, bool bReadSerialNo);

        /// <summary>
        /// The EEPROM entry selector crosses as its integer value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetBusCnfReadProp(UInt32 dwInstanceID, DN_EC_T_eEEPENTRY eEEPROMEntry, UInt32 dwTimeout);

        /// <summary>
        /// Each buffer is declared as byte[], so the marshaller passes a pointer to the array
        /// data, pinned for the duration of the call. The size arguments still describe byte
        /// counts, and pdwNumOutData receives the number of bytes the native side produced.
        /// ecIoControl3 is the raw-pointer variant of this call.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecIoControl2(UInt32 dwInstanceID, UInt32 dwCode, byte[] pbyInBuf, UInt32 dwInBufSize, byte[] pbyOutBuf, UInt32 dwOutBufSize, ref UInt32 pdwNumOutData);

        /// <summary>
        /// wAutoIncAddr is a signed Int16 here, while other calls take UInt16 addresses. The 16
        /// bits cross unchanged, so an address written as 0xFFFF in a UInt16 call is -1 in this
        /// one.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetBusScanSlaveInfoDesc(UInt32 dwInstanceID, Int16 wAutoIncAddr, ref SDN_EC_T_SB_SLAVEINFO_DESC oSlaveInfoDesc);

        /// <summary>
        /// The status struct is filled through ref, so its fields are valid only when the returned
        /// UInt32 reports success.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetScanBusStatus(UInt32 dwInstanceID, ref SDN_EC_T_SB_STATUS_NTFY_DESC oSbStatus);

        /// <summary>
        /// Takes both an IntPtr transfer handle and a description struct passed by ref, next to a
        /// client id and transfer id; ecCoeGetObjectDesc has no result parameter of its own.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetObjectDescReq(UInt32 dwInstanceID, UInt32 dwClntId, UInt32 dwTransferId, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wIndex, ref SDN_EC_T_COE_OBDESC oObjDesc, UInt32 dwTimeout);

        /// <summary>
        /// Same shape as ecCoeGetObjectDescReq, with a subindex byte and a value-info byte added.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetEntryDescReq(UInt32 dwInstanceID, UInt32 dwClntId, UInt32 dwTransferId, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wIndex, byte bySubIndex, byte byValueInfoType, ref SDN_EC_T_COE_ENTRYDESC oObjDesc, UInt32 dwTimeout);

        /// <summary>
        /// pList is raw memory owned by the caller and described only by dwLen, so the block must
        /// really span dwLen; the amount produced comes back through pdwOutLen.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetODList2(UInt32 dwInstanceID, UInt32 dwClntId, UInt32 dwTransferId, UInt32 dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, IntPtr pList, UInt32 dwLen, ref UInt32 pdwOutLen, UInt32 dwTimeout);

        /// <summary>
        /// Writes a transfer handle through pMbxTfer. Unlike ecMbxTferCreate2 it takes no client or
        /// transfer id, only the buffer size.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferCreate3(UInt32 dwInstanceID, UInt32 dwBufferSize, ref IntPtr pMbxTfer);

        /// <summary>
        /// The handle written to pMbxTfer is the one the CoE, FoE, SoE, AoE and VoE request calls
        /// take by value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferCreate2(UInt32 dwInstanceID, UInt32 dwClntId, UInt32 dwTransferId, UInt32 dwBufferSize, ref IntPtr pMbxTfer);

        /// <summary>
        /// Returns a UInt32, whereas ecMbxTferDelete returns nothing; both take the handle by
        /// value, so the caller's copy is not cleared.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferDelete2(UInt32 dwInstanceID, IntPtr pMbxTfer);

        /// <summary>
        /// Takes only the instance id and the handle.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferWait(UInt32 dwInstanceID, IntPtr pMbxTfer);

        /// <summary>
        /// abyData is pinned only for this call and only its address crosses, with no array bounds,
        /// so dwDataLen must not exceed abyData.Length.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferCopy(UInt32 dwInstanceID, IntPtr pMbxTfer, byte[] abyData, UInt32 dwDataLen);

        /// <summary>
        /// Adds pdwOutDataLen, which reports back through its ref how many bytes were placed in
        /// abyData.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferCopy2(UInt32 dwInstanceID, IntPtr pMbxTfer, byte[] abyData, UInt32 dwDataLen, ref UInt32 pdwOutDataLen);

        /// <summary>
        /// Both buffer lengths are UInt16, so each side is capped at 65,535 bytes per call: a
        /// 70,000-byte array cannot be described here. The length that comes back is a full UInt32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecNotifyApp2(UInt32 dwInstanceID, UInt32 dwCode, byte[] pInData, UInt16 wDataLen, byte[] pOutData, UInt16 wOutLen, ref UInt32 pdwOutDataLen);

        /// <summary>
        /// The pointer and size returned through the refs refer to native memory; read it with
        /// Marshal.Copy or Marshal.PtrToStructure, because the marshaller does not copy it into
        /// managed objects.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNotificationData(UInt32 dwCode, UInt32 dwCodeType, IntPtr pInData, ref IntPtr pOutData, ref UInt32 pOutDataSize);

        /// <summary>
        /// Both buffers cross as raw pointers, and only the output side carries a size.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetNotificationData(IntPtr pInData, IntPtr pOutData, UInt32 dwOutDataSize);

        /// <summary>
        /// Needs no instance id; the code alone is mapped to a UInt32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecParseNotificationType(UInt32 dwCode);

        /// <summary>
        /// The parsed result comes back as a raw pointer in pOutData. ecGetNotificationErrMsg and
        /// ecFreeNotificationErrMsg take a pointer of this type for reading and releasing.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecParseNotificationErrMsg(UInt32 dwInstanceID, UInt32 dwCode, IntPtr pInData, ref IntPtr pOutData);

        /// <summary>
        /// Same signature as ecParseNotificationErrMsg.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecParseRasNotificationErrMsg(UInt32 dwInstanceID, UInt32 dwCode, IntPtr pInData, ref IntPtr pOutData);

        /// <summary>
        /// dwIdx picks one entry behind pInData, and its text is written into the helper struct
        /// passed by ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNotificationErrMsg(IntPtr pInData, UInt32 dwIdx, ref SDN_EC_STRING_HLP data);

        /// <summary>
        /// Returns nothing, so a failed release is invisible; clear the caller's IntPtr afterwards
        /// so it is not passed again.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecFreeNotificationErrMsg(IntPtr pInData);

        /// <summary>
        /// pInData is read, and two outputs come back: the struct, written into the caller's own
        /// variable because it travels by address, and a second pointer through pInData3.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecParseMbxTransferData(IntPtr pInData, /*very important ref*/ ref SDN_EC_T_MBXTFER pInData2, ref IntPtr pInData3);

        /// <summary>
        /// The bool return comes from a 4-byte integer, nonzero meaning true. No timeout is passed,
        /// so how long the call blocks is up to the native side.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern bool ecOsWaitForEvent2(IntPtr pvEvent);

        #endregion

        #region EC-Master API

        // Startup

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ForceSlvStatCollection(UInt32 dwInstanceID);

        /// <summary>
        /// uint and UInt32 in these declarations are the same type, so the mixed spelling has no
        /// effect on marshalling.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetAllSlavesMustReachState(uint dwInstanceID, bool bAllSlavesMustReachState);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetAdditionalVariablesForSpecificDataTypesEnabled(uint dwInstanceID, bool bAdditionalVariablesForSpecificDataTypes);

        /// <summary>
        /// One call both enables and disables a notification code for a given client id, chosen by
        /// the bool.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecEnableNotification(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 tNotifyCode, bool bEnable);

        /// <summary>
        /// Has the same parameter list as ecGetSlaveStatistics.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlvStatistics(UInt32 dwInstanceID, UInt32 dwSlaveId, ref SDN_EC_T_SLVSTATISTICS_DESC oStatistics);

        /// <summary>
        /// dwCycEntryIndex selects which entry is described in the struct filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetCyclicConfigInfo(UInt32 dwInstanceID, UInt32 dwCycEntryIndex, ref SDN_EC_T_CYC_CONFIG_DESC tConfigDesc);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetScanBusEnable(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecSetScanBusStatus(uint dwInstanceID);

        /// <summary>
        /// The address crosses as a full 32-bit uint.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecReadIdentifyObj(uint dwInstanceID, uint wFixedAddr);

        /// <summary>
        /// Both the request and the response struct go by ref, so the native side can read the
        /// first and fill the second in the caller's variables.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecGetSlaveInfoEx(uint dwInstanceID, ref SDN_SB_SLAVEINFO_REQ_DESC oReq, ref SDN_SB_SLAVEINFO_RES_DESC oRes);

        /// <summary>
        /// Both buffers cross as raw IntPtr values, and pbyOutBuf goes by address, so the native
        /// side may replace the pointer itself. Nothing in this declaration frees the memory behind
        /// either pointer.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecIoControl3(uint dwInstanceID, uint dwCode, IntPtr pbyInBuf, uint dwInBufSize, ref IntPtr pbyOutBuf, uint dwOutBufSize, ref uint pdwNumOutData);

        /// <summary>
        /// The native text returned is converted by the marshaller into a managed string.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern string ecRasErrorText(UInt32 dwError);

        /// <summary>
        /// Returns its text the same way as ecRasErrorText.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern string ecRasEventText(UInt32 dwEvent);

        // ATemRAS server support 
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasSrvStart(ref SDN_ATEMRAS_T_SRVPARMS pParms, ref IntPtr ppHandle, bool bTraceEnable);

        /// <summary>
        /// Takes by value the handle that ecRasSrvStart wrote through its ref argument.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasSrvStop(IntPtr pvHandle, uint dwTimeout);

        // ATemRAS client support - functions for RAS clients
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasClntGetVersion();
        
        /// <summary>
        /// The parameter struct goes by ref, and the trace flag crosses as a 4-byte integer.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasClntInit(ref SDN_ATEMRAS_T_CLNTPARMS pParms, bool bTraceEnable);

        /// <summary>
        /// Takes only a timeout; no handle or instance id identifies what is closed.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasClntClose(UInt32 dwTimeout);

        /// <summary>
        /// The connection descriptor goes by ref, so values the native side writes into it reach
        /// the caller.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasClntAddConnection(UInt32 dwInstanceID, ref SDN_ATEMRAS_T_CLNTCONDESC pConDescm);

        /// <summary>
        /// pvConHandle is passed by value; clear the caller's copy after removal.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern uint ecRasClntRemoveConnection(UInt32 dwInstanceID, IntPtr pvConHandle, UInt32 dwTimeout);

        /// <summary>
        /// dwlFreqSet is 64-bit. The descriptor handle comes back through pTscMeasDesc and is the
        /// IntPtr that every other ecPerfMeas call takes.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasInit(ref IntPtr pTscMeasDesc, UInt64 dwlFreqSet, UInt32 dwNumMeas);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasDeinit(IntPtr pTscMeasDesc);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasEnable(IntPtr pTscMeasDesc);

        /// <summary>
        /// dwIndex selects one measurement slot within the descriptor; ecPerfMeasEnd takes the same
        /// index.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasStart(IntPtr pTscMeasDesc, UInt32 dwIndex);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasEnd(IntPtr pTscMeasDesc, UInt32 dwIndex);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasReset(IntPtr pTscMeasDesc, UInt32 dwIndex);

        /// <summary>
        /// Returns nothing, so there is no signal of success.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasDisable(IntPtr pTscMeasDesc);

        /// <summary>
        /// The caption array is marshalled as a native array of string pointers, and no element
        /// count crosses with it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasShow(IntPtr pTscMeasDesc, UInt32 dwIndex, string[] aszMeasCaption);

        [DllImport("EcMasterDotNetNative")]
        public static extern void ecPerfMeasSetIrqCtlEnabled(bool bEnabled);

        /// <summary>
        /// Offsets count bits, not bytes: a destination offset of 10 lies in byte 1 of the buffer
        /// (10 / 8 = 1), two bits further in. Both buffers are raw pointers and must span every
        /// byte the copy touches.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecBitCopy(IntPtr pbyDst, UInt32 dwDstBitOffs, IntPtr pbySrc, UInt32 dwSrcBitOffs, UInt32 dwBitSize);

        /// <summary>
        /// Registration parameters go in by ref and the results come back through the second ref
        /// struct.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 RegisterClient(UInt32 dwInstanceID, ref SDN_EC_T_REGISTERPARMS pParams, ref SDN_REGISTERRESULTS pRegRes);

        /// <summary>
        /// dwClntId is the client being removed, alongside the instance id.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 UnregisterClient(UInt32 dwInstanceID, UInt32 dwClntId);

        /// <summary>
        /// The init parameters go by ref, so the native side reads the caller's struct in place and
        /// may write back into it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecInitMaster2(UInt32 dwInstanceID, ref SDN_EC_T_INIT_MASTER_PARMS pParms);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDeinitMaster(UInt32 dwInstanceID);

        /// <summary>
        /// bFixedAddressing selects how wSlaveAddress is read. The entry buffer is raw memory,
        /// which must hold wNumOfVarsToRead entries; pwReadEntries reports how many were written.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveInpVarInfo(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, IntPtr pSlaveProcVarInfoEntries, ref UInt16 pwReadEntries);

        /// <summary>
        /// Same shape as ecGetSlaveInpVarInfo, for output variables.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveOutpVarInfo(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, IntPtr pSlaveProcVarInfoEntries, ref UInt16 pwReadEntries);

        /// <summary>
        /// The Ex form takes the same arguments; its entry buffer layout is set by the native side.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveInpVarInfoEx(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, IntPtr pSlaveProcVarInfoEntries, ref UInt16 pwReadEntries);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveOutpVarInfoEx(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, IntPtr pSlaveProcVarInfoEntries, ref UInt16 pwReadEntries);

        /// <summary>
        /// pdwNumOutData reports through its ref how much was read; the data stays in the caller's
        /// unmanaged block, to be read with Marshal.Copy and freed by the caller.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveEEPRom(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwReadData, UInt32 dwReadLen, ref UInt32 pdwNumOutData, UInt32 dwTimeout);

        /// <summary>
        /// The write data is a raw pointer with its length, so the block must stay valid for the
        /// whole call.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecWriteSlaveEEPRom(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwWriteData, UInt32 dwWriteLen, UInt32 dwTimeout);
        
        /// <summary>
        /// The entry size is passed explicitly because the buffer crosses as an untyped IntPtr; the
        /// selected entry's address comes back through pOutData.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetObjectByIdx(IntPtr pInData, UInt32 dwIdx, UInt32 dwObjSize, ref IntPtr pOutData);
        
        /// <summary>
        /// pobjMasterOd is pinned for the call, and dwObjMasterOdSize must not exceed its length.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 SdoUploadMasterOd(UInt32 dwInstanceID, UInt16 wObIndex, UInt32 dwTimeout, byte[] pobjMasterOd, UInt32 dwObjMasterOdSize);
        
        /// <summary>
        /// The parameters are declared without ref, whereas ecInitMaster2 passes the same type by
        /// address.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetMasterParms(UInt32 dwInstanceID, SDN_EC_T_INIT_MASTER_PARMS pParms);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetMasterRedStateReq(UInt32 dwInstanceID, bool bActive);

        /// <summary>
        /// The bool crosses as a 4-byte integer by address and is converted back into the caller's
        /// variable.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMasterRedState(UInt32 dwInstanceID, ref bool pbActive);

        /// <summary>
        /// The image comes back as a native pointer, since an array return has no length that the
        /// marshaller could use.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern IntPtr ecGetMasterRedProcessImageInputPtr(UInt32 dwInstanceID);

        /// <summary>
        /// Returns a pointer into native memory that the marshaller neither copies nor frees;
        /// access it with Marshal methods.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern IntPtr ecGetMasterRedProcessImageOutputPtr(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecScanBus(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecRescueScan(UInt32 dwInstanceID, UInt32 dwTimeout);

        /// <summary>
        /// The info struct is filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMasterInfo(UInt32 dwInstanceID, ref SDN_EC_T_MASTER_INFO pMasterInfo);

        /// <summary>
        /// pbyCnfData is pinned for the call; pass its full Length as dwCnfDataLen, so a
        /// 12,000-byte configuration goes in as 12000. eCnfType crosses as its integer value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigureMaster(UInt32 dwInstanceID, DN_EC_T_CNF_TYPE eCnfType, byte[] pbyCnfData, UInt32 dwCnfDataLen);

        /// <summary>
        /// Same signature as ecConfigureMaster.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigLoad(UInt32 dwInstanceID, DN_EC_T_CNF_TYPE eCnfType, byte[] pbyCnfData, UInt32 dwCnfDataLen);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigExcludeSlave(UInt32 dwInstanceID, UInt16 wPhysAddress);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigIncludeSlave(UInt32 dwInstanceID, UInt16 wPhysAddress);

        /// <summary>
        /// Takes three UInt16 values: a slave address, the address of the previous slave, and its
        /// port.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigSetPreviousPort(UInt32 dwInstanceID, UInt16 wPhysAddress, UInt16 wPhysAddressPrev, UInt16 wPortPrev);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigAddJunctionRedundancyConnection(UInt32 dwInstanceID, UInt16 wHeadPhysAddress, UInt16 wHeadRedPort, UInt16 wTailPhysAddress, UInt16 wTailRedPort);

        /// <summary>
        /// Takes only the instance id.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigApply(UInt32 dwInstanceID);

        /// <summary>
        /// bResetConfig crosses as a 4-byte integer alongside the timeout.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecConfigExtend(UInt32 dwInstanceID, bool bResetConfig, UInt32 dwTimeout);

        /// <summary>
        /// The requested state crosses as its enum value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetMasterState(UInt32 dwInstanceID, UInt32 dwTimeout, DN_EC_T_STATE eReqState);

        /// <summary>
        /// Returns the enum directly, with no separate result code, so there is no error channel.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern DN_EC_T_STATE ecGetMasterState(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecStart(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecStop(UInt32 dwInstanceID, UInt32 dwTimeout);

        /// <summary>
        /// Maps a 16-bit station address to a UInt32 id through the return value.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveId(UInt32 dwInstanceID, UInt16 wStationAddress);

        /// <summary>
        /// Goes the other way from ecGetSlaveId: the address comes back through the ref UInt16.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveFixedAddr(UInt32 dwInstanceID, UInt32 dwSlaveId, ref UInt16 pwFixedAddr);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveIdAtPosition(UInt32 dwInstanceID, UInt16 wAutoIncAddress);

        /// <summary>
        /// Returns a bool from a 4-byte integer, while the property struct is filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern bool ecGetSlaveProp(UInt32 dwInstanceID, UInt32 dwSlaveId, ref SDN_EC_T_SLAVE_PROP pSlaveProp);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlavePortState(UInt32 dwInstanceID, UInt32 dwSlaveId, ref UInt16 pwPortState);

        /// <summary>
        /// Current and requested states come back through two separate ref UInt16 values.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveState(UInt32 dwInstanceID, UInt32 dwSlaveId, ref UInt16 pwCurrDevState, ref UInt16 pwReqDevState);

        /// <summary>
        /// The new state is a raw UInt16 here, while ecSetMasterState takes the DN_EC_T_STATE enum.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlaveState(UInt32 dwInstanceID, UInt32 dwSlaveId, UInt16 wNewReqDevState, UInt32 dwTimeout);

        /// <summary>
        /// wLen is a UInt16, so one call moves at most 65,535 bytes, and pbyData must hold at least
        /// wLen bytes because only its address crosses.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecTferSingleRawCmd(UInt32 dwInstanceID, UInt32 dwSlaveId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout);

        /// <summary>
        /// The blocking read fills the pinned byte[] before returning, so the array is valid as
        /// soon as the call ends.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveRegister(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout);

        /// <summary>
        /// The Req variants queue the operation under the given client id and transfer id. A read's
        /// data arrives after the call returns, so pbyData must point to unmanaged memory that
        /// stays valid until the transfer is done.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveRegisterReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, IntPtr pbyData, UInt16 wLen);

        /// <summary>
        /// pbyData is pinned during the call; wLen must not exceed its length.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecWriteSlaveRegister(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecWriteSlaveRegisterReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen);

        /// <summary>
        /// wInvokeId is 16-bit and travels with the command; unlike ecClntQueueRawCmd there is no
        /// client id.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecQueueRawCmd(UInt32 dwInstanceID, UInt32 dwSlaveId, UInt16 wInvokeId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecClntQueueRawCmd(UInt32 dwInstanceID, UInt32 dwClntId, UInt32 dwSlaveId, UInt16 wInvokeId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen);

        /// <summary>
        /// Returns the count directly as a UInt32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNumConfiguredSlaves(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecMbxTferAbort(UInt32 dwInstanceID, IntPtr pMbxTfer);

        /// <summary>
        /// Returns nothing, unlike ecMbxTferDelete2, which returns a UInt32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern void ecMbxTferDelete(UInt32 dwInstanceID, IntPtr pMbxTfer);

        /// <summary>
        /// The raw mailbox command is pinned for the call, with its length passed separately.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecClntSendRawMbx(UInt32 dwInstanceID, UInt32 dwClntId, byte[] pbyMbxCmd, UInt32 dwMbxCmdLen, UInt32 dwTimeout);

        /// <summary>
        /// Carries no data buffer of its own, unlike ecCoeSdoDownload; its only link to data is the
        /// pMbxTfer handle.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeSdoDownloadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, UInt32 dwTimeout, UInt32 dwFlags);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeSdoDownload(UInt32 dwInstanceID, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout, UInt32 dwFlags);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeSdoUploadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, UInt32 dwTimeout, UInt32 dwFlags);

        /// <summary>
        /// pdwOutDataLen reports through its ref how many bytes went into pbyData, up to dwDataLen.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeSdoUpload(UInt32 dwInstanceID, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte[] pbyData, UInt32 dwDataLen, ref UInt32 pdwOutDataLen, UInt32 dwTimeout, UInt32 dwFlags);

        /// <summary>
        /// The list type crosses as its enum value; the result is tied to the pMbxTfer handle.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetODList(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetObjectDesc(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeGetEntryDesc(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte byValueInfo, UInt32 dwTimeout);

        /// <summary>
        /// dwNumber is a plain UInt32 passed with the transfer handle.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecCoeRxPdoTfer(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt32 dwNumber, UInt32 dwTimeout);

        /// <summary>
        /// The file name crosses as a null-terminated narrow string while its length travels
        /// separately in dwFileNameLen, so the caller supplies both.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeFileUpload(UInt32 dwInstanceID, UInt32 dwSlaveId, string achFileName, UInt32 dwFileNameLen, byte[] pbyData, UInt32 dwDataLen, ref UInt32 pdwOutDataLen, UInt32 dwPassword, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeFileDownload(UInt32 dwInstanceID, UInt32 dwSlaveId, string achFileName, UInt32 dwFileNameLen, byte[] pbyData, UInt32 dwDataLen, UInt32 dwPassword, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeUploadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, string achFileName, UInt32 dwFileNameLen, UInt32 dwPassword, UInt32 dwTimeout);

        /// <summary>
        /// The segmented form adds a total file size next to the name, password and timeout.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeSegmentedUploadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, string szFileName, UInt32 dwFileNameLen, UInt32 dwFileSize, UInt32 dwPassword, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeDownloadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, string achFileName, UInt32 dwFileNameLen, UInt32 dwPassword, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFoeSegmentedDownloadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, string szFileName, UInt32 dwFileNameLen, UInt32 dwFileSize, UInt32 dwPassword, UInt32 dwTimeout);

        /// <summary>
        /// pbyElementFlags and pbyData are separate pinned arrays, and only the data has a length.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSoeWrite(UInt32 dwInstanceID, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout);

        /// <summary>
        /// pdwOutDataLen reports back through its ref how many bytes went into pbyData.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSoeRead(UInt32 dwInstanceID, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, byte[] pbyData, UInt32 dwDataLen, ref UInt32 pdwOutDataLen, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSoeAbortProcCmd(UInt32 dwInstanceID, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSoeWriteReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout);

        /// <summary>
        /// Takes the transfer handle and no data buffer, unlike ecSoeRead.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSoeReadReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout);

        /// <summary>
        /// The net id struct is filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeGetSlaveNetId(UInt32 dwInstanceID, UInt32 dwSlaveId, ref SDN_EC_T_AOE_NETID poAoeNetId);

        /// <summary>
        /// The target net id goes by ref here but by value in ecAoeReadReq and ecAoeWriteReq. Three
        /// UInt32 outputs come back through refs: data length, error code and command result.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeRead(
      UInt32 dwInstanceID,
      UInt32 dwSlaveId,
      ref SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt32 dwIndexGroup,
      UInt32 dwIndexOffset,
      UInt32 dwDataLen,
      byte[] pbyData,
      ref UInt32 pdwDataOutLen,
      ref UInt32 pdwErrorCode,
      ref UInt32 pdwCmdResult,
      UInt32 dwTimeout);

        /// <summary>
        /// The net id is declared without ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeReadReq(
      UInt32 dwInstanceID,
      IntPtr pMbxTfer,
      UInt32 dwSlaveId,
      SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt32 dwIndexGroup,
      UInt32 dwIndexOffset,
      UInt32 dwTimeout);

        /// <summary>
        /// Same outputs as ecAoeRead apart from the data length, since data only goes out.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeWrite(
      UInt32 dwInstanceID,
      UInt32 dwSlaveId,
      ref SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt32 dwIndexGroup,
      UInt32 dwIndexOffset,
      UInt32 dwDataLen,
      byte[] pbyData,
      ref UInt32 pdwErrorCode,
      ref UInt32 pdwCmdResult,
      UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeWriteReq(
      UInt32 dwInstanceID,
      IntPtr pMbxTfer,
      UInt32 dwSlaveId,
      SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt32 dwIndexGroup,
      UInt32 dwIndexOffset,
      UInt32 dwTimeout);

        /// <summary>
        /// A single pbyData array serves both dwReadDataLen and dwWriteDataLen.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeReadWrite(
      UInt32 dwInstanceID,
      UInt32 dwSlaveId,
      ref SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt32 dwIndexGroup,
      UInt32 dwIndexOffset,
      UInt32 dwReadDataLen,
      UInt32 dwWriteDataLen,
      byte[] pbyData,
      ref UInt32 pdwDataOutLen,
      ref UInt32 pdwErrorCode,
      ref UInt32 pdwCmdResult,
      UInt32 dwTimeout);

        /// <summary>
        /// The two UInt16 state values travel with the write; the net id goes without ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAoeWriteControl(
      UInt32 dwInstanceID,
      UInt32 dwSlaveId,
      SDN_EC_T_AOE_NETID poTargetNetId,
      UInt16 wTargetPort,
      UInt16 wAoEState,
      UInt16 wDeviceState,
      UInt32 dwDataLen,
      byte[] pbyData,
      ref UInt32 pdwErrorCode,
      ref UInt32 pdwCmdResult,
      UInt32 dwTimeout);

        /// <summary>
        /// pdwOutDataLen reports through its ref how many bytes went into pbyData.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecVoeRead(UInt32 dwInstanceID, UInt32 dwSlaveId, byte[] pbyData, UInt32 dwDataLen, ref UInt32 pdwOutDataLen, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecVoeWrite(UInt32 dwInstanceID, UInt32 dwSlaveId, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecVoeWriteReq(UInt32 dwInstanceID, IntPtr pMbxTfer, UInt32 dwSlaveId, UInt32 dwTimeout);

        /// <summary>
        /// bOutputData selects the image, and dwOffset and dwLength count bytes; pbyData must hold
        /// dwLength bytes.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetProcessData(UInt32 dwInstanceID, bool bOutputData, UInt32 dwOffset, byte[] pbyData, UInt32 dwLength, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetProcessData(UInt32 dwInstanceID, bool bOutputData, UInt32 dwOffset, byte[] pbyData, UInt32 dwLength, UInt32 dwTimeout);

        /// <summary>
        /// The bit form counts in bits: an offset of 20 with a length of 12 covers bits 20 to 31,
        /// and pbyDataSrc must hold at least 2 bytes, because 12 bits round up to 2 bytes.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetProcessDataBits(UInt32 dwInstanceID, bool bOutputData, UInt32 dwBitOffsetPd, byte[] pbyDataSrc, UInt32 dwBitLengthSrc, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetProcessDataBits(UInt32 dwInstanceID, bool bOutputData, UInt32 dwBitOffsetPd, byte[] pbyDataDst, UInt32 dwBitLengthDst, UInt32 dwTimeout);

        /// <summary>
        /// wBitLength is a UInt16, so one call covers at most 65,535 bits; the client id is part of
        /// the call.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecForceProcessDataBits(UInt32 dwInstanceID, UInt32 dwClientId, bool bOutputData, UInt32 dwBitOffsetPd, UInt16 wBitLength, byte[] pbyData, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReleaseProcessDataBits(UInt32 dwInstanceID, UInt32 dwClientId, bool bOutputData, UInt32 dwBitOffsetPd, UInt16 wBitLength, UInt32 dwTimeout);

        /// <summary>
        /// Takes only the client id, with no offsets.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReleaseAllProcessDataBits(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNumConnectedSlaves(UInt32 dwInstanceID);

        /// <summary>
        /// Main and redundant counts come from separate calls, each returning a UInt32 directly.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNumConnectedSlavesMain(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetNumConnectedSlavesRed(UInt32 dwInstanceID);

        /// <summary>
        /// As for ecReadSlaveEEPRom, pwReadData must point to unmanaged memory large enough for
        /// dwReadLen words. dwReadLen is sent unchanged.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveEEPRomReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwReadData, UInt32 dwReadLen, ref UInt32 pdwNumOutData, UInt32 dwTimeout);

        /// <summary>
        /// The write block is a raw pointer and must stay valid until the call returns.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecWriteSlaveEEPRomReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwWriteData, UInt32 dwWriteLen, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReloadSlaveEEPRom(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecResetSlaveController(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt32 dwTimeout);

        /// <summary>
        /// Both bools cross as 4-byte integers.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAssignSlaveEEPRom(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, bool bSlavePDIAccessEnable, bool bForceAssign, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAssignSlaveEEPRomReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, bool bSlavePDIAccessEnable, bool bForceAssign, UInt32 dwTimeout);

        /// <summary>
        /// The result bool comes back by address into the caller's variable.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecActiveSlaveEEPRom(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, ref bool pbSlavePDIAccessActive, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecActiveSlaveEEPRomReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, ref bool pbSlavePDIAccessActive, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecHCAcceptTopoChange(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecHCGetNumGroupMembers(UInt32 dwInstanceID, UInt32 dwGroupIndex);

        /// <summary>
        /// adwSlaveId is a single ref UInt32, so a dwMaxNumSlaveIds above 1 needs the ref to point
        /// at the first element of an array with at least that many entries.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecHCGetSlaveIdsOfGroup(UInt32 dwInstanceID, UInt32 dwGroupIndex, 
             ref UInt32 adwSlaveId, UInt32 dwMaxNumSlaveIds);

        /// <summary>
        /// bClose and bForce each cross as 4-byte integers.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlavePortState(UInt32 dwInstanceID, UInt32 dwSlaveId, UInt16 wPort, bool bClose, bool bForce, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlavePortStateReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, UInt32 dwSlaveId, UInt16 wPort, bool bClose, bool bForce, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSlaveSerializeMbxTfers(UInt32 dwInstanceID, UInt32 dwSlaveId);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSlaveParallelMbxTfers(UInt32 dwInstanceID, UInt32 dwSlaveId);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcEnable(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcDisable(UInt32 dwInstanceID);

        /// <summary>
        /// The result bool comes back through its ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcIsEnabled(UInt32 dwInstanceID, ref bool pbDcIsEnabled);

        /// <summary>
        /// The configure struct is declared without ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcConfigure(UInt32 dwInstanceID, SDN_EC_T_DC_CONFIGURE pDcConfigure);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcContDelayCompEnable(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcContDelayCompDisable(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmConfigure(UInt32 dwInstanceID, ref SDN_EC_T_DCM_CONFIG pDcmConfig, UInt32 dwInSyncTimeout);

        /// <summary>
        /// Error code and three signed differences come back through refs; the differences are
        /// Int32, so they can be negative.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmGetStatus(UInt32 dwInstanceID, ref UInt32 pdwErrorCode, ref Int32 pnDiffCur, ref Int32 pnDiffAvg, ref Int32 pnDiffMax);

        /// <summary>
        /// Adds a signed 64-bit timestamp difference to the outputs of ecDcmGetStatus.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcxGetStatus(UInt32 dwInstanceID, ref UInt32 pdwErrorCode, ref Int32 pnDiffCur, ref Int32 pnDiffAvg, ref Int32 pnDiffMax, ref Int64 pnTimeStampDiff);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmResetStatus(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmGetBusShiftConfigured(UInt32 dwInstanceID, ref bool pbBusShiftConfigured);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmShowStatus(UInt32 dwInstanceID);

        /// <summary>
        /// The adjustment comes back as a signed Int32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecDcmGetAdjust(UInt32 dwInstanceID, ref Int32 pnAdjustPermil);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveInfo(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, ref SDN_EC_T_GET_SLAVE_INFO pGetSlaveInfo);

        /// <summary>
        /// bStationAddress selects how wSlaveAddress is read, and the info struct is filled through
        /// ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetCfgSlaveInfo(UInt32 dwInstanceID, bool bStationAddress, UInt16 wSlaveAddress, ref SDN_EC_T_CFG_SLAVE_INFO pSlaveInfo);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetBusSlaveInfo(UInt32 dwInstanceID, bool bStationAddress, UInt16 wSlaveAddress, ref SDN_EC_T_BUS_SLAVE_INFO pSlaveInfo);

        /// <summary>
        /// The count comes back as a UInt16, the same type that wNumOfVarsToRead takes in
        /// ecGetSlaveInpVarInfo.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveInpVarInfoNumOf(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, ref UInt16 pwSlaveInpVarInfoNumOf);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveOutpVarInfoNumOf(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, ref UInt16 pwSlaveOutpVarInfoNumOf);

        /// <summary>
        /// The name is marshalled as a native string. This call, ecFindInpVarByName and the Ex calls
        /// pass the info struct by ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFindOutpVarByName(UInt32 dwInstanceID, string szVariableName, ref SDN_EC_T_PROCESS_VAR_INFO pSlaveOutpVarInfo);

        /// <summary>
        /// The Ex struct is filled through ref, like the non-Ex form.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFindOutpVarByNameEx(UInt32 dwInstanceID, string szVariableName, ref SDN_EC_T_PROCESS_VAR_INFO_EX pProcessVarInfoEntry);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFindInpVarByName(UInt32 dwInstanceID, string szVariableName, ref SDN_EC_T_PROCESS_VAR_INFO pProcessVarInfoEntry);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFindInpVarByNameEx(UInt32 dwInstanceID, string szVariableName, ref SDN_EC_T_PROCESS_VAR_INFO_EX pProcessVarInfoEntry);

        /// <summary>
        /// The two bytes and the message cross separately, the message as narrow null-terminated
        /// text.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecEthDbgMsg(UInt32 dwInstanceID, byte byEthTypeByte0, byte byEthTypeByte1, string szMsg);

        /// <summary>
        /// The mismatch descriptor is declared without ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecBlockNode(UInt32 dwInstanceID, SDN_EC_T_SB_MISMATCH_DESC pMisMatch, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecOpenBlockedPorts(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecForceTopologyChange(UInt32 dwInstanceID);

        /// <summary>
        /// The detection flag comes back as a 4-byte integer converted into the caller's bool.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecIsTopologyChangeDetected(UInt32 dwInstanceID, ref bool pbTopologyChangeDetected);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecIsTopologyKnown(UInt32 dwInstanceID, ref bool pbTopologyKnown);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecIsSlavePresent(UInt32 dwInstanceID, UInt32 dwSlaveId, ref bool pbPresence);

        /// <summary>
        /// Returns the enum directly, with no result code.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern DN_EC_PTS_STATE ecPassThroughSrvGetStatus(UInt32 dwInstanceID);

        /// <summary>
        /// The start parameters are declared without ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecPassThroughSrvStart(UInt32 dwInstanceID, SDN_EC_T_PTS_SRV_START_PARMS poPtsStartParams, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecPassThroughSrvStop(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecPassThroughSrvEnable(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecPassThroughSrvDisable(UInt32 dwInstanceID, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAdsAdapterStart(UInt32 dwInstanceID, SDN_EC_T_ADS_ADAPTER_START_PARMS poStartParams, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecAdsAdapterStop(UInt32 dwInstanceID, UInt32 dwTimeout);

        /// <summary>
        /// The address struct is filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSrcMacAddress(UInt32 dwInstanceID, ref SDN_ETHERNET_ADDRESS pMacSrc);

        /// <summary>
        /// The key crosses as a narrow null-terminated string.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetLicenseKey(UInt32 dwInstanceID, string pszLicenseKey);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetVersion(UInt32 dwInstanceID, ref UInt32 pdwVersion);

        /// <summary>
        /// The size is a UInt16, capped at 65,535.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecTraceDataConfig(UInt32 dwInstanceID, UInt16 wTraceDataSize);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecTraceDataGetInfo(UInt32 dwInstanceID, SDN_EC_T_TRACE_DATA_INFO pTraceDataInfo);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFastModeInit(UInt32 dwInstanceID);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFastSendAllCycFrames(UInt32 dwInstanceID);

        /// <summary>
        /// The flag comes back by address into the caller's bool.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecFastProcessAllRxFrames(UInt32 dwInstanceID, ref bool pbAreAllCycFramesProcessed);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveIdentification(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wAdo, ref UInt16 pwValue, UInt32 dwTimeout);

        /// <summary>
        /// pwValue is passed by ref, like the blocking form.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecReadSlaveIdentificationReq(UInt32 dwInstanceID, UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wAdo, ref UInt16 pwValue, UInt32 dwTimeout);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlaveDisabled(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, bool bDisabled);

        /// <summary>
        /// The selection crosses as its enum value, with the bool saying which way to set it.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlavesDisabled(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, DN_EC_T_SLAVE_SELECTION eSlaveSelection, bool bDisabled);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlaveDisconnected(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, bool bDisconnected);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecSetSlavesDisconnected(UInt32 dwInstanceID, bool bFixedAddressing, UInt16 wSlaveAddress, DN_EC_T_SLAVE_SELECTION eSlaveSelection, bool bDisconnected);

        /// <summary>
        /// Current and peak usage come back through two ref UInt32 values.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMemoryUsage(UInt32 dwInstanceID, ref UInt32 pdwCurrentUsage, ref UInt32 pdwMaxUsage);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetSlaveStatistics(UInt32 dwInstanceID, UInt32 dwSlaveId, ref SDN_EC_T_SLVSTATISTICS_DESC pSlaveStatisticsDesc);

        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecClearSlaveStatistics(UInt32 dwInstanceID, UInt32 dwSlaveId);

        /// <summary>
        /// Returns the count directly as a UInt32.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMasterSyncUnitInfoNumOf(UInt32 dwInstanceID);

        /// <summary>
        /// wMsuId is a UInt16, and the info struct is filled through ref.
        /// </summary>
        [DllImport("EcMasterDotNetNative")]
        public static extern UInt32 ecGetMasterSyncUnitInfo(UInt32 dwInstanceID, UInt16 wMsuId, ref SDN_EC_T_MSU_INFO pMsuInfo);

        #endregion
    }
}
