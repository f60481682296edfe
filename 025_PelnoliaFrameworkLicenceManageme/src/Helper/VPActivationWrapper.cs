/*
 * Declares the native activation functions exported by ws7Command.dll and locates the shared
 * activation folder. The licence managers pass these calls the executable's directory plus a .DAT
 * file in that folder, and they treat a return of 0 as success.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelnolia.Framework.LicenceManagement.Helper
{
    public class VPActivationWrapper
    {
        /// <summary>
        /// Values map to 0 through 3 in declaration order, with Success as 0.
        /// </summary>
        public enum EVPCreateActivationReturn
        {
            Success,
            ErrorSerialNumber,
            ErrorActivationKey,
            ErrorCreateFile
        }

        /// <summary>
        /// Cdecl with ANSI strings and exact entry names, so no A or W suffix is searched.
        /// PreserveSig passes the native int back unchanged, and no last error is captured.
        /// </summary>
        [DllImport("ws7Command.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int _WS7COMPI_CommandAvailable([MarshalAs(UnmanagedType.LPStr)]string path, out UInt16 tag);

        [DllImport("ws7Command.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int _WS7COMPI_CommandAvailable2([MarshalAs(UnmanagedType.LPStr)]string path, out UInt16 tag);

        /// <summary>
        /// Bound to the export _WS7COMPI_CommandAvailable3. Callers pass a StringBuilder with
        /// capacity 10000 that receives the serial string, which GetLicenseKey later splits on
        /// dashes.
        /// </summary>
        [DllImport("ws7Command.dll", EntryPoint = "_WS7COMPI_CommandAvailable3", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int IsAppActivated([MarshalAs(UnmanagedType.LPStr)]string path, [MarshalAs(UnmanagedType.LPStr)]string binFileWithFullPath, [MarshalAs(UnmanagedType.LPStr)]StringBuilder serialReturn);

        [DllImport("ws7Command.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int _WS7COMPI_GetSys([MarshalAs(UnmanagedType.LPStr)]string appPath, [MarshalAs(UnmanagedType.LPStr)]string suffix, [MarshalAs(UnmanagedType.LPStr)]StringBuilder sysNrReturn);

        [DllImport("ws7Command.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int _WS7COMPI_Check([MarshalAs(UnmanagedType.LPStr)]string serNr, [MarshalAs(UnmanagedType.LPStr)]string sysNr, [MarshalAs(UnmanagedType.LPStr)]string aKey);

        [DllImport("ws7Command.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false, PreserveSig = true, ExactSpelling = true)]
        public static extern int _WS7COMPI_CreateA([MarshalAs(UnmanagedType.LPStr)]string appPath, [MarshalAs(UnmanagedType.LPStr)]string pathActivationFile, [MarshalAs(UnmanagedType.LPStr)]string serialNumber, [MarshalAs(UnmanagedType.LPStr)]string sysNumber, [MarshalAs(UnmanagedType.LPStr)]string aKey);

        /// <summary>
        /// Example: an entry assembly under C:\Tools\App gives C:\_Activation__keys_dir_, so every
        /// product on that drive shares one folder.
        /// </summary>
        public static string GetFullPathActivationFolder()
        {
            var fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
            var basisDir = Path.GetPathRoot(fileInfo.DirectoryName);
            // GetPathRoot returns null for a null directory name, and that case becomes a
            // DirectoryNotFoundException.
            if (basisDir == null)
                throw new DirectoryNotFoundException();

            return Path.Combine(basisDir, "_Activation__keys_dir_");
        }
    }
}
