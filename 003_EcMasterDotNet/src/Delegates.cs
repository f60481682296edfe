/*
 * Declares the callback signatures. The public delegates are what managed handlers implement for
 * master, remote-access and performance notifications. The internal cdecl delegates are the shapes
 * native code calls through function pointers, passing codes, strings and raw parameter pointers.
 */
namespace EcMasterDotNet
{
    using System;
    using System.Runtime.InteropServices;

    public delegate void EcNotification(DN_NotifyType type, DN_NotifyCode code, object data, string[] errMsgs);
    public delegate void RasNotification(DN_NotifyType type, DN_RasNotifyCode code, object data, string[] errMsgs);

    public delegate void PerfNotification(string functionName, uint usedTime);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate void NativeTranslateNotif(uint code, ref SDN_EC_STRING_HLP msg);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativeDbgMsgNotif(uint type, uint severity, string szFormat);

    /// <summary>
    /// unmParms arrives as an unmanaged pointer that the marshaler does not convert, so the handler
    /// reads it itself; the uint result goes back to the native caller.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint NativeEcEventNotif(uint dwCode, IntPtr unmParms);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint NativeRapiNotif(uint dwCode, IntPtr unmParms);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void NativePerfNotif(string pszFktName, uint dwTime);
}
