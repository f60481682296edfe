using System;

namespace EcMasterDotNet
{
    /// <summary>
    /// Managed form of SDN_EC_T_IOCTLOPARMS; CEcWrapperTypes.Conv copies the fields by name both ways.
    /// The buffers are native memory of the given sizes.
    /// </summary>
    public class EC_T_IOCTLOPARMS
    {
        public IntPtr pbyInBuf;
        public uint dwInBufSize;
        public IntPtr pbyOutBuf;
        public uint dwOutBufSize;
        public uint pdwNumOutData;
    }
}
