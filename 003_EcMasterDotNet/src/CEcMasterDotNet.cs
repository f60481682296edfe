/*
 * Wraps a native EtherCAT master library for .NET. Each instance holds a master instance ID, a
 * client ID and a run mode, and nearly every public method converts its arguments with
 * CEcWrapperTypes.Conv, calls the matching CEcWrapper function for m_dwMasterInstanceId and
 * converts the result back. InitMaster must run first and picks one of three modes: a local
 * master, a RAS server, or a RAS client. DeinitMaster undoes that setup in a fixed order. Native
 * callbacks enter through the throw*Event methods, which marshal their data and raise the public
 * events; DoBusScan relies on the SB_STATUS notification that reaches it through that path after
 * RegisterClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace EcMasterDotNet
{
    public class CEcMasterDotNet : IDisposable
    {
        #region Static members
        /// <summary>
        /// Epoch for the millisecond timestamps kept in ThrottleElem.nLastSeen.
        /// IsThrottledNotification subtracts it from DateTime.Now, so stored times and timeouts are
        /// on one millisecond scale.
        /// </summary>
        private static DateTime DATE_SINCE_1970 = new DateTime(1970, 01, 01);
        
        #region RAS internal
        // Network timing, in milliseconds
        private const UInt32 REMOTE_CYCLE_TIME = 2;
        private const UInt32 REMOTE_WD_TO_LIMIT = 10000;
        // Thread priority, 19 for standard RAS server / client application (see bBoostPriority and dwRASSchedPolicy)
        // On Windows use default 0
        private const UInt32 REMOTE_RECV_THREAD_PRIO = 0;
        /// <summary>
        /// Passed as the server's master thread priority in RasSrvStart. REMOTE_RECV_THREAD_PRIO
        /// serves both as the server's client priority and as the client connection's receive
        /// priority.
        /// </summary>
        private const UInt32 MAIN_THREAD_PRIO = 0;

        /*
        ** Remote API client counters
        **
        ** Remote API clients will share the same multicast data connection.  Static variables are used
        ** to keep track of the number of active RAS client connections. The static variables are
        ** incremented and decremented in a thread safe manner
        */
        static UInt32 m_dwRasConnectionCounter = 0;
        #endregion RAS internal
        #endregion Static members

        #region Public (wrapped) members
        /// <summary>
        /// Each of these static properties asks the native library through ecGetDefaultValue on
        /// every read instead of caching the value. They need no instance, but they can only be
        /// read once the native library can be called.
        /// </summary>
        public static UInt32 s_ATECAT_VERSION
        {
            get
            {
                return CEcWrapper.ecGetDefaultValue(EC_T_DEFALT_VALUE.EC_T_DEFALT_VALUE_ATECAT_VERSION);
            }
        }
        public static UInt32 s_ATECAT_SIGNATURE
        {
            get
            {
                return CEcWrapper.ecGetDefaultValue(EC_T_DEFALT_VALUE.EC_T_DEFALT_VALUE_ATECAT_SIGNATURE);
            }
        }
        public static UInt32 s_INVALID_SLAVE_ID
        {
            get
            {
                return CEcWrapper.ecGetDefaultValue(EC_T_DEFALT_VALUE.EC_T_DEFALT_VALUE_INVALID_SLAVE_ID);
            }
        }
        public static UInt32 s_MASTER_SLAVE_ID
        {
            get
            {
                return CEcWrapper.ecGetDefaultValue(EC_T_DEFALT_VALUE.EC_T_DEFALT_VALUE_MASTER_SLAVE_ID);
            }
        }
        public static UInt32 s_MAX_NUMOF_MASTER_INSTANCES
        {
            get
            {
                return CEcWrapper.ecGetDefaultValue(EC_T_DEFALT_VALUE.EC_T_DEFALT_VALUE_MAX_NUMOF_MASTER_INSTANCES);
            }
        }
        #endregion Public members

        #region Private members

        #region Callback delegates
        /// <summary>
        /// The native delegates are kept in fields because only their function pointers, taken with
        /// Marshal.GetFunctionPointerForDelegate, are handed to native code. Holding the delegate
        /// in a field keeps it reachable, so the garbage collector does not reclaim it while native
        /// code may still call through the pointer.
        /// </summary>
        NativeEcEventNotif m_pfNativEcEvent;
        NativeRapiNotif m_pfNativRasEvent;
        NativePerfNotif m_pfNativPerfEvent;
        NativeTranslateNotif m_pfNativTranslateEvent;
        NativeDbgMsgNotif m_pfNativDbgMsgEvent;
        /// <summary>
        /// Static copy of the most recent translation delegate. Every constructor and every
        /// EnableTranslation(true) overwrites it with the calling instance's delegate, so it always
        /// refers to the delegate whose pointer was registered last.
        /// </summary>
        static NativeTranslateNotif s_pfNativTranslateEvent;

        /// <summary>
        /// Raised by throwEcEvent for every notification that passes throttling and data lookup.
        /// The constructor subscribes OnHandleEcNotification here, so there is at least one
        /// subscriber until Dispose removes it.
        /// </summary>
        public event EcNotification OnEcNotification;
        /// <summary>
        /// Receives application-range notification codes with 0x80000 already subtracted, plus the
        /// raw payload bytes. A non-null out array becomes the reply written back to native code.
        /// </summary>
        public event AppNotification OnAppNotification;
        public event RasNotification OnRasNotification;
        public event TranslateNotification OnTranslateNotification;
        public event PerfNotification OnPerfNotification;
        public event DbgMsgNotification OnDbgMsgNotification;
        #endregion Callback delegates

        /// <summary>
        /// Result of the last bus scan as reported by an SB_STATUS notification. EC_NOTFOUND means
        /// no result has arrived yet. OnHandleEcNotification writes the field, and DoBusScan resets
        /// and polls it.
        /// </summary>
        ECError m_eLastScanBusRes;
        #region Instance members

        /// <summary>
        /// Set by RasSrvStart from the native start call, even when that call fails. While it is
        /// IntPtr.Zero, RasSrvStop returns EC_NOERROR without a native call.
        /// </summary>
        private IntPtr m_pRemoteApiSrvHandle;       // of type CAtEmRasSrv*

        /*
        ** Remote API connection structure
        **
        ** Local master and RAS client each have a static instance of a connection descriptor.
        ** The connection descriptor is created by the Remote API client or server and
        ** written back to the client.
        */
        IntPtr m_pvRasConnectionHandle;    // of type CAtEmRasClnt*

        // Master class instance counters
        // The local master and the RAS client operate with dedicated master instance IDs 0 and 1023.
        // A RAS server will increment this instance ID.
        UInt32 m_dwMasterInstanceId;
        // Master instance client ID
        UInt32 m_dwClientId;
        // Unique transfer ID for MBX transfers over multiple library instances
        UInt32 m_dwUniqueTransferId;

        // Running mode of master or RAS client
        EcRunMode m_tRunMode;

        // Aux Clock for master
        IntPtr m_pvTimingEvent;

        // EoE Endpoint for master
        IntPtr m_pEoe;

        // Performance measurement
        IntPtr m_pTscMeasDesc;
        #endregion Instance members

        #region Constructors
        /// <summary>
        /// Sets every native handle to IntPtr.Zero and the run mode to None, so DeinitMaster and
        /// the PerfMeas, EoE and aux clock methods all see an object that is not yet initialized.
        /// It then builds the native callback delegates and registers the translation callback with
        /// the library right away, before any master exists.
        /// </summary>
        public CEcMasterDotNet()
        {
            /*
            ** Initialize instance members
            */
            m_dwUniqueTransferId = 0;
            m_dwClientId = 0;
            m_dwMasterInstanceId = 0;
            // will be set by notification callBack
            m_eLastScanBusRes = ECError.EC_NOTFOUND;
            m_tRunMode = EcRunMode.None;

            m_pRemoteApiSrvHandle = IntPtr.Zero;
            m_pvRasConnectionHandle = IntPtr.Zero;
            m_pvTimingEvent = IntPtr.Zero;
            m_pEoe = IntPtr.Zero;
            m_pTscMeasDesc = IntPtr.Zero;

            /*
            ** Setup notification delegates
            */
            OnEcNotification += new EcNotification(OnHandleEcNotification);
            // These two internal handlers keep m_eLastScanBusRes and the RAS connection handle in
            // step with incoming notifications. Dispose removes them again.
            OnRasNotification += new RasNotification(OnHandleRasNotification);

            // Each delegate wraps one of the throw*Event methods. Function pointers to them are
            // taken later by RegisterClient, InitMaster, RasSrvStart, RasClntAddConnection and
            // EnablePerformanceMeasuring, and those pointers stay valid only while these fields
            // hold the delegates.
            m_pfNativEcEvent = new NativeEcEventNotif(throwEcEvent);
            m_pfNativRasEvent = new NativeRapiNotif(throwRasEvent);
            m_pfNativTranslateEvent = new NativeTranslateNotif(throwTranslateEvent);
            m_pfNativPerfEvent = new NativePerfNotif(throwPerfEvent);
            m_pfNativDbgMsgEvent = new NativeDbgMsgNotif(throwDbgMsgEvent);

            /*
            ** The translation callback can only wrapped until here. It may be used anytime
            ** even when no C# class instance is alive.
            */
            s_pfNativTranslateEvent = m_pfNativTranslateEvent;
            // Translation is switched on at construction, so every new instance re-points the
            // native translation callback at its own delegate. The instance created last therefore
            // wins.
            IntPtr pfNativTranslateEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativTranslateEvent);
            // call unmanaged code
            CEcWrapper.ecEnableTranslation(pfNativTranslateEvent);
        }
        #endregion Constructors

        #region Callback traffic
        /// <summary>
        /// Entry point for native EtherCAT notifications, reached through the pointer registered in
        /// RegisterClient. Throttled codes, and codes whose data cannot be fetched, are dropped
        /// with 0. Codes 0x80000 to 0x8FFFF go only to OnAppNotification. Every other code is
        /// converted into a typed object, gets its error message lines collected, and is raised
        /// through OnEcNotification. The method returns 0 on every path.
        /// </summary>
        UInt32 throwEcEvent(UInt32 dwCode, IntPtr unmParms)
        {
            // Throttling is checked before any native data is fetched. A suppressed notification
            // costs only a list lookup and never reaches the subscribers or
            // OnHandleEcNotification.
            if (IsThrottledNotification((DN_NotifyCode)dwCode))
                return 0;
            
            DN_NotifyCode code = (DN_NotifyCode)dwCode;
            // The data type chosen from the code tells ecGetNotificationData how to find the
            // payload in unmParms. On success, pNativData points at the payload and
            // dwNativDataSize holds its byte count; on any error the notification is dropped
            // silently.
            CEcWrapperTypes.NotificationDataType dataType = CEcWrapperTypes.GetNotificationDataType(code);
            IntPtr pNativData = IntPtr.Zero;
            UInt32 dwNativDataSize = 0;
            ECError e = (ECError) CEcWrapper.ecGetNotificationData(dwCode, (UInt32)dataType, unmParms, ref pNativData, ref dwNativDataSize);
            if (e != ECError.EC_NOERROR)
                return 0;
            /*
             * Indirect notification from application - will jump back later to application subscribers only
             */
            if (dwCode >= 0x80000u && dwCode <= 0x8FFFFu)
            {
                if (OnAppNotification != null)
                {
                    // The native payload is copied into a managed array sized from
                    // dwNativDataSize, so subscribers never touch native memory. A size of 0 gives
                    // them an empty array.
                    byte[] pByte = new byte[dwNativDataSize];
                    IntPtr tmpByteBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(pByte.Length);
                    System.Runtime.InteropServices.Marshal.Copy(pNativData, pByte, 0, pByte.Length);
                    byte[] pByteOut;
                    // OnAppNotification is an event with an out parameter. With several
                    // subscribers, each runs in turn, and pByteOut holds the value set by the last
                    // one invoked. A null reply sends nothing back.
                    OnAppNotification(dwCode - 0x80000u, pByte, out pByteOut);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(tmpByteBuffer);
                    if (pByteOut != null)
                    {
                        // The reply is copied into unmanaged memory and freed right after
                        // ecSetNotificationData returns, so the pointer it receives is valid only
                        // during that call.
                        IntPtr mybufptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pByteOut.Length);
                        System.Runtime.InteropServices.Marshal.Copy(pByteOut, 0, mybufptr, pByteOut.Length);
                        // The size of the reply is passed back to the native side together with
                        // the reply buffer pointer.
                        CEcWrapper.ecSetNotificationData(unmParms, mybufptr, (UInt32)pByteOut.Length);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(mybufptr);
                    }
                }
                // we're done here, return code will be ignored anyway
                return 0;
            }
            /*
             * Convert native EcMaster-API notifications to DN_NotifyCode, which acts as a typed DTO. 
             */
            object data = CEcWrapperTypes.ConvNotificationData(code, pNativData);

            List<String> pEcMsg = new List<string>();
            IntPtr pHandle = IntPtr.Zero;
            // Error message lines are fetched by index, starting at 0, until the native call stops
            // returning EC_NOERROR; that last result only marks the end of the list. If parsing
            // fails, no handle is freed and the list stays empty.
            if ((e = (ECError)CEcWrapper.ecParseNotificationErrMsg(m_dwMasterInstanceId, dwCode, unmParms, ref pHandle)) == ECError.EC_NOERROR)
            {
                UInt32 nIdx = 0;
                SDN_EC_STRING_HLP str_hlp = new SDN_EC_STRING_HLP();
                while ((e = (ECError)CEcWrapper.ecGetNotificationErrMsg(pHandle, nIdx++, ref str_hlp)) == ECError.EC_NOERROR)
                {
                    pEcMsg.Add(str_hlp.Data);
                }
                // The parse handle is released only on the branch where parsing succeeded, and
                // only after all lines have been copied into managed strings.
                CEcWrapper.ecFreeNotificationErrMsg(pHandle);
            }

            // throw notification if there are subscribers
            if (OnEcNotification != null)
                OnEcNotification((DN_NotifyType)CEcWrapper.ecParseNotificationType(dwCode), code, data, pEcMsg.ToArray());
            return 0;
        }

        /// <summary>
        /// Entry point for RAS notifications, registered in InitMaster when the first client
        /// connection is set up. It follows throwEcEvent's steps but has no throttling and no
        /// application range: the data is fetched, converted to the RAS descriptor for the code,
        /// error lines are collected with ecParseRasNotificationErrMsg, and OnRasNotification is
        /// raised. It returns 0 on every path.
        /// </summary>
        UInt32 throwRasEvent(UInt32 dwCode, IntPtr unmParms)
        {
            object data = null;
            List<String> pEcMsg = new List<string>();
            IntPtr pNativData = IntPtr.Zero;
            UInt32 dwNativDataSize = 0;

            // Data type 0 is passed here instead of a code-specific type, unlike throwEcEvent,
            // which asks CEcWrapperTypes for one. If the fetch fails, the notification is dropped
            // before any subscriber sees it.
            ECError e = (ECError)CEcWrapper.ecGetNotificationData(dwCode, (UInt32)0 /*dataType*/, unmParms, ref pNativData, ref dwNativDataSize);
            if (e != ECError.EC_NOERROR)
                return 0;

            // The converted object's type depends on the RAS code; OnHandleRasNotification casts
            // it to DN_ATEMRAS_T_CONNOTIFYDESC for CONNECTION.
            DN_RasNotifyCode code = (DN_RasNotifyCode)dwCode;
            data = CEcWrapperTypes.ConvRasNotificationData(code, pNativData);

            IntPtr pHandle = IntPtr.Zero;
            if ((e = (ECError)CEcWrapper.ecParseRasNotificationErrMsg(m_dwMasterInstanceId, dwCode, unmParms, ref pHandle)) == ECError.EC_NOERROR)
            {
                UInt32 nIdx = 0;
                SDN_EC_STRING_HLP str_hlp = new SDN_EC_STRING_HLP();
                while ((e = (ECError)CEcWrapper.ecGetNotificationErrMsg(pHandle, nIdx++, ref str_hlp)) == ECError.EC_NOERROR)
                {
                    pEcMsg.Add(str_hlp.Data);
                }
                CEcWrapper.ecFreeNotificationErrMsg(pHandle);
            }

            if (OnRasNotification != null)
                OnRasNotification((DN_NotifyType)CEcWrapper.ecParseNotificationType(dwCode), (DN_RasNotifyCode)dwCode, data, pEcMsg.ToArray());

            return 0;
        }

        /// <summary>
        /// The performance, translation and debug callbacks only forward to their event when it has
        /// a subscriber. With none, the native call returns with no effect.
        /// </summary>
        void throwPerfEvent(string pszFktName, UInt32 dwTime)
        {
            if (OnPerfNotification != null)
                OnPerfNotification(pszFktName, dwTime);
        }

        /// <summary>
        /// The message is passed by reference down to its Data field, so a subscriber can replace
        /// the text in the structure handed in by native code.
        /// </summary>
        void throwTranslateEvent(UInt32 code, ref SDN_EC_STRING_HLP msg)
        {
            if (OnTranslateNotification != null)
                OnTranslateNotification(code, ref msg.Data);
        }

        /// <summary>
        /// type and severity arrive as plain integers and are cast straight to DN_EC_LOG_TYPE and
        /// DN_EC_LOG_LEVEL, so a value with no enum name reaches subscribers as an unnamed enum
        /// value.
        /// </summary>
        void throwDbgMsgEvent(uint type, uint severity, string msg)
        {
            if (OnDbgMsgNotification != null)
                OnDbgMsgNotification((DN_EC_LOG_TYPE)type, (DN_EC_LOG_LEVEL)severity, msg);
        }
        #endregion Callback traffic

        #region Public methods
        /// <summary>
        /// Dispose the EC master .NET wrapper.
        /// Users are encouraged to release remaining open ressources of the library by calling: <see cref="CEcMasterDotNet.DeinitMaster"/>.
        /// </summary>
        public void Dispose()
        {
            // A new delegate built from the same target and method compares equal to the one added
            // in the constructor, so these lines remove the internal handlers. No native resource
            // is released here, and callbacks already registered with the library still point at
            // this object's delegates.
            OnEcNotification -= new EcNotification(OnHandleEcNotification);
            OnRasNotification -= new RasNotification(OnHandleRasNotification);
        }

        /// <summary>
        /// RAS servers and the uninitialized state None both count as local. Only a RAS client
        /// returns false.
        /// </summary>
        public bool IsLocalMaster()
        {
            return (m_tRunMode != EcRunMode.RasClient);
        }

        #region Notifications
        public void OnHandleEcNotification(DN_NotifyType type, DN_NotifyCode code, object data, string[] errMsgs)
        {
            // Only SB_STATUS is handled. Its result code becomes the scan result that DoBusScan
            // waits for, so throttling SB_STATUS or skipping RegisterClient keeps DoBusScan from
            // ever seeing a result.
            if (code == DN_NotifyCode.SB_STATUS)
            {
                DN_EC_T_SB_STATUS_NTFY_DESC pScanBusStatus = (DN_EC_T_SB_STATUS_NTFY_DESC)data;
                // dwResultCode is cast by value into ECError. Any value other than EC_NOTFOUND
                // ends DoBusScan's wait.
                m_eLastScanBusRes = (ECError)pScanBusStatus.dwResultCode;
            }
        }

        public void OnHandleRasNotification(DN_NotifyType type, DN_RasNotifyCode code, object data, string[] errMsgs)
        {
            // On a CONNECTION notification whose cause equals the fixed value tested below, an
            // open client connection is removed with a 1000 ms timeout, which also zeroes
            // m_pvRasConnectionHandle. Other causes, and notifications that arrive while no handle
            // is open, are ignored.
            if (code == DN_RasNotifyCode.CONNECTION)
            {
                if (m_pvRasConnectionHandle != IntPtr.Zero)
                {
                    DN_ATEMRAS_T_CONNOTIFYDESC pConNotifyDesc = (DN_ATEMRAS_T_CONNOTIFYDESC)data;
                    if (pConNotifyDesc.dwCause == 0x98110191)
                    {
                        RasClntRemoveConnection(1000);
                    }
                }
            }
        }
        #endregion Notifications

        /// <summary>
        /// If running AtEmUsbLib with multiple masters and multicast registration on Control-Group, just call once and check return.
        /// Otherwise call for every master-instance once.
        /// </summary>
        /// <returns></returns>
        public ECError RegisterClient(out REGISTERRESULTS pRegRes)
        {
            // The client ID is reset first, so after a failed registration UnregisterClient and
            // the CoE and mailbox calls use ID 0. pfnNotify is the only place where the EtherCAT
            // notification delegate is handed to native code, so throwEcEvent, the events it
            // raises and DoBusScan all depend on a successful RegisterClient.
            m_dwClientId = 0;
            SDN_EC_T_REGISTERPARMS registParams = new SDN_EC_T_REGISTERPARMS();
            registParams.pfnNotify = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativEcEvent) ;
            registParams.pCallerData = IntPtr.Zero;

            pRegRes = new REGISTERRESULTS();
            // The managed result object is converted to native form, filled by the call and
            // converted back. The out value is replaced even when registration fails; only the
            // stored client ID depends on success.
            SDN_REGISTERRESULTS pNativRegRes = (SDN_REGISTERRESULTS)CEcWrapperTypes.Conv(pRegRes);
            ECError eRet = CEcWrapperTypes.ConvResAsError(CEcWrapper.RegisterClient(m_dwMasterInstanceId, ref registParams, ref pNativRegRes));
            pRegRes = (REGISTERRESULTS)CEcWrapperTypes.Conv(pNativRegRes);
            if (eRet == ECError.EC_NOERROR)
                m_dwClientId = pRegRes.dwClntId;
            return eRet;
        }

        /// <summary>
        /// Unregister client from master instance (if still registered)
        /// </summary>
        /// <returns></returns>
        public ECError UnregisterClient()
        {
            // Uses the client ID stored by RegisterClient, which is 0 if registration never
            // succeeded.
            return (ECError) CEcWrapper.UnregisterClient(m_dwMasterInstanceId, m_dwClientId);
        }

        /// <summary>
        /// Start RAS server
        /// </summary>
        /// <param name="oParms"></param>
        /// <returns></returns>
        private ECError RasSrvStart(DN_EC_T_INITRASPARAMS oParms)
        {
            // Builds the server parameters from oParms and fills the rest with fixed values. A
            // cycle time of 0 falls back to REMOTE_CYCLE_TIME (2 ms) and a watchdog limit of 0
            // falls back to 5000 ms. For example, dwCycleTime 0 with dwWDTOLimit 7000 starts a
            // server with 2 ms and 7000 ms. The address is four zero bytes, and the library's log
            // callback is routed into OnDbgMsgNotification.
            IntPtr pSrv = IntPtr.Zero;

            SDN_ATEMRAS_T_SRVPARMS tSrvParms = new SDN_ATEMRAS_T_SRVPARMS();

            tSrvParms.oAddr = new byte[4];
            tSrvParms.wPort = oParms.wPort;
            tSrvParms.dwCycleTime = (oParms.dwCycleTime > 0) ? oParms.dwCycleTime : REMOTE_CYCLE_TIME;
            tSrvParms.dwWDTOLimit = (oParms.dwWDTOLimit > 0) ? oParms.dwWDTOLimit : (UInt32)(5 * 1000); // 5 sec.
            // The reconnect limit is fixed at 60 s. The notification counts and the mailbox
            // notification size below are constants that do not depend on oParms.
            tSrvParms.dwReConTOLimit = 60 * 1000; // 60 sec.
            tSrvParms.dwMasterPrio = MAIN_THREAD_PRIO;
            tSrvParms.dwClientPrio = REMOTE_RECV_THREAD_PRIO;
            tSrvParms.pvNotifCtxt = IntPtr.Zero;
            tSrvParms.pfNotification = IntPtr.Zero;
            tSrvParms.dwConcNotifyAmount = 100;
            tSrvParms.dwMbxNotifyAmount = 50;
            tSrvParms.dwMbxUsrNotifySize = 3000;
            tSrvParms.dwCycErrInterval = 500; //ms

            IntPtr pfNativDbgMsgEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativDbgMsgEvent);
            tSrvParms.pfLogMsgCallBack = pfNativDbgMsgEvent;
            tSrvParms.dwLogLevel = (uint)oParms.dwLogLevel;

            ECError eRes = (ECError)CEcWrapper.ecRasSrvStart(ref tSrvParms, ref pSrv, false);
            // The handle is stored whatever the result. RasSrvStop later passes to the native stop
            // whatever the start call left in pSrv.
            m_pRemoteApiSrvHandle = pSrv;

            return eRes;
        }

        /// <summary>
        /// Stop RAS server
        /// </summary>
        /// <param name="dwTimeout"></param>
        /// <returns></returns>
        private ECError RasSrvStop(UInt32 dwTimeout)
        {
            ECError eRes;

            // With no server handle there is nothing to stop, and success is returned. The handle
            // is not cleared after a stop.
            if (m_pRemoteApiSrvHandle == IntPtr.Zero)
            {
                return ECError.EC_NOERROR;
            }

            eRes = (ECError)CEcWrapper.ecRasSrvStop(m_pRemoteApiSrvHandle, dwTimeout);

            return eRes;
        }

        /// <summary>
        /// Add RAS client connection that connects to RAS server via dedicated EtherCAT master connection.
        /// </summary>
        /// <param name="oRasParms"></param>
        /// <returns></returns>
        private ECError RasClntAddConnection(DN_EC_T_INITRASPARAMS oRasParms)
        {
            // Only one client connection per object is allowed. A second call while a handle is
            // held returns EC_NOTSUPPORTED without contacting the server.
            if (m_pvRasConnectionHandle != IntPtr.Zero)
            {
                return ECError.EC_NOTSUPPORTED;
            }

            SDN_ATEMRAS_T_CLNTCONDESC tClntCon = new SDN_ATEMRAS_T_CLNTCONDESC();
            // A zero in dwCycleTime, dwWatchDog or dwWDTOLimit selects the defaults of 2 ms, 500
            // ms and 5000 ms respectively. Any non-zero value is used as given.
            tClntCon.dwCycleTime = (oRasParms.dwCycleTime > 0) ? oRasParms.dwCycleTime : REMOTE_CYCLE_TIME;
            tClntCon.dwPktAdminSize = 20; // unused
            tClntCon.dwRecvPrio = REMOTE_RECV_THREAD_PRIO;
            tClntCon.dwWatchDog = (oRasParms.dwWatchDog > 0) ? oRasParms.dwWatchDog : (UInt32)500; // 500 ms, dynamic switching of WD not possible yet. EtherCAT Slave is fixed, 0 == disabled
            tClntCon.dwWDTOLimit = (oRasParms.dwWDTOLimit > 0) ? oRasParms.dwWDTOLimit : (UInt32)(5 * 1000); // 5 sec.

            tClntCon.oAddr = new byte[4];
            // Only the first four bytes of abyIpAddr are used. The array must hold at least four
            // entries, or indexing throws IndexOutOfRangeException before any native call.
            tClntCon.oAddr[0] = oRasParms.abyIpAddr[0];
            tClntCon.oAddr[1] = oRasParms.abyIpAddr[1];
            tClntCon.oAddr[2] = oRasParms.abyIpAddr[2];
            tClntCon.oAddr[3] = oRasParms.abyIpAddr[3];
            tClntCon.wPort = oRasParms.wPort;
            // The instance ID in the descriptor is looked up through ecGetMasterByID from the ID
            // that ecInit returned in InitMaster.
            tClntCon.dwInstanceID = CEcWrapper.ecGetMasterByID(m_dwMasterInstanceId);
            tClntCon.qwOemKey = oRasParms.qwOemKey;
            // Log messages from the connection go to OnDbgMsgNotification at the level taken from
            // oRasParms.dwLogLevel.
            IntPtr pfNativDbgMsgEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativDbgMsgEvent);
            tClntCon.pfLogMsgCallBack = pfNativDbgMsgEvent;
            tClntCon.dwLogLevel = (uint) oRasParms.dwLogLevel;

            // The thread sleeps 300 ms before every connection attempt, so this method never
            // returns sooner than that once the handle check has passed.
            System.Threading.Thread.Sleep(300);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecRasClntAddConnection(m_dwMasterInstanceId, ref tClntCon));
            // The native call writes the connection handle into tClntCon, and it is kept only on
            // success. On failure m_pvRasConnectionHandle stays zero, so a later call may try
            // again.
            if (eRes == ECError.EC_NOERROR)
            {
                m_pvRasConnectionHandle = tClntCon.pvConHandle;
            }

            return eRes;
        }

        /// <summary>
        /// Remove RAS client connection
        /// </summary>
        /// <param name="dwTimeout"></param>
        /// <returns></returns>
        private ECError RasClntRemoveConnection(UInt32 dwTimeout)
        {
            // Returns success when no connection is open. The handle is cleared even if the native
            // removal fails, so a second call always returns EC_NOERROR.
            if (m_pvRasConnectionHandle == IntPtr.Zero)
            {
                return ECError.EC_NOERROR;
            }

            ECError eRes = (ECError)CEcWrapper.ecRasClntRemoveConnection(m_dwMasterInstanceId, m_pvRasConnectionHandle, dwTimeout);
            m_pvRasConnectionHandle = IntPtr.Zero;
            return eRes;
        }

        /// <summary>
        /// Check if RAS server is available.
        /// </summary>
        /// <param name="abyIpAddr"></param>
        /// <param name="wPort"></param>
        /// <returns></returns>
        private bool RasClntIsServerUp(byte[] abyIpAddr, UInt16 wPort)
        {
            // Port 3 counts as local and skips the ping. For any other port, the server counts as
            // up only if one ICMP echo to the address in abyIpAddr succeeds, so a host that does
            // not answer ping is reported as down even if the RAS port is open.
            if (wPort == (ushort)3) // LOCAL_PORT
                return true;
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingReply reply = ping.Send(new System.Net.IPAddress(abyIpAddr));
            return (reply.Status == System.Net.NetworkInformation.IPStatus.Success);
        }

        /// <summary>
        /// Enables or disables performance measuring
        /// </summary>
        /// <param name="bEnable"></param>
        public void EnablePerformanceMeasuring(bool bEnable)
        {
            // Passing IntPtr.Zero switches measuring off. The delegate field keeps the callback
            // alive for as long as measuring is on.
            IntPtr pfNativPerfEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativPerfEvent);
            CEcWrapper.ecEnablePerformanceMeasuring(bEnable ? pfNativPerfEvent : IntPtr.Zero);
        }

        /// <summary>
        /// Enables or disables EtherCAT error message translation.
        /// </summary>
        /// <param name="bEnable"> enables and disables translation </param>
        public void EnableTranslation(bool bEnable)
        {
            // When disabling, the static delegate is left in place and only the native pointer is
            // cleared.
            IntPtr pfNativTranslateEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativTranslateEvent);
            if (bEnable)
                s_pfNativTranslateEvent = m_pfNativTranslateEvent;
            CEcWrapper.ecEnableTranslation(bEnable ? pfNativTranslateEvent : IntPtr.Zero);
        }

        /// <summary>
        /// Provides the text for an error code, or an empty string if there is none.
        /// </summary>
        /// <param name="eErrorCode"></param>
        /// <returns></returns>
        public string GetErrorText(ECError eErrorCode)
        {
            // Returns an empty string, not null, when ecGetText2 fails, so callers can show the
            // result without a null check.
            SDN_EC_STRING_HLP str_hlp = new SDN_EC_STRING_HLP();
            ECError eRes = (ECError)CEcWrapper.ecGetText2((UInt32)eErrorCode, ref str_hlp);
            if (eRes == ECError.EC_NOERROR)
            {
                return str_hlp.Data;
            }
            return "";
        }

        public ECError IoControl(UInt32 dwCode, ref EC_T_IOCTLOPARMS pParms)
        {
            // The parameter structure is converted to native form, passed by reference and
            // converted back into pParms, so output fields filled by the control code reach the
            // caller even when the call fails.
            SDN_EC_T_IOCTLOPARMS pNativParms = (SDN_EC_T_IOCTLOPARMS)CEcWrapperTypes.Conv(pParms);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecIoControl(m_dwMasterInstanceId, dwCode, ref pNativParms));
            pParms = (EC_T_IOCTLOPARMS)CEcWrapperTypes.Conv(pNativParms);
            return eRes;
        }

        /// <summary>
        /// Configures the master with the content of a configuration file.
        /// </summary>
        /// <param name="oConfigFile"></param>
        /// <returns></returns>
        public ECError ConfigureMaster(FileInfo oConfigFile)
        {
            // A null or missing file returns EC_INVALIDPARM before any I/O. Any exception while
            // opening or reading also maps to EC_INVALIDPARM, and the finally block closes the
            // stream on every path.
            if (oConfigFile == null)
            {
                return ECError.EC_INVALIDPARM;
            }
            if (!oConfigFile.Exists)
            {
                return ECError.EC_INVALIDPARM;
            }
            ECError eRes;
            Stream oStream = null;
            try
            {
                oStream = File.Open(oConfigFile.FullName, FileMode.Open, FileAccess.Read);
                // Files are always passed as DN_EC_T_CNF_TYPE.Data, whatever their content.
                eRes = ConfigureMaster(DN_EC_T_CNF_TYPE.Data, oStream);
            }
            catch (Exception)
            {
                eRes = ECError.EC_INVALIDPARM;
            }
            finally
            {
                if (oStream != null)
                {
                    oStream.Close();
                }
            }
            return eRes;
        }

        /// <summary>
        /// Configures the master with configuration data from a stream.
        /// Generated configurations do not need any data.
        /// </summary>
        /// <param name="tConfigType"></param>
        /// <param name="oConfigData"></param>
        /// <returns></returns>
        public ECError ConfigureMaster(DN_EC_T_CNF_TYPE tConfigType, Stream oConfigData)
        {
            // The three generated configuration types need no input. They are forwarded with null
            // and length 0, and oConfigData is ignored, even when it is null. For any other type,
            // a null stream gives EC_INVALIDPARM; otherwise the whole stream is read from its
            // current position into memory and handed over with its byte count.
            if (tConfigType == DN_EC_T_CNF_TYPE.GenPreopENI || tConfigType == DN_EC_T_CNF_TYPE.GenPreopENIWithCRC || tConfigType == DN_EC_T_CNF_TYPE.GenOpENI)
            {
                return (ECError)CEcWrapper.ecConfigureMaster(m_dwMasterInstanceId, tConfigType, null, 0);
            }
            if (oConfigData == null)
            {
                return ECError.EC_INVALIDPARM;
            }
            MemoryStream oMemStream = new MemoryStream();
            CopyStream(oConfigData, oMemStream);
            // ToArray returns a copy of the written bytes, and its length equals the count passed
            // alongside it.
            return (ECError)CEcWrapper.ecConfigureMaster(m_dwMasterInstanceId, tConfigType, oMemStream.ToArray(), (UInt32)oMemStream.Length);
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0. A 10000-byte source takes writes of
        /// 4096, 4096 and 1808 bytes. Neither stream is rewound or closed.
        /// </summary>
        public static void CopyStream(Stream source, Stream target)
        {
            byte[] buffer = new byte[4096];
            int nRead;
            while ((nRead = source.Read(buffer, 0, 4096)) > 0)
            {
                target.Write(buffer, 0, nRead);
            }
        }

        /// <summary>
        /// Runs a default job with a parameter of 0 and discards whatever value the job writes
        /// back.
        /// </summary>
        public ECError ExecJob(DN_EC_T_USER_JOB eUserJob)
        {
            UInt32 dwParam = 0;
            return (ECError)CEcWrapper.ecExecDefaultJob(m_dwMasterInstanceId, eUserJob, ref dwParam);
        }

        public ECError ExecJobProcessAllRxFrames(out bool bPrevCycProcessed)
        {
            UInt32 dwParam = 0;
            ECError eRes = (ECError)CEcWrapper.ecExecDefaultJob(m_dwMasterInstanceId, DN_EC_T_USER_JOB.ProcessAllRxFrames, ref dwParam);
            // The job reports through dwParam, and only the value 1 counts as the previous cycle
            // having been processed. Any other value, including 0, gives false.
            bPrevCycProcessed = (dwParam == 1);
            return eRes;
        }

        public ECError ExecJobSendCycFramesByTaskId(UInt32 dwTaskId)
        {
            // The task ID is passed by reference as the job parameter, and any value written back
            // is not returned to the caller.
            return (ECError)CEcWrapper.ecExecDefaultJob(m_dwMasterInstanceId, DN_EC_T_USER_JOB.SendCycFramesByTaskId, ref dwTaskId);
        }
        
        /// <summary>
        /// Converts a UTF-8 string (or buffer) to an ISO-8859-1 string for display and cuts it off at the first zero char.
        /// Required for strings provied by EcMaster functions (e.g. <see cref="GetSlaveStatistics"/>).
        /// Currently the C++ routines return UTF-8 strings, although it would be OK to provide plain ASCII/ANSI strings.
        /// </summary>
        /// <returns></returns>
        public string ConvertMasterString(byte[] abyData, int dwOffset, int dwLen)
        {
            // dwOffset and dwLen select the bytes to decode. The decoded text is then passed
            // through the string overload, which ends by cutting it at the first zero char.
            System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding(1252);
            return ConvertMasterString(utf8.GetString(abyData, dwOffset, dwLen));
        }

        /// <summary>
        /// Converts a UTF-8 string (or buffer) to an ISO-8859-1 string for display and cuts it off at the first zero char.
        /// Required for strings provied by EcMaster functions (e.g. <see cref="GetSlaveStatistics"/>).
        /// Currently the C++ routines return UTF-8 strings, although it would be OK to provide plain ASCII/ANSI strings.
        /// </summary>
        /// <returns></returns>
        public string ConvertMasterString(string val)
        {
            System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding(1252);
            System.Text.Encoding iso = System.Text.Encoding.GetEncoding("ISO-8859-1");

            byte[] utfBytes = utf8.GetBytes(val);
            byte[] isoBytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, iso, utfBytes);
            string msg = iso.GetString(isoBytes);
            return PatchString(msg); // cut off at the first zero char to clear any weird characters from UI
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it keeps only the text before the first
        /// '\0', so "ab\0cd" becomes "ab" and a string starting with '\0' becomes empty.
        /// </summary>
        private string PatchString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            if (str.IndexOf('\0') != -1)
            {
                str = str.Substring(0, str.IndexOf('\0'));
            }
            return str;
        }

        /// <summary>
        /// Waits for the next aux clock event.
        /// Returns false if timing event can not be obtained (e.g. <see cref="CEcMasterDotNet.InitMaster(uint, DN_EC_T_INIT_MASTER_PARMS, DN_EC_T_INITRASPARAMS, Boolean)"/> was not called with aux clock).
        /// </summary>
        /// <returns></returns>
        public bool WaitForAuxClock()
        {
            // The timing event exists only after InitMaster ran as a local master with
            // bUseAuxClock. In every other mode this returns false at once instead of blocking.
            if (m_pvTimingEvent == IntPtr.Zero)
            {
                return false;
            }
            return CEcWrapper.ecOsWaitForEvent2(m_pvTimingEvent);
        }

        /// <summary>
        /// Check if Aux Clock is running.
        /// </summary>
        /// <returns></returns>
        public bool IsAuxClockEnabled()
        {
            // DeinitMaster clears the event, so this turns false again after a local master is
            // shut down.
            return (m_pvTimingEvent != IntPtr.Zero);
        }

        public ECError EoeInstallEndpoint(bool bCreateTxEvent, string strInterfaceName, string strInterfaceGuid)
        {
            // The native call writes the endpoint handle straight into m_pEoe by reference.
            // EoeUninstallEndpoint and EoeTriggerTxEvent both use that field.
            return (ECError) CEcWrapper.ecEoeInstallEndpoint(m_dwMasterInstanceId, bCreateTxEvent, strInterfaceName, strInterfaceGuid, ref m_pEoe);
        }

        public ECError EoeUninstallEndpoint()
        {
            // The handle is cleared only when uninstalling succeeds, so a failed uninstall can be
            // retried with the same handle.
            ECError e = (ECError) CEcWrapper.ecEoeUninstallEndpoint(m_pEoe);
            if (e == ECError.EC_NOERROR)
                m_pEoe = IntPtr.Zero;
            return (e);
        }

        public ECError EoeTriggerTxEvent()
        {
            // Passes m_pEoe as it stands, which is IntPtr.Zero when no endpoint has been
            // installed.
            return (ECError) CEcWrapper.ecEoeTriggerTxEvent(m_pEoe);
        }

        public string ESCTypeText(byte byEscType, bool bLong)
        {
            return (CEcWrapper.ecESCTypeText(byEscType, bLong));
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Shared by both RestartScanBus overloads. The one-argument form reads neither revision
        /// numbers nor serial numbers.
        /// </summary>
        private ECError _RestartScanBus(UInt32 dwTimeout, bool bReadRevisionNo, bool bReadSerialNo)
        {
            return (ECError)CEcWrapper.ecRestartScanBus(m_dwMasterInstanceId, dwTimeout, bReadRevisionNo, bReadSerialNo);
        }
        #endregion Private methods
        #endregion wrapped methods

        #region Auto-generated methods 
        public ECError SetBusCnfReadProp(DN_EC_T_eEEPENTRY eEEPROMEntry, UInt32 dwTimeout)
        {
            // Like several hand-written wrappers here, this casts the native result straight to
            // ECError instead of mapping it with ConvResAsError as the generated wrappers do.
            return (ECError)CEcWrapper.ecSetBusCnfReadProp(m_dwMasterInstanceId, eEEPROMEntry, dwTimeout);
        }

        public ECError RestartScanBus(UInt32 dwTimeout)
        {
            return _RestartScanBus(dwTimeout, false, false);
        }

        public ECError RestartScanBus(UInt32 dwTimeout, bool bReadRevisionNo, bool bReadSerialNo)
        {
            return _RestartScanBus(dwTimeout, bReadRevisionNo, bReadSerialNo);
        }

        /// <summary>
        /// Blocking call to re-scan the bus.
        /// Waits for the scan result for a limited amount of time. 
        /// </summary>
        /// <param name="dwTimeout">max. time to wait for response</param>
        /// <param name="eScanBusResult"><see cref="ECError.EC_NOERROR"/> if scan was successfull</param>
        /// <returns>Error function call or operation</returns>
        public ECError DoBusScan(out ECScanBus eScanBusResult, UInt32 dwTimeout)
        {
            ECError eResult;
            ECError retVal = DoBusScan(dwTimeout, out eResult);
            // The numeric value of the scan result is kept and reinterpreted as ECScanBus. The
            // call result is returned unchanged.
            eScanBusResult = (ECScanBus)eResult;
            return retVal;
        }

        /// <summary>
        /// Blocking call to re-scan the bus.
        /// Waits for the scan result for a limited amount of time. 
        /// </summary>
        /// <param name="dwTimeout">max. time to wait for response</param>
        /// <param name="eScanBusResult"><see cref="ECError.EC_NOERROR"/> if scan was successful</param>
        /// <returns>Error of function call or operation. </returns>
        public ECError DoBusScan(UInt32 dwTimeout, out ECError eScanBusResult)
        {
            // Starts a scan with ecSetScanBusEnable, then polls ecSetScanBusStatus. EC_BUSY means
            // retry after 50 ms; any other error ends the scan, with that error as both the return
            // value and the scan result. EC_NOERROR starts a 10 ms poll of m_eLastScanBusRes until
            // an SB_STATUS notification sets it. All waiting shares one Stopwatch budget of
            // dwTimeout milliseconds.
            Stopwatch sw = new Stopwatch();
            eScanBusResult = ECError.EC_NOTFOUND;
            m_eLastScanBusRes = ECError.EC_NOTFOUND;

            // If the scan cannot be enabled, its error is returned and the scan result stays
            // EC_NOTFOUND.
            ECError eResult = (ECError) CEcWrapper.ecSetScanBusEnable(m_dwMasterInstanceId, dwTimeout);
            if (eResult != ECError.EC_NOERROR)
            {
                eScanBusResult = ECError.EC_NOTFOUND;
                return eResult;
            }

            sw.Start();
            while (sw.ElapsedMilliseconds < dwTimeout)
            {
                // Cleared before every status request, so a result left over from an earlier round
                // is not taken for this one.
                m_eLastScanBusRes = ECError.EC_NOTFOUND;
                eResult = (ECError)CEcWrapper.ecSetScanBusStatus(m_dwMasterInstanceId);
                
                if (eResult == ECError.EC_BUSY)
                    System.Threading.Thread.Sleep(50);
                else if (eResult != ECError.EC_NOERROR)
                {
                    eScanBusResult = eResult;
                    return (eResult);
                }
                else
                {
                    while (sw.ElapsedMilliseconds < dwTimeout)
                    {
                        if (m_eLastScanBusRes != ECError.EC_NOTFOUND)
                        {
                            eScanBusResult = m_eLastScanBusRes;
                            // The call itself succeeded here, and the outcome of the scan is in
                            // eScanBusResult. A failed scan is therefore reported through the out
                            // value, not the return value.
                            return ECError.EC_NOERROR;
                        }
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }

            // Once the budget runs out, the result is EC_TIMEOUT when more than dwTimeout ms have
            // passed. With dwTimeout 0 the loop never runs and no time has passed, so EC_ERROR is
            // returned.
            if (sw.ElapsedMilliseconds > dwTimeout)
            {
                eScanBusResult = ECError.EC_NOTFOUND;
                return ECError.EC_TIMEOUT;
            }

            return ECError.EC_ERROR;
        }

        /// <summary>
        /// Provides the info about scanned slaves.
        /// </summary>
        /// <param name="oSlaveInfoDesc">if return value is ECError.EC_NOERROR, this is the descriptor about the scanned slaves.</param>
        public ECError GetBusScanSlaveInfoDesc(Int16 wAutoIncAddr, out DN_EC_T_SB_SLAVEINFO_DESC oSlaveInfoDesc)
        {
            // Like most wrappers below, this creates the out descriptor, converts it to native
            // form, lets the call fill it by reference and converts it back. The descriptor is
            // therefore replaced even when the call fails.
            oSlaveInfoDesc = new DN_EC_T_SB_SLAVEINFO_DESC();
            SDN_EC_T_SB_SLAVEINFO_DESC pNativSlaveInfoDesc = (SDN_EC_T_SB_SLAVEINFO_DESC)CEcWrapperTypes.Conv(oSlaveInfoDesc);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetBusScanSlaveInfoDesc(m_dwMasterInstanceId, wAutoIncAddr, ref pNativSlaveInfoDesc));
            oSlaveInfoDesc = (DN_EC_T_SB_SLAVEINFO_DESC) CEcWrapperTypes.Conv(pNativSlaveInfoDesc);
            return (eRes);
        }

        public ECError GetScanBusStatus(out DN_EC_T_SB_STATUS_NTFY_DESC oSbStatus)
        {
            oSbStatus = new DN_EC_T_SB_STATUS_NTFY_DESC();
            SDN_EC_T_SB_STATUS_NTFY_DESC pNativSbStatus = (SDN_EC_T_SB_STATUS_NTFY_DESC)CEcWrapperTypes.Conv(oSbStatus);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetScanBusStatus(m_dwMasterInstanceId, ref pNativSbStatus));
            oSbStatus = (DN_EC_T_SB_STATUS_NTFY_DESC)CEcWrapperTypes.Conv(pNativSbStatus);
            return (eRes);
        }

        /// <summary>
        /// Provides the scan bus status with the result as <see cref="ECScanBus"/>.
        /// </summary>
        /// <param name="oSbStatus"></param>
        /// <returns></returns>
        public ECError GetScanBusStatus(out SB_STATUS_NTFY_DESC oSbStatus)
        {
            // Reuses the overload that takes the native descriptor and copies only the result
            // code, cast by value to ECScanBus, and the slave count. The copy happens even when
            // the call fails.
            DN_EC_T_SB_STATUS_NTFY_DESC pNativSbStatus = new DN_EC_T_SB_STATUS_NTFY_DESC();
            ECError eRes = GetScanBusStatus(out pNativSbStatus);

            oSbStatus = new SB_STATUS_NTFY_DESC();
            oSbStatus.eResultCode = (ECScanBus)pNativSbStatus.dwResultCode;
            oSbStatus.dwSlaveCount = pNativSbStatus.dwSlaveCount;
            return (eRes);
        }

        /// <summary>
        /// Resolves the fixed station address to a slave ID with ecGetSlaveId, then calls the
        /// ID-based variant. CoeGetObjectDesc and CoeGetEntryDesc below do the same.
        /// </summary>
        public ECError CoeGetODList(UInt16 wFixedAddr, DN_EC_T_COE_ODLIST_TYPE eListType, out UInt16[] pList, UInt32 dwLen, out UInt32 pdwOutLen, UInt32 dwTimeout)
        {
            return (CoeGetODList2(CEcWrapper.ecGetSlaveId(m_dwMasterInstanceId, wFixedAddr), eListType, out pList, dwLen, out pdwOutLen, dwTimeout));
        }

        public ECError CoeGetObjectDesc(UInt16 wFixedAddr, UInt16 wIndex, out DN_EC_T_COE_OBDESC oObjDesc, UInt32 dwTimeout)
        {
            return (CoeGetObjectDesc2(CEcWrapper.ecGetSlaveId(m_dwMasterInstanceId, wFixedAddr), wIndex, out oObjDesc, dwTimeout));
        }

        public ECError CoeGetEntryDesc(UInt16 wFixedAddr, UInt16 wIndex, Byte bySubIndex, Byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, UInt32 dwTimeout)
        {
            return (CoeGetEntryDesc2(CEcWrapper.ecGetSlaveId(m_dwMasterInstanceId, wFixedAddr), wIndex, bySubIndex, byValueInfoType, out oEntryDesc, dwTimeout));
        }

        public ECError CoeGetODList2(UInt32 dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out UInt16[] pList, UInt32 dwLen, out UInt32 pdwOutLen, UInt32 dwTimeout)
        {
            // Allocates dwLen entries and pins the array so native code can write through pArray,
            // and pdwOutLen tells how many entries were filled. Each call consumes one transfer ID
            // through the post-increment: the first request uses 0 and the next uses 1. In C#'s
            // default unchecked context, the counter wraps to 0 after UInt32.MaxValue.
            pList = new UInt16[dwLen];
            pdwOutLen = 0;
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(pList, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecCoeGetODList2(m_dwMasterInstanceId, m_dwClientId, m_dwUniqueTransferId++, dwSlaveId, eListType, pArray, dwLen, ref pdwOutLen, dwTimeout);
            // The pin is released right after the native call returns and before the result is
            // handed back.
            pinnedArray.Free();
            return eRes;
        }

        public ECError CoeGetObjectDesc2(UInt32 dwSlaveId, UInt16 wIndex, out DN_EC_T_COE_OBDESC oObjDesc, UInt32 dwTimeout)
        {
            // Wraps the request variant with a 256-byte mailbox transfer that it creates and
            // deletes itself. The transfer is deleted on success and on failure. If creation
            // fails, the error is returned and oObjDesc is left as a fresh empty descriptor.
            oObjDesc = new DN_EC_T_COE_OBDESC();
            IntPtr pMbxTfer = IntPtr.Zero;
            ECError eRes = MbxTferCreate(256, out pMbxTfer);
            if (eRes == ECError.EC_NOERROR)
            {
                eRes = CoeGetObjectDescReq(pMbxTfer, dwSlaveId, wIndex, out oObjDesc, dwTimeout);
                if (eRes == ECError.EC_NOERROR)
                {
                    MbxTferDelete(pMbxTfer);
                    return ECError.EC_NOERROR;
                }
                else
                {
                    MbxTferDelete(pMbxTfer);
                    return eRes;
                }
            }
            else
            {
                return eRes;
            }
        }

        public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wIndex, out DN_EC_T_COE_OBDESC oObjDesc, UInt32 dwTimeout)
        {
            oObjDesc = new DN_EC_T_COE_OBDESC();
            SDN_EC_T_COE_OBDESC pObjDesc = (SDN_EC_T_COE_OBDESC) CEcWrapperTypes.Conv(oObjDesc);
            // Uses the caller's transfer object without deleting it, and consumes one transfer ID.
            // oObjDesc is rebuilt from the native structure even on failure.
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeGetObjectDescReq(m_dwMasterInstanceId, m_dwClientId, m_dwUniqueTransferId++, pMbxTfer, dwSlaveId, wIndex, ref pObjDesc, dwTimeout));
            oObjDesc = (DN_EC_T_COE_OBDESC) CEcWrapperTypes.Conv(pObjDesc);
            return eRes;
        }

        public ECError CoeGetEntryDesc2(UInt32 dwSlaveId, UInt16 wIndex, Byte bySubIndex, Byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, UInt32 dwTimeout)
        {
            // Same create, request and delete sequence as CoeGetObjectDesc2, with a 256-byte
            // transfer for the entry description.
            oEntryDesc = new DN_EC_T_COE_ENTRYDESC();
            IntPtr pMbxTfer = IntPtr.Zero;
            ECError eRes = MbxTferCreate(256, out pMbxTfer);
            if (eRes == ECError.EC_NOERROR)
            {
                eRes = CoeGetEntryDescReq(pMbxTfer, dwSlaveId, wIndex, bySubIndex, byValueInfoType, out oEntryDesc, dwTimeout);
                if (eRes == ECError.EC_NOERROR)
                {
                    MbxTferDelete(pMbxTfer);
                    return ECError.EC_NOERROR;
                }
                else
                {
                    MbxTferDelete(pMbxTfer);
                    return eRes;
                }
            }
            else
            {
                return eRes;
            }
        }

        public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wIndex, Byte bySubIndex, Byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, UInt32 dwTimeout)
        {
            oEntryDesc = new DN_EC_T_COE_ENTRYDESC();
            SDN_EC_T_COE_ENTRYDESC pEntryDesc = (SDN_EC_T_COE_ENTRYDESC) CEcWrapperTypes.Conv(oEntryDesc);
            // Consumes one transfer ID. oEntryDesc is rebuilt from the native structure whatever
            // the result.
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeGetEntryDescReq(m_dwMasterInstanceId, m_dwClientId, m_dwUniqueTransferId++, pMbxTfer, dwSlaveId, wIndex, bySubIndex, byValueInfoType, ref pEntryDesc, dwTimeout));
            oEntryDesc = (DN_EC_T_COE_ENTRYDESC) CEcWrapperTypes.Conv(pEntryDesc);
            return eRes;
        }

        /// <summary>
        /// Creates a transfer with no client ID or transfer ID; MbxTferCreate2 passes m_dwClientId
        /// and consumes a transfer ID. Either way, pMbxTfer starts as IntPtr.Zero, and a pointer
        /// that native code filled in is released with MbxTferDelete, as CoeGetObjectDesc2 does.
        /// </summary>
        public ECError MbxTferCreate(UInt32 dwBufferSize, out IntPtr pMbxTfer)
        {
            pMbxTfer = IntPtr.Zero;
            return (ECError) CEcWrapper.ecMbxTferCreate3(m_dwMasterInstanceId, dwBufferSize, ref pMbxTfer);
        }

        public ECError MbxTferCreate2(UInt32 dwBufferSize, out IntPtr pMbxTfer)
        {
            pMbxTfer = IntPtr.Zero;
            return (ECError) CEcWrapper.ecMbxTferCreate2(m_dwMasterInstanceId, m_dwClientId, m_dwUniqueTransferId++, dwBufferSize, ref pMbxTfer);
        }

        public ECError MbxTferWait(IntPtr pMbxTfer)
        {
            return (ECError) CEcWrapper.ecMbxTferWait(m_dwMasterInstanceId, pMbxTfer);
        }

        /// <summary>
        /// Only possible for one TFerInstance
        /// </summary>
        /// <param name="pMbxTfer"></param>
        /// <param name="abyData"></param>
        /// <param name="dwDataLen"></param>
        /// <returns></returns>
        public ECError MbxTferCopy(IntPtr pMbxTfer, byte[] abyData, UInt32 dwDataLen)
        {
            return (ECError)CEcWrapper.ecMbxTferCopy(m_dwMasterInstanceId, pMbxTfer, abyData, dwDataLen);
        }

        public ECError MbxTferCopy2(IntPtr pMbxTfer, byte[] abyData, UInt32 dwDataLen, out UInt32 pdwOutDataLen)
        {
            // pdwOutDataLen starts at 0 and receives the number of bytes the native copy reports.
            pdwOutDataLen = 0;
            return (ECError) CEcWrapper.ecMbxTferCopy2(m_dwMasterInstanceId, pMbxTfer, abyData, dwDataLen, ref pdwOutDataLen);
        }

        public ECError NotifyApp(UInt32 dwCode, ref byte[] pInData, UInt16 wDataLen, out byte[] pOutData, UInt16 wOutLen, out UInt32 pdwOutDataLen)
        {
            // The reply buffer is allocated here with wOutLen bytes and filled by native code, and
            // pdwOutDataLen tells how many of those bytes are valid. pInData is passed by
            // reference but not reassigned by this method.
            pOutData = new byte[wOutLen];
            pdwOutDataLen = 0;
            return (ECError) CEcWrapper.ecNotifyApp2(m_dwMasterInstanceId, dwCode, pInData, wDataLen, pOutData, wOutLen, ref pdwOutDataLen);
        }

        public void ReadIdentifyObj(UInt16 wFixedAddr)
        {
            // The native result is discarded, so this method reports nothing back to the caller.
            CEcWrapper.ecReadIdentifyObj(m_dwMasterInstanceId, wFixedAddr);
        }

        public bool AddDbgMsg(String strDbgMsg)
        {
            // Always returns true, whatever the native debug output did.
            CEcWrapper.ecOsDbgMsg(strDbgMsg);
            return (true);
        }

        /* === Code after this line is generated === */

        public ECError GetSlaveInfoEx(SB_SLAVEINFO_REQ_DESC oReq, out SB_SLAVEINFO_RES_DESC oRes)
        {
            // Both the request and the response are converted to native form, but only the
            // response is converted back into oRes.
            oRes = new SB_SLAVEINFO_RES_DESC();
            SDN_SB_SLAVEINFO_REQ_DESC pNativReq = (SDN_SB_SLAVEINFO_REQ_DESC)CEcWrapperTypes.Conv(oReq);
            SDN_SB_SLAVEINFO_RES_DESC pNativRes = (SDN_SB_SLAVEINFO_RES_DESC)CEcWrapperTypes.Conv(oRes);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveInfoEx(m_dwMasterInstanceId, ref pNativReq, ref pNativRes));
            oRes = (SB_SLAVEINFO_RES_DESC)CEcWrapperTypes.Conv(pNativRes);
            return (eRes);
        }

        public ECError ForceSlvStatCollection()
        {
            return CEcWrapperTypes.ConvResAsError(CEcWrapper.ForceSlvStatCollection(m_dwMasterInstanceId));
        }

        public ECError GetSlvStatistics(UInt32 dwSlaveId, out DN_EC_T_SLVSTATISTICS_DESC oStatistics)
        {
            oStatistics = new DN_EC_T_SLVSTATISTICS_DESC();
            SDN_EC_T_SLVSTATISTICS_DESC pNativeStatistics = (SDN_EC_T_SLVSTATISTICS_DESC)CEcWrapperTypes.Conv(oStatistics);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlvStatistics(m_dwMasterInstanceId, dwSlaveId, ref pNativeStatistics));
            oStatistics = (DN_EC_T_SLVSTATISTICS_DESC)CEcWrapperTypes.Conv(pNativeStatistics);
            return (eRes);
        }

        public ECError GetCyclicConfigInfo(out DN_EC_T_CYC_CONFIG_DESC[] oCyclicConfigInfo)
        {
            // Reads cyclic configuration entries by index, starting at 0, until the native call
            // fails. The first successful entry's dwNumCycEntries sizes the output array, and
            // EC_INVALIDINDEX marks the end and is reported as success. With two entries, indexes
            // 0 and 1 succeed and index 2 ends the loop. If index 0 already returns
            // EC_INVALIDINDEX, the result is EC_NOERROR with a null array. Any other error is
            // returned together with the entries read so far.
            oCyclicConfigInfo = null;
            ECError errorCode = ECError.EC_INVALIDPARM;
            uint hWindowCounter = 0;

            do
            {
                SDN_EC_T_CYC_CONFIG_DESC oTempCyclicConfigInfo = new SDN_EC_T_CYC_CONFIG_DESC();
                /* Read CyclicConfig */
                errorCode = (ECError)CEcWrapper.ecGetCyclicConfigInfo(m_dwMasterInstanceId, hWindowCounter, ref oTempCyclicConfigInfo);

                if (errorCode == ECError.EC_NOERROR)
                {
                    if (oCyclicConfigInfo == null)
                        oCyclicConfigInfo = new DN_EC_T_CYC_CONFIG_DESC[oTempCyclicConfigInfo.dwNumCycEntries];
                    // The index must stay below the count reported by the first entry; one more
                    // successful entry would make this store throw IndexOutOfRangeException.
                    oCyclicConfigInfo[hWindowCounter] = (DN_EC_T_CYC_CONFIG_DESC)CEcWrapperTypes.Conv(oTempCyclicConfigInfo);
                    ++hWindowCounter;
                }
            }
            while (errorCode == ECError.EC_NOERROR);
            if (errorCode == ECError.EC_INVALIDINDEX)
                return ECError.EC_NOERROR;
            return errorCode;
        }

        public ECError SetAllSlavesMustReachState(bool bAllSlavesMustReachState)
        {
            return (ECError) CEcWrapper.ecSetAllSlavesMustReachState(m_dwMasterInstanceId, bAllSlavesMustReachState);
        }

        public ECError SetAdditionalVariablesForSpecificDataTypesEnabled(bool bAdditionalVariablesForSpecificDataTypes)
        {
            return (ECError) CEcWrapper.ecSetAdditionalVariablesForSpecificDataTypesEnabled(m_dwMasterInstanceId, bAdditionalVariablesForSpecificDataTypes);
        }

        public ECError EnableNotification(UInt32 dwClientId, DN_NotifyCode tNotifyCode, bool bEnable)
        {
            // The client ID is passed in explicitly instead of taken from m_dwClientId, so
            // notifications can be switched for any registered client.
            return (ECError)CEcWrapper.ecEnableNotification(m_dwMasterInstanceId, dwClientId, (uint) tNotifyCode, bEnable);
        }

        /// <summary>
        /// Per-code throttle settings, read by IsThrottledNotification on every EtherCAT
        /// notification. ThrottleNotification removes any existing entry before adding one, so the
        /// list holds at most one entry per code.
        /// </summary>
        List<ThrottleElem> m_cThrottleQueue = new List<ThrottleElem>();
        /// <summary>
        /// One throttled code, its minimum gap in milliseconds, and the time it last passed in
        /// milliseconds since 1970. A value of 0 means it has not passed yet.
        /// </summary>
        class ThrottleElem
        {
            public DN_NotifyCode tNotifyCode;
            public long nLastSeen;
            public UInt32 dwTimeout;
        }

        /// <summary>
        /// Enable throttling for EtherCAT bus diagnosis notifications as described in <see cref="CEcMasterDotNet.OnHandleEcNotification"/>.
        /// </summary>
        /// <param name="tNotifyCode">The code that needs to be enabled for throttling</param>
        /// <param name="dwTimeout">Throttling time in milliseconds</param>
        /// <returns></returns>
        public ECError ThrottleNotification(DN_NotifyCode tNotifyCode, UInt32 dwTimeout)
        {
            // check if code already throttled
            foreach (ThrottleElem se in m_cThrottleQueue)
            {
                // The break right after Remove leaves the foreach before its enumerator moves on
                // over the changed list, which would throw InvalidOperationException.
                if (se.tNotifyCode == tNotifyCode)
                {
                    m_cThrottleQueue.Remove(se);
                    break;
                }
            }

            // add new entry
            ThrottleElem newGuy = new ThrottleElem();
            // Registering a code again resets nLastSeen to 0, so its next notification passes at
            // once. A timeout of 0 lets every notification through while still stamping the time.
            newGuy.tNotifyCode = tNotifyCode;
            newGuy.nLastSeen = 0;
            newGuy.dwTimeout = dwTimeout;
            m_cThrottleQueue.Add(newGuy);

            return ECError.EC_NOERROR;
        }

        /// <summary>
        /// Returns true when a listed code arrives before dwTimeout ms have passed since it last
        /// passed. Otherwise it stamps the current time and returns false. Suppressed notifications
        /// do not move the stamp, so the gap counts from the last one delivered. For example, with
        /// a timeout of 500 and a delivery at time T, arrivals at T+200 and T+450 are dropped, and
        /// one at T+600 passes and becomes the new T. Codes not in the list are never throttled.
        /// </summary>
        private bool IsThrottledNotification(DN_NotifyCode tNotifyCode)
        {
            foreach (ThrottleElem se in m_cThrottleQueue)
            {
                if (se.tNotifyCode == tNotifyCode)
                {
                    long now = (long)(DateTime.Now - DATE_SINCE_1970).TotalMilliseconds;
                    long last = se.nLastSeen;
                    if (last + se.dwTimeout > now)
                        return (true);
                    se.nLastSeen = now;
                    break;
                }
            }
            return (false);
        }

        /// <summary>
        /// Both buffers are pinned for the native call and released afterwards. The output buffer
        /// is allocated here with dwOutBufSize bytes, and pdwNumOutData reports how many were
        /// written. pbyInBuf is pinned as given, so dwInBufSize should not exceed its length.
        /// </summary>
        public ECError IoControl(UInt32 dwCode, byte[] pbyInBuf, UInt32 dwInBufSize, out byte[] pbyOutBuf, UInt32 dwOutBufSize, out UInt32 pdwNumOutData)
        {
            pbyOutBuf = new byte[dwOutBufSize];
            pdwNumOutData = 0;
            System.Runtime.InteropServices.GCHandle pinnedInBuf = System.Runtime.InteropServices.GCHandle.Alloc(pbyInBuf, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pptrInBuf = pinnedInBuf.AddrOfPinnedObject();
            System.Runtime.InteropServices.GCHandle pinnedOutBuf = System.Runtime.InteropServices.GCHandle.Alloc(pbyOutBuf, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pptrOutBuf = pinnedOutBuf.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecIoControl3(m_dwMasterInstanceId, dwCode, pptrInBuf, dwInBufSize, ref pptrOutBuf, dwOutBufSize, ref pdwNumOutData);
            pinnedInBuf.Free();
            pinnedOutBuf.Free();
            return eRes;
        }

        /// <summary>
        /// ConvMasterOdData supplies a template object for the object index, or null for an index
        /// it does not know, which gives EC_INVALIDPARM. The template's marshaled size sets the
        /// byte count requested. The bytes received are copied to unmanaged memory, marshaled into
        /// a structure of the template's type and converted to managed form. That conversion runs
        /// even when the upload fails.
        /// </summary>
        public ECError SdoUploadMasterOd(UInt16 wObIndex, UInt32 dwTimeout, out object pobjMasterOd)
        {
            pobjMasterOd = null;
            Object pobjMasterOdAux = CEcWrapperTypes.ConvMasterOdData(wObIndex);
            if (pobjMasterOdAux == null)
            {
                return ECError.EC_INVALIDPARM;
            }
            UInt32 dwOdDataLen = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(pobjMasterOdAux);
            byte[] pbyData = new byte[dwOdDataLen];
            ECError eRes = (ECError)CEcWrapper.SdoUploadMasterOd(m_dwMasterInstanceId, wObIndex, dwTimeout, pbyData, dwOdDataLen);
            IntPtr myptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pbyData.Length);
            System.Runtime.InteropServices.Marshal.Copy(pbyData, 0, myptr, pbyData.Length);
            pobjMasterOd = CEcWrapperTypes.Conv(System.Runtime.InteropServices.Marshal.PtrToStructure(myptr, pobjMasterOdAux.GetType()));
            System.Runtime.InteropServices.Marshal.FreeHGlobal(myptr);
            return eRes;
        }

        public ECError ReadSlaveEEPRom(bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, byte[] pwReadData, UInt32 dwReadLen, out UInt32 pdwNumOutData, UInt32 dwTimeout)
        {
            pdwNumOutData = 0;
            // Rejects a null or empty buffer, and one shorter than dwReadLen. A dwReadLen of 0
            // with a non-empty buffer passes the check and asks for zero words.
            if (pwReadData == null || pwReadData.Length == 0 || pwReadData.Length < dwReadLen)
            {
                return ECError.EC_INVALIDPARM;
            }
            // A buffer of whole words is pinned so the native side can write through a fixed
            // address; the bytes read are copied back afterwards. The handle
            // must be freed on every path that reaches the native call.
            byte[] abyWordData = new byte[((dwReadLen + 1) / 2) * 2];
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(abyWordData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes;
            UInt32 dwCopiedOutData = 0;
            // The length passed is in 16-bit words, (dwReadLen + 1) / 2. So 4 bytes ask for 2
            // words and 7 bytes ask for 4.
            eRes = (ECError)CEcWrapper.ecReadSlaveEEPRom(m_dwMasterInstanceId, bFixedAddressing, wSlaveAddress, wEEPRomStartOffset, pArray, (dwReadLen + 1) / 2, ref dwCopiedOutData, dwTimeout);
            // The native count is in words and is capped at the byte length requested. For
            // example, dwReadLen 5 gives a 6-byte buffer and a request for 3 words. If 3 words
            // come back, 6 bytes exceed 5, so pdwNumOutData is 5 and the padding byte is not
            // copied.
            pdwNumOutData = (dwCopiedOutData * 2) < dwReadLen ? (dwCopiedOutData * 2) : (dwReadLen);
            pinnedArray.Free();
            // The copy happens after the pin is released. Only pdwNumOutData bytes reach the
            // caller's buffer, and the rest of that buffer keeps its old contents.
            Array.Copy(abyWordData, pwReadData, (int)pdwNumOutData);
            return eRes;
        }

        public ECError WriteSlaveEEPRom(bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, byte[] pwWriteData, UInt32 dwWriteLen, UInt32 dwTimeout)
        {
            // Same buffer checks as ReadSlaveEEPRom. The data is copied into a separate word-sized
            // buffer, so the caller's array is neither pinned nor padded.
            if (pwWriteData == null || pwWriteData.Length == 0 || pwWriteData.Length < dwWriteLen)
            {
                return ECError.EC_INVALIDPARM;
            }
            byte[] abyWordData = new byte[((dwWriteLen + 1) / 2) * 2];
            Array.Copy(pwWriteData, abyWordData, (int)dwWriteLen);
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(abyWordData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            // The write length is rounded up to whole 16-bit words just as on read. For example,
            // dwWriteLen = 3 sends 2 words. An odd last byte is padded with zero in the word
            // buffer.
            ECError eRes = (ECError)CEcWrapper.ecWriteSlaveEEPRom(m_dwMasterInstanceId, bFixedAddressing, wSlaveAddress, wEEPRomStartOffset, pArray, (dwWriteLen + 1) / 2, dwTimeout);
            // The pin is released as soon as the native write returns, whatever its result.
            pinnedArray.Free();
            return eRes;
        }

        /// <summary>
        /// Reserves room for wNumOfVarsToRead native entries in one pinned byte buffer. After a
        /// successful call, ecGetObjectByIdx gives the address of entry i inside that buffer from
        /// the index and the entry size, and each entry is marshaled and converted in turn. The pin
        /// is held until every entry is read, because those addresses point into the buffer. On
        /// failure the array stays null and the count stays 0.
        /// </summary>
        public ECError GetSlaveInpVarInfo(bool bFixedAddress, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out UInt16 pwReadEntries)
        {
            pSlaveProcVarInfoEntries = null;
            pwReadEntries = 0;
            UInt16 wReadEntriesTmp = 0;
            UInt32 dwSlaveProcVarInfoSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(typeof(SDN_EC_T_PROCESS_VAR_INFO));
            // The buffer size is the marshaled entry size times the count. For example, 40-byte
            // entries and 3 variables give 120 bytes, and a count of 0 gives an empty buffer.
            byte[] pbyData = new byte[dwSlaveProcVarInfoSize * wNumOfVarsToRead];
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(pbyData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecGetSlaveInpVarInfo(m_dwMasterInstanceId, bFixedAddress, wSlaveAddress, wNumOfVarsToRead, pArray, ref wReadEntriesTmp);
            if (eRes == ECError.EC_NOERROR)
            {
                // Only as many entries as native code reports are converted, which can be fewer
                // than were asked for.
                pSlaveProcVarInfoEntries = new DN_EC_T_PROCESS_VAR_INFO[wReadEntriesTmp];
                for (UInt32 i = 0; i < wReadEntriesTmp; i++)
                {
                    IntPtr pProcVarInfoObj = IntPtr.Zero;
                    CEcWrapper.ecGetObjectByIdx(pArray, i, dwSlaveProcVarInfoSize, ref pProcVarInfoObj);
                    pSlaveProcVarInfoEntries[i] = (DN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(System.Runtime.InteropServices.Marshal.PtrToStructure(pProcVarInfoObj, typeof(SDN_EC_T_PROCESS_VAR_INFO)));
                }
                pwReadEntries = wReadEntriesTmp;
            }
            pinnedArray.Free();
            return eRes;
        }

        /// <summary>
        /// Output-variable counterpart of GetSlaveInpVarInfo. It uses the same pinned buffer and
        /// per-entry marshaling, with ecGetSlaveOutpVarInfo filling the buffer.
        /// </summary>
        public ECError GetSlaveOutpVarInfo(bool bFixedAddress, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out UInt16 pwReadEntries)
        {
            pSlaveProcVarInfoEntries = null;
            pwReadEntries = 0;
            UInt16 wReadEntriesTmp = 0;
            UInt32 dwSlaveProcVarInfoSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(typeof(SDN_EC_T_PROCESS_VAR_INFO));
            byte[] pbyData = new byte[dwSlaveProcVarInfoSize * wNumOfVarsToRead];
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(pbyData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecGetSlaveOutpVarInfo(m_dwMasterInstanceId, bFixedAddress, wSlaveAddress, wNumOfVarsToRead, pArray, ref wReadEntriesTmp);
            if (eRes == ECError.EC_NOERROR)
            {
                pSlaveProcVarInfoEntries = new DN_EC_T_PROCESS_VAR_INFO[wReadEntriesTmp];
                for (UInt32 i = 0; i < wReadEntriesTmp; i++)
                {
                    IntPtr pProcVarInfoObj = IntPtr.Zero;
                    CEcWrapper.ecGetObjectByIdx(pArray, i, dwSlaveProcVarInfoSize, ref pProcVarInfoObj);
                    pSlaveProcVarInfoEntries[i] = (DN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(System.Runtime.InteropServices.Marshal.PtrToStructure(pProcVarInfoObj, typeof(SDN_EC_T_PROCESS_VAR_INFO)));
                }
                pwReadEntries = wReadEntriesTmp;
            }
            pinnedArray.Free();
            return eRes;
        }

        /// <summary>
        /// Extended form of GetSlaveInpVarInfo. The buffer is sized and read with
        /// SDN_EC_T_PROCESS_VAR_INFO_EX, so each entry takes that structure's marshaled size.
        /// </summary>
        public ECError GetSlaveInpVarInfoEx(bool bFixedAddress, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out UInt16 pwReadEntries)
        {
            pSlaveProcVarInfoEntries = null;
            pwReadEntries = 0;
            UInt16 wReadEntriesTmp = 0;
            UInt32 dwSlaveProcVarInfoSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(typeof(SDN_EC_T_PROCESS_VAR_INFO_EX));
            byte[] pbyData = new byte[dwSlaveProcVarInfoSize * wNumOfVarsToRead];
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(pbyData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecGetSlaveInpVarInfoEx(m_dwMasterInstanceId, bFixedAddress, wSlaveAddress, wNumOfVarsToRead, pArray, ref wReadEntriesTmp);
            if (eRes == ECError.EC_NOERROR)
            {
                pSlaveProcVarInfoEntries = new DN_EC_T_PROCESS_VAR_INFO_EX[wReadEntriesTmp];
                for (UInt32 i = 0; i < wReadEntriesTmp; i++)
                {
                    IntPtr pProcVarInfoObj = IntPtr.Zero;
                    CEcWrapper.ecGetObjectByIdx(pArray, i, dwSlaveProcVarInfoSize, ref pProcVarInfoObj);
                    pSlaveProcVarInfoEntries[i] = (DN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(System.Runtime.InteropServices.Marshal.PtrToStructure(pProcVarInfoObj, typeof(SDN_EC_T_PROCESS_VAR_INFO_EX)));
                }
                pwReadEntries = wReadEntriesTmp;
            }
            pinnedArray.Free();
            return eRes;
        }

        /// <summary>
        /// Output-variable counterpart of GetSlaveInpVarInfoEx, with the same sizing, pinning and
        /// per-entry conversion.
        /// </summary>
        public ECError GetSlaveOutpVarInfoEx(bool bFixedAddress, UInt16 wSlaveAddress, UInt16 wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out UInt16 pwReadEntries)
        {
            pSlaveProcVarInfoEntries = null;
            pwReadEntries = 0;
            UInt16 wReadEntriesTmp = 0;
            UInt32 dwSlaveProcVarInfoSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(typeof(SDN_EC_T_PROCESS_VAR_INFO_EX));
            byte[] pbyData = new byte[dwSlaveProcVarInfoSize * wNumOfVarsToRead];
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(pbyData, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr pArray = pinnedArray.AddrOfPinnedObject();
            ECError eRes = (ECError)CEcWrapper.ecGetSlaveOutpVarInfoEx(m_dwMasterInstanceId, bFixedAddress, wSlaveAddress, wNumOfVarsToRead, pArray, ref wReadEntriesTmp);
            if (eRes == ECError.EC_NOERROR)
            {
                pSlaveProcVarInfoEntries = new DN_EC_T_PROCESS_VAR_INFO_EX[wReadEntriesTmp];
                for (UInt32 i = 0; i < wReadEntriesTmp; i++)
                {
                    IntPtr pProcVarInfoObj = IntPtr.Zero;
                    CEcWrapper.ecGetObjectByIdx(pArray, i, dwSlaveProcVarInfoSize, ref pProcVarInfoObj);
                    pSlaveProcVarInfoEntries[i] = (DN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(System.Runtime.InteropServices.Marshal.PtrToStructure(pProcVarInfoObj, typeof(SDN_EC_T_PROCESS_VAR_INFO_EX)));
                }
                pwReadEntries = wReadEntriesTmp;
            }
            pinnedArray.Free();
            return eRes;
        }

        // Get install dir. of EcMasterDotNet.dll path for loading native libraries
        private static string GetInstallDir()
        {
            // Locates the directory of the running assembly from its code-base URI. The path is
            // unescaped, so %20 becomes a space, and the result ends with exactly one directory
            // separator. If GetDirectoryName returns null, null is passed on.
            string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            string dirPath = Path.GetDirectoryName(path);
            if (dirPath != null)
                dirPath = dirPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return dirPath;
        }

        public ECError InitMaster(UInt32 dwMasterInstanceId, DN_EC_T_INIT_MASTER_PARMS oInitMaster, DN_EC_T_INITRASPARAMS oRasParms, bool bUseAuxClock)
        {
            // The install directory is set on every call, before any mode is chosen, so the native
            // side can locate its libraries from this assembly's folder.
            CEcWrapper.ecSetInstallDir(GetInstallDir());
            // Calling InitMaster again first tears down the previous mode through DeinitMaster,
            // and the result of that teardown is ignored.
            if (m_tRunMode != EcRunMode.None)
            {
                // for whatever reason InitMaster is called after InitMaster
                DeinitMaster();
            }

            // There are three modes. Master parameters give a local master, plus a RAS server when
            // RAS parameters are also given. RAS parameters alone make a RAS client. Neither only
            // initializes the library, so instance-independent calls work, and the run mode stays
            // None.
            if (oInitMaster != null)
            {
                // init as local (RAS server or Master) 
                if (oRasParms != null)
                {
                    // The run mode is set before the server starts, so it already reads RasServer
                    // while RasSrvStart runs and after it returns, whatever the result.
                    m_tRunMode = EcRunMode.RasServer;
                    ECError eRes2 = RasSrvStart(oRasParms);
                    if (eRes2 != ECError.EC_NOERROR)
                    {
                        return eRes2;
                    }
                }
                else
                {
                    m_tRunMode = EcRunMode.Local;
                }

                UInt32 u = 0;
                m_dwMasterInstanceId = dwMasterInstanceId;
                // ecInit returns the instance ID to use in u. That value replaces the requested
                // one, and every later call goes through m_dwMasterInstanceId.
                ECError eRes = (ECError)CEcWrapper.ecInit(m_dwMasterInstanceId, false, ref u);
                if (eRes != ECError.EC_NOERROR)
                {
                    // if error, do not call ecDone --> EC_INIT_NOT_CALLED
                    return eRes;
                }
                m_dwMasterInstanceId = u;

                // The aux clock is set up only for a plain local master. RAS servers and clients
                // never get a timing event.
                if (m_tRunMode == EcRunMode.Local) // not for Ras server
                {
                    if (bUseAuxClock)
                    {
                        UInt32 dwIrqSourceNumber = 0;
                        UInt32 dwBusCycleTimeUsec = oInitMaster.dwBusCycleTimeUsec;
                        // The cycle time becomes a clock rate of 1,000,000 divided by the µs
                        // value: 1000 µs gives 1000 Hz and 250 µs gives 4000 Hz. Values below 10
                        // are raised to 10 µs, so the rate never exceeds 100000 Hz and a cycle
                        // time of 0 cannot divide by zero.
                        if (dwBusCycleTimeUsec < 10)
                        {
                            dwBusCycleTimeUsec = 10; // 10us == 0.01ms IRQ resolution
                        }
                        // The event is created before the clock is started, so the clock has an
                        // event to signal. A creation failure logs a message and reports
                        // EC_NOMEMORY.
                        m_pvTimingEvent = CEcWrapper.ecOsCreateEvent();
                        if (IntPtr.Zero == m_pvTimingEvent)
                        {
                            CEcWrapper.ecOsDbgMsg("ERROR: insufficient memory to create timing event!\n");
                            // Failures after a successful ecInit call ecDone before returning, so
                            // the library is not left initialized. The ecInit failure paths return
                            // without it.
                            CEcWrapper.ecDone(m_dwMasterInstanceId);
                            return (ECError.EC_NOMEMORY);
                        }

                        ECError eRes1 = (ECError)CEcWrapper.ecOsAuxClkInit(dwIrqSourceNumber, (1000000 /*dwClkFrq in Hz*/ / dwBusCycleTimeUsec), m_pvTimingEvent);
                        if (eRes1 != ECError.EC_NOERROR)
                        {
                            CEcWrapper.ecOsDbgMsg("ERROR at auxiliary clock initialization!\n");
                            CEcWrapper.ecDone(m_dwMasterInstanceId);
                            return eRes1;
                        }
                    }
                }
                
                // The managed parameters are converted, and the native log callback is set to the
                // debug delegate, so log messages from the master reach OnDbgMsgNotification.
                SDN_EC_T_INIT_MASTER_PARMS oInitMasterNative = (SDN_EC_T_INIT_MASTER_PARMS)CEcWrapperTypes.Conv(oInitMaster);
                IntPtr pfNativDbgMsgEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativDbgMsgEvent);
                oInitMasterNative.pfLogMsgCallBack = pfNativDbgMsgEvent;

                /*
                ** Initialize EtherCAT master stack
                */
                eRes = (ECError)CEcWrapper.ecInitMaster2(m_dwMasterInstanceId, ref oInitMasterNative);
                // does not need ecDone in any case
                return eRes;
            }
            else if (oRasParms != null)
            {
                // RAS client path. The server is pinged before any setup, and a failure returns
                // EMRAS_SERVERSTOPPED before the shared connection counter is touched.
                m_tRunMode = EcRunMode.RasClient;
                m_dwMasterInstanceId = dwMasterInstanceId;
                if (!RasClntIsServerUp(oRasParms.abyIpAddr, oRasParms.wPort))
                {
                    return ECError.EMRAS_SERVERSTOPPED;
                }

                // the first connection initializes, the last connection denitializes
                if (m_dwRasConnectionCounter++ == 0)
                {
                    // This block runs only for the call that raised the static counter from 0.
                    // That counter is shared by every instance in the process, so the RAS client
                    // library is set up once, with this instance's RAS delegate as its
                    // notification callback. DeinitMaster closes the library when the count
                    // returns to 0.
                    SDN_ATEMRAS_T_CLNTPARMS tRasParms = new SDN_ATEMRAS_T_CLNTPARMS();
                    IntPtr pfNativRasEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativRasEvent);

                    tRasParms.dwKeepAliveTrigger = 100;
                    tRasParms.dwAdmStackSize = 4096; // unused
                    tRasParms.dwAdmPrio = 1;
                    tRasParms.pfNotification = pfNativRasEvent;
                    tRasParms.pvNotifCtxt = IntPtr.Zero;
                    IntPtr pfNativDbgMsgEvent = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_pfNativDbgMsgEvent);
                    tRasParms.pfLogMsgCallBack = pfNativDbgMsgEvent;
                    tRasParms.dwLogLevel = (uint) oRasParms.dwLogLevel;

                    ECError eRes2 = (ECError)CEcWrapper.ecRasClntInit(ref tRasParms, false);
                    if (eRes2 != ECError.EC_NOERROR)
                    {
                        return eRes2;
                    }
                }

                UInt32 u = 0;
                m_dwMasterInstanceId = dwMasterInstanceId;
                // This path and the library-only path pass true to ecInit, while the local master
                // path passes false. The ID it returns again replaces the requested one.
                ECError eRes = (ECError)CEcWrapper.ecInit(m_dwMasterInstanceId, true, ref u);
                if (eRes != ECError.EC_NOERROR)
                {
                    // if error, do not call ecDone --> eRes == EC_INIT_NOT_CALLED
                    return eRes;
                }
                m_dwMasterInstanceId = u;

                // The connection result becomes InitMaster's result. A failure leaves the run mode
                // as RasClient with no connection handle.
                return (RasClntAddConnection(oRasParms));
            }

            // This is neither local master nor RAS Sever, none initRasParams.
            // Call master instance independent functions
            UInt32 t = 0;
            m_dwMasterInstanceId = dwMasterInstanceId;
            // Library-only initialization. The run mode stays None, so DeinitMaster later skips
            // every mode-specific step and only calls ecDone.
            ECError eRes3 = (ECError)CEcWrapper.ecInit(m_dwMasterInstanceId, true, ref t);
            if (eRes3 != ECError.EC_NOERROR)
            {
                // if error, do not call ecDone
                return eRes3;
            }
            m_dwMasterInstanceId = t;
            return ECError.EC_NOERROR;
        }

        /// <summary>
        /// Tears down in a fixed order. A RAS client drops its connection and, if it was the last
        /// one, closes the client library. A local master or RAS server deinitializes the master
        /// and then the aux clock. A RAS server then stops its server. Finally ecDone runs and the
        /// mode returns to None. A failed connection removal or server stop returns at once,
        /// leaving the run mode unchanged and ecDone not called.
        /// </summary>
        public ECError DeinitMaster()
        {
            ECError eRes = ECError.EC_NOERROR;

            if (m_tRunMode == EcRunMode.RasClient)
            {
                // The connection is removed with a 2000 ms timeout before the shared client
                // library is considered for closing.
                eRes = RasClntRemoveConnection(2000);
                if (eRes != ECError.EC_NOERROR) {
                    return eRes;
                }

                // The counter is lowered only when it is above 0, so extra calls cannot wrap it
                // below zero. When it reaches 0, the client library is closed with a 2000 ms
                // timeout.
                if (m_dwRasConnectionCounter > 0)
                {
                    m_dwRasConnectionCounter--;
                    if (m_dwRasConnectionCounter == 0)
                    {
                        CEcWrapper.ecRasClntClose(2000);
                    }
                }
            }

            if (m_tRunMode == EcRunMode.Local || m_tRunMode == EcRunMode.RasServer)
            {
                // The master is deinitialized before the aux clock is stopped. The clock is
                // deinitialized before the event it signals is deleted, and the field is cleared
                // so WaitForAuxClock returns false afterwards.
                eRes = (ECError)CEcWrapper.ecDeinitMaster(m_dwMasterInstanceId);
                if (m_pvTimingEvent != IntPtr.Zero)
                {
                    CEcWrapper.ecOsAuxClkDeinit();
                    CEcWrapper.ecOsDeleteEvent(m_pvTimingEvent);
                    m_pvTimingEvent = IntPtr.Zero;
                }
            }

            if (m_tRunMode == EcRunMode.RasServer)
            {
                // For a RAS server, this overwrites the ecDeinitMaster result, so a server returns
                // the stop result. The server is stopped only after the master is gone, with a
                // 3000 ms timeout.
                eRes = RasSrvStop(3000);
                if (eRes != ECError.EC_NOERROR)
                {
                    return eRes;
                }
            }

            // ecDone runs for every mode that gets this far, including None after library-only
            // initialization. It uses the instance ID that ecInit returned.
            CEcWrapper.ecDone(m_dwMasterInstanceId);
            m_tRunMode = EcRunMode.None;

            return eRes;
        }

        /* Performance measurement */

        public void PerfMeasInit(UInt64 dwlFreqSet, UInt32 dwNumMeas)
        {
            // Initialization is skipped when a descriptor already exists, so PerfMeasDeinit must
            // run before measuring can be set up again with other settings. Every other PerfMeas
            // method does nothing until this method has stored a descriptor.
            if (m_pTscMeasDesc != IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasInit(ref m_pTscMeasDesc, dwlFreqSet, dwNumMeas);
        }

        public void PerfMeasDeinit()
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            // The descriptor is cleared after deinit, so a later PerfMeasInit can create a new
            // one.
            CEcWrapper.ecPerfMeasDeinit(m_pTscMeasDesc);
            m_pTscMeasDesc = IntPtr.Zero;
        }

        public void PerfMeasEnable()
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasEnable(m_pTscMeasDesc);
        }

        public void PerfMeasStart(UInt32 dwIndex)
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasStart(m_pTscMeasDesc, dwIndex);
        }

        public void PerfMeasEnd(UInt32 dwIndex)
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasEnd(m_pTscMeasDesc, dwIndex);
        }

        public void PerfMeasReset(UInt32 dwIndex)
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasReset(m_pTscMeasDesc, dwIndex);
        }

        public void PerfMeasDisable()
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasDisable(m_pTscMeasDesc);
        }
        
        public void PerfMeasShow(UInt32 dwIndex, string[] aszMeasCaption)
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            CEcWrapper.ecPerfMeasShow(m_pTscMeasDesc, dwIndex, aszMeasCaption);
        }

        public void PerfMeasSetIrqCtlEnabled(bool bEnabled)
        {
            if (m_pTscMeasDesc == IntPtr.Zero)
            {
                return;
            }
            // The descriptor check gates this call, although the native function does not take the
            // descriptor.
            CEcWrapper.ecPerfMeasSetIrqCtlEnabled(bEnabled);
        }

        /* === Code after this line is generated === */


        public ECError SetMasterParms(DN_EC_T_INIT_MASTER_PARMS pParms)
        {
            // From here on, each wrapper passes every argument through CEcWrapperTypes.Conv, calls
            // the native function for m_dwMasterInstanceId and maps the result with
            // ConvResAsError. By-reference values are converted, passed in by ref and copied back
            // after the call, whether it succeeded or not.
            SDN_EC_T_INIT_MASTER_PARMS pNativParms = (SDN_EC_T_INIT_MASTER_PARMS)CEcWrapperTypes.Conv(pParms);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetMasterParms(m_dwMasterInstanceId, pNativParms)); return (eRes);
        }

        public ECError SetMasterRedStateReq(bool bActive)
        {
            bool pNativbActive = (bool)CEcWrapperTypes.Conv(bActive);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetMasterRedStateReq(m_dwMasterInstanceId, pNativbActive)); return (eRes);
        }

        /// <summary>
        /// pbActive is sent in with its current value and overwritten with what the native call
        /// leaves, even on failure.
        /// </summary>
        public ECError GetMasterRedState(ref bool pbActive)
        {
            bool pNativpbActive = (bool)CEcWrapperTypes.Conv(pbActive);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetMasterRedState(m_dwMasterInstanceId, ref pNativpbActive));
            pbActive = pNativpbActive;
            return (eRes);
        }

        public IntPtr GetMasterRedProcessImageInputPtr()
        {
            // The native result goes through ConvRes and comes back as a raw pointer, not an error
            // code. The output-side method below works the same way.
            IntPtr pbyMasterRedProcessImageInputPtr = (IntPtr)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetMasterRedProcessImageInputPtr(m_dwMasterInstanceId));
            return (pbyMasterRedProcessImageInputPtr);
        }

        public IntPtr GetMasterRedProcessImageOutputPtr()
        {
            IntPtr pbyMasterRedProcessImageOutputPtr = (IntPtr)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetMasterRedProcessImageOutputPtr(m_dwMasterInstanceId));
            return (pbyMasterRedProcessImageOutputPtr);
        }

        /// <summary>
        /// Please refer to AtEmInclude.h for more information.
        /// </summary>
        /// <param name="dwTimeout"> The maximum time [ms] to wait for scan bus complete.(0=no wait). </param>
        /// 
        /// <returns> Error code. </returns>
        public ECError ScanBus(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            // Unlike DoBusScan, which polls and waits for an SB_STATUS notification, this is one
            // native call, with the timeout passed straight through.
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecScanBus(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes); // this may realy takes long for bad configured busses
        }

        public ECError RescueScan(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecRescueScan(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError GetMasterInfo(out DN_EC_T_MASTER_INFO pMasterInfo)
        {
            pMasterInfo = new DN_EC_T_MASTER_INFO();
            SDN_EC_T_MASTER_INFO pNativMasterInfo = (SDN_EC_T_MASTER_INFO)CEcWrapperTypes.Conv(pMasterInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetMasterInfo(m_dwMasterInstanceId, ref pNativMasterInfo));
            pMasterInfo = (DN_EC_T_MASTER_INFO)CEcWrapperTypes.Conv(pNativMasterInfo);
            return (eRes);
        }

        /// <summary>
        /// This overload takes the configuration bytes and their length directly. The stream and
        /// file overloads above reach the same native function after reading the data into memory.
        /// </summary>
        public ECError ConfigureMaster(DN_EC_T_CNF_TYPE eCnfType, byte[] pbyCnfData, UInt32 dwCnfDataLen)
        {
            DN_EC_T_CNF_TYPE pNativeCnfData = (DN_EC_T_CNF_TYPE)CEcWrapperTypes.Conv(eCnfType);
            byte[] pNativpbyCnfData = (byte[])CEcWrapperTypes.Conv(pbyCnfData);
            UInt32 pNativdwCnfDataLen = (UInt32)CEcWrapperTypes.Conv(dwCnfDataLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigureMaster(m_dwMasterInstanceId, pNativeCnfData, pNativpbyCnfData, pNativdwCnfDataLen)); return (eRes);
        }

        public ECError ConfigLoad(DN_EC_T_CNF_TYPE eCnfType, byte[] pbyCnfData, UInt32 dwCnfDataLen)
        {
            DN_EC_T_CNF_TYPE pNativeCnfData = (DN_EC_T_CNF_TYPE)CEcWrapperTypes.Conv(eCnfType);
            byte[] pNativpbyCnfData = (byte[])CEcWrapperTypes.Conv(pbyCnfData);
            UInt32 pNativdwCnfDataLen = (UInt32)CEcWrapperTypes.Conv(dwCnfDataLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigLoad(m_dwMasterInstanceId, pNativeCnfData, pNativpbyCnfData, pNativdwCnfDataLen)); return (eRes);
        }

        public ECError ConfigExcludeSlave(UInt16 wPhysAddress)
        {
            UInt16 pNativwPhysAddress = (UInt16)CEcWrapperTypes.Conv(wPhysAddress);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigExcludeSlave(m_dwMasterInstanceId, pNativwPhysAddress)); return (eRes);
        }

        public ECError ConfigIncludeSlave(UInt16 wPhysAddress)
        {
            UInt16 pNativwPhysAddress = (UInt16)CEcWrapperTypes.Conv(wPhysAddress);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigIncludeSlave(m_dwMasterInstanceId, pNativwPhysAddress)); return (eRes);
        }

        public ECError ConfigSetPreviousPort(UInt16 wPhysAddress, UInt16 wPhysAddressPrev, UInt16 wPortPrev)
        {
            UInt16 pNativwPhysAddress = (UInt16)CEcWrapperTypes.Conv(wPhysAddress);
            UInt16 pNativpNativwPhysAddressPrev = (UInt16)CEcWrapperTypes.Conv(wPhysAddressPrev);
            UInt16 pNativpNativwPortPrev = (UInt16)CEcWrapperTypes.Conv(wPortPrev);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigSetPreviousPort(m_dwMasterInstanceId, pNativwPhysAddress, pNativpNativwPhysAddressPrev, pNativpNativwPortPrev)); return (eRes);
        }

        public ECError ConfigAddJunctionRedundancyConnection(UInt16 wHeadPhysAddress, UInt16 wHeadRedPort, UInt16 wTailPhysAddress, UInt16 wTailRedPort)
        {
            UInt16 pNativwHeadPhysAddress = (UInt16)CEcWrapperTypes.Conv(wHeadPhysAddress);
            UInt16 pNativpNativwHeadRedPort = (UInt16)CEcWrapperTypes.Conv(wHeadRedPort);
            UInt16 pNativpNativwTailPhysAddress = (UInt16)CEcWrapperTypes.Conv(wTailPhysAddress);
            UInt16 pNativpNativwTailRedPort = (UInt16)CEcWrapperTypes.Conv(wTailRedPort);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigAddJunctionRedundancyConnection(m_dwMasterInstanceId, pNativwHeadPhysAddress, pNativpNativwHeadRedPort, pNativpNativwTailPhysAddress, pNativpNativwTailRedPort)); return (eRes);
        }

        public ECError ConfigApply()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigApply(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError ConfigExtend(bool bResetConfig, UInt32 dwTimeout)
        {
            bool pNativbResetConfig = (bool)CEcWrapperTypes.Conv(bResetConfig);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecConfigExtend(m_dwMasterInstanceId, pNativbResetConfig, pNativdwTimeout)); return (eRes);
        }

        public ECError SetMasterState(UInt32 dwTimeout, DN_EC_T_STATE eReqState)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            DN_EC_T_STATE pNativeNativReqState = (DN_EC_T_STATE)CEcWrapperTypes.Conv(eReqState);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetMasterState(m_dwMasterInstanceId, pNativdwTimeout, pNativeNativReqState)); return (eRes);
        }

        /// <summary>
        /// Returns the master state itself, converted with ConvRes. There is no separate error
        /// code.
        /// </summary>
        public DN_EC_T_STATE GetMasterState()
        {
            DN_EC_T_STATE eRes = (DN_EC_T_STATE)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetMasterState(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError Start(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecStart(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError Stop(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecStop(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public UInt32 GetSlaveId(UInt16 wStationAddress)
        {
            UInt16 pNativwStationAddress = (UInt16)CEcWrapperTypes.Conv(wStationAddress);
            // The slave ID is returned directly through ConvRes, and no separate error code comes
            // back.
            UInt32 eRes = (UInt32)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetSlaveId(m_dwMasterInstanceId, pNativwStationAddress)); return (eRes);
        }

        public ECError GetSlaveFixedAddr(UInt32 dwSlaveId, out UInt16 pwFixedAddr)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            // The out value is set to 0 first, because C# requires out parameters to be assigned
            // before use and its value is also sent in to native code.
            pwFixedAddr = 0;
            UInt16 pNativpwFixedAddr = (UInt16)CEcWrapperTypes.Conv(pwFixedAddr);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveFixedAddr(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpwFixedAddr));
            pwFixedAddr = pNativpwFixedAddr;
            return (eRes);
        }

        public UInt32 GetSlaveIdAtPosition(UInt16 wAutoIncAddress)
        {
            UInt16 pNativwAutoIncAddress = (UInt16)CEcWrapperTypes.Conv(wAutoIncAddress);
            UInt32 eRes = (UInt32)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetSlaveIdAtPosition(m_dwMasterInstanceId, pNativwAutoIncAddress)); return (eRes);
        }

        public Boolean GetSlaveProp(UInt32 dwSlaveId, out DN_EC_T_SLAVE_PROP pSlaveProp)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            pSlaveProp = new DN_EC_T_SLAVE_PROP();
            SDN_EC_T_SLAVE_PROP pNativpSlaveProp = (SDN_EC_T_SLAVE_PROP)CEcWrapperTypes.Conv(pSlaveProp);
            // Returns the native Boolean result instead of an ECError. pSlaveProp is rebuilt from
            // the native structure in either case.
            Boolean eRes = (Boolean)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetSlaveProp(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpSlaveProp));
            pSlaveProp = (DN_EC_T_SLAVE_PROP)CEcWrapperTypes.Conv(pNativpSlaveProp);
            return (eRes);
        }

        public ECError GetSlavePortState(UInt32 dwSlaveId, ref UInt16 pwPortState)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativpwPortState = (UInt16)CEcWrapperTypes.Conv(pwPortState);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlavePortState(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpwPortState));
            pwPortState = pNativpwPortState;
            return (eRes);
        }

        public ECError GetSlaveState(UInt32 dwSlaveId, out UInt16 pwCurrDevState, out UInt16 pwReqDevState)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            pwCurrDevState = 0;
            UInt16 pNativpwCurrDevState = (UInt16)CEcWrapperTypes.Conv(pwCurrDevState);
            pwReqDevState = 0;
            UInt16 pNativpwReqDevState = (UInt16)CEcWrapperTypes.Conv(pwReqDevState);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveState(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpwCurrDevState, ref pNativpwReqDevState));
            // The requested state and the current state are copied out from separate native
            // variables after the call.
            pwReqDevState = pNativpwReqDevState;
            pwCurrDevState = pNativpwCurrDevState;
            return (eRes);
        }

        public ECError SetSlaveState(UInt32 dwSlaveId, UInt16 wNewReqDevState, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwNewReqDevState = (UInt16)CEcWrapperTypes.Conv(wNewReqDevState);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlaveState(m_dwMasterInstanceId, pNativdwSlaveId, pNativwNewReqDevState, pNativdwTimeout)); return (eRes);
        }

        public ECError TferSingleRawCmd(UInt32 dwSlaveId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyCmd = (byte)CEcWrapperTypes.Conv(byCmd);
            UInt32 pNativdwMemoryAddress = (UInt32)CEcWrapperTypes.Conv(dwMemoryAddress);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecTferSingleRawCmd(m_dwMasterInstanceId, pNativdwSlaveId, pNativbyCmd, pNativdwMemoryAddress, pNativpbyData, pNativwLen, pNativdwTimeout)); return (eRes);
        }

        public ECError ReadSlaveRegister(bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwRegisterOffset = (UInt16)CEcWrapperTypes.Conv(wRegisterOffset);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReadSlaveRegister(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwRegisterOffset, pNativpbyData, pNativwLen, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The Req variants take a client ID and a transfer ID from the caller, not from
        /// m_dwClientId and m_dwUniqueTransferId, and pass the data as a raw pointer supplied by
        /// the caller.
        /// </summary>
        public ECError ReadSlaveRegisterReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, IntPtr pbyData, UInt16 wLen)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwRegisterOffset = (UInt16)CEcWrapperTypes.Conv(wRegisterOffset);
            IntPtr pNativpbyData = (IntPtr)CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReadSlaveRegisterReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwRegisterOffset, pNativpbyData, pNativwLen)); return (eRes);
        }

        public ECError WriteSlaveRegister(bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwRegisterOffset = (UInt16)CEcWrapperTypes.Conv(wRegisterOffset);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecWriteSlaveRegister(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwRegisterOffset, pNativpbyData, pNativwLen, pNativdwTimeout)); return (eRes);
        }

        public ECError WriteSlaveRegisterReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wRegisterOffset, byte[] pbyData, UInt16 wLen)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwRegisterOffset = (UInt16)CEcWrapperTypes.Conv(wRegisterOffset);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecWriteSlaveRegisterReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwRegisterOffset, pNativpbyData, pNativwLen)); return (eRes);
        }

        /// <summary>
        /// wInvokeId is passed through with the command. This form has no client ID, while
        /// ClntQueueRawCmd below takes one.
        /// </summary>
        public ECError QueueRawCmd(UInt32 dwSlaveId, UInt16 wInvokeId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwInvokeId = (UInt16)CEcWrapperTypes.Conv(wInvokeId);
            byte pNativbyCmd = (byte)CEcWrapperTypes.Conv(byCmd);
            UInt32 pNativdwMemoryAddress = (UInt32)CEcWrapperTypes.Conv(dwMemoryAddress);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecQueueRawCmd(m_dwMasterInstanceId, pNativdwSlaveId, pNativwInvokeId, pNativbyCmd, pNativdwMemoryAddress, pNativpbyData, pNativwLen)); return (eRes);
        }

        public ECError ClntQueueRawCmd(UInt32 dwClntId, UInt32 dwSlaveId, UInt16 wInvokeId, byte byCmd, UInt32 dwMemoryAddress, byte[] pbyData, UInt16 wLen)
        {
            UInt32 pNativdwClntId = (UInt32)CEcWrapperTypes.Conv(dwClntId);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwInvokeId = (UInt16)CEcWrapperTypes.Conv(wInvokeId);
            byte pNativbyCmd = (byte)CEcWrapperTypes.Conv(byCmd);
            UInt32 pNativdwMemoryAddress = (UInt32)CEcWrapperTypes.Conv(dwMemoryAddress);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt16 pNativwLen = (UInt16)CEcWrapperTypes.Conv(wLen);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecClntQueueRawCmd(m_dwMasterInstanceId, pNativdwClntId, pNativdwSlaveId, pNativwInvokeId, pNativbyCmd, pNativdwMemoryAddress, pNativpbyData, pNativwLen)); return (eRes);
        }

        public UInt32 GetNumConfiguredSlaves()
        {
            UInt32 pNativResult = (UInt32) CEcWrapperTypes.ConvRes(CEcWrapper.ecGetNumConfiguredSlaves(m_dwMasterInstanceId));
            return (pNativResult);
        }

        public ECError MbxTferAbort(IntPtr pMbxTfer)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecMbxTferAbort(m_dwMasterInstanceId, pNativpMbxTfer)); return (eRes);
        }

        /// <summary>
        /// Returns nothing. It is the release step for transfers from MbxTferCreate and
        /// MbxTferCreate2.
        /// </summary>
        public void MbxTferDelete(IntPtr pMbxTfer)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            CEcWrapper.ecMbxTferDelete(m_dwMasterInstanceId, pNativpMbxTfer);
        }

        public ECError ClntSendRawMbx(UInt32 dwClntId, byte[] pbyMbxCmd, UInt32 dwMbxCmdLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwClntId = (UInt32)CEcWrapperTypes.Conv(dwClntId);
            byte[] pNativpbyMbxCmd = (byte[])CEcWrapperTypes.Conv(pbyMbxCmd);
            UInt32 pNativdwMbxCmdLen = (UInt32)CEcWrapperTypes.Conv(dwMbxCmdLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecClntSendRawMbx(m_dwMasterInstanceId, pNativdwClntId, pNativpbyMbxCmd, pNativdwMbxCmdLen, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The Req variants work on a mailbox transfer the caller has created, while the blocking
        /// variant next to each one takes the data buffer directly.
        /// </summary>
        public ECError CoeSdoDownloadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, UInt32 dwTimeout, UInt32 dwFlags)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            byte pNativbyObSubIndex = (byte)CEcWrapperTypes.Conv(byObSubIndex);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            UInt32 pNativdwFlags = (UInt32)CEcWrapperTypes.Conv(dwFlags);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeSdoDownloadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativwObIndex, pNativbyObSubIndex, pNativdwTimeout, pNativdwFlags)); return (eRes);
        }

        /// <summary>
        /// dwDataLen bytes from pbyData are passed with the object index and subindex, and dwFlags
        /// is passed through unchanged.
        /// </summary>
        public ECError CoeSdoDownload(UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout, UInt32 dwFlags)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            byte pNativbyObSubIndex = (byte)CEcWrapperTypes.Conv(byObSubIndex);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            UInt32 pNativdwFlags = (UInt32)CEcWrapperTypes.Conv(dwFlags);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeSdoDownload(m_dwMasterInstanceId, pNativdwSlaveId, pNativwObIndex, pNativbyObSubIndex, pNativpbyData, pNativdwDataLen, pNativdwTimeout, pNativdwFlags)); return (eRes);
        }

        public ECError CoeSdoUploadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, UInt32 dwTimeout, UInt32 dwFlags)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            byte pNativbyObSubIndex = (byte)CEcWrapperTypes.Conv(byObSubIndex);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            UInt32 pNativdwFlags = (UInt32)CEcWrapperTypes.Conv(dwFlags);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeSdoUploadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativwObIndex, pNativbyObSubIndex, pNativdwTimeout, pNativdwFlags)); return (eRes);
        }

        /// <summary>
        /// pdwOutDataLen starts at 0 and receives the byte count the native upload reports.
        /// </summary>
        public ECError CoeSdoUpload(UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte[] pbyData, UInt32 dwDataLen, out UInt32 pdwOutDataLen, UInt32 dwTimeout, UInt32 dwFlags)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            byte pNativbyObSubIndex = (byte)CEcWrapperTypes.Conv(byObSubIndex);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            pdwOutDataLen = 0;
            UInt32 pNativpdwOutDataLen = (UInt32)CEcWrapperTypes.Conv(pdwOutDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            UInt32 pNativdwFlags = (UInt32)CEcWrapperTypes.Conv(dwFlags);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeSdoUpload(m_dwMasterInstanceId, pNativdwSlaveId, pNativwObIndex, pNativbyObSubIndex, pNativpbyData, pNativdwDataLen, ref pNativpdwOutDataLen, pNativdwTimeout, pNativdwFlags));
            pdwOutDataLen = pNativpdwOutDataLen;
            return (eRes);
        }

        /// <summary>
        /// This overload works on a caller's transfer and slave ID, unlike the address-based
        /// overload above, which allocates and pins a UInt16 array itself.
        /// </summary>
        public ECError CoeGetODList(IntPtr pMbxTfer, UInt32 dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            DN_EC_T_COE_ODLIST_TYPE pNativeNativListType = (DN_EC_T_COE_ODLIST_TYPE)CEcWrapperTypes.Conv(eListType);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeGetODList(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativeNativListType, pNativdwTimeout)); return (eRes);
        }

        public ECError CoeGetObjectDesc(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeGetObjectDesc(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativwObIndex, pNativdwTimeout)); return (eRes);
        }

        public ECError CoeGetEntryDesc(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt16 wObIndex, byte byObSubIndex, byte byValueInfo, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwObIndex = (UInt16)CEcWrapperTypes.Conv(wObIndex);
            byte pNativbyObSubIndex = (byte)CEcWrapperTypes.Conv(byObSubIndex);
            byte pNativbyValueInfo = (byte)CEcWrapperTypes.Conv(byValueInfo);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeGetEntryDesc(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativwObIndex, pNativbyObSubIndex, pNativbyValueInfo, pNativdwTimeout)); return (eRes);
        }

        public ECError CoeRxPdoTfer(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt32 dwNumber, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt32 pNativdwNumber = (UInt32)CEcWrapperTypes.Conv(dwNumber);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecCoeRxPdoTfer(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativdwNumber, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The file name and dwFileNameLen are passed as separate arguments. pdwOutDataLen starts
        /// at 0 and receives the byte count reported.
        /// </summary>
        public ECError FoeFileUpload(UInt32 dwSlaveId, String achFileName, UInt32 dwFileNameLen, byte[] pbyData, UInt32 dwDataLen, out UInt32 pdwOutDataLen, UInt32 dwPassword, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativachFileName = (String)CEcWrapperTypes.Conv(achFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            pdwOutDataLen = 0;
            UInt32 pNativpdwOutDataLen = (UInt32)CEcWrapperTypes.Conv(pdwOutDataLen);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeFileUpload(m_dwMasterInstanceId, pNativdwSlaveId, pNativachFileName, pNativdwFileNameLen, pNativpbyData, pNativdwDataLen, ref pNativpdwOutDataLen, pNativdwPassword, pNativdwTimeout));
            pdwOutDataLen = pNativpdwOutDataLen;
            return (eRes);
        }

        public ECError FoeFileDownload(UInt32 dwSlaveId, String achFileName, UInt32 dwFileNameLen, byte[] pbyData, UInt32 dwDataLen, UInt32 dwPassword, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativachFileName = (String)CEcWrapperTypes.Conv(achFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeFileDownload(m_dwMasterInstanceId, pNativdwSlaveId, pNativachFileName, pNativdwFileNameLen, pNativpbyData, pNativdwDataLen, pNativdwPassword, pNativdwTimeout)); return (eRes);
        }

        public ECError FoeUploadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, String achFileName, UInt32 dwFileNameLen, UInt32 dwPassword, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativachFileName = (String)CEcWrapperTypes.Conv(achFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeUploadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativachFileName, pNativdwFileNameLen, pNativdwPassword, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The segmented variants add dwFileSize to the parameters of the plain request.
        /// </summary>
        public ECError FoeSegmentedUploadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, String szFileName, UInt32 dwFileNameLen, UInt32 dwFileSize, UInt32 dwPassword, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativszFileName = (String)CEcWrapperTypes.Conv(szFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            UInt32 pNativdwFileSize = (UInt32)CEcWrapperTypes.Conv(dwFileSize);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeSegmentedUploadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativszFileName, pNativdwFileNameLen, pNativdwFileSize, pNativdwPassword, pNativdwTimeout)); return (eRes);
        }

        public ECError FoeDownloadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, String achFileName, UInt32 dwFileNameLen, UInt32 dwPassword, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativachFileName = (String)CEcWrapperTypes.Conv(achFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeDownloadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativachFileName, pNativdwFileNameLen, pNativdwPassword, pNativdwTimeout)); return (eRes);
        }

        public ECError FoeSegmentedDownloadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, String szFileName, UInt32 dwFileNameLen, UInt32 dwFileSize, UInt32 dwPassword, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            String pNativszFileName = (String)CEcWrapperTypes.Conv(szFileName);
            UInt32 pNativdwFileNameLen = (UInt32)CEcWrapperTypes.Conv(dwFileNameLen);
            UInt32 pNativdwFileSize = (UInt32)CEcWrapperTypes.Conv(dwFileSize);
            UInt32 pNativdwPassword = (UInt32)CEcWrapperTypes.Conv(dwPassword);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFoeSegmentedDownloadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativszFileName, pNativdwFileNameLen, pNativdwFileSize, pNativdwPassword, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// pbyElementFlags is passed as an array next to the IDN, and dwDataLen gives the number of
        /// bytes taken from pbyData.
        /// </summary>
        public ECError SoeWrite(UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyDriveNo = (byte)CEcWrapperTypes.Conv(byDriveNo);
            byte[] pNativpbyElementFlags = (byte[])CEcWrapperTypes.Conv(pbyElementFlags);
            UInt16 pNativwIDN = (UInt16)CEcWrapperTypes.Conv(wIDN);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSoeWrite(m_dwMasterInstanceId, pNativdwSlaveId, pNativbyDriveNo, pNativpbyElementFlags, pNativwIDN, pNativpbyData, pNativdwDataLen, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// pdwOutDataLen starts at 0 and receives the byte count the native read reports into
        /// pbyData.
        /// </summary>
        public ECError SoeRead(UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, byte[] pbyData, UInt32 dwDataLen, out UInt32 pdwOutDataLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyDriveNo = (byte)CEcWrapperTypes.Conv(byDriveNo);
            byte[] pNativpbyElementFlags = (byte[])CEcWrapperTypes.Conv(pbyElementFlags);
            UInt16 pNativwIDN = (UInt16)CEcWrapperTypes.Conv(wIDN);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            pdwOutDataLen = 0;
            UInt32 pNativpdwOutDataLen = (UInt32)CEcWrapperTypes.Conv(pdwOutDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSoeRead(m_dwMasterInstanceId, pNativdwSlaveId, pNativbyDriveNo, pNativpbyElementFlags, pNativwIDN, pNativpbyData, pNativdwDataLen, ref pNativpdwOutDataLen, pNativdwTimeout));
            pdwOutDataLen = pNativpdwOutDataLen;
            return (eRes);
        }

        public ECError SoeAbortProcCmd(UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyDriveNo = (byte)CEcWrapperTypes.Conv(byDriveNo);
            byte[] pNativpbyElementFlags = (byte[])CEcWrapperTypes.Conv(pbyElementFlags);
            UInt16 pNativwIDN = (UInt16)CEcWrapperTypes.Conv(wIDN);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSoeAbortProcCmd(m_dwMasterInstanceId, pNativdwSlaveId, pNativbyDriveNo, pNativpbyElementFlags, pNativwIDN, pNativdwTimeout)); return (eRes);
        }

        public ECError SoeWriteReq(IntPtr pMbxTfer, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyDriveNo = (byte)CEcWrapperTypes.Conv(byDriveNo);
            byte[] pNativpbyElementFlags = (byte[])CEcWrapperTypes.Conv(pbyElementFlags);
            UInt16 pNativwIDN = (UInt16)CEcWrapperTypes.Conv(wIDN);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSoeWriteReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativbyDriveNo, pNativpbyElementFlags, pNativwIDN, pNativdwTimeout)); return (eRes);
        }

        public ECError SoeReadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, UInt16 wIDN, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte pNativbyDriveNo = (byte)CEcWrapperTypes.Conv(byDriveNo);
            byte[] pNativpbyElementFlags = (byte[])CEcWrapperTypes.Conv(pbyElementFlags);
            UInt16 pNativwIDN = (UInt16)CEcWrapperTypes.Conv(wIDN);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSoeReadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativbyDriveNo, pNativpbyElementFlags, pNativwIDN, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The net ID descriptor is rebuilt from the native structure after the call, even when it
        /// fails.
        /// </summary>
        public ECError AoeGetSlaveNetId(UInt32 dwSlaveId, out DN_EC_T_AOE_NETID poAoeNetId)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            poAoeNetId = new DN_EC_T_AOE_NETID();
            SDN_EC_T_AOE_NETID pNativpoAoeNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poAoeNetId);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeGetSlaveNetId(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpoAoeNetId));
            poAoeNetId = (DN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(pNativpoAoeNetId);
            return (eRes);
        }

        /// <summary>
        /// poTargetNetId is converted and passed by reference but not copied back, so the caller's
        /// value stays as given. The three outputs start at 0 and are copied from native variables
        /// after the call.
        /// </summary>
        public ECError AoeRead(UInt32 dwSlaveId, ref DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt32 dwIndexGroup, UInt32 dwIndexOffset, UInt32 dwDataLen, byte[] pbyData, out UInt32 pdwDataOutLen, out UInt32 pdwErrorCode, out UInt32 pdwCmdResult, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt32 pNativdwIndexGroup = (UInt32)CEcWrapperTypes.Conv(dwIndexGroup);
            UInt32 pNativdwIndexOffset = (UInt32)CEcWrapperTypes.Conv(dwIndexOffset);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            pdwDataOutLen = 0;
            UInt32 pNativpdwDataOutLen = (UInt32)CEcWrapperTypes.Conv(pdwDataOutLen);
            pdwErrorCode = 0;
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            pdwCmdResult = 0;
            UInt32 pNativpdwCmdResult = (UInt32)CEcWrapperTypes.Conv(pdwCmdResult);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeRead(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpoTargetNetId, pNativwTargetPort, pNativdwIndexGroup, pNativdwIndexOffset, pNativdwDataLen, pNativpbyData, ref pNativpdwDataOutLen, ref pNativpdwErrorCode, ref pNativpdwCmdResult, pNativdwTimeout));
            pdwCmdResult = pNativpdwCmdResult;
            pdwErrorCode = pNativpdwErrorCode;
            pdwDataOutLen = pNativpdwDataOutLen;
            return (eRes);
        }

        /// <summary>
        /// The request variants take the net ID by value, and the data moves through the caller's
        /// transfer object.
        /// </summary>
        public ECError AoeReadReq(IntPtr pMbxTfer, UInt32 dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt32 dwIndexGroup, UInt32 dwIndexOffset, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt32 pNativdwIndexGroup = (UInt32)CEcWrapperTypes.Conv(dwIndexGroup);
            UInt32 pNativdwIndexOffset = (UInt32)CEcWrapperTypes.Conv(dwIndexOffset);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeReadReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativpoTargetNetId, pNativwTargetPort, pNativdwIndexGroup, pNativdwIndexOffset, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// Like AoeRead but with no returned data length: only the AoE error code and the command
        /// result come back, both starting at 0.
        /// </summary>
        public ECError AoeWrite(UInt32 dwSlaveId, ref DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt32 dwIndexGroup, UInt32 dwIndexOffset, UInt32 dwDataLen, byte[] pbyData, out UInt32 pdwErrorCode, out UInt32 pdwCmdResult, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt32 pNativdwIndexGroup = (UInt32)CEcWrapperTypes.Conv(dwIndexGroup);
            UInt32 pNativdwIndexOffset = (UInt32)CEcWrapperTypes.Conv(dwIndexOffset);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            pdwErrorCode = 0;
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            pdwCmdResult = 0;
            UInt32 pNativpdwCmdResult = (UInt32)CEcWrapperTypes.Conv(pdwCmdResult);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeWrite(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpoTargetNetId, pNativwTargetPort, pNativdwIndexGroup, pNativdwIndexOffset, pNativdwDataLen, pNativpbyData, ref pNativpdwErrorCode, ref pNativpdwCmdResult, pNativdwTimeout));
            pdwCmdResult = pNativpdwCmdResult;
            pdwErrorCode = pNativpdwErrorCode;
            return (eRes);
        }

        public ECError AoeWriteReq(IntPtr pMbxTfer, UInt32 dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt32 dwIndexGroup, UInt32 dwIndexOffset, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt32 pNativdwIndexGroup = (UInt32)CEcWrapperTypes.Conv(dwIndexGroup);
            UInt32 pNativdwIndexOffset = (UInt32)CEcWrapperTypes.Conv(dwIndexOffset);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeWriteReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativpoTargetNetId, pNativwTargetPort, pNativdwIndexGroup, pNativdwIndexOffset, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// A single buffer, pbyData, is passed with both a read length and a write length. The data
        /// length, error code and command result start at 0 and are copied out after the call.
        /// </summary>
        public ECError AoeReadWrite(UInt32 dwSlaveId, ref DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt32 dwIndexGroup, UInt32 dwIndexOffset, UInt32 dwReadDataLen, UInt32 dwWriteDataLen, byte[] pbyData, out UInt32 pdwDataOutLen, out UInt32 pdwErrorCode, out UInt32 pdwCmdResult, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt32 pNativdwIndexGroup = (UInt32)CEcWrapperTypes.Conv(dwIndexGroup);
            UInt32 pNativdwIndexOffset = (UInt32)CEcWrapperTypes.Conv(dwIndexOffset);
            UInt32 pNativdwReadDataLen = (UInt32)CEcWrapperTypes.Conv(dwReadDataLen);
            UInt32 pNativdwWriteDataLen = (UInt32)CEcWrapperTypes.Conv(dwWriteDataLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            pdwDataOutLen = 0;
            UInt32 pNativpdwDataOutLen = (UInt32)CEcWrapperTypes.Conv(pdwDataOutLen);
            pdwErrorCode = 0;
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            pdwCmdResult = 0;
            UInt32 pNativpdwCmdResult = (UInt32)CEcWrapperTypes.Conv(pdwCmdResult);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeReadWrite(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpoTargetNetId, pNativwTargetPort, pNativdwIndexGroup, pNativdwIndexOffset, pNativdwReadDataLen, pNativdwWriteDataLen, pNativpbyData, ref pNativpdwDataOutLen, ref pNativpdwErrorCode, ref pNativpdwCmdResult, pNativdwTimeout));
            pdwCmdResult = pNativpdwCmdResult;
            pdwErrorCode = pNativpdwErrorCode;
            pdwDataOutLen = pNativpdwDataOutLen;
            return (eRes);
        }

        /// <summary>
        /// Unlike the other AoE calls, the error code and command result are ref parameters, so
        /// their current values are sent in before being overwritten.
        /// </summary>
        public ECError AoeWriteControl(UInt32 dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, UInt16 wTargetPort, UInt16 wAoEState, UInt16 wDeviceState, UInt32 dwDataLen, byte[] pbyData, ref UInt32 pdwErrorCode, ref UInt32 pdwCmdResult, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            SDN_EC_T_AOE_NETID pNativpoTargetNetId = (SDN_EC_T_AOE_NETID)CEcWrapperTypes.Conv(poTargetNetId);
            UInt16 pNativwTargetPort = (UInt16)CEcWrapperTypes.Conv(wTargetPort);
            UInt16 pNativwAoEState = (UInt16)CEcWrapperTypes.Conv(wAoEState);
            UInt16 pNativwDeviceState = (UInt16)CEcWrapperTypes.Conv(wDeviceState);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            UInt32 pNativpdwCmdResult = (UInt32)CEcWrapperTypes.Conv(pdwCmdResult);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAoeWriteControl(m_dwMasterInstanceId, pNativdwSlaveId, pNativpoTargetNetId, pNativwTargetPort, pNativwAoEState, pNativwDeviceState, pNativdwDataLen, pNativpbyData, ref pNativpdwErrorCode, ref pNativpdwCmdResult, pNativdwTimeout));
            pdwCmdResult = pNativpdwCmdResult;
            pdwErrorCode = pNativpdwErrorCode;
            return (eRes);
        }

        /// <summary>
        /// pdwOutDataLen starts at 0 and receives the byte count reported into pbyData.
        /// </summary>
        public ECError VoeRead(UInt32 dwSlaveId, byte[] pbyData, UInt32 dwDataLen, out UInt32 pdwOutDataLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            pdwOutDataLen = 0;
            UInt32 pNativpdwOutDataLen = (UInt32)CEcWrapperTypes.Conv(pdwOutDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecVoeRead(m_dwMasterInstanceId, pNativdwSlaveId, pNativpbyData, pNativdwDataLen, ref pNativpdwOutDataLen, pNativdwTimeout));
            pdwOutDataLen = pNativpdwOutDataLen;
            return (eRes);
        }

        public ECError VoeWrite(UInt32 dwSlaveId, byte[] pbyData, UInt32 dwDataLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwDataLen = (UInt32)CEcWrapperTypes.Conv(dwDataLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecVoeWrite(m_dwMasterInstanceId, pNativdwSlaveId, pNativpbyData, pNativdwDataLen, pNativdwTimeout)); return (eRes);
        }

        public ECError VoeWriteReq(IntPtr pMbxTfer, UInt32 dwSlaveId, UInt32 dwTimeout)
        {
            IntPtr pNativpMbxTfer = (IntPtr)CEcWrapperTypes.Conv(pMbxTfer);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecVoeWriteReq(m_dwMasterInstanceId, pNativpMbxTfer, pNativdwSlaveId, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// Byte-based access to process data. The bit variants below take a bit offset and a bit
        /// length instead.
        /// </summary>
        public ECError GetProcessData(bool bOutputData, UInt32 dwOffset, byte[] pbyData, UInt32 dwLength, UInt32 dwTimeout)
        {
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwOffset = (UInt32)CEcWrapperTypes.Conv(dwOffset);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwLength = (UInt32)CEcWrapperTypes.Conv(dwLength);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetProcessData(m_dwMasterInstanceId, pNativbOutputData, pNativdwOffset, pNativpbyData, pNativdwLength, pNativdwTimeout)); return (eRes);
        }

        public ECError SetProcessData(bool bOutputData, UInt32 dwOffset, byte[] pbyData, UInt32 dwLength, UInt32 dwTimeout)
        {
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwOffset = (UInt32)CEcWrapperTypes.Conv(dwOffset);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwLength = (UInt32)CEcWrapperTypes.Conv(dwLength);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetProcessData(m_dwMasterInstanceId, pNativbOutputData, pNativdwOffset, pNativpbyData, pNativdwLength, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// The source length here is counted in bits, as the parameter name dwBitLengthSrc shows,
        /// and is passed through unchanged.
        /// </summary>
        public ECError SetProcessDataBits(bool bOutputData, UInt32 dwBitOffsetPd, byte[] pbyDataSrc, UInt32 dwBitLengthSrc, UInt32 dwTimeout)
        {
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwBitOffsetPd = (UInt32)CEcWrapperTypes.Conv(dwBitOffsetPd);
            byte[] pNativpbyDataSrc = (byte[])CEcWrapperTypes.Conv(pbyDataSrc);
            UInt32 pNativdwBitLengthSrc = (UInt32)CEcWrapperTypes.Conv(dwBitLengthSrc);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetProcessDataBits(m_dwMasterInstanceId, pNativbOutputData, pNativdwBitOffsetPd, pNativpbyDataSrc, pNativdwBitLengthSrc, pNativdwTimeout)); return (eRes);
        }

        public ECError GetProcessDataBits(bool bOutputData, UInt32 dwBitOffsetPd, byte[] pbyDataDst, UInt32 dwBitLengthDst, UInt32 dwTimeout)
        {
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwBitOffsetPd = (UInt32)CEcWrapperTypes.Conv(dwBitOffsetPd);
            byte[] pNativpbyDataDst = (byte[])CEcWrapperTypes.Conv(pbyDataDst);
            UInt32 pNativdwBitLengthDst = (UInt32)CEcWrapperTypes.Conv(dwBitLengthDst);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetProcessDataBits(m_dwMasterInstanceId, pNativbOutputData, pNativdwBitOffsetPd, pNativpbyDataDst, pNativdwBitLengthDst, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// Force and release take an explicit client ID instead of m_dwClientId.
        /// </summary>
        public ECError ForceProcessDataBits(UInt32 dwClientId, bool bOutputData, UInt32 dwBitOffsetPd, UInt16 wBitLength, byte[] pbyData, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwBitOffsetPd = (UInt32)CEcWrapperTypes.Conv(dwBitOffsetPd);
            UInt16 pNativwBitLength = (UInt16)CEcWrapperTypes.Conv(wBitLength);
            byte[] pNativpbyData = (byte[])CEcWrapperTypes.Conv(pbyData);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecForceProcessDataBits(m_dwMasterInstanceId, pNativdwClientId, pNativbOutputData, pNativdwBitOffsetPd, pNativwBitLength, pNativpbyData, pNativdwTimeout)); return (eRes);
        }

        public ECError ReleaseProcessDataBits(UInt32 dwClientId, bool bOutputData, UInt32 dwBitOffsetPd, UInt16 wBitLength, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            bool pNativbOutputData = (bool)CEcWrapperTypes.Conv(bOutputData);
            UInt32 pNativdwBitOffsetPd = (UInt32)CEcWrapperTypes.Conv(dwBitOffsetPd);
            UInt16 pNativwBitLength = (UInt16)CEcWrapperTypes.Conv(wBitLength);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReleaseProcessDataBits(m_dwMasterInstanceId, pNativdwClientId, pNativbOutputData, pNativdwBitOffsetPd, pNativwBitLength, pNativdwTimeout)); return (eRes);
        }

        public ECError ReleaseAllProcessDataBits(UInt32 dwClientId, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReleaseAllProcessDataBits(m_dwMasterInstanceId, pNativdwClientId, pNativdwTimeout)); return (eRes);
        }

        public UInt32 GetNumConnectedSlaves()
        {
            UInt32 pNativResult = (UInt32)CEcWrapperTypes.ConvRes(CEcWrapper.ecGetNumConnectedSlaves(m_dwMasterInstanceId));
            return (pNativResult);
        }

        public ECError GetNumConnectedSlavesMain()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetNumConnectedSlavesMain(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError GetNumConnectedSlavesRed()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetNumConnectedSlavesRed(m_dwMasterInstanceId)); return (eRes);
        }

        /// <summary>
        /// The caller supplies the client ID, the transfer ID and a raw read buffer. Unlike
        /// ReadSlaveEEPRom, nothing is rounded to words or pinned here, so dwReadLen is passed
        /// unchanged.
        /// </summary>
        public ECError ReadSlaveEEPRomReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwReadData, UInt32 dwReadLen, ref UInt32 pdwNumOutData, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwEEPRomStartOffset = (UInt16)CEcWrapperTypes.Conv(wEEPRomStartOffset);
            IntPtr pNativpwReadData = (IntPtr)CEcWrapperTypes.Conv(pwReadData);
            UInt32 pNativdwReadLen = (UInt32)CEcWrapperTypes.Conv(dwReadLen);
            UInt32 pNativpdwNumOutData = (UInt32)CEcWrapperTypes.Conv(pdwNumOutData);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReadSlaveEEPRomReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwEEPRomStartOffset, pNativpwReadData, pNativdwReadLen, ref pNativpdwNumOutData, pNativdwTimeout));
            pdwNumOutData = pNativpdwNumOutData;
            return (eRes);
        }

        /// <summary>
        /// The write counterpart passes the caller's raw pointer and dwWriteLen unchanged, without
        /// the word-buffer copy that WriteSlaveEEPRom makes.
        /// </summary>
        public ECError WriteSlaveEEPRomReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wEEPRomStartOffset, IntPtr pwWriteData, UInt32 dwWriteLen, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwEEPRomStartOffset = (UInt16)CEcWrapperTypes.Conv(wEEPRomStartOffset);
            IntPtr pNativpwWriteData = (IntPtr)CEcWrapperTypes.Conv(pwWriteData);
            UInt32 pNativdwWriteLen = (UInt32)CEcWrapperTypes.Conv(dwWriteLen);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecWriteSlaveEEPRomReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwEEPRomStartOffset, pNativpwWriteData, pNativdwWriteLen, pNativdwTimeout)); return (eRes);
        }

        public ECError ReloadSlaveEEPRom(bool bFixedAddressing, UInt16 wSlaveAddress, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReloadSlaveEEPRom(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativdwTimeout)); return (eRes);
        }

        public ECError ResetSlaveController(bool bFixedAddressing, UInt16 wSlaveAddress, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecResetSlaveController(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativdwTimeout)); return (eRes);
        }

        public ECError AssignSlaveEEPRom(bool bFixedAddressing, UInt16 wSlaveAddress, bool bSlavePDIAccessEnable, bool bForceAssign, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativbSlavePDIAccessEnable = (bool)CEcWrapperTypes.Conv(bSlavePDIAccessEnable);
            bool pNativbForceAssign = (bool)CEcWrapperTypes.Conv(bForceAssign);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAssignSlaveEEPRom(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativbSlavePDIAccessEnable, pNativbForceAssign, pNativdwTimeout)); return (eRes);
        }

        public ECError AssignSlaveEEPRomReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, bool bSlavePDIAccessEnable, bool bForceAssign, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativbSlavePDIAccessEnable = (bool)CEcWrapperTypes.Conv(bSlavePDIAccessEnable);
            bool pNativbForceAssign = (bool)CEcWrapperTypes.Conv(bForceAssign);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAssignSlaveEEPRomReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativbSlavePDIAccessEnable, pNativbForceAssign, pNativdwTimeout)); return (eRes);
        }

        /// <summary>
        /// pbSlavePDIAccessActive is both sent in and overwritten with the native result.
        /// </summary>
        public ECError ActiveSlaveEEPRom(bool bFixedAddressing, UInt16 wSlaveAddress, ref bool pbSlavePDIAccessActive, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativpbSlavePDIAccessActive = (bool)CEcWrapperTypes.Conv(pbSlavePDIAccessActive);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecActiveSlaveEEPRom(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, ref pNativpbSlavePDIAccessActive, pNativdwTimeout));
            pbSlavePDIAccessActive = pNativpbSlavePDIAccessActive;
            return (eRes);
        }

        public ECError ActiveSlaveEEPRomReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, ref bool pbSlavePDIAccessActive, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativpbSlavePDIAccessActive = (bool)CEcWrapperTypes.Conv(pbSlavePDIAccessActive);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecActiveSlaveEEPRomReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, ref pNativpbSlavePDIAccessActive, pNativdwTimeout));
            pbSlavePDIAccessActive = pNativpbSlavePDIAccessActive;
            return (eRes);
        }

        public ECError HCAcceptTopoChange()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecHCAcceptTopoChange(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError HCGetNumGroupMembers(UInt32 dwGroupIndex)
        {
            UInt32 pNativdwGroupIndex = (UInt32)CEcWrapperTypes.Conv(dwGroupIndex);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecHCGetNumGroupMembers(m_dwMasterInstanceId, pNativdwGroupIndex)); return (eRes);
        }

        /// <summary>
        /// adwSlaveId is a single UInt32 passed by reference, so one value goes in and one comes
        /// back.
        /// </summary>
        public ECError HCGetSlaveIdsOfGroup(UInt32 dwGroupIndex, ref UInt32 adwSlaveId, UInt32 dwMaxNumSlaveIds)
        {
            UInt32 pNativdwGroupIndex = (UInt32)CEcWrapperTypes.Conv(dwGroupIndex);
            UInt32 pNativadwSlaveId = (UInt32)CEcWrapperTypes.Conv(adwSlaveId);
            UInt32 pNativdwMaxNumSlaveIds = (UInt32)CEcWrapperTypes.Conv(dwMaxNumSlaveIds);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecHCGetSlaveIdsOfGroup(m_dwMasterInstanceId, pNativdwGroupIndex, ref pNativadwSlaveId, pNativdwMaxNumSlaveIds));
            adwSlaveId = pNativadwSlaveId;
            return (eRes);
        }

        public ECError SetSlavePortState(UInt32 dwSlaveId, UInt16 wPort, bool bClose, bool bForce, UInt32 dwTimeout)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwPort = (UInt16)CEcWrapperTypes.Conv(wPort);
            bool pNativbClose = (bool)CEcWrapperTypes.Conv(bClose);
            bool pNativbForce = (bool)CEcWrapperTypes.Conv(bForce);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlavePortState(m_dwMasterInstanceId, pNativdwSlaveId, pNativwPort, pNativbClose, pNativbForce, pNativdwTimeout)); return (eRes);
        }

        public ECError SetSlavePortStateReq(UInt32 dwClientId, UInt32 dwTferId, UInt32 dwSlaveId, UInt16 wPort, bool bClose, bool bForce, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            UInt16 pNativwPort = (UInt16)CEcWrapperTypes.Conv(wPort);
            bool pNativbClose = (bool)CEcWrapperTypes.Conv(bClose);
            bool pNativbForce = (bool)CEcWrapperTypes.Conv(bForce);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlavePortStateReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativdwSlaveId, pNativwPort, pNativbClose, pNativbForce, pNativdwTimeout)); return (eRes);
        }

        public ECError SlaveSerializeMbxTfers(UInt32 dwSlaveId)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSlaveSerializeMbxTfers(m_dwMasterInstanceId, pNativdwSlaveId)); return (eRes);
        }

        public ECError SlaveParallelMbxTfers(UInt32 dwSlaveId)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSlaveParallelMbxTfers(m_dwMasterInstanceId, pNativdwSlaveId)); return (eRes);
        }

        public ECError DcEnable()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcEnable(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError DcDisable()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcDisable(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError DcIsEnabled(ref Boolean pbDcIsEnabled)
        {
            Boolean pNativpbDcIsEnabled = (Boolean)CEcWrapperTypes.Conv(pbDcIsEnabled);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcIsEnabled(m_dwMasterInstanceId, ref pNativpbDcIsEnabled));
            pbDcIsEnabled = pNativpbDcIsEnabled;
            return (eRes);
        }

        public ECError DcConfigure(DN_EC_T_DC_CONFIGURE pDcConfigure)
        {
            SDN_EC_T_DC_CONFIGURE pNativDcConfigure = (SDN_EC_T_DC_CONFIGURE)CEcWrapperTypes.Conv(pDcConfigure);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcConfigure(m_dwMasterInstanceId, pNativDcConfigure)); return (eRes);
        }

        public ECError DcContDelayCompEnable()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcContDelayCompEnable(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError DcContDelayCompDisable()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcContDelayCompDisable(m_dwMasterInstanceId)); return (eRes);
        }

        /// <summary>
        /// pDcmConfig is passed by ref, but the converted copy is not written back, so the caller's
        /// structure is left unchanged.
        /// </summary>
        public ECError DcmConfigure(ref DN_EC_T_DCM_CONFIG pDcmConfig, UInt32 dwInSyncTimeout)
        {
            SDN_EC_T_DCM_CONFIG pNativpDcmConfig = (SDN_EC_T_DCM_CONFIG)CEcWrapperTypes.Conv(pDcmConfig);
            UInt32 pNativdwInSyncTimeout = (UInt32)CEcWrapperTypes.Conv(dwInSyncTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmConfigure(m_dwMasterInstanceId, ref pNativpDcmConfig, pNativdwInSyncTimeout)); return (eRes);
        }

        /// <summary>
        /// All four values are sent in and copied back from native variables after the call.
        /// DcxGetStatus below adds a timestamp difference.
        /// </summary>
        public ECError DcmGetStatus(ref UInt32 pdwErrorCode, ref int pnDiffCur, ref int pnDiffAvg, ref int pnDiffMax)
        {
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            int pNativpnDiffCur = (int)CEcWrapperTypes.Conv(pnDiffCur);
            int pNativpnDiffAvg = (int)CEcWrapperTypes.Conv(pnDiffAvg);
            int pNativpnDiffMax = (int)CEcWrapperTypes.Conv(pnDiffMax);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmGetStatus(m_dwMasterInstanceId, ref pNativpdwErrorCode, ref pNativpnDiffCur, ref pNativpnDiffAvg, ref pNativpnDiffMax));
            pdwErrorCode = pNativpdwErrorCode;
            pnDiffCur = pNativpnDiffCur;
            pnDiffAvg = pNativpnDiffAvg;
            pnDiffMax = pNativpnDiffMax;
            return (eRes);
        }

        public ECError DcxGetStatus(ref UInt32 pdwErrorCode, ref int pnDiffCur, ref int pnDiffAvg, ref int pnDiffMax, ref Int64 pnTimeStampDiff)
        {
            UInt32 pNativpdwErrorCode = (UInt32)CEcWrapperTypes.Conv(pdwErrorCode);
            int pNativpnDiffCur = (int)CEcWrapperTypes.Conv(pnDiffCur);
            int pNativpnDiffAvg = (int)CEcWrapperTypes.Conv(pnDiffAvg);
            int pNativpnDiffMax = (int)CEcWrapperTypes.Conv(pnDiffMax);
            Int64 pNativpnTimeStampDiff = (Int64)CEcWrapperTypes.Conv(pnTimeStampDiff);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcxGetStatus(m_dwMasterInstanceId, ref pNativpdwErrorCode, ref pNativpnDiffCur, ref pNativpnDiffAvg, ref pNativpnDiffMax, ref pNativpnTimeStampDiff));
            pdwErrorCode = pNativpdwErrorCode;
            pnDiffCur = pNativpnDiffCur;
            pnDiffAvg = pNativpnDiffAvg;
            pnDiffMax = pNativpnDiffMax;
            pnTimeStampDiff = pNativpnTimeStampDiff;
            return (eRes);
        }

        public ECError DcmResetStatus()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmResetStatus(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError DcmGetBusShiftConfigured(ref bool pbBusShiftConfigured)
        {
            bool pNativpbBusShiftConfigured = (bool)CEcWrapperTypes.Conv(pbBusShiftConfigured);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmGetBusShiftConfigured(m_dwMasterInstanceId, ref pNativpbBusShiftConfigured));
            pbBusShiftConfigured = pNativpbBusShiftConfigured;
            return (eRes);
        }

        public ECError DcmShowStatus()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmShowStatus(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError DcmGetAdjust(ref int pnAdjustPermil)
        {
            int pNativpnAdjustPermil = (int)CEcWrapperTypes.Conv(pnAdjustPermil);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecDcmGetAdjust(m_dwMasterInstanceId, ref pNativpnAdjustPermil));
            pnAdjustPermil = pNativpnAdjustPermil;
            return (eRes);
        }

        /// <summary>
        /// bFixedAddressing and wSlaveAddress are passed through to select the slave, and the info
        /// is rebuilt from the native structure even on failure.
        /// </summary>
        public ECError GetSlaveInfo(bool bFixedAddressing, UInt16 wSlaveAddress, out DN_EC_T_GET_SLAVE_INFO pGetSlaveInfo)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            pGetSlaveInfo = new DN_EC_T_GET_SLAVE_INFO();
            SDN_EC_T_GET_SLAVE_INFO pNativpGetSlaveInfo = (SDN_EC_T_GET_SLAVE_INFO)CEcWrapperTypes.Conv(pGetSlaveInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveInfo(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, ref pNativpGetSlaveInfo));
            pGetSlaveInfo = (DN_EC_T_GET_SLAVE_INFO)CEcWrapperTypes.Conv(pNativpGetSlaveInfo);
            return (eRes);
        }

        public ECError GetCfgSlaveInfo(bool bStationAddress, UInt16 wSlaveAddress, out DN_EC_T_CFG_SLAVE_INFO pSlaveInfo)
        {
            bool pNativbStationAddress = (bool)CEcWrapperTypes.Conv(bStationAddress);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            pSlaveInfo = new DN_EC_T_CFG_SLAVE_INFO();
            SDN_EC_T_CFG_SLAVE_INFO pNativpSlaveInfo = (SDN_EC_T_CFG_SLAVE_INFO)CEcWrapperTypes.Conv(pSlaveInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetCfgSlaveInfo(m_dwMasterInstanceId, pNativbStationAddress, pNativwSlaveAddress, ref pNativpSlaveInfo));
            pSlaveInfo = (DN_EC_T_CFG_SLAVE_INFO)CEcWrapperTypes.Conv(pNativpSlaveInfo);
            return (eRes);
        }

        public ECError GetBusSlaveInfo(bool bStationAddress, UInt16 wSlaveAddress, out DN_EC_T_BUS_SLAVE_INFO pSlaveInfo)
        {
            bool pNativbStationAddress = (bool)CEcWrapperTypes.Conv(bStationAddress);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            pSlaveInfo = new DN_EC_T_BUS_SLAVE_INFO();
            SDN_EC_T_BUS_SLAVE_INFO pNativpSlaveInfo = (SDN_EC_T_BUS_SLAVE_INFO)CEcWrapperTypes.Conv(pSlaveInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetBusSlaveInfo(m_dwMasterInstanceId, pNativbStationAddress, pNativwSlaveAddress, ref pNativpSlaveInfo));
            pSlaveInfo = (DN_EC_T_BUS_SLAVE_INFO)CEcWrapperTypes.Conv(pNativpSlaveInfo);
            return (eRes);
        }

        public ECError GetSlaveInpVarInfoNumOf(bool bFixedAddressing, UInt16 wSlaveAddress, out UInt16 pwSlaveInpVarInfoNumOf)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            pwSlaveInpVarInfoNumOf = 0;
            UInt16 pNativpwSlaveInpVarInfoNumOf = (UInt16)CEcWrapperTypes.Conv(pwSlaveInpVarInfoNumOf);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveInpVarInfoNumOf(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, ref pNativpwSlaveInpVarInfoNumOf));
            pwSlaveInpVarInfoNumOf = pNativpwSlaveInpVarInfoNumOf;
            return (eRes);
        }

        public ECError GetSlaveOutpVarInfoNumOf(bool bFixedAddressing, UInt16 wSlaveAddress, out UInt16 pwSlaveOutpVarInfoNumOf)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            pwSlaveOutpVarInfoNumOf = 0;
            UInt16 pNativpwSlaveOutpVarInfoNumOf = (UInt16)CEcWrapperTypes.Conv(pwSlaveOutpVarInfoNumOf);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveOutpVarInfoNumOf(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, ref pNativpwSlaveOutpVarInfoNumOf));
            pwSlaveOutpVarInfoNumOf = pNativpwSlaveOutpVarInfoNumOf;
            return (eRes);
        }

        /// <summary>
        /// The descriptor is rebuilt from the native structure whether or not a variable with that
        /// name was found.
        /// </summary>
        public ECError FindOutpVarByName(string szVariableName, out DN_EC_T_PROCESS_VAR_INFO pSlaveOutpVarInfo)
        {
            string pNativszVariableName = (string)CEcWrapperTypes.Conv(szVariableName);
            pSlaveOutpVarInfo = new DN_EC_T_PROCESS_VAR_INFO();
            SDN_EC_T_PROCESS_VAR_INFO pNativpSlaveOutpVarInfo = (SDN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(pSlaveOutpVarInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFindOutpVarByName(m_dwMasterInstanceId, pNativszVariableName, ref pNativpSlaveOutpVarInfo));
            pSlaveOutpVarInfo = (DN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(pNativpSlaveOutpVarInfo);
            return (eRes);
        }

        public ECError FindOutpVarByNameEx(string szVariableName, out DN_EC_T_PROCESS_VAR_INFO_EX pProcessVarInfoEntry)
        {
            string pNativszVariableName = (string)CEcWrapperTypes.Conv(szVariableName);
            pProcessVarInfoEntry = new DN_EC_T_PROCESS_VAR_INFO_EX();
            SDN_EC_T_PROCESS_VAR_INFO_EX pNativpProcessVarInfoEntry = (SDN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(pProcessVarInfoEntry);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFindOutpVarByNameEx(m_dwMasterInstanceId, pNativszVariableName, ref pNativpProcessVarInfoEntry));
            pProcessVarInfoEntry = (DN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(pNativpProcessVarInfoEntry);
            return (eRes);
        }

        public ECError FindInpVarByName(string szVariableName, out DN_EC_T_PROCESS_VAR_INFO pProcessVarInfoEntry)
        {
            string pNativszVariableName = (string)CEcWrapperTypes.Conv(szVariableName);
            pProcessVarInfoEntry = new DN_EC_T_PROCESS_VAR_INFO();
            SDN_EC_T_PROCESS_VAR_INFO pNativpProcessVarInfoEntry = (SDN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(pProcessVarInfoEntry);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFindInpVarByName(m_dwMasterInstanceId, pNativszVariableName, ref pNativpProcessVarInfoEntry));
            pProcessVarInfoEntry = (DN_EC_T_PROCESS_VAR_INFO)CEcWrapperTypes.Conv(pNativpProcessVarInfoEntry);
            return (eRes);
        }

        public ECError FindInpVarByNameEx(string szVariableName, out DN_EC_T_PROCESS_VAR_INFO_EX pProcessVarInfoEntry)
        {
            string pNativszVariableName = (string)CEcWrapperTypes.Conv(szVariableName);
            pProcessVarInfoEntry = new DN_EC_T_PROCESS_VAR_INFO_EX();
            SDN_EC_T_PROCESS_VAR_INFO_EX pNativpProcessVarInfoEntry = (SDN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(pProcessVarInfoEntry);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFindInpVarByNameEx(m_dwMasterInstanceId, pNativszVariableName, ref pNativpProcessVarInfoEntry));
            pProcessVarInfoEntry = (DN_EC_T_PROCESS_VAR_INFO_EX)CEcWrapperTypes.Conv(pNativpProcessVarInfoEntry);
            return (eRes);
        }

        public ECError EthDbgMsg(byte byEthTypeByte0, byte byEthTypeByte1, string szMsg)
        {
            byte pNativbyEthTypeByte0 = (byte)CEcWrapperTypes.Conv(byEthTypeByte0);
            byte pNativbyEthTypeByte1 = (byte)CEcWrapperTypes.Conv(byEthTypeByte1);
            string pNativszMsg = (string)CEcWrapperTypes.Conv(szMsg);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecEthDbgMsg(m_dwMasterInstanceId, pNativbyEthTypeByte0, pNativbyEthTypeByte1, pNativszMsg)); return (eRes);
        }

        public ECError BlockNode(DN_EC_T_SB_MISMATCH_DESC pMisMatch, UInt32 dwTimeout)
        {
            SDN_EC_T_SB_MISMATCH_DESC pNativpMisMatch = (SDN_EC_T_SB_MISMATCH_DESC)CEcWrapperTypes.Conv(pMisMatch);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecBlockNode(m_dwMasterInstanceId, pNativpMisMatch, pNativdwTimeout)); return (eRes);
        }

        public ECError OpenBlockedPorts(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecOpenBlockedPorts(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError ForceTopologyChange()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecForceTopologyChange(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError IsTopologyChangeDetected(ref bool pbTopologyChangeDetected)
        {
            bool pNativpbTopologyChangeDetected = (bool)CEcWrapperTypes.Conv(pbTopologyChangeDetected);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecIsTopologyChangeDetected(m_dwMasterInstanceId, ref pNativpbTopologyChangeDetected));
            pbTopologyChangeDetected = pNativpbTopologyChangeDetected;
            return (eRes);
        }

        /// <summary>
        /// pbTopologyKnown is set to false before conversion, so it reads false unless native code
        /// writes true.
        /// </summary>
        public ECError IsTopologyKnown(out bool pbTopologyKnown)
        {
            pbTopologyKnown = false;

            bool pNativpbTopologyKnown = (bool)CEcWrapperTypes.Conv(pbTopologyKnown);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecIsTopologyKnown(m_dwMasterInstanceId, ref pNativpbTopologyKnown));
            pbTopologyKnown = pNativpbTopologyKnown;
            return (eRes);
        }

        /// <summary>
        /// pbPresence starts as false and holds whatever the native call leaves there.
        /// </summary>
        public ECError IsSlavePresent(UInt32 dwSlaveId, out bool pbPresence)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            pbPresence = false;
            bool pNativpbPresence = (bool)CEcWrapperTypes.Conv(pbPresence);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecIsSlavePresent(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpbPresence));
            pbPresence = pNativpbPresence;
            return (eRes);
        }

        /// <summary>
        /// Returns the pass-through server state directly through ConvRes. There is no error code.
        /// </summary>
        public DN_EC_PTS_STATE PassThroughSrvGetStatus()
        {
            DN_EC_PTS_STATE pNativStatus = (DN_EC_PTS_STATE)CEcWrapperTypes.ConvRes(CEcWrapper.ecPassThroughSrvGetStatus(m_dwMasterInstanceId));
            return (pNativStatus);
        }

        public ECError PassThroughSrvStart(DN_EC_T_PTS_SRV_START_PARMS poPtsStartParams, UInt32 dwTimeout)
        {
            SDN_EC_T_PTS_SRV_START_PARMS pNativpoPtsStartParams = (SDN_EC_T_PTS_SRV_START_PARMS)CEcWrapperTypes.Conv(poPtsStartParams);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecPassThroughSrvStart(m_dwMasterInstanceId, pNativpoPtsStartParams, pNativdwTimeout)); return (eRes);
        }

        public ECError PassThroughSrvStop(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecPassThroughSrvStop(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError PassThroughSrvEnable(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecPassThroughSrvEnable(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError PassThroughSrvDisable(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecPassThroughSrvDisable(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError AdsAdapterStart(DN_EC_T_ADS_ADAPTER_START_PARMS poStartParams, UInt32 dwTimeout)
        {
            SDN_EC_T_ADS_ADAPTER_START_PARMS pNativpoStartParams = (SDN_EC_T_ADS_ADAPTER_START_PARMS)CEcWrapperTypes.Conv(poStartParams);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAdsAdapterStart(m_dwMasterInstanceId, pNativpoStartParams, pNativdwTimeout)); return (eRes);
        }

        public ECError AdsAdapterStop(UInt32 dwTimeout)
        {
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecAdsAdapterStop(m_dwMasterInstanceId, pNativdwTimeout)); return (eRes);
        }

        public ECError GetSrcMacAddress(out DN_ETHERNET_ADDRESS pMacSrc)
        {
            pMacSrc = new DN_ETHERNET_ADDRESS();
            SDN_ETHERNET_ADDRESS pNativpMacSrc = (SDN_ETHERNET_ADDRESS)CEcWrapperTypes.Conv(pMacSrc);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSrcMacAddress(m_dwMasterInstanceId, ref pNativpMacSrc));
            pMacSrc = (DN_ETHERNET_ADDRESS)CEcWrapperTypes.Conv(pNativpMacSrc);
            return (eRes);
        }

        public ECError SetLicenseKey(string pszLicenseKey)
        {
            string pNativpszLicenseKey = (string)CEcWrapperTypes.Conv(pszLicenseKey);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetLicenseKey(m_dwMasterInstanceId, pNativpszLicenseKey)); return (eRes);
        }

        /// <summary>
        /// pdwVersion starts at 0 and holds the version the native call writes.
        /// </summary>
        public ECError GetVersion(out UInt32 pdwVersion)
        {
            pdwVersion = 0;
            UInt32 pNativpdwVersion = (UInt32)CEcWrapperTypes.Conv(pdwVersion);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetVersion(m_dwMasterInstanceId, ref pNativpdwVersion));
            pdwVersion = pNativpdwVersion;
            return (eRes);
        }

        public ECError TraceDataConfig(UInt16 wTraceDataSize)
        {
            UInt16 pNativwTraceDataSize = (UInt16)CEcWrapperTypes.Conv(wTraceDataSize);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecTraceDataConfig(m_dwMasterInstanceId, pNativwTraceDataSize)); return (eRes);
        }

        /// <summary>
        /// The descriptor is passed after conversion, and nothing is converted back into
        /// pTraceDataInfo by this wrapper.
        /// </summary>
        public ECError TraceDataGetInfo(DN_EC_T_TRACE_DATA_INFO pTraceDataInfo)
        {
            SDN_EC_T_TRACE_DATA_INFO pNativpTraceDataInfo = (SDN_EC_T_TRACE_DATA_INFO)CEcWrapperTypes.Conv(pTraceDataInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecTraceDataGetInfo(m_dwMasterInstanceId, pNativpTraceDataInfo)); return (eRes);
        }

        public ECError FastModeInit()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFastModeInit(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError FastSendAllCycFrames()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFastSendAllCycFrames(m_dwMasterInstanceId)); return (eRes);
        }

        /// <summary>
        /// pbAreAllCycFramesProcessed is sent in and overwritten with the native result after the
        /// call.
        /// </summary>
        public ECError FastProcessAllRxFrames(ref Boolean pbAreAllCycFramesProcessed)
        {
            Boolean pNativpbAreAllCycFramesProcessed = (Boolean)CEcWrapperTypes.Conv(pbAreAllCycFramesProcessed);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecFastProcessAllRxFrames(m_dwMasterInstanceId, ref pNativpbAreAllCycFramesProcessed));
            pbAreAllCycFramesProcessed = pNativpbAreAllCycFramesProcessed;
            return (eRes);
        }

        public ECError ReadSlaveIdentification(bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wAdo, ref UInt16 pwValue, UInt32 dwTimeout)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwAdo = (UInt16)CEcWrapperTypes.Conv(wAdo);
            UInt16 pNativpwValue = (UInt16)CEcWrapperTypes.Conv(pwValue);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReadSlaveIdentification(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwAdo, ref pNativpwValue, pNativdwTimeout));
            pwValue = pNativpwValue;
            return (eRes);
        }

        public ECError ReadSlaveIdentificationReq(UInt32 dwClientId, UInt32 dwTferId, bool bFixedAddressing, UInt16 wSlaveAddress, UInt16 wAdo, ref UInt16 pwValue, UInt32 dwTimeout)
        {
            UInt32 pNativdwClientId = (UInt32)CEcWrapperTypes.Conv(dwClientId);
            UInt32 pNativdwTferId = (UInt32)CEcWrapperTypes.Conv(dwTferId);
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            UInt16 pNativwAdo = (UInt16)CEcWrapperTypes.Conv(wAdo);
            UInt16 pNativpwValue = (UInt16)CEcWrapperTypes.Conv(pwValue);
            UInt32 pNativdwTimeout = (UInt32)CEcWrapperTypes.Conv(dwTimeout);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecReadSlaveIdentificationReq(m_dwMasterInstanceId, pNativdwClientId, pNativdwTferId, pNativbFixedAddressing, pNativwSlaveAddress, pNativwAdo, ref pNativpwValue, pNativdwTimeout));
            pwValue = pNativpwValue;
            return (eRes);
        }

        public ECError SetSlaveDisabled(bool bFixedAddressing, UInt16 wSlaveAddress, bool bDisabled)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativbDisabled = (bool)CEcWrapperTypes.Conv(bDisabled);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlaveDisabled(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativbDisabled)); return (eRes);
        }

        /// <summary>
        /// The plural forms take a DN_EC_T_SLAVE_SELECTION in addition to the address and pass it
        /// through unchanged.
        /// </summary>
        public ECError SetSlavesDisabled(bool bFixedAddressing, UInt16 wSlaveAddress, DN_EC_T_SLAVE_SELECTION eSlaveSelection, bool bDisabled)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            DN_EC_T_SLAVE_SELECTION pNativeNativSlaveSelection = (DN_EC_T_SLAVE_SELECTION)CEcWrapperTypes.Conv(eSlaveSelection);
            bool pNativbDisabled = (bool)CEcWrapperTypes.Conv(bDisabled);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlavesDisabled(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativeNativSlaveSelection, pNativbDisabled)); return (eRes);
        }

        public ECError SetSlaveDisconnected(bool bFixedAddressing, UInt16 wSlaveAddress, bool bDisconnected)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            bool pNativbDisconnected = (bool)CEcWrapperTypes.Conv(bDisconnected);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlaveDisconnected(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativbDisconnected)); return (eRes);
        }

        public ECError SetSlavesDisconnected(bool bFixedAddressing, UInt16 wSlaveAddress, DN_EC_T_SLAVE_SELECTION eSlaveSelection, bool bDisconnected)
        {
            bool pNativbFixedAddressing = (bool)CEcWrapperTypes.Conv(bFixedAddressing);
            UInt16 pNativwSlaveAddress = (UInt16)CEcWrapperTypes.Conv(wSlaveAddress);
            DN_EC_T_SLAVE_SELECTION pNativeNativSlaveSelection = (DN_EC_T_SLAVE_SELECTION)CEcWrapperTypes.Conv(eSlaveSelection);
            bool pNativbDisconnected = (bool)CEcWrapperTypes.Conv(bDisconnected);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecSetSlavesDisconnected(m_dwMasterInstanceId, pNativbFixedAddressing, pNativwSlaveAddress, pNativeNativSlaveSelection, pNativbDisconnected)); return (eRes);
        }

        /// <summary>
        /// Both counters are sent in and copied back after the call.
        /// </summary>
        public ECError GetMemoryUsage(ref UInt32 pdwCurrentUsage, ref UInt32 pdwMaxUsage)
        {
            UInt32 pNativpdwCurrentUsage = (UInt32)CEcWrapperTypes.Conv(pdwCurrentUsage);
            UInt32 pNativpdwMaxUsage = (UInt32)CEcWrapperTypes.Conv(pdwMaxUsage);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetMemoryUsage(m_dwMasterInstanceId, ref pNativpdwCurrentUsage, ref pNativpdwMaxUsage));
            pdwCurrentUsage = pNativpdwCurrentUsage;
            pdwMaxUsage = pNativpdwMaxUsage;
            return (eRes);
        }

        /// <summary>
        /// Fills the same descriptor type as GetSlvStatistics above, but through
        /// ecGetSlaveStatistics.
        /// </summary>
        public ECError GetSlaveStatistics(UInt32 dwSlaveId, out DN_EC_T_SLVSTATISTICS_DESC pSlaveStatisticsDesc)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            pSlaveStatisticsDesc = new DN_EC_T_SLVSTATISTICS_DESC();
            SDN_EC_T_SLVSTATISTICS_DESC pNativpSlaveStatisticsDesc = (SDN_EC_T_SLVSTATISTICS_DESC)CEcWrapperTypes.Conv(pSlaveStatisticsDesc);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetSlaveStatistics(m_dwMasterInstanceId, pNativdwSlaveId, ref pNativpSlaveStatisticsDesc));
            pSlaveStatisticsDesc = (DN_EC_T_SLVSTATISTICS_DESC)CEcWrapperTypes.Conv(pNativpSlaveStatisticsDesc);
            return (eRes);
        }

        public ECError ClearSlaveStatistics(UInt32 dwSlaveId)
        {
            UInt32 pNativdwSlaveId = (UInt32)CEcWrapperTypes.Conv(dwSlaveId);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecClearSlaveStatistics(m_dwMasterInstanceId, pNativdwSlaveId)); return (eRes);
        }

        public ECError GetMasterSyncUnitInfoNumOf()
        {
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetMasterSyncUnitInfoNumOf(m_dwMasterInstanceId)); return (eRes);
        }

        public ECError GetMasterSyncUnitInfo(UInt16 wMsuId, out DN_EC_T_MSU_INFO pMsuInfo)
        {
            UInt16 pNativwMsuId = (UInt16)CEcWrapperTypes.Conv(wMsuId);
            pMsuInfo = new DN_EC_T_MSU_INFO();
            SDN_EC_T_MSU_INFO pNativpMsuInfo = (SDN_EC_T_MSU_INFO)CEcWrapperTypes.Conv(pMsuInfo);
            ECError eRes = CEcWrapperTypes.ConvResAsError(CEcWrapper.ecGetMasterSyncUnitInfo(m_dwMasterInstanceId, pNativwMsuId, ref pNativpMsuInfo));
            pMsuInfo = (DN_EC_T_MSU_INFO)CEcWrapperTypes.Conv(pNativpMsuInfo);
            return (eRes);
        }
        #endregion Auto-generated methods
    }
}
