/*
 * Mirrors native remote-access client structures for interop; sequential layout keeps the fields
 * in declared order, with the platform's default packing between them.
 */
using System.Runtime.InteropServices;

namespace EcMasterDotNet {
	[StructLayout(LayoutKind.Sequential)]
	internal struct SDN_ATEMRAS_T_CLNTCONDESC {
		/// <summary>
		/// Marshaled inline as exactly four bytes, not as a pointer to an array.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] oAddr;
		public ushort wPort;
		public uint dwWatchDog;
		public uint dwCycleTime;
		public uint dwWDTOLimit;
		public uint dwRecvPrio;
		public uint dwPktAdminSize;
		/// <summary>
		/// IntPtr fields are pointer-sized, so the struct's size and the offsets of later fields
		/// differ between 32-bit and 64-bit processes.
		/// </summary>
		public System.IntPtr pvConHandle;
		public uint dwInstanceID;
		public ulong qwOemKey;
		public uint dwLogLevel; // ATEMRAS_T_LOGLEVEL
		public System.IntPtr pfLogMsgCallBack; // ATEMPRO_T_LOGMSGFUNC
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct SDN_ATEMRAS_T_CLNTPARMS {
		public uint dwKeepAliveTrigger;
		public uint dwAdmPrio;
		public uint dwAdmStackSize;
		public System.IntPtr pvNotifCtxt;
		public System.IntPtr pfNotification; // ATEMRAS_T_NOTIFICATION
		public uint dwLogLevel; // ATEMRAS_T_LOGLEVEL
		public System.IntPtr pfLogMsgCallBack; // ATEMPRO_T_LOGMSGFUNC
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct SDN_ATEMRAS_T_CONNOTIFYDESC {
		public uint dwCause; // ATEMRAS_T_NOTIFY
		public uint dwCookie;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct SDN_ATEMRAS_T_IPADDR {
		public uint dwAddr;
		public byte[] sAddr;
	}
}
