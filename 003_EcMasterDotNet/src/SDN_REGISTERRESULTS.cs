using System;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    #region DNL_SDN_ETHERNET_ADDRESS
    /// <summary>
    /// A 6-byte hardware address copied inline; the array must have 6 elements.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_ETHERNET_ADDRESS
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Byte[] b;
    }
    #endregion
	#region DNL_SDN_REGISTERRESULTS
    /// <summary>
    /// The process data pointers refer to memory owned by the native side; the sizes give their
    /// valid byte lengths.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SDN_REGISTERRESULTS
    {
        /** [out] Client ID */
        public UInt32 dwClntId;
        /** [out] Logical process data input */
        public IntPtr pbyPDIn;
        /** [out] Size of logical process data input */
        public UInt32 dwPDInSize;
        /** [out] Logical process data output */
        public IntPtr pbyPDOut;
        /** [out] Size of logical process data output */
        public UInt32 dwPDOutSize;
    } // SDN_REGISTERRESULTS;
    #endregion
    
    #region DNL__t_sAddr
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct _t_sAddr
    {
        /// <summary>
        /// Four address bytes stored inline in order.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] by;
    }

    /// <summary>
    /// The callback may replace msg with text for the given code; msg is passed by reference so the
    /// change reaches the caller.
    /// </summary>
    public delegate void TranslateNotification(UInt32 code, ref string msg);

    #endregion
}
