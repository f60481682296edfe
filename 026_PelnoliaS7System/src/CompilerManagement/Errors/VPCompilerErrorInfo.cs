/*
 * Sequential record of six ints for one compiler error, used as the error array type of
 * CompileBlock and RegisterBlock.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelnolia.S7System.CompilerManagement.Errors
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct VPCompilerErrorInfo
    {
        public Int32 BlockType;
        public Int32 BlockNumber;
        public Int32 NetworkNumber;
        public Int32 ErrorCode;
        public Int32 LineOfNetwork;
        public Int32 LineAbsolute;
    }
}
