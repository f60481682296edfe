/*
 * Serializable, sequential-layout status record for one line, shaped for interop: the Akku and AR
 * values, status word, DB registers, byte-sized flags, parameter values and sizes, indirect value
 * and a timer/counter text.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelnolia.S7System.CompilerManagement.Arguments
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct VPBlockStatusInfo
    {
        public uint Line;
        public uint Akku1;
        public uint Akku2;
        public uint Akku3;
        public uint Akku4;
        public uint AR1;
        public uint AR2;
        public ushort StatusWord;
        public ushort DBRegister1;
        public ushort DBRegister2;
        public byte IsBusy;
        public byte IsLineBlockCall;
        public uint InParameterValue;
        public uint OutParameterValue;
        public byte HasInParameter;
        public byte HasOutParameter;
        public byte ParameterSizeInBits;
        public byte IsEmptyLine;
        public byte IsAddressIndirekt;
        public uint IndirectValue;
        /// <summary>
        /// ByValTStr with SizeConst 10 marshals an inline buffer of 10 characters that includes the
        /// terminating null, so longer text is cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string TimerCounterInfo;
    }
}
