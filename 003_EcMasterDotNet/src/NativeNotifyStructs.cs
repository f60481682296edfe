using System;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    #region SDN_EC_T_SLAVES_ERROR_DESC
    /// <summary>
    /// Fixed block of 128 entries; only the first wCount entries hold data, the rest are unused.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SLAVES_ERROR_DESC
    {
        public UInt16 wCount; // count of error entries in list Entry
        /// <summary>
        /// Keeps the entry array at the offset the native layout uses.
        /// </summary>
        public UInt16 wRes;   // padding
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public SDN_EC_T_SLAVES_ERROR_DESC_ENTRY[] SlaveError;
    }
    #endregion 
    #region SDN_EC_T_SLAVES_ERROR_DESC_ENTRY 
    /// <summary>
    /// Four 16-bit fields, 8 bytes per entry, so the inline array spans 1024 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SLAVES_ERROR_DESC_ENTRY
    {
        public UInt16 wStationAddress;
        public UInt16 wStatus;
        public UInt16 wStatusCode;
        public UInt16 wRes; // padding
    }
    #endregion
    #region  SDN_EC_T_SLAVES_PRESENCE_NTFY_DESC
    /// <summary>
    /// Only the first wCount of the 128 presence entries are meaningful.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SLAVES_PRESENCE_NTFY_DESC
    {
        public UInt16 wCount; // count of presence entries in list SlavePresence
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public SDN_EC_T_SLAVE_PRESENCE_NTFY_DESC[] SlavePresence;
    }
    #endregion
    #region SDN_EC_T_SLAVE_PRESENCE_NTFY_DESC
    /// <summary>
    /// A 2-byte address followed by one byte; default packing pads each entry to 4 bytes, which
    /// affects the array stride.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SLAVE_PRESENCE_NTFY_DESC
    {
        public UInt16 wStationAddress;
        /// <summary>
        /// Nonzero is read as present; kept as a byte so it stays one byte in the layout.
        /// </summary>
        public byte bPresent;
    }
    #endregion 
    #region SDN_EC_T_SLAVE_PROP
    /// <summary>
    /// The name is copied as an inline buffer of 80 characters, and the longest readable name is
    /// one shorter because of the terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SLAVE_PROP
    {
        /** [out] Station address */
        public UInt16 wStationAddress;
        /** [out] Auto increment address */
        public UInt16 wAutoIncAddr;
        /** [out] Slave name */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string achName;
    }
    #endregion
    #region SDN_EC_T_SLAVES_STATECHANGED_NTFY_DESC
    /// <summary>
    /// With CharSet.Auto, any string field would marshal as UTF-16 on Windows NT-based systems.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVES_STATECHANGED_NTFY_DESC
    {
        /** [out] State change entries count */
        public UInt16 wCount;
        /** [out] Buffer containing state changes of slaves */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public SDN_EC_T_SLAVES_STATECHANGED_NTFY_DESC_ENTRY[] SlaveStates;
    } 
    #endregion
    #region SDN_EC_T_SLAVES_STATECHANGED_NTFY_DESC_ENTRY
    /// <summary>
    /// Same 2-byte address plus 1-byte state shape as the presence entry, so the same padding
    /// applies.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVES_STATECHANGED_NTFY_DESC_ENTRY
    {
        /** [out] Station address */
        public UInt16 wStationAddress;
        /** [out] New state of slave */
        public byte byState;
    } 
    #endregion
    #region SDN_EC_T_SLAVES_UNEXPECTED_STATE_DESC
    /// <summary>
    /// Unlike the state-changed list, this one carries explicit padding after the count, so the two
    /// must not share a layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVES_UNEXPECTED_STATE_DESC
    {
        /** [out] State change entries count */
        public UInt16 wCount;
        public UInt16 wRes; // padding
        /// <summary>
        /// The attribute applies to the following field even though a comment sits between them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        /** [out] Buffer containing unexpected states */
        public SDN_EC_T_SLAVES_UNEXPECTED_STATE_DESC_ENTRY[] SlaveStates;
    }
    #endregion
    #region SDN_EC_T_SLAVES_UNEXPECTED_STATE_DESC_ENTRY
    /// <summary>
    /// Entry size depends on the size of DN_EC_T_STATE, so changing that enum's underlying type
    /// changes this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVES_UNEXPECTED_STATE_DESC_ENTRY
    {
        /** [out] Station address */
        public UInt16 wStationAddress;
        /** [out] Current state */
        public DN_EC_T_STATE curState;
        /** [out] Expected state */
        public DN_EC_T_STATE expState;
    }
    #endregion
    #region SDN_EC_T_SLAVE_ERROR_INFO_DESC
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVE_ERROR_INFO_DESC
    {
        /// <summary>
        /// Embeds the full slave property block, including its 80-character name, ahead of the
        /// status words.
        /// </summary>
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        /** [out] AL status value */
        public UInt16 wStatus;
        /** [out] AL status code value */
        public UInt16 wStatusCode;
    }
    #endregion
    #region SDN_EC_T_SLAVE_IDENTIFICATION_NTFY_DESC
    /// <summary>
    /// Field order is transfer ID, result, slave properties, then address and value; the native
    /// side fills it in this sequence.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVE_IDENTIFICATION_NTFY_DESC
    {
        public UInt32 dwTferId;      // transfer ID 
        public UInt32 dwResult;      // transfer result
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        public UInt16 wAdo;    // auto increment address
        /// <summary>
        /// Only 16 bits are kept here.
        /// </summary>
        public UInt16 wValue;  // value received in low word
    }
    #endregion
    #region SDN_EC_T_SLAVE_NOTSUPPORTED_DESC
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVE_NOTSUPPORTED_DESC
    {
        public SDN_EC_T_SLAVE_PROP SlaveProp;
    }
    #endregion
    #region SDN_EC_T_SLAVE_STATECHANGED_NTFY_DESC
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVE_STATECHANGED_NTFY_DESC
    {
        /** [out] Infos about the changed slave */
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        /** [out] New state value of the slave */
        public DN_EC_T_STATE newState;
    }
    #endregion
    #region SDN_EC_T_SLAVE_UNEXPECTED_STATE_DESC
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVE_UNEXPECTED_STATE_DESC
    {
        /** [out] Relevant information about the slave */
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        /** [out] Current slave state */
        public DN_EC_T_STATE curState;
        /** [out] Expected slave state */
        public DN_EC_T_STATE expState;
    }
    #endregion
    #region SDN_EC_T_SLVSTATISTICS_DESC
    /// <summary>
    /// Each per-port array is copied inline with exactly 4 elements; arrays of another length fail
    /// when marshalled to native.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLVSTATISTICS_DESC
    {
        /** [out] Rx error counter of all ports, see \ref RXERROR_INDEX */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] wRxErrorCounter;
        /** [out] Forwarded Rx error counter of all ports, see \ref FWD_RXERROR_INDEX */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] byFwdRxErrorCounter;
        /** [out] EtherCAT processing unit error counter */
        public byte byEcatProcUnitErrorCounter;
        /** [out] PDI error couter */
        public byte byPDIErrorCounter;
        /** [out] Errors of last AL-Status message transfer */
        public UInt16 wAlStatusCode;
        /** [out] Lost link counter of all ports, see \ref LINKLOST_INDEX */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] byLostLinkCounter;
    }
    #endregion
    #region SDN_EC_T_SOE_EMERGENCY
    /// <summary>
    /// The 5-byte data block ends on an odd offset, so padding comes before wStationAddress.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SOE_EMERGENCY
    {
        /** [out] EMERGENCY telegram header as defined in IEC 61800-7 */ 
        public UInt16 wHeader;
        /** [out] EMERGENCY telegram service data fragment that is sent by device as defined in IEC 61800-7 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] abyData;
        /// <summary>
        /// Placed after the data block; moving it changes the offset the native side writes to.
        /// </summary>
        public UInt16 wStationAddress;
    }
    #endregion
    #region SDN_EC_T_SOE_NOTIFICATION
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SOE_NOTIFICATION
    {
        /** [out] SoE telegram header as defined in IEC 61800-7 */ 
        public UInt16 wHeader;
        /** [out] SoE ID of the element within the telegram data */ 
        public UInt16 wIdn;
        /** [out] SoE telegram service data fragment as defined in IEC 61800-7 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Byte[] abyData;
        public UInt16 wStationAddress;
    }
    #endregion
    #region SDN_EC_T_STATECHANGE
    /// <summary>
    /// Old state comes before new state; swapping them would silently swap the values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_STATECHANGE
    {
        public DN_EC_T_STATE oldState;
        public DN_EC_T_STATE newState;
    }
    #endregion
    #region SDN_EC_T_STATISTIC
    /// <summary>
    /// dwTotal accumulates and dwLast holds the value of the most recent cycle; both are 32-bit and
    /// can wrap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_STATISTIC
    {
        public UInt32 dwTotal;     // Sum
        public UInt32 dwLast;      // Last cycle
    }
    #endregion
    #region SDN_EC_T_STATISTIC_TRANSFER
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_STATISTIC_TRANSFER
    {
        public SDN_EC_T_STATISTIC Cnt;
        public SDN_EC_T_STATISTIC Bytes;
    }
    #endregion 
    #region SDN_EC_T_STATISTIC_TRANSFER_DUPLEX
    /// <summary>
    /// Read and write counters, each with count and byte totals, so 8 words in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_STATISTIC_TRANSFER_DUPLEX
    {
        public SDN_EC_T_STATISTIC_TRANSFER Read;
        public SDN_EC_T_STATISTIC_TRANSFER Write;
    }
    #endregion
    #region SDN_EC_T_TRACE_DATA_INFO
    /// <summary>
    /// The data array has no size attribute and its length comes from wSize.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_TRACE_DATA_INFO
    {
        /** [out] Received draw detail data */
        public byte[] pbyData;
        /** [out] Start address of the local buffer */
        public UInt32 dwOffset;    
        /** [out] Draw records to the receive buffer */
        public UInt16 wSize;
    }
    #endregion
    #region SDN_EC_T_TX_PDO_NTFY_DESC
    /// <summary>
    /// Address and length fields use the w prefix but are 32-bit in this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_TX_PDO_NTFY_DESC
    {
        public UInt32 wPhysAddr;
        public UInt32 dwNumber;
        public UInt32 wLen;
        public Byte[] pbyData;
    }
    #endregion
    #region SDN_EC_T_WKCERR_DESC
    /// <summary>
    /// Three reserved bytes follow the command byte so dwAddr starts on a 4-byte boundary.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_WKCERR_DESC
    {
        public SDN_EC_T_SLAVE_PROP SlaveProp;
        public byte byCmd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Byte[] byRsvd;
        public UInt32 dwAddr;
        /// <summary>
        /// Expected working counter comes first, then the value actually received.
        /// </summary>
        public UInt16 wWkcSet;
        public UInt16 wWkcAct;
    }
    #endregion
}
