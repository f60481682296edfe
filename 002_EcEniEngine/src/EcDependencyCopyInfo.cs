namespace EcEniEngine
{
    /// <summary>
    /// Bits copied by the master from one place of the process image to another.
    /// </summary>
    public class EcDependencyCopyInfo
    {
        public uint SrcBitOffs { get; set; }
        public uint DstBitOffs { get; set; }
        public uint BitSize { get; set; }
    }
}
