using System;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    #region SDN_EC_T_SLAVEREGISTER_TRANSFER_NTFY_DESC
    /// <summary>
    /// The byte array here has no MarshalAs size, so the default marshaller cannot copy it inline;
    /// wLen gives the number of valid data bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_EC_T_SLAVEREGISTER_TRANSFER_NTFY_DESC
    {
        public UInt32 dwTferId; // transfer ID 
        public UInt32 dwResult; // transfer result
        public bool bRead; // read transfer
        public UInt16 wFixedAddr; // fixed address
        public UInt16 wRegisterOffset; // register offset
        public UInt16 wLen; // number of bytes read
        public Byte[] pbyData; // data
    } // SDN_EC_T_SLAVEREGISTER_TRANSFER_NTFY_DESC;
    #endregion
}
