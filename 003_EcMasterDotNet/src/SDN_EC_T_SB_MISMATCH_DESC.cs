/*
 * Declare the managed layouts of three native scan-bus notification payloads: a mismatch record
 * pairing values read from the bus (Bus prefix) with configured values (Cfg prefix), a per-slave
 * identity record, and a status record with result code and slave count. Sequential layout means
 * field order and types fix the native offsets, so reordering or resizing a field shifts every
 * later one.
 */
using System;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    #region DNL_SDN_EC_T_SB_MISMATCH_DESC
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SB_MISMATCH_DESC
    {
        public UInt16 wPrevFixedAddress;
        public UInt16 wPrevPort;
        public UInt16 wPrevAIncAddress;
        public UInt16 wBusAIncAddress;
        public UInt32 dwBusVendorId;
        public UInt32 dwBusProdCode;
        public UInt32 dwBusRevisionNo;
        public UInt32 dwBusSerialNo;
        public UInt16 wBusFixedAddress;
        public UInt16 wIdentificationVal;
        public UInt16 wCfgFixedAddress;
        public UInt16 wCfgAIncAddress;
        public UInt32 dwCfgVendorId;
        public UInt32 dwCfgProdCode;
        public UInt32 dwCfgRevisionNo;
        public UInt32 dwCfgSerialNo;
        /// <summary>
        /// Default struct marshaling turns this bool into a 4-byte value, not a single byte.
        /// </summary>
        public bool bIdentValidationError;
        /// <summary>
        /// Marshaled inline as exactly five UInt16 values, 10 bytes, placed ahead of dwCmdData.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public UInt16[] oIdentCmdHdr;
        public UInt32 dwCmdData;
        public UInt32 dwCmdVMask;
        public UInt32 dwCmdVData;
    }
    #endregion
    #region DNL_SDN_EC_T_SB_SLAVEINFO_DESC
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SB_SLAVEINFO_DESC
    {
        public UInt32 dwScanBusStatus;
        public UInt32 dwVendorId;
        public UInt32 dwProductCode;
        public UInt32 dwRevisionNumber;
        public UInt32 dwSerialNumber;

    }
    #endregion
    #region DNL_SDN_EC_T_SB_STATUS_NTFY_DESC
    [StructLayout(LayoutKind.Sequential)]
    internal struct SDN_EC_T_SB_STATUS_NTFY_DESC
    {
        public UInt32 dwResultCode;
        public UInt32 dwSlaveCount;
    }
    #endregion
}
