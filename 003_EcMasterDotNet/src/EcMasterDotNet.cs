/*
 * Declares managed copies of native structures that are exchanged with unmanaged code through
 * platform invoke: server, link and master start parameters, bus and slave information,
 * notification and error descriptors, and object dictionary records. Every struct uses sequential
 * layout with ANSI strings. The marshaler therefore places fields in declaration order with
 * natural alignment, embeds nested structs and fixed-size arrays inline, and turns each bool into
 * a four-byte value. The types hold no shared state and need no call order. They matter only
 * through their byte layout, so adding, removing, reordering or resizing any field moves every
 * later offset that native code reads.
 */
namespace EcMasterDotNet {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default packing aligns each field to its own size. On a 64-bit process, oAddr fills bytes 0
    /// to 3, wPort sits at 4, and two padding bytes push dwCycleTime to 8. The eight uints then run
    /// up to pvNotifCtxt at 40, pfNotification lands at 48, and pfLogMsgCallBack lands at 64, for a
    /// 72-byte total. On a 32-bit process the pointers shrink to four bytes and the total is 60.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_ATEMRAS_T_SRVPARMS {
        
        /// <summary>
        /// Inline four-byte block rather than a pointer. Allocate the array with four elements
        /// before marshaling to native code, because a shorter array makes the marshaler throw.
        /// Coming back from native code, a new four-element array is created.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public byte[] oAddr;
        
        public ushort wPort;
        
        public uint dwCycleTime;
        
        public uint dwWDTOLimit;
        
        public uint dwReConTOLimit;
        
        public uint dwMasterPrio;
        
        public uint dwClientPrio;
        
        public uint dwConcNotifyAmount;
        
        public uint dwMbxNotifyAmount;
        
        public uint dwMbxUsrNotifySize;
        
        /// <summary>
        /// Pointer-sized, so this field and every field after it sit at different offsets in 32-bit
        /// and 64-bit processes.
        /// </summary>
        public IntPtr pvNotifCtxt;
        
        /// <summary>
        /// If this pointer comes from a delegate, that delegate must stay referenced for as long as
        /// native code may call through it, or the collector can reclaim it.
        /// </summary>
        public IntPtr pfNotification;
        
        public uint dwCycErrInterval;
        
        public uint dwLogLevel;
        
        /// <summary>
        /// Same lifetime rule as pfNotification. This is the last field, so on a 64-bit process it
        /// starts at offset 64.
        /// </summary>
        public IntPtr pfLogMsgCallBack;
    }

    /// <summary>
    /// Wraps a fixed 512-byte ANSI buffer. Sending a longer string truncates it to 511 characters
    /// plus a terminator. Reading it back stops at the first null byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_STRING_HLP {
        
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=512)]
        public string Data;
    }

    /// <summary>
    /// Layout: dwSignature at 0, dwSize at 4 and dwThreadPriority at 8. The six-byte targetNetID
    /// occupies 12 to 17 because its alignment is one. targetPort then sits at 18, with no padding,
    /// for 20 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_ADS_ADAPTER_START_PARMS {
        
        public uint dwSignature;
        
        public uint dwSize;
        
        public uint dwThreadPriority;
        
        public SDN_EC_T_AOE_NETID targetNetID;
        
        public ushort targetPort;
    }

    /// <summary>
    /// Three consecutive uints, 12 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_AOE_CMD_RESPONSE {
        
        public uint dwErrorCode;
        
        public uint dwCmdResult;
        
        public uint dwRsvd;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_AOE_NETID {
        
        /// <summary>
        /// Six bytes inline. The struct therefore has byte alignment and adds no padding where it
        /// is embedded.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] aby;
    }

    /// <summary>
    /// Thirteen uint counters followed by four reserved uints, giving 68 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_BUS_DIAGNOSIS_INFO {
        
        public uint dwCRC32ConfigCheckSum;
        
        public uint dwNumSlavesFound;
        
        public uint dwNumDCSlavesFound;
        
        public uint dwNumCfgSlaves;
        
        public uint dwNumMbxSlaves;
        
        public uint dwTXFrames;
        
        public uint dwRXFrames;
        
        public uint dwLostFrames;
        
        public uint dwCyclicFrames;
        
        public uint dwCyclicDatagrams;
        
        public uint dwAcyclicFrames;
        
        public uint dwAcyclicDatagrams;
        
        public uint dwClearCounters;

        /// <summary>
        /// Allocate with four elements before marshaling to native code, or the marshaler throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] 
        public uint[] dwRes;
    }

    /// <summary>
    /// Traced offsets: dwSlaveId at 0, the port id array at 4 to 19, and the two ushorts at 20 and
    /// 22. The four-byte bools sit at 24 and 28, and the identity uints at 32 to 47. byESCType is
    /// at 48, byESCRevision at 49 and wESCBuild at 50. byPortDescriptor at 52 is followed by one
    /// padding byte, so wFeaturesSupported starts at 54.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_BUS_SLAVE_INFO {
        
        public uint dwSlaveId;
        
        /// <summary>
        /// Four uints inline (16 bytes). The array must have four elements when sent to native
        /// code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public uint[] adwPortSlaveIds;
        
        public ushort wPortState;
        
        public ushort wAutoIncAddress;
        
        /// <summary>
        /// A bool in a struct marshals as a four-byte integer by default, so each bool here takes
        /// four bytes, not one.
        /// </summary>
        public bool bDcSupport;
        
        public bool bDc64Support;
        
        public uint dwVendorId;
        
        public uint dwProductCode;
        
        public uint dwRevisionNumber;
        
        public uint dwSerialNumber;
        
        public byte byESCType;
        
        public byte byESCRevision;
        
        public ushort wESCBuild;
        
        public byte byPortDescriptor;
        
        public ushort wFeaturesSupported;
        
        public ushort wStationAddress;
        
        public ushort wAliasAddress;
        
        public ushort wAlStatus;
        
        public ushort wAlStatusCode;
        
        public uint dwSystemTimeDifference;
        
        public ushort wMbxSupportedProtocols;
        
        public ushort wDlStatus;
        
        public ushort wPrevPort;
        
        public ushort wIdentifyData;
        
        /// <summary>
        /// Also four bytes. Together with bIsRefClock and bIsDeviceEmulation, it accounts for 12
        /// bytes near the end of the struct.
        /// </summary>
        public bool bLineCrossed;
        
        public uint dwSlaveDelay;
        
        public uint dwPropagDelay;
        
        public bool bIsRefClock;
        
        public bool bIsDeviceEmulation;
    }

    /// <summary>
    /// dwSlaveId sits at 0 and the 80-byte name at 4 to 83, so dwHCGroupIdx lands at 84. The long
    /// run of offset and size uints follows, in groups of four per index.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_CFG_SLAVE_INFO {
        
        public uint dwSlaveId;
        
        /// <summary>
        /// Inline 80-byte ANSI buffer that holds at most 79 characters plus the terminator. Longer
        /// strings are truncated when sent.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
        public string abyDeviceName;
        
        public uint dwHCGroupIdx;
        
        public bool bIsPresent;
        
        public bool bIsHCGroupPresent;
        
        public uint dwVendorId;
        
        public uint dwProductCode;
        
        public uint dwRevisionNumber;
        
        public uint dwSerialNumber;
        
        public ushort wStationAddress;
        
        public ushort wAutoIncAddress;
        
        public uint dwPdOffsIn;
        
        public uint dwPdSizeIn;
        
        public uint dwPdOffsOut;
        
        public uint dwPdSizeOut;
        
        public uint dwPdOffsIn2;
        
        public uint dwPdSizeIn2;
        
        public uint dwPdOffsOut2;
        
        public uint dwPdSizeOut2;
        
        public uint dwPdOffsIn3;
        
        public uint dwPdSizeIn3;
        
        public uint dwPdOffsOut3;
        
        public uint dwPdSizeOut3;
        
        public uint dwPdOffsIn4;
        
        public uint dwPdSizeIn4;
        
        public uint dwPdOffsOut4;
        
        public uint dwPdSizeOut4;
        
        public uint dwMbxSupportedProtocols;
        
        public uint dwMbxOutSize;
        
        public uint dwMbxInSize;
        
        public uint dwMbxOutSize2;
        
        public uint dwMbxInSize2;
        
        public bool bDcSupport;
        
        public ushort wNumProcessVarsInp;
        
        public ushort wNumProcessVarsOutp;
        
        public ushort wPrevStationAddress;
        
        public ushort wPrevPort;
        
        public ushort wIdentifyAdo;
        
        public ushort wIdentifyData;
        
        public byte byPortDescriptor;
        
        /// <summary>
        /// This and the next three arrays are each four ushorts (eight bytes) inline. Each must
        /// hold four elements before marshaling to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public ushort[] wWkcStateDiagOffsIn;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public ushort[] wWkcStateDiagOffsOut;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public ushort[] awMasterSyncUnitIn;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public ushort[] awMasterSyncUnitOut;
        
        /// <summary>
        /// The three trailing bools take four bytes each.
        /// </summary>
        public bool bDisabled;
        
        public bool bDisconnected;
        
        public bool bExtended;
    }

    /// <summary>
    /// No padding is needed: wErrorCode at 0, byErrorRegister at 2, the five data bytes at 3 to 7
    /// and wStationAddress at 8. Marshal.SizeOf gives 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_COE_EMERGENCY {
        
        public ushort wErrorCode;
        
        public byte byErrorRegister;
        
        /// <summary>
        /// Exactly five bytes inline. A shorter managed array makes the marshaler throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
        public byte[] abyData;
        
        public ushort wStationAddress;
    }

    /// <summary>
    /// Offsets: wObIndex at 0, the two bytes at 2 and 3, wDataType at 4, wBitLen at 6 and
    /// byObAccess at 8. Three padding bytes follow, then the four bools at 12, 16, 20 and 24.
    /// dwUnitType sits at 28 and szObName fills 30 to 284. The size rounds up to 288.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_COE_ENTRYDESC {
        
        public ushort wObIndex;
        
        public byte byObSubIndex;
        
        public byte byValueInfo;
        
        public ushort wDataType;
        
        public ushort wBitLen;
        
        public byte byObAccess;
        
        public bool bRxPdoMapping;
        
        public bool bTxPdoMapping;
        
        public bool bObCanBeUsedForBackup;
        
        public bool bObCanBeUsedForSettings;
        
        /// <summary>
        /// Declared as ushort, so it occupies two bytes in the layout whatever its prefix suggests.
        /// </summary>
        public ushort dwUnitType;

        /// <summary>
        /// Holds up to 254 ANSI characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string szObName;
    }

    /// <summary>
    /// The three byte fields sit at 4, 5 and 6, so the 255-byte name starts at 7 and the struct is
    /// 262 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_COE_OBDESC {
        
        public ushort wObIndex;
        
        public ushort wDataType;
        
        public byte byObjCode;
        
        public byte byObjCategory;
        
        public byte byMaxNumSubIndex;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string pchObName;
    }

    /// <summary>
    /// Four uints, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_CYC_CONFIG_DESC {
        
        public uint dwNumCycEntries;
        
        public uint dwTaskId;
        
        public uint dwPriority;
        
        public uint dwCycleTime;
    }

    /// <summary>
    /// Each nested configuration is embedded by value in this order after eMode, not referenced.
    /// The native side sees one contiguous block whose size is the sum of the nested layouts plus
    /// alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG {
        
        public DN_EC_T_DCM_MODE eMode;
        
        public SDN_EC_T_DCM_CONFIG_BUSSHIFT BusShift;
        
        public SDN_EC_T_DCM_CONFIG_MASTERSHIFT MasterShift;
        
        public SDN_EC_T_DCM_CONFIG_LINKLAYERREFCLOCK LinkLayerRefClock;
        
        public SDN_EC_T_DCM_CONFIG_MASTERREFCLOCK MasterRefClock;
        
        public SDN_EC_T_DCM_CONFIG_DCX Dcx;
    }

    /// <summary>
    /// Identical to SDN_EC_T_DCM_CONFIG_MASTERSHIFT for its first 32 bytes, with one extra
    /// four-byte bool at 32, making 36 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG_BUSSHIFT {
        
        public int nCtlSetVal;
        
        public int nCtlGain;
        
        public int nCtlDriftErrorGain;
        
        public int nMaxValidVal;
        
        public bool bLogEnabled;
        
        public uint dwInSyncLimit;
        
        public uint dwInSyncSettleTime;
        
        public bool bCtlOff;
        
        public bool bUseDcLoopCtlStdValues;
    }

    /// <summary>
    /// The embedded MasterShift fills 0 to 31 and the four ints follow at 32 to 47. Then come
    /// bLogEnabled at 48, the two uints at 52 and 56, and bCtlOff at 60. wExtClockFixedAddr at 64
    /// is followed by two padding bytes, so dwExtClockTimeout sits at 68, for 72 bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG_DCX {
        
        public SDN_EC_T_DCM_CONFIG_MASTERSHIFT MasterShift;
        
        public int nCtlSetVal;
        
        public int nCtlGain;
        
        public int nCtlDriftErrorGain;
        
        public int nMaxValidVal;
        
        public bool bLogEnabled;
        
        public uint dwInSyncLimit;
        
        public uint dwInSyncSettleTime;
        
        public bool bCtlOff;
        
        public ushort wExtClockFixedAddr;
        
        public uint dwExtClockTimeout;
    }

    /// <summary>
    /// nCtlSetVal and the four-byte bLogEnabled take the first eight bytes, and the callback
    /// descriptor struct follows inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG_LINKLAYERREFCLOCK {
        
        public int nCtlSetVal;
        
        public bool bLogEnabled;
        
        public SDN_EC_T_DC_STARTTIME_CB_DESC DcStartTimeCallbackDesc;
    }

    /// <summary>
    /// An int, a four-byte bool and two uints, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG_MASTERREFCLOCK {
        
        public int nCtlSetVal;
        
        public bool bLogEnabled;
        
        public uint dwInSyncLimit;
        
        public uint dwInSyncSettleTime;
    }

    /// <summary>
    /// Four ints (16 bytes), bLogEnabled at 16, the two uints at 20 and 24, and bCtlOff at 28,
    /// making 32 bytes. This layout is reused inside SDN_EC_T_DCM_CONFIG and
    /// SDN_EC_T_DCM_CONFIG_DCX.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_CONFIG_MASTERSHIFT {
        
        public int nCtlSetVal;
        
        public int nCtlGain;
        
        public int nCtlDriftErrorGain;
        
        public int nMaxValidVal;
        
        public bool bLogEnabled;
        
        public uint dwInSyncLimit;
        
        public uint dwInSyncSettleTime;
        
        public bool bCtlOff;
    }

    /// <summary>
    /// Four four-byte fields, 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCM_SYNC_NTFY_DESC {
        
        public uint IsInSync;
        
        public int nCtlErrorNsecCur;
        
        public int nCtlErrorNsecAvg;
        
        public int nCtlErrorNsecMax;
    }

    /// <summary>
    /// The first 16 bytes match SDN_EC_T_DCM_SYNC_NTFY_DESC. The long needs eight-byte alignment
    /// and falls naturally at 16, dwErrorCode sits at 24, and trailing padding rounds the size to
    /// 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DCX_SYNC_NTFY_DESC {
        
        public uint IsInSync;
        
        public int nCtlErrorNsecCur;
        
        public int nCtlErrorNsecAvg;
        
        public int nCtlErrorNsecMax;
        
        public long nTimeStampDiff;
        
        public uint dwErrorCode;
    }

    /// <summary>
    /// Six uints fill 0 to 23. The two bools follow at 24 and 28, dwDcStartTimeGrid at 32 and the
    /// last bool at 36, for 40 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DC_CONFIGURE {
        
        public uint dwClntId;
        
        public uint dwTimeout;
        
        public uint dwDevLimit;
        
        public uint dwSettleTime;
        
        public uint dwTotalBurstLength;
        
        public uint dwBurstBulk;
        
        public bool bBulkInLinkLayer;
        
        public bool bAcycDistributionDisabled;
        
        public uint dwDcStartTimeGrid;
        
        public bool bDcInitBeforeSlaveStateChange;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DC_STARTTIME_CB_DESC {
        
        public byte[] pvContext;
    }

    /// <summary>
    /// The three uints take the first 12 bytes and the slave properties struct is embedded right
    /// after them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_DC_SYNC_NTFY_DESC {
        
        public uint IsInSync;
        
        public uint IsNegative;
        
        public uint dwDeviation;
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }

    /// <summary>
    /// Its only field is an embedded SDN_EC_T_SLAVE_PROP, so its native layout is exactly that
    /// struct's.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_EEPROM_CHECKSUM_ERROR_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }

    /// <summary>
    /// wPort follows the embedded slave properties.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_FRAMELOSS_AFTER_SLAVE_NTFY_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public ushort wPort;
    }

    /// <summary>
    /// The leading bool takes four bytes, so EErrorType starts at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_FRAME_RSPERR_DESC {
        
        public bool bIsCyclicFrame;
        
        public DN_EC_T_FRAME_RSPERR_TYPE EErrorType;
        
        public byte byEcCmdHeaderIdxSet;
        
        public byte byEcCmdHeaderIdxAct;
    }

    /// <summary>
    /// Traced offsets: five uints at 0 to 19 and wPortState at 20, then two padding bytes. The
    /// bools sit at 24 and 28 and the two address ushorts at 32 and 34. The sixteen offset and size
    /// uints fill 36 to 99 and wCfgPhyAddress is at 100. The 80-byte name fills 102 to 181, and two
    /// padding bytes place bIsMailboxSlave at 184.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_GET_SLAVE_INFO {
        
        public uint dwScanBusStatus;
        
        public uint dwVendorId;
        
        public uint dwProductCode;
        
        public uint dwRevisionNumber;
        
        public uint dwSerialNumber;
        
        public ushort wPortState;
        
        public bool bDcSupport;
        
        public bool bDc64Support;
        
        public ushort wAliasAddress;
        
        public ushort wPhysAddress;
        
        public uint dwPdOffsIn;
        
        public uint dwPdSizeIn;
        
        public uint dwPdOffsOut;
        
        public uint dwPdSizeOut;
        
        public uint dwPdOffsIn2;
        
        public uint dwPdSizeIn2;
        
        public uint dwPdOffsOut2;
        
        public uint dwPdSizeOut2;
        
        public uint dwPdOffsIn3;
        
        public uint dwPdSizeIn3;
        
        public uint dwPdOffsOut3;
        
        public uint dwPdSizeOut3;
        
        public uint dwPdOffsIn4;
        
        public uint dwPdSizeIn4;
        
        public uint dwPdOffsOut4;
        
        public uint dwPdSizeOut4;
        
        public ushort wCfgPhyAddress;

        /// <summary>
        /// At most 79 ANSI characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string abyDeviceName;
        
        public bool bIsMailboxSlave;
        
        public uint dwMbxOutSize;
        
        public uint dwMbxInSize;
        
        public uint dwMbxOutSize2;
        
        public uint dwMbxInSize2;
        
        public uint dwErrorCode;
        
        public uint dwSBErrorCode;
        
        public byte byPortDescriptor;
        
        public byte byESCType;
        
        public ushort wSupportedMbxProtocols;
        
        public ushort wAlStatusValue;
        
        public ushort wAlStatusCode;
        
        public bool bIsOptional;
        
        public bool bIsPresent;
        
        public ushort wNumProcessVarsInp;
        
        public ushort wNumProcessVarsOutp;
        
        public uint dwSlaveId;
        
        public bool bIsHCGroupPresent;
        
        /// <summary>
        /// Four uints inline. The array must have four elements when sent to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] aPortSlaveIds;
        
        public uint dwSystemTimeDifference;
    }

    /// <summary>
    /// Four uints fill 0 to 15, then a 100-element uint array follows inline (400 bytes), for 416
    /// bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_HC_DETECTALLGROUP_NTFY_DESC {
        
        public uint dwResultCode;
        
        public uint dwGroupCount;
        
        public uint dwGroupsPresent;
        
        public uint dwGroupMask;

        /// <summary>
        /// The array must hold 100 elements before marshaling to native code, or the marshaler
        /// throws.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public uint[] adwGroupMask;
    }

    /// <summary>
    /// Both strings are fixed inline buffers, so the layout size does not depend on the text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_INITCMD_ERR_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;

        /// <summary>
        /// Holds at most 19 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string achStateChangeName;
        
        public DN_EC_T_INITCMD_ERR_TYPE EErrorType;

        /// <summary>
        /// Holds at most 79 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szComment;
    }

    /// <summary>
    /// Both link parameter blocks are embedded in full, each carrying every adapter-specific
    /// sub-block. This struct is therefore large, and its size changes whenever SDN_EC_T_LINK_PARMS
    /// changes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_INIT_MASTER_PARMS {
        
        public uint dwSignature;
        
        public uint dwSize;
        
        public SDN_EC_T_LINK_PARMS oLinkParms;
        
        public SDN_EC_T_LINK_PARMS oLinkParmsRed;
        
        public uint dwBusCycleTimeUsec;
        
        public uint dwMaxBusSlaves;
        
        public uint dwMaxAcycFramesQueued;
        
        public uint dwAdditionalEoEEndpoints;
        
        public uint dwMaxAcycBytesPerCycle;
        
        public uint dwMaxAcycFramesPerCycle;
        
        public uint dwMaxAcycCmdsPerCycle;
        
        public uint dwMaxSlavesProcessedPerCycle;
        
        public uint dwEcatCmdMaxRetries;
        
        public uint dwEcatCmdTimeout;
        
        public uint dwEoETimeout;
        
        public uint dwFoEBusyTimeout;
        
        public bool bVLANEnable;
        
        public ushort wVLANId;
        
        public byte byVLANPrio;
        
        public uint dwLogLevel;
        
        /// <summary>
        /// Pointer-sized, so bLogToLinkLayer's offset differs between 32-bit and 64-bit processes.
        /// If the pointer comes from a delegate, that delegate must stay referenced while native
        /// code can call it.
        /// </summary>
        public IntPtr pfLogMsgCallBack;
        
        public bool bLogToLinkLayer;
    }

    /// <summary>
    /// The buffers are raw pointers, which the collector does not track. The caller must allocate
    /// or pin the memory behind them and keep it valid while native code uses it. On 64-bit the
    /// offsets are 0, 8, 16, 24 and 28 (32 bytes); on 32-bit they are 0, 4, 8, 12 and 16 (20
    /// bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_IOCTLOPARMS {
        
        public IntPtr pbyInBuf;
        
        public uint dwInBufSize;
        
        public IntPtr pbyOutBuf;
        
        public uint dwOutBufSize;
        
        public uint pdwNumOutData;
    }

    /// <summary>
    /// Same field order as SDN_EC_T_IOCTLOPARMS, but the buffers are declared as managed arrays
    /// instead of pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_IOCTLPARMS {
        
        public byte[] pbyInBuf;
        
        public uint dwInBufSize;
        
        public byte[] pbyOutBuf;
        
        public uint dwOutBufSize;
        
        public uint pdwNumOutData;
    }

    /// <summary>
    /// With sequential layout, sAddr is placed after dwAddr rather than overlapping it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_IPADDR {
        
        public uint dwAddr;
        
        public _t_sAddr sAddr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_JUNCTION_RED_CHANGE_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public bool bLineBreak;
        
        public ushort wPort;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LINE_CROSSED_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public ushort wInputPort;
    }

    /// <summary>
    /// All four adapter-specific blocks are always present one after another, whichever eLinkType
    /// is set. Their combined size counts toward every struct that embeds this one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LINK_PARMS {
        
        public ELinkType eLinkType;
        
        public ELinkMode eLinkMode;
        
        public uint dwInstance;
        
        public SDN_EC_T_LINK_PARMS_DEFAULT oDefault;
        
        public SDN_EC_T_LINK_PARMS_WINPCAP oWinPcap;
        
        public SDN_EC_T_LINK_PARMS_SOCKRAW oSockRaw;
        
        public SDN_EC_T_LINK_PARMS_I8254X oI8254x;
    }

    /// <summary>
    /// Four ushorts at 0 to 7, then a four-byte bool at 8, giving 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LINK_PARMS_I8254X {
        
        public ushort wRxBufferCnt;
        
        public ushort wRxBufferSize;
        
        public ushort wTxBufferCnt;
        
        public ushort wTxBufferSize;
        
        public bool bDisableLocks;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LINK_PARMS_SOCKRAW {

        /// <summary>
        /// Inline 64-byte buffer that holds at most 63 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szAdapterName;
    }

    /// <summary>
    /// Four address bytes followed by a 39-byte string buffer, 43 bytes in total with byte
    /// alignment. szAdapterId holds at most 38 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LINK_PARMS_WINPCAP {
        
        /// <summary>
        /// Must be allocated with four elements before marshaling to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public byte[] abyIpAddress;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 39)]
        public string szAdapterId;
    }

    /// <summary>
    /// A single uint, four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_LOG_PARMS {

        public uint dwLogLevel;
    }

    /// <summary>
    /// Eight duplex statistics blocks embedded back to back, the last named aRes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MAILBOX_STATISTICS {
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Aoe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Coe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Eoe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Foe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Soe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX Voe;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX RawMbx;
        
        public SDN_EC_T_STATISTIC_TRANSFER_DUPLEX aRes;
    }

    /// <summary>
    /// dwMasterVersion takes four bytes and the 68-byte diagnosis block fills 4 to 71. The mailbox
    /// statistics therefore start at 72, which already meets any alignment up to eight.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MASTER_INFO {
        
        public uint dwMasterVersion;
        
        public SDN_EC_T_BUS_DIAGNOSIS_INFO BusDiagnosisInfo;
        
        public SDN_EC_T_MAILBOX_STATISTICS MailboxStatistics;
    }

    /// <summary>
    /// bEnabled takes 0 to 3, the two ushorts sit at 4 and 6, and the uint at 8. The trailing bools
    /// at 12 and 16 make the struct 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MASTER_RED_PARMS {
        
        public bool bEnabled;
        
        public ushort wMasterPdOutSize;
        
        public ushort wMasterPdInSize;
        
        public uint dwMaxAcycFramesPerCycle;
        
        public bool bUpdateSlavePdOut;
        
        public bool bUpdateSlavePdIn;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBOX_FOE_ABORT_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public uint dwErrorCode;

        /// <summary>
        /// Holds at most 79 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string achErrorString;
    }

    /// <summary>
    /// The error code, object index and subindex follow the embedded slave properties in that
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBOX_SDO_ABORT_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public uint dwErrorCode;
        
        public ushort wObjIndex;
        
        public byte bySubIndex;
    }

    /// <summary>
    /// Layout is identical to SDN_EC_T_SLAVE_PROP.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBXRCV_INVALID_DATA_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }

    /// <summary>
    /// Two enum fields followed by a uint error code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBXTFER {
        
        public DN_EC_T_MBXTFER_TYPE eMbxTferType;
        
        public DN_EC_T_MBXTFER_STATUS eTferStatus;
        
        public uint dwErrorCode;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBXTFER_DESC {
        
        public uint dwMaxDataLen;

        public byte[] pbyMbxTferDescData;
    }

    /// <summary>
    /// Four uints fill 0 to 15, the 32-byte comment 16 to 47, and dwFileSize sits at 48, for 52
    /// bytes. The comment holds at most 31 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MBX_DATA_FOE {
        
        public uint dwTransferredBytes;
        
        public uint dwRequestedBytes;
        
        public uint dwBusyDone;
        
        public uint dwBusyEntire;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szBusyComment;
        
        public uint dwFileSize;
    }

    /// <summary>
    /// wMsuId at 0 and two padding bytes, the four uints at 4 to 19, and the two ushorts at 20 and
    /// 22, for 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_MSU_INFO {
        
        public ushort wMsuId;
        
        public uint dwBitOffsIn;
        
        public uint dwBitSizeIn;
        
        public uint dwBitOffsOut;
        
        public uint dwBitSizeOut;
        
        public ushort wWkcStateDiagOffsIn;
        
        public ushort wWkcStateDiagOffsOut;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_NOTIFYPARMS {
        
        public byte[] pCallerData;
        
        public byte[] pbyInBuf;
        
        public uint dwInBufSize;
        
        public byte[] pbyOutBuf;
        
        public uint dwOutBufSize;
        
        public uint pdwNumOutData;
    }

    /// <summary>
    /// Holds the same thirteen counters as SDN_EC_T_BUS_DIAGNOSIS_INFO, but a leading ushort plus
    /// two padding bytes shifts them to start at 4, and there is no reserved array. The two layouts
    /// cannot be reinterpreted as each other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ2002 {
        
        public ushort wSubIndex0;
        
        public uint dwCRC32ConfigCheckSum;
        
        public uint dwNumSlavesFound;
        
        public uint dwNumDCSlavesFound;
        
        public uint dwNumCfgSlaves;
        
        public uint dwNumMbxSlaves;
        
        public uint dwTXFrames;
        
        public uint dwRXFrames;
        
        public uint dwLostFrames;
        
        public uint dwCyclicFrames;
        
        public uint dwCyclicDatagrams;
        
        public uint dwAcyclicFrames;
        
        public uint dwAcyclicDatagrams;
        
        public uint dwClearCounters;
    }

    /// <summary>
    /// wSubIndex0 at 0 and byRedEnabled at 2, then one padding byte. The two ushorts sit at 4 and 6
    /// and byLineBreak at 8, with the size rounded to 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ2003 {
        
        public ushort wSubIndex0;
        
        public byte byRedEnabled;
        
        public ushort wNumOfMainSlaves;
        
        public ushort wNumOfRedSlaves;
        
        public byte byLineBreak;
    }

    /// <summary>
    /// A ushort followed by four six-byte arrays, 26 bytes. Each array must have six elements when
    /// marshaled to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ2005 {
        
        public ushort wSubIndex0;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] abyHardware;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] abyRedHardware;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] abyCfgSource;
        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
        public byte[] abyCfgDestination;
    }

    /// <summary>
    /// wSubIndex0 at 0, then two padding bytes. The twelve uints fill 4 to 51 and the 40-byte
    /// identifier 52 to 91, holding at most 39 characters. The two bools sit at 92 and 96, for 100
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ2020 {
        
        public ushort wSubIndex0;
        
        public uint dwApplicationVersion;
        
        public uint dwMasterVersion;
        
        public uint dwMaxSlavesProcessedPerCycle;
        
        public uint dwEcatCmdTimeout;
        
        public uint dwEcatCmdMaxRetries;
        
        public uint dwBusCycleTimeUsec;
        
        public uint dwEoeTimeout;
        
        public uint dwFoeBusyTimeout;
        
        public uint dwMaxAcycFramesQueued;
        
        public uint dwMaxAcycCmdsPerFrame;
        
        public uint dwMaxBusSlave;
        
        public uint dwStateChangeDebug;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string szDriverIdent;
        
        public bool bPollingModeActive;
        
        public bool bAllocSendFrameActive;
    }

    /// <summary>
    /// A ushort with two padding bytes, then six uints at 4 to 27, giving 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ2200 {
        
        public ushort wSubIndex0;
        
        public uint dwBytesPerSecondAct;
        
        public uint dwBytesPerSecondMin;
        
        public uint dwBytesPerSecondMax;
        
        public uint dwBytesPerCycleAct;
        
        public uint dwBytesPerCycleMin;
        
        public uint dwBytesPerCycleMax;
    }

    /// <summary>
    /// wSubIndex0 at 0 and bEntryValid at 4. The four identity uints fill 8 to 23 and the 80-byte
    /// name 24 to 103. The five address and port ushorts run 104 to 113, and two padding bytes push
    /// bDCSupport to 116.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ3XXX {
        
        public ushort wSubIndex0;
        
        public bool bEntryValid;
        
        public uint dwVendorID;
        
        public uint dwProductCode;
        
        public uint dwRevisionNo;
        
        public uint dwSerialNo;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szDeviceName;
        
        public ushort wAutoIncAddr;
        
        public ushort wPhysAddr;
        
        public ushort wConfigPhysAddr;
        
        public ushort wAliasAddr;
        
        public ushort wPortState;
        
        public bool bDCSupport;
        
        public bool bDC64Support;
        
        public bool bMailboxSupport;
        
        public uint dwReqState;
        
        public uint dwCurState;
        
        public bool bErrFlagSet;
        
        public bool bEnableLinkMsgs;
        
        public uint dwErrorCode;
        
        public bool bSyncPulseActive;
        
        public uint dwDCSync0Period;
        
        public uint dwDCSync1Period;
        
        public uint dwSBErrorCode;
        
        /// <summary>
        /// The four receive error counters are ushorts. The forwarded, processing-unit, interface
        /// and lost-link counters that follow are single bytes, so their sizes differ.
        /// </summary>
        public ushort wRxErrorCounter0;
        
        public ushort wRxErrorCounter1;
        
        public ushort wRxErrorCounter2;
        
        public ushort wRxErrorCounter3;
        
        public byte byFwdRxErrorCounter0;
        
        public byte byFwdRxErrorCounter1;
        
        public byte byFwdRxErrorCounter2;
        
        public byte byFwdRxErrorCounter3;
        
        public byte byEcatProcUnitErrorCounter;
        
        public byte byPDIErrorCounter;
        
        public ushort wMbxSupportedProtocols;
        
        public byte byLostLinkCounter0;
        
        public byte byLostLinkCounter1;
        
        public byte byLostLinkCounter2;
        
        public byte byLostLinkCounter3;
        
        public byte byFmmusSupported;
        
        public byte bySyncManagersSupported;
        
        public byte byRamSizeKb;
        
        public byte byPortDescriptor;
        
        public byte byESCType;
        
        public bool bSlaveIsOptional;
        
        public bool bSlaveIsPresent;
        
        public uint dwHotConnectGroupId;
        
        public uint dwSystemTimeDifference;
        
        public uint dwPdOffsIn;
        
        public uint dwPdSizeIn;
        
        public uint dwPdOffsOut;
        
        public uint dwPdSizeOut;
    }

    /// <summary>
    /// wSubIndex0 at 0 and wFixedStationAddr at 2. The two 64-byte strings fill 4 to 131, each
    /// holding at most 63 characters. The five uints run 132 to 151 and the mailbox sizes sit at
    /// 152 and 154, for 156 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ8XXX {
        
        public ushort wSubIndex0;
        
        public ushort wFixedStationAddr;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szName;
        
        public uint dwDeviceType;
        
        public uint dwVendorID;
        
        public uint dwProductCode;
        
        public uint dwRevision;
        
        public uint dwSerial;
        
        public ushort wMailboxOutSize;
        
        public ushort wMailboxInSize;
    }

    /// <summary>
    /// Two ushorts, four uints at 4 to 19, and wDLStatus at 20, rounded to 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJ9XXX {
        
        public ushort wSubIndex0;
        
        public ushort wFixedStationAddr;
        
        public uint dwVendorID;
        
        public uint dwProductCode;
        
        public uint dwRevision;
        
        public uint dwSerial;
        
        public ushort wDLStatus;
    }

    /// <summary>
    /// Three ushorts, six bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJAXXX {
        
        public ushort wSubIndex0;
        
        public ushort wALStatus;
        
        public ushort wALControl;
    }

    /// <summary>
    /// Three ushorts at 0, 2 and 4, padding to 8, and two uints at 8 and 12, giving 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJF000 {
        
        public ushort wSubIndex0;
        
        public ushort wIndexDistance;
        
        public ushort wMaxModuleCnt;
        
        public uint dwGeneralCfg;
        
        public uint dwGeneralInfo;
    }

    /// <summary>
    /// A ushort followed by 255 ushorts inline, 512 bytes. The array must have 255 elements before
    /// marshaling to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJF02X {
        
        public ushort wSubIndex0;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public ushort[] wStationAddr;
    }

    /// <summary>
    /// Same layout as SDN_EC_T_OBJF02X.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_OBJF04X {
        
        public ushort wSubIndex0;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public ushort[] wStationAddr;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_PDIWATCHDOG_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }

    /// <summary>
    /// Two uints come before the embedded slave properties, and the old and new port states follow
    /// them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_PORT_OPERATION_NTFY_DESC {
        
        public uint dwTferId;
        
        public uint dwResult;
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public ushort wPortStateOld;
        
        public ushort wPortStateNew;
    }

    /// <summary>
    /// The 72-byte name fills 0 to 71 and holds at most 71 characters. The two ushorts sit at 72
    /// and 74, the ints at 76 and 80, and the bool at 84, for 88 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_PROCESS_VAR_INFO {

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 72)]
        public string szName;
        
        public ushort wDataType;
        
        public ushort wFixedAddr;
        
        public int nBitSize;
        
        public int nBitOffs;
        
        public bool bIsInputData;
    }

    /// <summary>
    /// The 128-byte name fills 0 to 127. Then come the ushorts at 128 and 130, the ints at 132 and
    /// 136, and the bool at 140. The six ushorts run 144 to 155 and dwRes1 sits at 156, for 160
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_PROCESS_VAR_INFO_EX {

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szName;
        
        public ushort wDataType;
        
        public ushort wFixedAddr;
        
        public int nBitSize;
        
        public int nBitOffs;
        
        public bool bIsInputData;
        
        public ushort wIndex;
        
        public ushort wSubIndex;
        
        public ushort wPdoIndex;
        
        public ushort wWkcStateDiagOffs;
        
        public ushort wMasterSyncUnit;
        
        public ushort wRes1;
        
        public uint dwRes1;
    }

    /// <summary>
    /// Four address bytes, the uint at 4 and the ushort at 8, rounded to 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_PTS_SRV_START_PARMS {
        
        /// <summary>
        /// Must be allocated with four elements before marshaling to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
        public byte[] oIpAddr;
        
        public uint dwPtsThreadPriority;
        
        public ushort wPort;
    }

    /// <summary>
    /// Six uints fill the first 24 bytes before the data field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_RAWCMDRESPONSE_NTFY_DESC {
        
        public uint dwInvokeId;
        
        public uint dwResult;
        
        public uint dwWkc;
        
        public uint dwCmdIdx;
        
        public uint dwAddr;
        
        public uint dwLength;

        public byte[] pbyData;
    }

    /// <summary>
    /// The bool comes first and takes four bytes, so the slave properties follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_REFCLOCK_PRESENCE_NTFY_DESC {
        
        public bool bPresent;
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }

    /// <summary>
    /// Two pointer-sized fields, 8 bytes in a 32-bit process and 16 in a 64-bit one. If pfnNotify
    /// comes from a delegate, that delegate must stay referenced while native code can call it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_REGISTERPARMS {
        
        public IntPtr pCallerData;
        
        public IntPtr pfnNotify;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_REGISTERRESULTS {
        
        public uint dwClntId;
        
        public byte[] pbyPDIn;
        
        public uint dwPDInSize;
        
        public byte[] pbyPDOut;
        
        public uint dwPDOutSize;
    }

    /// <summary>
    /// The target address and error code follow the embedded slave properties.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct SDN_EC_T_S2SMBX_ERROR_DESC {
        
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        
        public ushort wTargetFixedAddress;
        
        public uint dwErrorCode;
    }
}
